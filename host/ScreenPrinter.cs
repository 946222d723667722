/*
 * Writes one snapshot of the running scene to a text writer, one line per item: the tagged
 * player's position and facing, every visible UI graphic and TextMeshPro text, each active light,
 * the outlines, and each animator with its parameters. Vectors and floats go through the invariant
 * culture with two decimals, so "1.50" prints the same on any locale.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>Prints what the screen shows, for the `screen` command: the player, the UI, 3D texts,
    /// lights, outlines and animated objects.</summary>
    public static class ScreenPrinter
    {
        public static void Print(TextWriter output)
        {
            var player = GameObject.FindGameObjectWithTag("Player");
            // With no object tagged Player the player line is skipped, but the rest is still
            // printed.
            if (player != null)
            {
                var camera = Camera.main;
                // Facing is the main camera's forward when there is one, otherwise the player
                // body's own forward.
                var facing = camera != null ? camera.transform.forward : player.transform.forward;
                output.WriteLine($"player at {Format(player.transform.position)} facing {Format(facing)}");
            }
            foreach (var graphic in UnityEngine.UI.Graphic.AllVisible)
            {
                output.WriteLine(graphic.Describe());
            }
            foreach (var text in TMPro.TextMeshPro.AllVisible)
            {
                output.WriteLine(text.Describe());
            }
            // Inactive objects are searched too and then dropped unless active in the hierarchy,
            // so a light whose component is disabled still prints, with enabled False.
            foreach (var light in Object.FindObjectsOfType<Light>(true).Where(l => l.gameObject.activeInHierarchy))
            {
                output.WriteLine(string.Format(CultureInfo.InvariantCulture, "light \"{0}\" enabled {1} intensity {2:F2}", light.gameObject.name, light.enabled, light.intensity));
            }
            // The outlines on the scene's objects, then those that the outline settings asset draws.
            foreach (var outline in Object.FindObjectsOfType<Outline>(true).Where(o => o.gameObject.activeInHierarchy).Concat(Assets.OutlineSettings.outlines))
            {
                output.WriteLine($"outline \"{outline.gameObject.name}\" enabled {outline.enabled} color {outline.color}");
            }
            // No includeInactive flag here, unlike the lights and outlines.
            foreach (var animator in Object.FindObjectsOfType<Animator>())
            {
                var parameters = string.Join(", ", animator.Parameters.Select(p => $"{p.Key}={FormatValue(p.Value)}"));
                output.WriteLine($"animated \"{animator.gameObject.name}\" at {Format(animator.transform.position)}: {parameters}");
            }
        }

        private static string Format(Vector3 v) =>
            string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", v.x, v.y, v.z);

        /// <summary>
        /// Floats get two decimals; other values use ToString, and a null value becomes null, which
        /// interpolation prints as empty.
        /// </summary>
        private static string FormatValue(object value) =>
            value is float f ? f.ToString("F2", CultureInfo.InvariantCulture) : value?.ToString();
    }
}
