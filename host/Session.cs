/*
 * Drives a headless level from text commands. The constructor sends engine output to the given
 * writer, resets input, registers the level's build method under its scene name and loads it.
 * Execute splits one line into a verb and its argument, changes the simulated input or sends an
 * action, then advances the engine in fixed 0.02-second frames. Game time moves only inside
 * commands that step frames. Run and the Main loop both stop at the first line that returns false.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Does the engine's part: loads the level and turns each typed command into input and frames.
    /// </summary>
    public class Session
    {
        /// <summary>The length of one frame, in seconds.</summary>
        public const float FrameStep = 0.02f;

        private readonly TextWriter output;

        /// <summary>Loads the level, printing to the given output.</summary>
        public Session(TextWriter output)
        {
            this.output = output;
            Engine.Output = output;
            // Reset before the scene loads, so the level's first frames start from cleared input.
            UnityEngine.Input.ResetAll();
            Engine.RegisterScene(Level.SceneName, Level.Build);
            Engine.LoadScene(Level.SceneName);
        }

        /// <summary>Runs one typed line of commands; false at quit.</summary>
        public bool Execute(string line)
        {
            var text = line.Trim();
            // Blank lines and lines starting with '#' do nothing and keep the session going.
            if (text.Length == 0 || text.StartsWith("#"))
            {
                return true;
            }
            // Each part is trimmed by the recursive call, so "press E; wait 1; quit" runs three
            // commands, and a quit in any part skips the parts after it.
            if (text.Contains(';'))
            {
                // Several commands on one line, separated by ';', run in turn.
                foreach (var part in text.Split(';'))
                {
                    if (!Execute(part))
                    {
                        return false;
                    }
                }
                return true;
            }
            // The verb is everything before the first space and is case-sensitive: "axis Mouse
            // ScrollWheel 1" gives verb "axis" and rest "Mouse ScrollWheel 1".
            var space = text.IndexOf(' ');
            var verb = space < 0 ? text : text.Substring(0, space);
            var rest = space < 0 ? "" : text.Substring(space + 1).Trim();
            switch (verb)
            {
                case "press":
                    UnityEngine.Input.PressButton(rest, false);
                    Engine.SendAction(rest, true);
                    Frames(1);
                    break;
                case "hold":
                    UnityEngine.Input.PressButton(rest, true);
                    Engine.SendAction(rest, true);
                    Frames(1);
                    break;
                // Unlike press and hold, release sends no action, only the input change.
                case "release":
                    UnityEngine.Input.ReleaseButton(rest);
                    Frames(1);
                    break;
                case "axis":
                    SetAxis(rest);
                    break;
                case "mouse":
                    // Expects "x y"; repeated spaces are ignored, and fewer than two numbers
                    // throws.
                    var xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    UnityEngine.Input.SetMousePosition(new Vector2(Number(xy[0]), Number(xy[1])));
                    Frames(1);
                    break;
                case "down":
                    UnityEngine.Input.SetMouseButton(MouseButton(rest), true);
                    Frames(1);
                    break;
                case "up":
                    UnityEngine.Input.SetMouseButton(MouseButton(rest), false);
                    Frames(1);
                    break;
                // Two frames: one with the button down, one with it up.
                case "click":
                    UnityEngine.Input.SetMouseButton(MouseButton(rest), true);
                    Frames(1);
                    UnityEngine.Input.SetMouseButton(MouseButton(rest), false);
                    Frames(1);
                    break;
                case "wait":
                    // Seconds become frames: "wait 1" gives 1 / 0.02 = 50 frames, and "wait 0.001"
                    // rounds to 0 and is raised to 1.
                    Frames(Math.Max(1, (int)Math.Round(Number(rest) / FrameStep)));
                    break;
                case "screen":
                    ScreenPrinter.Print(output);
                    break;
                case "quit":
                    return false;
                default:
                    // Unknown verbs are reported and the session continues.
                    output.WriteLine($"unknown command: {text}");
                    break;
            }
            return true;
        }

        /// <summary>Runs each command in turn.</summary>
        public void Run(params string[] lines)
        {
            foreach (var line in lines)
            {
                if (!Execute(line))
                {
                    return;
                }
            }
        }

        private static void SetAxis(string rest)
        {
            // The name is everything before the last space, so "Mouse ScrollWheel 1" keeps its
            // two-word name. This command runs no frame of its own.
            var cut = rest.LastIndexOf(' ');
            var name = rest.Substring(0, cut).Trim();
            var value = Number(rest.Substring(cut + 1));
            UnityEngine.Input.SetAxis(name, value);
            // The move action carries both axes' current values, so setting Horizontal keeps the
            // last Vertical.
            if (name == "Horizontal" || name == "Vertical")
            {
                Engine.SendAction("MoveCharacter", new Vector2(UnityEngine.Input.GetAxis("Horizontal"), UnityEngine.Input.GetAxis("Vertical")));
            }
            else if (name == "Mouse ScrollWheel")
            {
                Engine.SendAction("ScrollSlots", value);
            }
        }

        /// <summary>
        /// Any other name throws an ArgumentException, which Execute does not catch.
        /// </summary>
        private static int MouseButton(string name) => name switch
        {
            "left" => 0,
            "right" => 1,
            "middle" => 2,
            _ => throw new ArgumentException($"unknown mouse button {name}")
        };

        /// <summary>
        /// Invariant culture, so "0.5" parses with a dot on every locale; other text throws.
        /// </summary>
        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        private static void Frames(int count)
        {
            for (var i = 0; i < count; i++)
            {
                Engine.Step(FrameStep);
            }
        }
    }
}
