using UnityEngine;
using UnityEngine.AI;

namespace Host
{
    /// <summary>The rat: its zone, its own bounded walkable area, and the rat with its parts.</summary>
    public static partial class Level
    {
        /// <summary>The centre of the rat's zone.</summary>
        public static readonly Vector3 RatZoneCenter = new Vector3(-17f, 0f, -17f);

        /// <summary>
        /// The rat's walkable area: x -26..-12, z -26..-12, three units away from the floor's
        /// walkable areas, so that its fleeing meets an edge.
        /// </summary>
        public static readonly Bounds RatArea = new Bounds(new Vector3(-19f, -0.5f, -19f), new Vector3(14f, 1f, 14f));

        /// <summary>The radius of the rat's detector of the player.</summary>
        public const float RatDetectorRadius = 3f;

        static partial void BuildRat()
        {
            var s = Current;
            NavMesh.AddWalkableArea(RatArea, "Humanoid");

            var zone = new GameObject("RatPatrolZone");
            zone.transform.position = RatZoneCenter;
            s.RatZone = zone.AddComponent<RatPatrolZone>();
            Set(s.RatZone, "boundsSize", new Vector3(5f, 1f, 5f));

            // The detector's trigger is not a solid: on Ignore Raycast, as trigger volumes are.
            var rat = new GameObject("Rat") { layer = 2 };
            rat.transform.position = RatZoneCenter;
            s.Rat = rat;
            s.RatDetector = rat.AddComponent<RatPlayerDetector>();
            var detector = rat.AddComponent<SphereCollider>();
            detector.isTrigger = true;
            detector.radius = RatDetectorRadius;
            s.RatMachine = rat.AddComponent<RatStateMachineControllable>();
            s.RatAgent = rat.AddComponent<NavMeshAgent>();
            s.RatAgent.radius = 0.2f;
            s.RatAgent.height = 0.3f;
            s.RatAnimator = rat.AddComponent<Animator>();
            s.RatAnimator.runtimeAnimatorController = Assets.RatController;
            // RatAnimator joins OnStateChanged itself in its Start, ahead of the behaviour's first
            // transition.
            rat.AddComponent<RatAnimator>();
            s.RatEscape = rat.AddComponent<MouseEscape>();
            s.RatEscape.enabled = false;
            s.RatBehavior = rat.AddComponent<RatBehaviorController>();
            Set(s.RatBehavior, "patrolZone", s.RatZone);
        }
    }
}
