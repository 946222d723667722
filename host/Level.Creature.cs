using System.Collections.Generic;
using AiSoundDetect;
using CommonAbstractions;
using EnemyScripts.Visionary;
using EnemyScripts.Visionary.Actions;
using EnemyScripts.Visionary.Actions.Contexts;
using EnemyScripts.Visionary.Stun;
using UnityEngine;
using UnityEngine.AI;

namespace Host
{
    /// <summary>
    /// The creature: patrolling three points far from the start, hearing, seeing, alerting,
    /// chasing and being stunned.
    /// </summary>
    public static partial class Level
    {
        /// <summary>Where the creature stands at the start (its capsule's centre), facing +Z.</summary>
        public static readonly Vector3 CreatureStart = new Vector3(16f, 1f, 16f);

        /// <summary>The patrol points on the floor, walked in this order from the start.</summary>
        public static readonly Vector3[] PatrolPointPositions =
        {
            new Vector3(16f, 0f, 16f),
            new Vector3(20f, 0f, 16f),
            new Vector3(20f, 0f, 20f)
        };

        /// <summary>
        /// How far the creature hears: 14, beyond its sight of 10, so that a heard player is not
        /// seen at once; the walks of the other jobs near the start stay unheard (the start is 22.6
        /// away from the first point).
        /// </summary>
        public const float CreatureHearingDistance = 14f;

        /// <summary>
        /// A tall crate north of the route (x 14..18, z 20..24, top at 3): the creature cannot
        /// reach a player on it, and sees it there only near the crate's south edge.
        /// </summary>
        public static readonly Vector3 CreatureCrateSpot = new Vector3(16f, 1.5f, 22f);

        static partial void BuildCreature()
        {
            var s = Current;
            Box("CreatureCrate", CreatureCrateSpot, new Vector3(4f, 3f, 4f));
            var creature = new GameObject("Creature") { tag = "AI" };
            creature.transform.position = CreatureStart;
            s.Creature = creature;

            s.CreatureAnimator = creature.AddComponent<Animator>();
            s.CreatureAnimator.runtimeAnimatorController = Assets.CreatureController;
            s.CreatureBody = creature.AddComponent<VisionaryStateMachineControllable>();

            // The agent's capsule centre sits 1 above the floor, level with the player's.
            s.CreatureAgent = creature.AddComponent<NavMeshAgent>();
            s.CreatureAgent.baseOffset = 1f;
            s.CreatureAgent.radius = 0.5f;
            s.CreatureAgent.height = 2f;

            var points = new Transform[PatrolPointPositions.Length];
            for (var i = 0; i < points.Length; i++)
            {
                var point = new GameObject($"PatrolPoint{i + 1}");
                point.transform.position = PatrolPointPositions[i];
                points[i] = point.transform;
            }
            s.PatrolPoints = points;
            s.CreatureExecutor = creature.AddComponent<VisionaryActionExecutor>();
            Set(s.CreatureExecutor, "initialStack", new List<IActionContext> { new PatrolActionContext { Positions = points } });

            s.CreatureHearing = creature.AddComponent<AIHearing>();
            Set(s.CreatureHearing, "maxHearingDistance", CreatureHearingDistance);
            // Ascending, as its tooltip asks: the level needed rises with distance, and footsteps
            // (level 5) are heard anywhere within the hearing distance.
            Set(s.CreatureHearing, "hearingCurve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(CreatureHearingDistance, 5f)));
            creature.AddComponent<VisionarySoundDetectionController>();
            creature.AddComponent<VisionaryAlertController>();

            // The alert sound, the eye light and the animator join their machines' OnStateChanged
            // themselves in Start.
            var voice = creature.AddComponent<AudioSource>();
            voice.playOnAwake = false;
            creature.AddComponent<VisionaryAlertSoundController>().alertSound = Assets.CreatureAlertClip;
            var eye = Child("EyeLight", creature.transform, new Vector3(0f, 0.6f, 0.4f));
            s.CreatureEyeLight = eye.AddComponent<Light>();
            creature.AddComponent<VisionaryEyeLightController>().eyeLight = s.CreatureEyeLight;
            creature.AddComponent<VisionaryAnimator>();

            s.CreatureStun = creature.AddComponent<VisionaryStunController>();
            creature.AddComponent<StunTimerDisplay>();

            var body = creature.AddComponent<Rigidbody>();
            body.isKinematic = true;
            var capsule = creature.AddComponent<CapsuleCollider>();
            capsule.height = 2f;
            capsule.radius = 0.5f;

            // The eyes look along the creature's forward from its head.
            var eyes = Child("Eyes", creature.transform, new Vector3(0f, 0.6f, 0f));
            s.CreatureEyes = eyes.AddComponent<VisionaryPlayerDetection>();

            // The weapons that stun are in StunSettings, loaded through ScriptableSingleton; a
            // stunning hit plays its sound from the player.
            _ = Assets.StunSettings;
            s.ItemUse.stunHitSound = Assets.StunHitClip;
        }
    }
}
