/*
 * Checks the flashlight toggle, the outline colour fade it starts, spotlight dimming close to
 * surfaces, per-renderer tiling and the `TextToMesh` parser. Outline colours are read from the
 * shared `Assets.OutlineSettings` list, so a test that adds to it removes the entry in `finally`.
 * The fade timings all fit a 3 s wait after a toggle followed by a linear change of about 0.1 a
 * second. For example, the red channel is 0.5 at 8 s and 0.3 at 6 s, and after a reverse toggle it
 * falls from 0.3 to 0.2 in one second.
 */
using System.Linq;
using Host;
using PlayerScripts.FlashlightAndSense;
using UnityEngine;
using Welveren.MeshDemolisher;
using Xunit;

namespace Game.Tests
{
    /// <summary>Issue 9: the flashlight, the outline fade, the dimming, the tiling and the text-to-mesh tool.</summary>
    public class FlashlightTests
    {
        /// <summary>
        /// Current colour of each outline in the settings list, in list order.
        /// </summary>
        private static Color[] OutlineColors() => Assets.OutlineSettings.outlines.Select(o => o.color).ToArray();

        private static void AssertOutlines(params Color[] expected) => Assert.Equal(expected, OutlineColors());

        [Fact]
        public void ToggleSwitchesBothLightsAndTheIconOffThenOn()
        {
            var play = new Play();
            var off = play.Run("press ToggleFlashlight", "screen");
            // Both lights switch together and the icon follows. The flashlight's intensity stays
            // at 2 whether on or off.
            Assert.Contains("light \"Flashlight\" enabled False intensity 2.00", off);
            Assert.Contains("light \"ThirdPersonLight\" enabled False", off);
            Assert.Contains("\"FlashlightIcon\" sprite FlashlightOff", off);

            var on = play.Run("press ToggleFlashlight", "screen");
            Assert.Contains("light \"Flashlight\" enabled True intensity 2.00", on);
            Assert.Contains("light \"ThirdPersonLight\" enabled True", on);
            Assert.Contains("\"FlashlightIcon\" sprite FlashlightOn", on);
        }

        [Fact]
        public void OutlinesStartBlackAndFadeToTheirLayersColoursAfterTheWait()
        {
            var play = new Play();
            play.Run("wait 0.1");
            // At start every outline is black, before any toggle.
            AssertOutlines(Color.black, Color.black, Color.black);

            play.Run("press ToggleFlashlight", "wait 2.9");
            // At 2.9 s after the toggle the wait is not over, so nothing has faded yet.
            AssertOutlines(Color.black, Color.black, Color.black);

            play.Run("wait 5.1");
            // At 8 s, five seconds into the fade, red is about half way.
            Assert.InRange(OutlineColors()[0].r, 0.45f, 0.55f);

            var shown = play.Run("wait 5.1", "screen");
            Assert.Contains("Фиксация: Видимо", shown);
            Assert.Contains($"outline \"Enemy Outline\" enabled True color {Color.red}", shown);
            // At 13.1 s the fade is complete, and the screen shows the enemy outline enabled in
            // red.
            AssertOutlines(Color.red, Color.green, Color.white);
        }

        [Fact]
        public void AnOutlineOnAnotherLayerKeepsItsOwnColourAndTheOthersStillFade()
        {
            var play = new Play();
            var extra = new GameObject("Other Outline").AddComponent<Outline>();
            var own = new Color(0f, 0f, 1f, 1f);
            extra.color = own;
            Assets.OutlineSettings.outlines.Add(extra);
            try
            {
                // The extra outline must not make startup print an exception. It is blackened with
                // the rest at start.
                Assert.DoesNotContain("Exception", play.Run("wait 0.1"));
                Assert.Equal(Color.black, extra.color);
                play.Run("press ToggleFlashlight", "wait 13.5");
                // After 13.5 s the three scene outlines reach their layer colours, while the extra
                // one gets back its own blue rather than a layer colour.
                Assert.Equal(new[] { Color.red, Color.green, Color.white, own }, OutlineColors());
            }
            finally
            {
                // The settings asset is shared, so the extra outline is taken out even when an
                // assertion fails.
                Assets.OutlineSettings.outlines.Remove(extra);
            }
        }

        [Fact]
        public void SpotlightDimsNearTheFloorAndBrightensWhenTheWayIsClear()
        {
            var play = new Play();
            var spotlight = play.Scene.Spotlight;
            // Crouched and looking straight down, the floor is within 1.3 units of the camera.
            play.Run("press Crouch", "wait 2.6", "axis Mouse Y -100", "wait 0.02", "axis Mouse Y 0", "wait 0.5");
            // Half a second after looking down, the spotlight intensity is part way down, between
            // 1.45 and 1.55.
            Assert.InRange(spotlight.intensity, 1.45f, 1.55f);

            play.Run("wait 1.5");
            Assert.Equal(Level.FlashlightDecreasedIntensity, spotlight.intensity);

            play.Run("axis Mouse Y 100", "wait 0.02", "axis Mouse Y 0", "wait 0.5");
            // Looking back up, it climbs and is between 0.95 and 1.05 after half a second,
            // reaching the default after 2 s.
            Assert.InRange(spotlight.intensity, 0.95f, 1.05f);
            play.Run("wait 1.5");
            Assert.Equal(Level.FlashlightDefaultIntensity, spotlight.intensity);
        }

        [Fact]
        public void TilingGoesIntoTheRendererBlockKeepingItsOtherValues()
        {
            var play = new Play();
            play.Run("wait 0.1");
            var floorBlock = new MaterialPropertyBlock();
            play.Scene.FloorTiling.GetComponent<Renderer>().GetPropertyBlock(floorBlock);
            // In `_BaseMap_ST`, x and y hold the tiling and z and w the offset, so the floor is
            // tiled 30 by 30 with no offset.
            Assert.Equal(new Vector4(30f, 30f, 0f, 0f), floorBlock.GetVector("_BaseMap_ST"));

            var cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            var block = new MaterialPropertyBlock();
            // A value set beforehand in the cube's block must survive the tiling component writing
            // its own vector.
            block.SetFloat("_Smoothness", 0.25f);
            cube.GetComponent<Renderer>().SetPropertyBlock(block);
            var tiling = cube.AddComponent<IndividualTilingURP>();
            tiling.tiling = new Vector2(2f, 3f);
            tiling.offset = new Vector2(0.5f, 0f);
            // A tiling component on an object with no renderer must not stop the frame from
            // running.
            new GameObject("Bare").AddComponent<IndividualTilingURP>();
            play.Run("wait 0.02");

            cube.GetComponent<Renderer>().GetPropertyBlock(block);
            // Tiling (2, 3) and offset (0.5, 0) land as (2, 3, 0.5, 0), and the smoothness of 0.25
            // is kept.
            Assert.Equal(new Vector4(2f, 3f, 0.5f, 0f), block.GetVector("_BaseMap_ST"));
            Assert.Equal(0.25f, block.GetFloat("_Smoothness"));
        }

        [Fact]
        public void TextToMeshBuildsTheMeshOnItsOutputFilter()
        {
            var tool = new GameObject("TextToMesh").AddComponent<TextToMesh>();
            var output = tool.gameObject.AddComponent<MeshFilter>();
            // `Level.Set` assigns the named field. The text gives a vertex count, a triangle
            // count, one line of coordinates, then a line of triangle data.
            Level.Set(tool, "inputMeshFile", new TextAsset("4\n2\n0 0 0 1 0 0 0 1 0 0 0 1\n9 0 1 2 9 0 2 3"));
            Level.Set(tool, "outputMeshFilter", output);

            tool.ToMesh();

            Assert.Equal(new[] { Vector3.zero, Vector3.right, Vector3.up, Vector3.forward }, output.sharedMesh.vertices);
            // The four vertices come out in file order, and the two triangles are 0,1,2 and 0,2,3.
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, output.sharedMesh.triangles);

            // Dot decimals read the same where the culture writes a comma.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            try
            {
                // German formatting writes decimals with a comma, so "0.5" and "1.25" would
                // misread if parsing followed the current culture.
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                Level.Set(tool, "inputMeshFile", new TextAsset("3\n1\n0.5 0 0 1 0 0 0 1.25 0\n9 0 1 2"));
                tool.ToMesh();
            }
            finally
            {
                // The culture is restored in `finally`, since it is process-wide state shared with
                // later tests.
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
            Assert.Equal(new[] { new Vector3(0.5f, 0f, 0f), Vector3.right, new Vector3(0f, 1.25f, 0f) }, output.sharedMesh.vertices);
        }

        [Fact]
        public void ASecondToggleWithinTheWaitCancelsTheFade()
        {
            var play = new Play();
            // A second toggle 1 s into the 3 s wait prints the cancel line. The start line never
            // appears in the 14 s after, and every outline stays black.
            var printed = play.Run("wait 0.1", "press ToggleFlashlight", "wait 1", "press ToggleFlashlight", "wait 14");
            Assert.Contains("Задержка отменена", printed);
            Assert.DoesNotContain("Старт анимации", printed);
            AssertOutlines(Color.black, Color.black, Color.black);
        }

        [Fact]
        public void AToggleDuringTheFadeTurnsItBackFromWhereItIs()
        {
            var play = new Play();
            // Six seconds after the toggle, three seconds into the fade, red is about 0.3.
            play.Run("wait 0.1", "press ToggleFlashlight", "wait 3", "wait 3");
            Assert.InRange(OutlineColors()[0].r, 0.25f, 0.35f);

            play.Run("press ToggleFlashlight");
            // The reverse toggle does not jump: red is still 0.3, then 0.2 a second later.
            Assert.InRange(OutlineColors()[0].r, 0.25f, 0.35f);
            play.Run("wait 1");
            Assert.InRange(OutlineColors()[0].r, 0.15f, 0.25f);

            // 2.5 s more takes it back to black, and the hidden state is logged.
            Assert.Contains("Фиксация: Скрыто", play.Run("wait 2.5"));
            AssertOutlines(Color.black, Color.black, Color.black);
        }

        [Fact]
        public void AMissingSettingsAssetLogsItsErrorAndLeavesTheOutlinesAlone()
        {
            var play = new Play();
            play.Run("wait 0.1");
            var lights = new GameObject("OtherFlashlight");
            var toggle = lights.AddComponent<FlashlightToggleController>();
            toggle.spotlight = lights.AddComponent<Light>();
            toggle.thirdPersonLight = toggle.spotlight;
            // A second controller pair, whose fade component is pointed at a resource path that
            // does not exist.
            Level.Set(lights.AddComponent<OutlineFadeController>(), "SettingsResourcePath", "Missing Settings");

            // The error naming that path is printed on the first frame.
            Assert.Contains("[OutlineFade] ❌ Не найден Missing Settings в Resources", play.Run("wait 0.02"));
            toggle.OnToggleFlashlight();
            play.Run("wait 14");
            // Toggling the second controller and waiting 14 s leaves the scene's outlines black.
            AssertOutlines(Color.black, Color.black, Color.black);
        }
    }
}
