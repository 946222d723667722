/*
 * Drives the rat on a fresh seed-1 level and checks its state machine, animator, NavMesh agent and
 * zone. It either moves the player into the rat's detector or fires triggers on a bare machine.
 * Recorded hooks OnStateChanged so each transition is logged with time, source, destination and
 * the rat's position. Most tests read order and timing from that log after running.
 * WalkIntoTheDetector steers the player toward the moving rat, and MachineAroundThePlayer builds a
 * rat with no level behind it so single triggers can be tried.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Issue 7: the rat wanders in its zone, flees the player, calms down.</summary>
    public class RatTests
    {
        /// <summary>From the start, turned to the rat's zone and walking 8 s toward it.</summary>
        private static readonly string[] WalkToTheRat =
        {
            "axis Mouse X -67.5", "wait 0.02", "axis Mouse X 0", "axis Vertical 1", "wait 8", "axis Vertical 0"
        };

        /// <summary>A fresh level (seed 1) whose rat transitions (time, source, destination, place) are recorded.</summary>
        private static Play Recorded(out List<(float time, RatState from, RatState to, Vector3 at)> log)
        {
            var play = new Play();
            var rat = play.Scene.Rat.transform;
            var list = new List<(float, RatState, RatState, Vector3)>();
            // The listener captures the list and the rat's transform, so entries keep arriving
            // after this returns, and the log is complete only after the Run calls that follow.
            play.Scene.RatMachine.OnStateChanged.AddListener(t => list.Add((Time.time, t.Source, t.Destination, rat.position)));
            log = list;
            return play;
        }

        /// <summary>
        /// Distance in the x–z plane only, so heights do not count: (0, 5, 0) and (3, 0, 4) are 5
        /// apart.
        /// </summary>
        private static float Flat(Vector3 a, Vector3 b) => Vector2.Distance(new Vector2(a.x, a.z), new Vector2(b.x, b.z));

        [Fact]
        public void InItsZoneTheRatLooksAroundOrWalksAndItsAnimatorFollows()
        {
            var play = Recorded(out var log);
            var s = play.Scene;
            bool walked = false, looked = false;
            // Polls every 0.1 s for up to 30 s and stops once both a walk and a look-around have
            // been seen. At every poll the animator's RatState integer must equal the machine's
            // state, and the rat must be inside its zone.
            for (var i = 0; i < 300 && !(walked && looked); i++)
            {
                play.Run("wait 0.1");
                var state = s.RatMachine.GetState();
                Assert.Equal((int)state, s.RatAnimator.GetInteger("RatState"));
                Assert.True(s.RatZone.IsPositionInBoundsIgnoreHeight(s.Rat.transform.position));
                // A walk counts only with SpeedMagnitude at 1, and a look-around only with it at
                // exactly 0.
                walked |= state == RatState.Going && Mathf.Abs(s.RatAnimator.GetFloat("SpeedMagnitude") - 1f) < 0.01f;
                looked |= state == RatState.LooksAround && s.RatAnimator.GetFloat("SpeedMagnitude") == 0f;
            }
            Assert.True(walked && looked);

            // A look-around lasts 1.5 s; a walk ends in Still on arrival.
            play.Run("wait 8");
            var look = log.FindIndex(e => e.to == RatState.LooksAround);
            Assert.Equal(RatState.Still, log[look + 1].to);
            // The 1.49–1.53 range allows the transition to land a frame or so after 1.5 s.
            Assert.InRange(log[look + 1].time - log[look].time, 1.49f, 1.53f);
            var walk = log.FindIndex(e => e.to == RatState.Going);
            Assert.Equal(RatState.Still, log[walk + 1].to);
        }

        [Fact]
        public void ThePlayerInItsDetectorMakesItRunAwayAtSpeedSixAndSlideAlongTheEdge()
        {
            var play = Recorded(out var log);
            var s = play.Scene;
            var stateAtEntry = RatState.Still;
            var entered = -1f;
            // Only the first entry is kept, with -1 in entered as the not-yet marker, together
            // with the state the rat was in at that moment.
            s.RatDetector.onPlayerEntered.AddListener(_ =>
            {
                if (entered < 0f)
                {
                    entered = Time.time;
                    stateAtEntry = s.RatMachine.GetState();
                }
            });
            play.Run(WalkToTheRat);

            // Single demands exactly one switch into flight during the whole walk.
            var flee = log.Single(e => e.to == RatState.RunningFromPlayer);
            Assert.NotEqual(RatState.LooksAround, flee.from);
            if (stateAtEntry == RatState.LooksAround)
            {
                // It finished the look-around first.
                var lookEnd = log.Last(e => e.from == RatState.LooksAround && e.time <= flee.time);
                Assert.True(lookEnd.time >= entered && flee.time >= lookEnd.time);
            }
            Assert.True(s.RatEscape.enabled);
            Assert.Same(s.Player, s.RatEscape.player);
            Assert.Equal(6f, s.RatAgent.speed);

            play.Run("wait 1");
            // A second of running at 6 carries it beyond the detector radius, so the detector no
            // longer holds the player.
            Assert.True(Flat(s.Rat.transform.position, s.Player.transform.position) > Level.RatDetectorRadius);
            Assert.False(s.RatDetector.IsPlayerInside);
            Assert.Equal(6f, s.RatAnimator.GetFloat("SpeedMagnitude"), 3);
            // The way on from the player is off its area: it runs along an edge (x or z only).
            var v = s.RatAgent.velocity;
            Assert.Equal(6f, v.magnitude, 3);
            Assert.True(Mathf.Abs(v.x) < 0.01f || Mathf.Abs(v.z) < 0.01f);
            var p = s.Rat.transform.position;
            Assert.True(Level.RatArea.min.x <= p.x && p.x <= Level.RatArea.max.x && Level.RatArea.min.z <= p.z && p.z <= Level.RatArea.max.z);
        }

        [Fact]
        public void ASlowerRatIsNotTakenForStuckWhileItRunsAndIsLedOutOfACornerItIsStuckIn()
        {
            var play = new Play();
            var s = play.Scene;
            // At 4 it runs 0.08 a frame, as the default 6 does above 75 fps.
            s.RatEscape.speed = 4f;
            play.Run(WalkToTheRat);
            // Half a second into its flight and for the next, it slides along the edges with no random turn.
            for (var i = 0; i < 9; i++)
            {
                play.Run("wait 0.1");
                var v = s.RatAgent.velocity;
                Assert.True(Mathf.Abs(v.x) < 0.01f || Mathf.Abs(v.z) < 0.01f);
            }

            // Then it is caught in a corner; a second there sends it to a random point out of it.
            play.Run("wait 0.5");
            var corner = s.Rat.transform.position;
            var farthest = 0f;
            // Twenty polls over 2 s keep the largest flat distance from the corner, and more than
            // 2 units means it was sent away rather than shuffling in place.
            for (var i = 0; i < 20; i++)
            {
                play.Run("wait 0.1");
                farthest = Mathf.Max(farthest, Flat(s.Rat.transform.position, corner));
            }
            Assert.True(farthest > 2f);
        }

        /// <summary>Walks toward the rat, turning to it each 0.1 s, until in its detector; returns the seconds walked.</summary>
        private static float WalkIntoTheDetector(Play play)
        {
            var walked = 0f;
            var player = play.Scene.Player.transform;
            play.Run("axis Vertical 1");
            // Stops when the detector holds the player or after 15 s of walking (150 steps), so a
            // rat out of reach cannot keep the loop going.
            while (!play.Scene.RatDetector.IsPlayerInside && walked < 15f)
            {
                var to = play.Scene.Rat.transform.position - player.position;
                // The yaw toward the rat is atan2(x, z) in degrees, and DeltaAngle gives the
                // shortest signed turn: from 350 to 10 it is 20. Halving it matches the two
                // degrees per axis unit that a 0.02 s turn gives in the movement tests.
                var turn = Mathf.DeltaAngle(player.eulerAngles.y, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg) / 2f;
                // Each step is 0.1 s: the turn held for one 0.02 s frame, then 0.08 s of walking.
                play.Run("axis Mouse X " + turn.ToString(System.Globalization.CultureInfo.InvariantCulture), "wait 0.02", "axis Mouse X 0", "wait 0.08");
                walked += 0.1f;
            }
            play.Run("axis Vertical 0");
            return walked;
        }

        [Fact]
        public void TenSecondsAfterThePlayerLastLeftItCalmsDownAndWalksBackToItsZone()
        {
            var play = Recorded(out var log);
            var s = play.Scene;
            var exits = new List<float>();
            s.RatDetector.onPlayerExited.AddListener(() => exits.Add(Time.time));
            WalkIntoTheDetector(play);
            // Once it has fled, back into its detector, then away from its zone.
            play.Run("wait 2.5");
            WalkIntoTheDetector(play);
            var player = s.Player.transform;
            // Turns to yaw 45 and walks 4 s away, then waits 12 s, longer than the 10 s calm-down
            // delay.
            play.Run("axis Mouse X " + (Mathf.DeltaAngle(player.eulerAngles.y, 45f) / 2f).ToString(System.Globalization.CultureInfo.InvariantCulture),
                "wait 0.02", "axis Mouse X 0", "axis Vertical 1", "wait 4", "axis Vertical 0", "wait 12");

            var calm = log.FindIndex(e => e.from == RatState.RunningFromPlayer);
            Assert.True(exits.Count >= 2);
            // Calming more than 10.5 s after the first exit, yet 10 s after the last, shows that
            // each exit restarts the delay.
            Assert.True(log[calm].time > exits[0] + 10.5f);
            Assert.InRange(log[calm].time - exits.Last(), 9.95f, 10.05f);
            Assert.Equal(RatState.Still, log[calm].to);
            Assert.False(s.RatEscape.enabled);
            Assert.Null(s.RatEscape.player);

            // Out of its zone, it walks at speed 1 to the zone's centre, then wanders again.
            Assert.False(s.RatZone.IsPositionInBoundsIgnoreHeight(log[calm].at));
            Assert.Equal(RatState.Going, log[calm + 1].to);
            Assert.Equal(1f, s.RatAgent.speed);
            play.Run("wait 12");
            var back = log[calm + 2];
            Assert.Equal(RatState.Still, back.to);
            Assert.True(Flat(back.at, s.RatZone.Center) <= 0.2f);
            Assert.Contains(log.Skip(calm + 3), e => e.to == RatState.LooksAround || e.to == RatState.Going);
        }

        [Fact]
        public void CalmingDownInsideAZoneThatHoldsItsFlightLeavesTheFlightThere()
        {
            var play = Recorded(out var log);
            var s = play.Scene;
            // Widening the zone to 30 by 30 makes the spot where the rat calms down fall inside
            // it.
            Level.Set(s.RatZone, "boundsSize", new Vector3(30f, 1f, 30f));
            WalkIntoTheDetector(play);
            play.Run("wait 2.5", "axis Mouse X 90", "wait 0.02", "axis Mouse X 0", "axis Vertical 1", "wait 3", "axis Vertical 0", "wait 12");

            var calm = log.FindIndex(e => e.from == RatState.RunningFromPlayer);
            Assert.True(calm >= 0);
            Assert.Equal(RatState.Still, log[calm].to);
            Assert.True(s.RatZone.IsPositionInBoundsIgnoreHeight(log[calm].at));
            // Inside its zone it skips the walk back and goes straight on wandering.
            Assert.Contains(log.Skip(calm + 1), e => e.to == RatState.LooksAround || e.to == RatState.Going);
        }

        [Fact]
        public void TheZoneHoldsItsBordersWhateverTheHeight()
        {
            var zone = new Play().Scene.RatZone;
            // Points at x -14.5 and z -19.5 are inside even at height 40, while moving 0.1 further
            // to x -14.4 or z -19.6 is outside.
            Assert.True(zone.IsPositionInBoundsIgnoreHeight(new Vector3(-14.5f, 40f, -19.5f)));
            Assert.False(zone.IsPositionInBoundsIgnoreHeight(new Vector3(-14.4f, 0f, -17f)));
            Assert.False(zone.IsPositionInBoundsIgnoreHeight(new Vector3(-17f, 0f, -19.6f)));
        }

        /// <summary>A bare rat machine around the player at the start, its detector holding the player.</summary>
        private static RatStateMachineControllable MachineAroundThePlayer(Play play)
        {
            var rat = new GameObject("BareRat");
            rat.transform.position = Level.PlayerStart;
            // The trigger sphere lets the detector notice the player standing at the same point.
            rat.AddComponent<SphereCollider>().isTrigger = true;
            var machine = rat.AddComponent<RatStateMachineControllable>();
            play.Run("wait 0.02");
            Assert.True(rat.GetComponent<RatPlayerDetector>().IsPlayerInside);
            return machine;
        }

        [Fact]
        public void ALookAroundRefusesPlayerFoundUntilItIsFinished()
        {
            var machine = MachineAroundThePlayer(new Play());
            // FireIfCan returns whether the machine accepted the trigger: PlayerFound is refused
            // during a look-around and accepted once it is finished.
            Assert.True(machine.FireIfCan(RatTriggers.StartLooksAround));
            Assert.False(machine.FireIfCan(RatTriggers.PlayerFound));
            Assert.Equal(RatState.LooksAround, machine.GetState());
            Assert.True(machine.FireIfCan(RatTriggers.FinishLooksAround));
            Assert.True(machine.FireIfCan(RatTriggers.PlayerFound));
            Assert.Equal(RatState.RunningFromPlayer, machine.GetState());
        }

        [Fact]
        public void CalmDownIsRefusedWhileThePlayerIsInside()
        {
            var play = new Play();
            var machine = MachineAroundThePlayer(play);
            machine.FireIfCan(RatTriggers.PlayerFound);
            Assert.False(machine.FireIfCan(RatTriggers.CalmDown));
            Assert.Equal(RatState.RunningFromPlayer, machine.GetState());

            // Backing away for 1 s and one more frame takes the player out of the sphere, after
            // which CalmDown is accepted at once.
            play.Run("axis Vertical -1", "wait 1", "axis Vertical 0", "wait 0.02");
            Assert.True(machine.FireIfCan(RatTriggers.CalmDown));
            Assert.Equal(RatState.Still, machine.GetState());
        }
    }
}
