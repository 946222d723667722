/*
 * Walks the player to the TV and the code locker with typed commands. It checks the prompt text,
 * the inventory slots, the tape's playback and ejection, and the locker close-up with its code
 * dials and door. Turn moves a dial by pointing the mouse at its screen position and sending
 * scroll ticks. Prompt reads the one text the prompt controller shows. The last test calls the
 * prompt methods directly to check which prompt wins.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The TV that plays tapes, the code locker and its door, the interaction prompts.</summary>
    public class TvAndLockerTests
    {
        // Left to x -3.6, ahead to z 3: the TV and the tape beside it are in view.
        private static readonly string[] ToTv =
        {
            "axis Horizontal -1", "wait 1.2", "axis Horizontal 0",
            "axis Vertical 1", "wait 1", "axis Vertical 0", "wait 0.1"
        };

        // On from there to x -5.4: the locker is in view.
        private static readonly string[] ToLocker = ToTv.Concat(new[]
        {
            "axis Horizontal -1", "wait 0.6", "axis Horizontal 0", "wait 0.1"
        }).ToArray();

        // The close-up's dials on screen by decimal place: RotatingElem0 (units) .. RotatingElem3.
        private static readonly int[] DialX = { 1185, 1035, 885, 735 };

        /// <summary>Points at the dial of the decimal place and turns it steps stands (+ forward, - back).</summary>
        private static string[] Turn(int place, int steps)
        {
            // Positive steps turn forward with wheel +1 and negative ones back with -1; zero steps
            // yields only the pointing move.
            var wheel = steps > 0 ? 1 : -1;
            // Each step holds one tick for a 0.02 s frame, then waits 1 s for the dial to settle,
            // so Turn(3, -1) is a move to x 735 followed by one backward tick.
            return new[] { $"mouse {DialX[place]} 540" }
                .Concat(Enumerable.Range(0, System.Math.Abs(steps)).SelectMany(_ => new[]
                {
                    $"axis Mouse ScrollWheel {wheel}", "wait 0.02", "axis Mouse ScrollWheel 0", "wait 1"
                })).ToArray();
        }

        private static string Prompt(Play play) => play.Scene.Prompts.textMesh.text;

        [Fact]
        public void TvPlaysTheTapeWithSubtitlesAndEjectsIt()
        {
            var play = new Play();
            var tape = play.Scene.TvTape;
            var tv = play.Scene.Tv;
            play.Run(ToTv);
            Assert.Equal("TvTape", Prompt(play));

            // Interact puts the tape in the first slot, and the prompt now offers to play it.
            play.Run("press Interact", "wait 0.1");
            Assert.Same(tape, play.Scene.Slots[0].pickedObject);
            Assert.Equal("прослушать кассету TvTape", Prompt(play));
            Assert.True(play.Scene.Prompts.interactButton.enabled);
            // With the empty second slot selected, the TV asks for a tape and the interact button
            // is disabled.
            play.Run("press SelectSlot2", "wait 0.1");
            Assert.Equal("вам требуется кассета", Prompt(play));
            Assert.False(play.Scene.Prompts.interactButton.enabled);

            // Inserting empties the slot and parents the tape hidden under the TV. It also
            // switches the screen's second material on and shows the tape's subtitle.
            var output = play.Run("press SelectSlot1", "wait 0.1", "press Interact", "wait 0.1");
            Assert.Contains("[audio] TV plays TvTapeRecording", output);
            Assert.Null(play.Scene.Slots[0].pickedObject);
            Assert.Same(tv.transform, tape.transform.parent);
            Assert.False(tape.gameObject.activeSelf);
            Assert.Same(Assets.TvScreenOnMaterial, play.Scene.TvScreen.materials[1]);
            Assert.True(play.Scene.SubtitleText.gameObject.activeSelf);
            Assert.Equal(Assets.TvTapeSubtitle, play.Scene.SubtitleText.text);

            // Nine units back (over 10 from the TV) the subtitles hide while the tape still plays.
            play.Run("axis Vertical -1", "wait 3", "axis Vertical 0");
            Assert.True(tv.isPlaying);
            Assert.False(play.Scene.SubtitleText.gameObject.activeSelf);

            // Back at the TV after the recording's 5 seconds: the tape lies 1 unit in front of it.
            play.Run("axis Vertical 1", "wait 3", "axis Vertical 0");
            Assert.False(tv.isPlaying);
            Assert.True(tape.gameObject.activeSelf);
            Assert.Null(tape.transform.parent);
            var ejected = tv.transform.position + tv.transform.forward;
            Assert.Equal(ejected.x, tape.transform.position.x, 2);
            Assert.Equal(ejected.z, tape.transform.position.z, 2);
            Assert.Same(Assets.TvScreenOffMaterial, play.Scene.TvScreen.materials[1]);
            Assert.False(play.Scene.SubtitleText.gameObject.activeSelf);

            // A step back brings it into view, and it can be picked up again.
            play.Run("axis Vertical -1", "wait 0.2", "axis Vertical 0", "wait 0.1");
            Assert.Equal("TvTape", Prompt(play));
            play.Run("press Interact", "wait 0.1");
            Assert.Same(tape, play.Scene.Slots[0].pickedObject);
        }

        [Fact]
        public void LockerOpensWithItsCodeAndTheDoorOpens()
        {
            var play = new Play();
            var opened = 0;
            play.Scene.LockerEvents.LockerOpened.AddListener(_ => opened++);
            play.Run(ToLocker);
            Assert.Equal("ввести код", Prompt(play));

            // Interact opens the close-up, the locker's first child, stops player movement and
            // frees the cursor.
            play.Run("press Interact", "wait 0.1");
            var closeUp = play.Scene.Locker.transform.GetChild(0);
            Assert.True(play.Scene.Locker.IsOpening);
            Assert.False(play.Scene.PlayerController.enabled);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);

            play.Run("mouse 735 540");
            var thousands = closeUp.Find("RotatingElem3");
            Assert.True(thousands.GetComponent<Outline>().enabled);

            // Code 1191: back from stand 0 wraps to stand 9, which reads 1; forward to stand 1 reads 9.
            var output = play.Run(Turn(3, -1));
            // A correct digit plays DialGood, and one step back leaves the dial's z angle between
            // 307 and 311.
            Assert.Contains("[audio] Player plays DialGood", output);
            Assert.InRange(thousands.localEulerAngles.z, 307f, 311f);
            // The hundreds back once, the tens forward once and the units back once complete the
            // code; the final 0.1 s lets the door respond.
            output = play.Run(Turn(2, -1).Concat(Turn(1, 1)).Concat(Turn(0, -1)).Concat(new[] { "wait 0.1" }).ToArray());

            Assert.Contains("Door LockerRoomDoor opens", output);
            Assert.Equal(1, opened);
            Assert.False(play.Scene.Locker.IsOpening);
            Assert.True(play.Scene.PlayerController.enabled);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            // After opening, the InteractableLocker is removed and the close-up destroyed, so the
            // locker cannot be entered again and its prompt goes away.
            Assert.Null(play.Scene.LockerObject.GetComponent<InteractableLocker>());
            Assert.Equal(0, play.Scene.Locker.transform.childCount);
            Assert.NotEqual("ввести код", Prompt(play));
        }

        [Fact]
        public void LeavingTheLockerOrAWrongCodeOpensNothing()
        {
            var play = new Play();
            play.Run(ToLocker);
            play.Run("press Interact", "wait 0.1");
            // Units forward one and tens back three leave a wrong code, and Cancel then closes the
            // close-up.
            var output = play.Run(Turn(0, 1).Concat(Turn(1, -3)).Concat(new[] { "press Cancel", "wait 0.1" }).ToArray());

            Assert.DoesNotContain("opens", output);
            Assert.False(play.Scene.Locker.IsOpening);
            Assert.True(play.Scene.PlayerController.enabled);
            // The locker keeps its interactable and its prompt, so it can be entered again.
            Assert.NotNull(play.Scene.LockerObject.GetComponent<InteractableLocker>());
            Assert.Equal("ввести код", Prompt(play));

            // Interact leaves too.
            play.Run("press Interact", "wait 0.1");
            Assert.True(play.Scene.Locker.IsOpening);
            play.Run("press Interact", "wait 0.1");
            Assert.False(play.Scene.Locker.IsOpening);
        }

        [Fact]
        public void PromptsFollowWhatIsInViewAndHideInTheInventory()
        {
            var play = new Play();
            play.Run(ToLocker);
            Assert.Equal("ввести код", Prompt(play));
            Assert.True(play.Scene.Prompts.interactButton.enabled);

            // While the inventory is held the prompt is empty, and releasing it brings back the
            // prompt for what is in view.
            play.Run("hold Open inventory", "wait 0.1");
            Assert.Equal("", Prompt(play));

            play.Run("release Open inventory", "wait 0.1");
            Assert.Equal("ввести код", Prompt(play));
        }

        [Fact]
        public void TvRefusesASecondTapeWhilePlaying()
        {
            var play = new Play();
            play.Run("wait 0.1");
            var tv = play.Scene.Tv;
            var first = play.Scene.TvTape;
            // The copy carries the same pickup info, so the second insert fails only because a
            // tape is already playing.
            var second = Object.Instantiate(first);

            Assert.True(tv.TryInsertCassette(first, first.pickupInfo.CassetteInfo));
            Assert.False(tv.TryInsertCassette(second, second.pickupInfo.CassetteInfo));
        }

        [Fact]
        public void OnlyTheHighestPromptShows()
        {
            var play = new Play();
            play.Run("wait 0.1");
            var prompts = play.Scene.Prompts;

            // Each prompt shown later in this test takes over only when it ranks higher: takedown
            // over cover over TV over locker. Switching takedown off falls back to cover.
            prompts.ShowLockerPrompt(true);
            Assert.Equal("ввести код", prompts.textMesh.text);
            prompts.ShowTvPrompt(true, "вам требуется кассета", false);
            Assert.Equal("вам требуется кассета", prompts.textMesh.text);
            Assert.False(prompts.interactButton.enabled);
            prompts.ShowCoverPrompt(true);
            Assert.Equal("прислониться", prompts.textMesh.text);
            prompts.ShowTakedownPrompt(true);
            Assert.Equal("добить", prompts.textMesh.text);
            prompts.ShowTakedownPrompt(false);
            Assert.Equal("прислониться", prompts.textMesh.text);

            // A pickup coming into view writes its name, which stays when the last one switches off.
            prompts.ShowTvPrompt(false);
            prompts.ShowLockerPrompt(false);
            prompts.OnPickupInView("TvTape", true);
            prompts.ShowCoverPrompt(false);
            Assert.Equal("TvTape", prompts.textMesh.text);
        }
    }
}
