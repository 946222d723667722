using AiSoundDetect;
using EnemyScripts.Visionary.Actions;
using EnemyScripts.Visionary.Stun;
using UnityEngine;
using UnityEngine.AI;

namespace Host
{
    /// <summary>The creature's parts, and the player's catch and screamer.</summary>
    public partial class Scene
    {
        /// <summary>The creature's root, tagged AI.</summary>
        public GameObject Creature;

        /// <summary>The creature's action executor (its stack of actions).</summary>
        public VisionaryActionExecutor CreatureExecutor;

        /// <summary>The creature's body state, which the animator mirrors.</summary>
        public VisionaryStateMachineControllable CreatureBody;

        /// <summary>The creature's navigation agent.</summary>
        public NavMeshAgent CreatureAgent;

        /// <summary>The creature's animator (State and SpeedMagnitude).</summary>
        public Animator CreatureAnimator;

        /// <summary>The creature's hearing.</summary>
        public AIHearing CreatureHearing;

        /// <summary>The creature's eyes, on its child.</summary>
        public VisionaryPlayerDetection CreatureEyes;

        /// <summary>The creature's eye light.</summary>
        public Light CreatureEyeLight;

        /// <summary>The creature's stun controller.</summary>
        public VisionaryStunController CreatureStun;

        /// <summary>The creature's patrol points, in order.</summary>
        public Transform[] PatrolPoints;

        /// <summary>The player's catch watcher.</summary>
        public FoundByEnemyController FoundByEnemy;

        /// <summary>The player's screamer.</summary>
        public ScreamerController Screamer;

        /// <summary>The canvas the screamer image fills.</summary>
        public Canvas ScreamerCanvas;
    }
}
