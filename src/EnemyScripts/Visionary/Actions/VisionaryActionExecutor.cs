/*
 * Unity component that drives one enemy through the stack executor. Awake builds a string state
 * machine whose states and triggers are the context type names. Start caches the Animator, state
 * controller, NavMeshAgent and player detection before starting the stack. Every context has this
 * executor injected before its handler runs, and handlers then reach the agent, animator and state
 * controller through those cached properties.
 */
using CommonAbstractions;
using EnemyScripts.Visionary.Actions.Contexts;
using Stateless;
using System.Collections.Generic;
using EnemyScripts.Visionary.Stun;
using UnityEngine;
using UnityEngine.AI;

namespace EnemyScripts.Visionary.Actions
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Visionary")]
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(VisionaryStateMachineControllable))]
    [RequireComponent(typeof(NavMeshAgent))]
    public class VisionaryActionExecutor : BaseActionExecutor
    {
        public const string PatrolState = nameof(PatrolActionContext);
        public const string AlertState = nameof(VisionaryAlertActionContext);
        public const string ChaseState = nameof(ChaseActionContext);
        public const string SoundDetectedState = nameof(SoundDetectedActionContext);
        public const string StunnedState = nameof(StunnedActionContext);
        
        private const string AnimatorSpeedParam = "SpeedMagnitude";
        
        [HideInInspector] public Animator animator { get; private set; }
        [HideInInspector] public VisionaryStateMachineControllable stateMachineController { get; private set; }
        [HideInInspector] public NavMeshAgent navMeshAgent { get; private set; }
        [HideInInspector] public VisionaryPlayerDetection playerDetection { get; private set; }

        public void Awake()
        {
            // The machine starts in PatrolState whatever the first context is, because the initial
            // stack is started without firing a trigger.
            StateMachine = new StateMachine<string, string>(PatrolState);
            StateMachine.Configure(PatrolState)
                .Permit(AlertState, AlertState)
                .Permit(SoundDetectedState, SoundDetectedState)
                .Permit(StunnedState, StunnedState);
            
            StateMachine.Configure(AlertState)
                .Permit(PatrolState, PatrolState)
                .Permit(SoundDetectedState, SoundDetectedState)
                .Permit(ChaseState, ChaseState);
            
            // Chase permits only Patrol. Trace: with Patrol, a finished Alert and Chase stacked,
            // when Chase ends the Alert trigger is refused from ChaseState and that context is
            // discarded, then Patrol is accepted and resumes. Nothing can be pushed over a chase.
            StateMachine.Configure(ChaseState)
                .Permit(PatrolState, PatrolState);
            
            StateMachine.Configure(SoundDetectedState)
                .Permit(PatrolState, PatrolState)
                .Permit(AlertState, AlertState)
                .Permit(ChaseState, ChaseState)
                .PermitReentry(SoundDetectedState)
                .Permit(StunnedState, StunnedState);

            StateMachine.Configure(StunnedState)
                .Permit(PatrolState, PatrolState)
                .Permit(AlertState, AlertState)
                .Permit(SoundDetectedState, SoundDetectedState);
            
            ConfigureStateEntries();
        }

        public void Start()
        {
            // Cached before base.Start because handlers set the agent's speed and stopping
            // distance as soon as they start.
            animator = GetComponentInChildren<Animator>();
            stateMachineController = GetComponent<VisionaryStateMachineControllable>();
            navMeshAgent = GetComponent<NavMeshAgent>();
            playerDetection = GetComponentInChildren<VisionaryPlayerDetection>();

            base.Start();
        }

        protected override IActionContext ModifyBeforeApplying(IActionContext context)
        {
            (context as IVisionaryActionContext)!.Executor = this;
            return base.ModifyBeforeApplying(context);
        }

        protected override List<string> GetAllPossibleStates()
        {
            var possibleStates = new List<string>();
            possibleStates.Add(PatrolState);
            possibleStates.Add(AlertState);
            possibleStates.Add(ChaseState);
            possibleStates.Add(SoundDetectedState);
            possibleStates.Add(StunnedState);
            return possibleStates;
        }

        /// <summary>
        /// Не забывай у аниматорного контроллера триггеры активировать, ибо через него пришелец меняет анимации
        /// </summary>
        public void UpdateAnimatorSpeed(float speedValue, VisionaryState targetMovementState = VisionaryState.Walk)
        {
            if (animator != null && !string.IsNullOrEmpty(AnimatorSpeedParam))
            {
                animator.SetFloat(AnimatorSpeedParam, speedValue);
            }

            // The movement state is fired only above 0.1, so a speed of 0 or 0.05 just updates the
            // animator and leaves the state as it is.
            if (speedValue > 0.1f && stateMachineController != null)
            {
                stateMachineController.FireIfCan(targetMovementState);
            }
        }
    }
}
