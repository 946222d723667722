using PlayerScripts.FlashlightAndSense;
using PlayerScripts.UI;
using UnityEngine;

namespace Host
{
    /// <summary>The flashlight's parts of the built scene.</summary>
    public partial class Scene
    {
        /// <summary>The flashlight's toggle, on the flashlight object under the camera.</summary>
        public FlashlightToggleController Flashlight;

        /// <summary>The flashlight's spotlight, on the flashlight object.</summary>
        public Light Spotlight;

        /// <summary>The outline fade, beside the toggle.</summary>
        public OutlineFadeController OutlineFade;

        /// <summary>The flashlight icon in the HUD.</summary>
        public FlashlightIcon FlashlightIcon;

        /// <summary>The spotlight's dimming near walls, on the camera.</summary>
        public PlayerFlashlightAdjuster FlashlightAdjuster;

        /// <summary>The floor's per-renderer tiling.</summary>
        public IndividualTilingURP FloorTiling;
    }
}
