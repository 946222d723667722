/*
 * Turns a context object into a new handler for it. The context's simple type name picks a handler
 * type from a fixed table, and a fresh instance is built with that type's parameterless
 * constructor, so handler fields never carry over from one run to the next.
 */
using System;
using System.Collections.Generic;
using EnemyScripts.Visionary.Actions.Contexts;
using EnemyScripts.Visionary.Actions.Handlers;
using EnemyScripts.Visionary.Stun;
using UnityEngine;

namespace CommonAbstractions
{
    public static class ActionFactory
    {
        /// <summary>
        /// Keys are simple type names, the same strings VisionaryActionExecutor uses as state and
        /// trigger names.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, Type> MapContextToHandler =
            new Dictionary<string, Type>()
            {
                {nameof(ChaseActionContext), typeof(ChaseAction)},
                {nameof(PatrolActionContext), typeof(PatrolAction)},
                {nameof(SoundDetectedActionContext), typeof(SoundDetectedAction)},
                {nameof(VisionaryAlertActionContext), typeof(VisionaryAlertAction)},
                {nameof(StunnedActionContext), typeof(StunnedAction)},
            };
        
        
        public static IStackableAction<IActionContext> CreateHandler(IActionContext context)
        {
            string contextName = context.GetType().Name;
        
            if (!MapContextToHandler.TryGetValue(contextName, out var handlerType))
            {
                // An unknown context yields null, which leaves the executor with no current action
                // until the next Push or Pop.
                Debug.LogError($"Handler for {contextName} not found!");
                return null;
            }

            // The cast works because IStackableAction is covariant in its context, so a
            // ChaseAction, which is an IStackableAction<ChaseActionContext>, converts to
            // IStackableAction<IActionContext>.
            return (IStackableAction<IActionContext>)Activator.CreateInstance(handlerType);
        }
    }
}
