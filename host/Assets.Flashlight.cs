using LineworkLite.FreeOutline;
using UnityEngine;

namespace Host
{
    /// <summary>The flashlight's assets: the icon's sprites and the outline settings.</summary>
    public static partial class Assets
    {
        public static readonly Sprite FlashlightOnSprite = Art.Sprite("FlashlightOn");
        public static readonly Sprite FlashlightOffSprite = Art.Sprite("FlashlightOff");

        /// <summary>
        /// The Free Outline settings, loaded from Resources under "Free Outline Settings": one
        /// outline for each of the Enemy, Exit and InteractObj rendering layers.
        /// </summary>
        public static readonly FreeOutlineSettings OutlineSettings = MakeOutlineSettings();

        private static FreeOutlineSettings MakeOutlineSettings()
        {
            Level.DeclareRenderingLayers();
            var settings = ScriptableObject.CreateInstance<FreeOutlineSettings>();
            settings.name = "Free Outline Settings";
            // The outlines are part of the asset: they live on a prefab object, kept across loads.
            var holder = new GameObject("Free Outline Settings Outlines");
            Engine.MarkPrefab(holder);
            foreach (var layer in new[] { "Enemy", "Exit", "InteractObj" })
            {
                var outline = Level.Child(layer + " Outline", holder.transform, Vector3.zero).AddComponent<Outline>();
                outline.RenderingLayer = RenderingLayerMask.GetMask(layer);
                outline.color = Color.yellow;
                settings.outlines.Add(outline);
            }
            Engine.AddResource(settings);
            return settings;
        }
    }
}
