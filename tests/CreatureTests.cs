/*
 * Drives a `Play` harness with scripted commands ("wait", "axis", "press", "screen") and checks
 * the creature through the scene's executor, animator, navigation agent, hearing, eyes, eye light
 * and stun components. `Play.Run` returns the text printed during its commands, and the tests
 * search that text for log, audio and screen lines; `Printed` captures the same output around a
 * direct call. Each test builds its own `Play`, and the static command arrays are only read. The
 * first six tests follow whole scenarios over simulated seconds. The rest call `Push`, `Pop`,
 * `TriggerAlert` and `TryStun` directly to pin single rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AiSoundDetect;
using CommonAbstractions;
using EnemyScripts.Visionary.Actions;
using EnemyScripts.Visionary.Actions.Contexts;
using EnemyScripts.Visionary.Stun;
using Host;
using UnityEngine;
using Xunit;
using static EnemyScripts.Visionary.Actions.VisionaryActionExecutor;

namespace Game.Tests
{
    /// <summary>Issue 6: the creature's patrol, hearing, sight, alert, chase, the catch and the stun.</summary>
    public class CreatureTests
    {
        // Walking diagonally from the start towards the creature at (16, 16): heard 13 away.
        private static readonly string[] Approach = { "axis Vertical 1", "axis Horizontal 1", "wait 3", "axis Vertical 0", "axis Horizontal 0" };
        /// <summary>
        /// Reverses both axes of `Approach` and holds them for 4 s rather than 3, so the player
        /// walks back the same diagonal and a little further.
        /// </summary>
        private static readonly string[] Retreat = { "axis Vertical -1", "axis Horizontal -1", "wait 4", "axis Vertical 0", "axis Horizontal 0" };

        [Fact]
        public void PatrolWalksThePointsInOrderWaitingFiveSecondsAndLoops()
        {
            var play = new Play();
            var s = play.Scene;
            // Up to 4.9 s the creature must still stand exactly on its start point, which shows
            // the first 5 s wait.
            play.Run("wait 4.9");
            Assert.Equal(Level.CreatureStart, s.Creature.transform.position);
            // Two more seconds (6.9 s in all) puts it under way: animator State 2, speed magnitude
            // 1 to two decimals, and x already between 17.7 and 18.1.
            play.Run("wait 2");
            Assert.Equal(2, s.CreatureAnimator.GetInteger("State"));
            Assert.Equal(1f, s.CreatureAnimator.GetFloat("SpeedMagnitude"), 2);
            Assert.InRange(s.Creature.transform.position.x, 17.7f, 18.1f);
            // Points 1, 2 and then 0 again show the loop. The first leg gets 4 s because the
            // creature is already walking. Later legs get 10 s, which also covers the 5 s wait at
            // the point before.
            foreach (var point in new[] { 1, 2, 0 })
            {
                play.Run(point == 1 ? "wait 4" : "wait 10");
                // `Flat` drops y, so only horizontal distance to the point is compared, within
                // 0.21. Animator State 0 and speed 0 mark the wait.
                Assert.InRange(Flat(s.PatrolPoints[point].position - s.Creature.transform.position).magnitude, 0f, 0.21f);
                Assert.Equal(0, s.CreatureAnimator.GetInteger("State"));
                Assert.Equal(0f, s.CreatureAnimator.GetFloat("SpeedMagnitude"));
            }
        }

        [Fact]
        public void FootstepsSendItToTheSpotToLookRoundWhileACrawlIsNotHeard()
        {
            var play = new Play();
            var s = play.Scene;
            // Crouching first, then 2.6 s before moving, so the whole 4 s diagonal is a crawl. No
            // "Footstep" line may be printed, and the executor must still report patrol.
            var crawled = play.Run("press Crouch", "wait 2.6", "axis Vertical 1", "axis Horizontal 1", "wait 4", "axis Vertical 0", "axis Horizontal 0");
            Assert.DoesNotContain("Footstep", crawled);
            Assert.Equal(PatrolState, s.CreatureExecutor.GetState());

            // Standing up and walking back: the first footstep, 12 away, is heard.
            play.Run("press Crouch", "wait 3");
            // The push message appears in the output of `Retreat` itself, so the first standing
            // footstep triggers it at once.
            Assert.Contains("Pushed action to check the sound out because Sound", play.Run(Retreat));
            // `PeekContext` returns the top of the executor's stack, here the sound check. Its
            // spot must lie within 0.2 of (9.6, 0, 9.6) horizontally.
            var spot = ((SoundDetectedActionContext)s.CreatureExecutor.PeekContext()).SoundSourcePosition;
            Assert.True(Flat(spot - new Vector3(9.6f, 0f, 9.6f)).magnitude < 0.2f);

            // At the spot it looks round, a quarter turn a second, for 5 s.
            play.Run("wait 8");
            // After 8 s the creature has reached the spot, within 1.25.
            Assert.InRange(Flat(spot - s.Creature.transform.position).magnitude, 0f, 1.25f);
            var yaw = s.Creature.transform.eulerAngles.y;
            play.Run("wait 1");
            // Yaw taken one second apart must differ by 90 degrees when rounded to whole degrees.
            // `DeltaAngle` keeps the wrap at 360 from spoiling the difference.
            Assert.Equal(90f, Mathf.DeltaAngle(yaw, s.Creature.transform.eulerAngles.y), 0);
            Assert.Contains("Action SoundDetectedAction is done. Popping...", play.Run("wait 4"));

            // Back where it left its route, by the second point.
            play.Run("wait 12");
            // After the check pops, the executor is back in patrol and the creature stands within
            // 0.5 of the second point.
            Assert.Equal(PatrolState, s.CreatureExecutor.GetState());
            Assert.InRange(Flat(s.PatrolPoints[1].position - s.Creature.transform.position).magnitude, 0f, 0.5f);
        }

        [Fact]
        public void SeenItAlertsWithLightAndSoundThenChecksWhereThePlayerWasLastSeen()
        {
            var play = new Play();
            var s = play.Scene;
            // `With` appends a 2.5 s wait to `Approach`, enough for the creature to see the player
            // and start the alert.
            var alerted = play.Run(With(Approach, "wait 2.5"));
            Assert.Equal(AlertState, s.CreatureExecutor.GetState());
            Assert.Equal(VisionaryState.AggressiveStanding, s.CreatureBody.GetState());
            // `Assert.Single` over the printed lines shows the alert sound played exactly once.
            Assert.Single(alerted.Split('\n'), l => l == "[audio] Creature plays VisionaryAlert");
            // An intensity strictly between 0.1 and 4.9 means the eye light is caught part way
            // through its change.
            Assert.InRange(s.CreatureEyeLight.intensity, 0.1f, 4.9f);
            var toPlayer = Flat(s.Player.transform.position - s.Creature.transform.position).normalized;
            // A dot product above 0.99 between its forward and the flat direction to the player
            // means it faces the player within about 8 degrees (acos 0.99 ≈ 8.1°).
            Assert.True(Vector3.Dot(s.Creature.transform.forward, toPlayer) > 0.99f);

            // Run off before the 2 s are over: it goes to check the last place it saw the player.
            play.Run("axis Vertical -1", "axis Horizontal -1", "wait 1.9", "axis Vertical 0", "axis Horizontal 0");
            var check = (SoundDetectedActionContext)s.CreatureExecutor.PeekContext();
            // The pushed check carries `AlertCheckAction` as its reason, not `Sound`, so it came
            // from the broken-off alert.
            Assert.Equal(AIHearing.AiHearingReasonType.AlertCheckAction, check.DetectionReason);
            // The spot is 9 to 10 units from the creature, where the player stood rather than
            // where the player ran to.
            Assert.InRange(Flat(check.SoundSourcePosition - s.Creature.transform.position).magnitude, 9f, 10f);
        }

        [Fact]
        public void CaughtInAChaseTheScreamerShowsAndTheSceneReloads()
        {
            var play = new Play();
            var s = play.Scene;
            // A 4.4 s wait after the approach carries the alert on into a chase: animator State 4,
            // agent speed 8.
            play.Run(With(Approach, "wait 4.4"));
            Assert.Equal(ChaseState, s.CreatureExecutor.GetState());
            Assert.Equal(4, s.CreatureAnimator.GetInteger("State"));
            Assert.Equal(8f, s.CreatureAgent.speed);

            // "screen" prints the UI, so the caught output holds both the screamer sound, played
            // exactly once, and the screamer image.
            var caught = play.Run("wait 1.5", "screen");
            Assert.Single(caught.Split('\n'), l => l == "[audio] Player plays Screamer");
            Assert.Contains("Image \"ScreamerImage\" sprite Screamer", caught);
            // The image found by name must be parented to the scene's screamer canvas.
            Assert.Same(s.ScreamerCanvas.transform, GameObject.Find("ScreamerImage").transform.parent);

            play.Run("wait 5");
            // Five seconds later `play.Scene` is a different object, meaning the scene reloaded.
            // The player is back at the start and the screamer image is gone.
            Assert.NotSame(s, play.Scene);
            Assert.Equal(Level.PlayerStart, play.Scene.Player.transform.position);
            Assert.Null(GameObject.Find("ScreamerImage"));
        }

        [Fact]
        public void APlayerDeactivatedWhileWatchedIsCaughtOnceSeenAgain()
        {
            var play = new Play();
            var s = play.Scene;
            play.Run(With(Approach, "wait 2.5"));
            // The player is switched off for 0.1 s mid-alert and then back on. Within 5 s the
            // screamer still plays, so losing the player object does not end the pursuit for good.
            s.Player.SetActive(false);
            play.Run("wait 0.1");
            s.Player.SetActive(true);
            Assert.Contains("[audio] Player plays Screamer", play.Run("wait 5"));
        }

        [Fact]
        public void PipeHitOnItsBackStunsItThenItTurnsAndPatrolsOn()
        {
            var play = new Play();
            var s = play.Scene;
            // Pick the pipe up, crouch (no footsteps) and crawl up behind the creature at its second point.
            play.Run("wait 0.1", "axis Mouse Y -22.5", "wait 0.02", "axis Mouse Y 0", "press Interact",
                "axis Mouse Y 22.5", "wait 0.02", "axis Mouse Y 0", "press Crouch", "wait 2.6",
                "axis Mouse X 25.53", "wait 0.02", "axis Mouse X 0", "axis Vertical 1", "wait 8.1", "axis Vertical 0");
            // The prompt with the stun length is on screen after the crawl, with the pipe active
            // and the creature's back in view.
            Assert.Contains("\"Оглушить на 5.0 сек\"", play.Run("wait 0.1", "screen"));
            // Looking away clears the prompt with the crosshair.
            play.Run("axis Mouse X 45", "wait 0.02", "axis Mouse X 0", "wait 0.02");
            Assert.Equal("", s.Crosshair.stunText.text);
            play.Run("axis Mouse X -45", "wait 0.02", "axis Mouse X 0", "wait 0.02");

            // The stun is 5 s, so one second after the hit the red timer must read 4 and a tenths
            // digit.
            var hit = play.Run("press Attack", "wait 1", "screen");
            Assert.Contains("[audio] Player plays StunHit", hit);
            Assert.Equal(StunnedState, s.CreatureExecutor.GetState());
            Assert.Equal(VisionaryState.Sleep, s.CreatureBody.GetState());
            Assert.True(s.CreatureAgent.isStopped);
            Assert.Matches("3D text \"StunTimerText\" \"4\\.[0-9]\" color RGBA\\(1\\.000, 0\\.000, 0\\.000", hit);
            var text = s.Creature.transform.Find("StunTimerText");
            // A negative dot product means the text's forward axis points away from the camera.
            Assert.True(Vector3.Dot(text.forward, s.Camera.transform.position - text.position) < 0f);

            // A sound while it sleeps is ignored.
            s.CreatureHearing.TriggerAlert(s.Player.transform.position, AIHearing.AiHearingReasonType.Sound);
            Assert.Equal(StunnedState, s.CreatureExecutor.GetState());

            // The player crawls off; the stun over, it turns a full circle and waits at its point.
            play.Run("axis Vertical -1", "wait 4.5", "axis Vertical 0");
            Assert.False(s.CreatureStun.IsStunned);
            Assert.Equal(VisionaryState.ActiveStanding, s.CreatureBody.GetState());
            // A further 4.1 s lets it finish its turn and wait before patrol resumes with the
            // agent moving again.
            play.Run("wait 4.1");
            Assert.Equal(PatrolState, s.CreatureExecutor.GetState());
            Assert.False(s.CreatureAgent.isStopped);
        }

        // ------------------------------------------------------------ the rules

        [Fact]
        public void ExecutorRefusesAPushItsMachineForbidsAndDropsUnreachableContextsAfterAPop()
        {
            var play = new Play();
            var executor = play.Scene.CreatureExecutor;
            play.Run("wait 0.1");
            // From patrol a chase cannot be pushed directly: `Push` returns false and the stack
            // keeps its single patrol context.
            Assert.False(executor.Push(new ChaseActionContext { Player = play.Scene.Player }));
            Assert.Single(executor.RuntimeStack);

            // Patrol to alert and alert to chase are both allowed, so the stack grows to three.
            Assert.True(executor.Push(new VisionaryAlertActionContext { Player = play.Scene.Player }));
            Assert.True(executor.Push(new ChaseActionContext { Player = play.Scene.Player }));
            // From Chase only Patrol is reachable: the alert beneath is dropped.
            Assert.Contains("Action VisionaryAlertActionContext not supported after Pop. Skipping...", Printed(play, () => executor.Pop()));
            // After the pop, only the patrol context at the bottom survives.
            Assert.Equal(PatrolState, executor.GetState());
            Assert.IsType<PatrolActionContext>(Assert.Single(executor.RuntimeStack));
        }

        [Fact]
        public void TriggerAlertSendsItToTheGivenSpotOnceAndTheCurveRisesWithDistance()
        {
            var play = new Play();
            var s = play.Scene;
            play.Run("wait 0.1");
            var sources = new List<GameObject>();
            s.CreatureHearing.onSoundDetected.AddListener((source, _) => sources.Add(source));
            s.CreatureHearing.TriggerAlert(new Vector3(10f, 0f, 10f), AIHearing.AiHearingReasonType.AlertCheckAction);
            // A second alert while the first check is running does not notify listeners again (one
            // source). The check keeps the first spot, (10, 0, 10).
            s.CreatureHearing.TriggerAlert(new Vector3(12f, 0f, 10f), AIHearing.AiHearingReasonType.AlertCheckAction);
            Assert.Single(sources);
            Assert.Equal(new Vector3(10f, 0f, 10f), ((SoundDetectedActionContext)s.CreatureExecutor.PeekContext()).SoundSourcePosition);

            // 3 behind the creature a quiet sound (level 1) is under the curve; a footstep (level 5) is heard.
            s.Player.transform.position = new Vector3(16f, 1f, 13f);
            var quiet = ScriptableObject.CreateInstance<HearingSound>();
            quiet.clip = Assets.Footstep.clip;
            quiet.soundLevel = 1f;
            var audio = s.Player.GetComponent<AudioSourceExtended>();
            // The quiet sound is rejected with a required level of 1.4 and more against its level
            // of 1. `TargetPosition` stays at the second alert's point, (12, 0, 10), even though
            // the executor kept the first.
            Assert.Matches(@"Required level 1\.4\d*, sound level 1", Printed(play, () => audio.PlayOneShot(quiet)));
            Assert.Equal(new Vector3(12f, 0f, 10f), s.CreatureHearing.TargetPosition);
            audio.PlayOneShot(Assets.Footstep);
            // The level 5 footstep from the same place is accepted, moving the target to the
            // player.
            Assert.Equal(s.Player.transform.position, s.CreatureHearing.TargetPosition);
        }

        [Fact]
        public void ASoundOffItsAreaIsReachedAtTheNearestWalkablePoint()
        {
            var play = new Play();
            var s = play.Scene;
            play.Run("wait 0.1");
            // A unit past the floor's north edge, 15 ahead: it stops short of the edge, looks round
            // and is done well before its 20 s walk would time out.
            s.CreatureHearing.TriggerAlert(new Vector3(16f, 1f, 31f), AIHearing.AiHearingReasonType.AlertCheckAction);
            // The output must report the check done within 19 s.
            Assert.Contains("Action SoundDetectedAction is done. Popping...", play.Run("wait 19"));
        }

        [Fact]
        public void AChaseEndsFiveSecondsAfterLosingSightAndTheEyeLightFades()
        {
            var play = new Play();
            var s = play.Scene;
            play.Run("wait 0.1");
            // On the crate's south edge the player is seen but out of reach; further back, hidden.
            s.Player.transform.position = new Vector3(16f, 4.1f, 20.6f);
            play.Run("wait 2.5");
            Assert.Equal(ChaseState, s.CreatureExecutor.GetState());
            // One second walking forward takes the player out of sight.
            play.Run("axis Vertical 1", "wait 1", "axis Vertical 0");
            Assert.False(s.CreatureEyes.IsPlayerCurrentlyVisible);
            // 4.5 s after losing sight it is still chasing. One more second, 5.5 s in all, ends
            // the chase.
            play.Run("wait 4.5");
            Assert.Equal(ChaseState, s.CreatureExecutor.GetState());
            var light = s.CreatureEyeLight.intensity;
            play.Run("wait 1");
            Assert.Equal(PatrolState, s.CreatureExecutor.GetState());
            // The light must have dropped by at least 0.1 in that second yet stay above 0.1, so it
            // is fading rather than cut.
            Assert.InRange(s.CreatureEyeLight.intensity, 0.1f, light - 0.1f);
        }

        [Fact]
        public void NoStunFromTheFrontWhileAlertingOrWithAnUnmappedWeapon()
        {
            var play = new Play();
            var s = play.Scene;
            play.Run("wait 0.1");
            // Points 1.3 units in front of and behind the creature along its facing.
            var forward = s.Creature.transform.forward * 1.3f;
            var back = s.Creature.transform.position - forward;
            // A pipe hit from the front fails, and a knife from behind fails too, as the knife has
            // no stun mapping.
            Assert.False(s.CreatureStun.TryStun(Assets.PipeInfo, s.Creature.transform.position + forward));
            Assert.False(s.CreatureStun.TryStun(Assets.Knife, back));
            s.CreatureExecutor.Push(new VisionaryAlertActionContext { Player = s.Player });
            // Even from behind, a pipe hit fails during the alert, and the executor stays in the
            // alert.
            Assert.False(s.CreatureStun.TryStun(Assets.PipeInfo, back));
            Assert.Equal(AlertState, s.CreatureExecutor.GetState());
        }

        /// <summary>
        /// Horizontal part of a vector, so that height differences don't count in distances and
        /// directions.
        /// </summary>
        private static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);

        /// <summary>
        /// Copies `first` with `more` appended and leaves the shared arrays unchanged.
        /// </summary>
        private static string[] With(string[] first, params string[] more) => first.Concat(more).ToArray();

        /// <summary>
        /// `Output` only grows, so the text added after the recorded length is exactly what
        /// `action` printed.
        /// </summary>
        private static string Printed(Play play, Action action)
        {
            var start = play.Output.Length;
            action();
            return play.Output.Substring(start);
        }
    }
}
