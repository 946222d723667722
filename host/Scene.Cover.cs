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

        /// <summary>The cover's controller on the player root: entering, leaving and moving.</summary>
        public PlayerCoverController CoverController;

        /// <summary>The cover's entrance on the player root.</summary>
        public PlayerCoverEntrance CoverEntrance;

        /// <summary>The auto-dash on the player root.</summary>
        public PlayerCoverAutoDash CoverAutoDash;

        /// <summary>The dash's destination search on the player root.</summary>
        public CoverDashPositioner CoverDashPositioner;

        /// <summary>The dash path's drawing on the player root (its cylinder is the child "CoverPathVisualizer").</summary>
        public CoverPathVisualizer CoverPath;

        /// <summary>The player root's own mode manager (the takedown child has another).</summary>
        public ThirdPersonModeManager CoverModeManager;

        /// <summary>The third-person camera rig, inactive until a mode uses it.</summary>
        public ThirdPersonCameraController CameraRig;

        /// <summary>The third-person light's controller on the player root.</summary>
        public ThirdPersonLightController CoverLightController;

        /// <summary>The third-person point light, ten times brighter in third person.</summary>
        public Light CoverLight;

        /// <summary>The character model prefab that the mode managers copy.</summary>
        public GameObject CharacterModelPrefab;
    }
}
