/*
 * Carries the player to chase; Executor is filled in by the executor before the handler starts, so
 * a context built in code can leave it empty.
 */
using System;
using CommonAbstractions;
using UnityEngine;

namespace EnemyScripts.Visionary.Actions.Contexts
{
    [Serializable]
    public class ChaseActionContext : IVisionaryActionContext
    {
        public GameObject Player;
        
        public VisionaryActionExecutor Executor { get; set; }
    }
}
