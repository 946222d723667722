using PlayerScripts;
using PlayerScripts.Cover;
using UnityEngine;

namespace Host
{
    /// <summary>The cover's parts: the wall pieces, the player's cover parts, the rig, the light and the model.</summary>
    public partial class Scene
    {
        /// <summary>The wall's first piece (west of the gap).</summary>
        public GameObject CoverWallA;

        /// <summary>The wall's second piece (east of the gap).</summary>
        public GameObject CoverWallB;

        /// <summary>The cover parts on the player root.</summary>
        public PlayerCoverController CoverController;
        public PlayerCoverEntrance CoverEntrance;
        public PlayerCoverAutoDash CoverAutoDash;
        public CoverDashPositioner CoverDashPositioner;
        public CoverPathVisualizer CoverPath;

        /// <summary>The player root's own mode manager (the takedown child has another).</summary>
        public ThirdPersonModeManager CoverModeManager;

        /// <summary>The third-person camera rig, inactive until a mode uses it.</summary>
        public ThirdPersonCameraController CameraRig;

        /// <summary>The third-person light's controller on the player root, and its light.</summary>
        public ThirdPersonLightController CoverLightController;
        public Light CoverLight;

        /// <summary>The character model prefab that the mode managers copy.</summary>
        public GameObject CharacterModelPrefab;
    }
}
