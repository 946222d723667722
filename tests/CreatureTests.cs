using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class CreatureTests
    {
        private readonly ITestOutputHelper log;
        public CreatureTests(ITestOutputHelper log) { this.log = log; }

        private void Trace(Play play, float from, float seconds, float step)
        {
            for (float t = 0; t < seconds; t += step)
            {
                var o = play.Run("wait " + step.ToString(System.Globalization.CultureInfo.InvariantCulture));
                var c = Level.Current;
                log.WriteLine($"{from + t + step:F2} {c.CreatureExecutor.GetState()} {c.CreatureBody.GetState()} {c.Creature.transform.position} yaw {c.Creature.transform.eulerAngles.y:F1} vis {c.CreatureEyes.IsPlayerCurrentlyVisible} light {c.CreatureEyeLight.intensity:F2} p {c.Player.transform.position} {string.Join("|", o.Split('\n').Where(l => !l.Contains("Footstep") && l.Trim().Length > 0))}");
            }
        }

        [Fact]
        public void ProbeHearing()
        {
            var play = new Play();
            play.Run("press Crouch", "wait 2.6", "axis Vertical 1", "axis Horizontal 1", "wait 4", "axis Vertical 0", "axis Horizontal 0", "press Crouch", "wait 3",
                "axis Vertical -1", "axis Horizontal -1");
            Trace(play, 9.6f, 4, 0.2f);
            play.Run("axis Vertical 0", "axis Horizontal 0");
            Trace(play, 13.6f, 30, 0.5f);
        }
    }
}
