using PlayerScripts;
using PlayerScripts.Cover;
using PlayerScripts.MainCharacterPrefab;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering.Universal;

namespace Host
{
    /// <summary>
    /// The cover: a wall in two pieces with a gap, along the border of a walkable area for the
    /// "New Agent" type; the player root's cover and third-person parts, the camera rig, the
    /// third-person light and the character model prefab.
    /// </summary>
    public static partial class Level
    {
        /// <summary>The cover agent's walkable area: x 5..12, z -8..-5; its north border runs 0.5 from the wall.</summary>
        public static readonly Bounds CoverArea = new Bounds(new Vector3(8.5f, -0.5f, -6.5f), new Vector3(7f, 1f, 3f));

        /// <summary>The wall's south face, toward the area.</summary>
        public const float CoverWallFaceZ = -4.5f;

        /// <summary>Where the gap between the wall's pieces begins along x: the first piece's east end.</summary>
        public const float CoverGapWest = 7.5f;

        /// <summary>Where the gap ends along x: the second piece's west end.</summary>
        public const float CoverGapEast = 9f;

        static partial void BuildCover()
        {
            var s = Current;
            var player = s.Player;

            // The wall in two pieces, 2 high and 0.3 thick, facing south (-z) toward the area.
            const float thickness = 0.3f;
            var wallZ = CoverWallFaceZ + thickness / 2f;
            s.CoverWallA = Box("CoverWallA", new Vector3((5f + CoverGapWest) / 2f, 1f, wallZ), new Vector3(CoverGapWest - 5f, 2f, thickness));
            s.CoverWallB = Box("CoverWallB", new Vector3((CoverGapEast + 12f) / 2f, 1f, wallZ), new Vector3(12f - CoverGapEast, 2f, thickness));
            NavMesh.AddWalkableArea(CoverArea, "New Agent");

            // The character model prefab that the mode managers copy.
            var model = new GameObject("CharacterModel");
            var animator = model.AddComponent<Animator>();
            animator.runtimeAnimatorController = Assets.CoverAnimatorController;
            model.AddComponent<PlayerCoverAnimator>();
            var agent = model.AddComponent<NavMeshAgent>();
            agent.agentTypeID = NavMesh.AgentTypeIDFromName("New Agent");
            agent.enabled = false;
            s.CharacterModelPrefab = Prefab(model.transform).gameObject;

            // The third-person camera rig: inactive until a mode uses it; it moves the main camera.
            var rigObject = new GameObject("ThirdPersonCameraRig");
            s.CameraRig = rigObject.AddComponent<ThirdPersonCameraController>();
            s.CameraRig.pivot = player.transform;
            s.CameraRig.cameraTransform = s.Camera.transform;
            // The rig keeps off the default raycast layers; the interaction sphere, a trigger that
            // travels with the camera, sits on Ignore Raycast so that the rig's cast passes it.
            s.CameraRig.layerMaskValue = Physics.DefaultRaycastLayers;
            s.Checker.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
            rigObject.SetActive(false);

            // The cover parts on the player root.
            var cameraGroup = s.SitDown.headTransform;
            s.CoverModeManager = player.AddComponent<ThirdPersonModeManager>();
            WireModeManager(s.CoverModeManager, cameraGroup);
            player.AddComponent<PlayerCoverNavmeshAdapter>();
            var detector = player.AddComponent<CoverWallDetector>();
            detector.singleCamera = s.Camera;
            s.CoverController = player.AddComponent<PlayerCoverController>();
            s.CoverEntrance = player.GetComponent<PlayerCoverEntrance>();
            s.CoverEntrance.cameraGroupingObject = cameraGroup;
            s.CoverEntrance.player = player.transform;
            s.CoverEntrance.thirdPersonCameraController = s.CameraRig;
            s.CoverDashPositioner = player.AddComponent<CoverDashPositioner>();
            s.CoverPath = player.AddComponent<CoverPathVisualizer>();
            s.CoverAutoDash = player.AddComponent<PlayerCoverAutoDash>();
            s.CoverAutoDash.thirdPersonCameraController = s.CameraRig;

            // The takedown child's mode manager uses the same rig and model.
            WireModeManager(s.ModeManager, cameraGroup);

            // The third-person light: brighter while the view is third-person.
            var lightObject = Child("ThirdPersonLight", player.transform, new Vector3(0f, 1.5f, 0f));
            s.CoverLight = lightObject.AddComponent<Light>();
            s.CoverLight.intensity = 0.5f;
            s.CoverLightController = player.AddComponent<ThirdPersonLightController>();
            s.CoverLightController.pointLight = s.CoverLight;
            s.CoverLightController.thirdPersonCameraController = s.CameraRig;
            Set(s.CoverLightController, "takedownController", s.Takedown);
            Set(s.Takedown, "TakedownAnimatorController", Assets.TakedownAnimatorController);

            BuildTakedownParts();
        }

        /// <summary>
        /// The creature's parts that only a takedown names, which it strips with the rest: the
        /// on-screen pointer, the heard-sound voice, and the render pipeline's data on its light.
        /// </summary>
        private static void BuildTakedownParts()
        {
            var creature = Current.Creature;
            if (creature == null)
            {
                return;
            }
            if (creature.GetComponent<VisionaryOnScreenPointerController>() == null)
            {
                creature.AddComponent<VisionaryOnScreenPointerController>();
            }
            if (creature.GetComponent<VisionarySoundDetectedSoundController>() == null)
            {
                creature.AddComponent<VisionarySoundDetectedSoundController>();
            }
            var light = creature.GetComponentInChildren<Light>(true);
            if (light != null && light.GetComponent<UniversalAdditionalLightData>() == null)
            {
                light.gameObject.AddComponent<UniversalAdditionalLightData>();
            }
        }

        private static void WireModeManager(ThirdPersonModeManager manager, Transform cameraGroup)
        {
            Set(manager, "cameraGroupingObject", cameraGroup);
            Set(manager, "thirdPersonCameraController", Current.CameraRig);
            Set(manager, "characterModelPrefab", Current.CharacterModelPrefab);
        }
    }
}
