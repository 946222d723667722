using PlayerScripts;
using PlayerScripts.FlashlightAndSense;
using PlayerScripts.UI;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The flashlight: its object under the camera with the spotlight, the toggle and the outline
    /// fade; its icon in the HUD; the dimming near walls on the camera; the floor's tiling.
    /// </summary>
    public static partial class Level
    {
        /// <summary>The spotlight's intensity with the way ahead clear.</summary>
        public const float FlashlightDefaultIntensity = 2f;

        /// <summary>The spotlight's intensity near a wall.</summary>
        public const float FlashlightDecreasedIntensity = 0.5f;

        /// <summary>How fast the spotlight's intensity changes, per second.</summary>
        public const float FlashlightIntensitySpeed = 1f;

        /// <summary>The floor's tiling: one texture repeat for each two units of its 60.</summary>
        public static readonly Vector2 FloorTilingValue = new Vector2(30f, 30f);

        /// <summary>
        /// Declares the rendering layer names, as the project's settings do: bit 3 is the player
        /// prop layer that InteractableComponent sets, and the outlines use Enemy, Exit and
        /// InteractObj.
        /// </summary>
        public static void DeclareRenderingLayers()
        {
            RenderingLayerMask.DefineLayer(0, "Default");
            RenderingLayerMask.DefineLayer(1, "Enemy");
            RenderingLayerMask.DefineLayer(2, "Exit");
            RenderingLayerMask.DefineLayer(3, "PlayerProp");
            RenderingLayerMask.DefineLayer(4, "InteractObj");
        }

        static partial void BuildFlashlight()
        {
            var s = Current;
            DeclareRenderingLayers();
            var camera = s.Camera.transform;

            // The flashlight object: the spotlight, its toggle and the outline fade beside it.
            var flashlight = Child("Flashlight", camera, new Vector3(0.3f, -0.2f, 0.2f));
            s.Spotlight = flashlight.AddComponent<Light>();
            s.Spotlight.type = LightType.Spot;
            s.Spotlight.intensity = FlashlightDefaultIntensity;
            s.Spotlight.range = 15f;
            s.Spotlight.spotAngle = 50f;
            s.Flashlight = flashlight.AddComponent<FlashlightToggleController>();
            s.Flashlight.spotlight = s.Spotlight;
            s.Flashlight.thirdPersonLight = ThirdPersonLight(s.Player);
            s.OutlineFade = flashlight.AddComponent<OutlineFadeController>();

            // The icon in the HUD, beside the sit-down icon.
            var hud = s.Player.transform.Find("HudCanvas");
            var iconImage = UIImage("FlashlightIcon", hud, new Vector3(780f, -460f, 0f), new Vector2(80f, 80f), Assets.FlashlightOnSprite);
            s.FlashlightIcon = iconImage.gameObject.AddComponent<FlashlightIcon>();
            s.FlashlightIcon.FlashlightToggleController = s.Flashlight;
            s.FlashlightIcon.Icon = iconImage;
            s.FlashlightIcon.OnSprite = Assets.FlashlightOnSprite;
            s.FlashlightIcon.OffSprite = Assets.FlashlightOffSprite;

            // The dimming near walls, on the camera.
            s.FlashlightAdjuster = camera.gameObject.AddComponent<PlayerFlashlightAdjuster>();
            s.FlashlightAdjuster.cameraTransform = camera;
            s.FlashlightAdjuster.spotlight = s.Spotlight;
            s.FlashlightAdjuster.defaultIntensity = FlashlightDefaultIntensity;
            s.FlashlightAdjuster.decreasedIntensity = FlashlightDecreasedIntensity;
            s.FlashlightAdjuster.speedOfIntensityChange = FlashlightIntensitySpeed;

            // The floor's own tiling of the shared material.
            s.FloorTiling = GameObject.Find("Floor").AddComponent<IndividualTilingURP>();
            s.FloorTiling.tiling = FloorTilingValue;
        }

        /// <summary>
        /// The third-person light: the cover part's ThirdPersonLightController's point light when
        /// it has one, else a point light of the flashlight's own above the player.
        /// </summary>
        private static Light ThirdPersonLight(GameObject player)
        {
            var controller = player.GetComponentInChildren<ThirdPersonLightController>(true);
            if (controller != null && controller.pointLight != null)
            {
                return controller.pointLight;
            }
            var light = Child("ThirdPersonLight", player.transform, new Vector3(0f, 1.5f, 0f)).AddComponent<Light>();
            light.type = LightType.Point;
            light.intensity = 2f;
            return light;
        }
    }
}
