using UnityEngine;
using UnityEngine.AI;

namespace Host
{
    /// <summary>The rat's parts of the built scene.</summary>
    public partial class Scene
    {
        /// <summary>The 5 by 5 zone the rat wanders in.</summary>
        public RatPatrolZone RatZone;

        /// <summary>The rat's object.</summary>
        public GameObject Rat;

        /// <summary>The rat's detector of the player (its trigger collider sits beside it).</summary>
        public RatPlayerDetector RatDetector;

        /// <summary>The rat's state machine.</summary>
        public RatStateMachineControllable RatMachine;

        /// <summary>The rat's flight from the player, disabled until it flees.</summary>
        public MouseEscape RatEscape;

        /// <summary>The rat's navigation agent.</summary>
        public NavMeshAgent RatAgent;

        /// <summary>The rat's Animator (RatState and SpeedMagnitude).</summary>
        public Animator RatAnimator;

        /// <summary>The rat's behaviour: wandering, fleeing, calming down.</summary>
        public RatBehaviorController RatBehavior;
    }
}
