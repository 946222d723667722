/*
 * Plays the player's movement through the host's typed commands on a fresh level per test. It
 * checks the transforms, the crouch state, the capsule height and the printed audio and screen
 * lines. Each Run returns only what its own commands printed, so a text assertion sees just the
 * latest step.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Issue 2: walking, looking, jumping and crouching, played from the host's start.</summary>
    public class MovementTests
    {
        [Fact]
        public void WalkingMovesAlongTheFacingAndPlaysFootsteps()
        {
            var play = new Play();
            var still = play.Run("wait 1");
            Assert.DoesNotContain("[audio] Player plays Footstep", still);

            // A second at full forward axis is expected to end near z = 3, about 3 units a second
            // along the start facing, with x unchanged.
            var walked = play.Run("axis Vertical 1", "wait 1", "axis Vertical 0");
            var position = play.Scene.Player.transform.position;
            Assert.InRange(position.z, 2.8f, 3.2f);
            Assert.InRange(position.x, -0.01f, 0.01f);
            Assert.Contains("[audio] Player plays Footstep", walked);

            play.Run("axis Horizontal 1", "wait 0.5", "axis Horizontal 0");
            Assert.InRange(play.Scene.Player.transform.position.x, 1.3f, 1.7f);
        }

        [Fact]
        public void MouseTurnsTheBodyAndTiltsTheCameraNoFurtherThan85Degrees()
        {
            var play = new Play();
            // A Mouse X value of 45 held for one 0.02 s frame is expected to turn the body about
            // 90 degrees, twice the axis value.
            play.Run("axis Mouse X 45", "wait 0.02", "axis Mouse X 0");
            Assert.InRange(play.Scene.Player.transform.eulerAngles.y, 89f, 91f);

            // Mouse Y 10 brings the local pitch to about 340, that is 20 degrees upward, since
            // Unity reports negative x angles wrapped into 0 to 360.
            play.Run("axis Mouse Y 10", "wait 0.02", "axis Mouse Y 0");
            Assert.InRange(play.Scene.Camera.transform.localEulerAngles.x, 339f, 341f);

            // Mouse Y -100 would tilt 200 degrees downward, so the expected 85 shows the pitch is
            // held at its limit.
            play.Run("axis Mouse Y -100", "wait 0.02", "axis Mouse Y 0");
            Assert.InRange(play.Scene.Camera.transform.localEulerAngles.x, 84.9f, 85.1f);
        }

        [Fact]
        public void JumpLiftsThePlayerAndGravityBringsItBack()
        {
            var play = new Play();
            play.Run("wait 0.1", "press Jump", "wait 0.3");
            Assert.True(play.Scene.Player.transform.position.y > 3f);

            play.Run("wait 4");
            Assert.InRange(play.Scene.Player.transform.position.y, 0.99f, 1.01f);
        }

        [Fact]
        public void CrouchShrinksTheCapsuleOverTwoAndAHalfSecondsAndStandsBackUp()
        {
            var play = new Play();
            var capsule = play.Scene.Player.GetComponent<CharacterController>();
            // One second into the crouch the state is still SittingDown, and 2.6 s in it is
            // Crawling, past the 2.5 s transition.
            play.Run("wait 0.1", "press Crouch", "wait 1");
            Assert.Equal(CrawlingState.SittingDown, play.Scene.SitDown.GetState());

            play.Run("wait 1.6");
            Assert.Equal(CrawlingState.Crawling, play.Scene.SitDown.GetState());
            Assert.Equal(1.1f, capsule.height, 3);
            Assert.InRange(play.Scene.Camera.transform.position.y, 0f, 1.1f);
            Assert.Contains("sprite Crouching", play.Run("screen"));

            play.Run("press Crouch", "wait 3");
            Assert.Equal(CrawlingState.Standing, play.Scene.SitDown.GetState());
            Assert.Equal(2f, capsule.height, 3);
            Assert.InRange(play.Scene.Player.transform.position.y, 0.99f, 1.01f);
            Assert.Contains("sprite Standing", play.Run("screen"));
        }

        [Fact]
        public void UnderTheLowCeilingStandingUpIsRefusedUntilThePlayerWalksOut()
        {
            var play = new Play();
            // Crouch, turn to face the ceiling at x = -6 and crawl under it.
            play.Run("press Crouch", "wait 2.6", "axis Mouse X -45", "wait 0.02", "axis Mouse X 0",
                "axis Vertical 1", "wait 2", "axis Vertical 0");
            Assert.InRange(play.Scene.Player.transform.position.x, -6.2f, -5.8f);

            // The second press asks to stand, but after 3 s the state stays Crawling and the
            // capsule keeps its crouched height.
            play.Run("press Crouch", "wait 3");
            Assert.Equal(CrawlingState.Crawling, play.Scene.SitDown.GetState());
            Assert.Equal(1.1f, play.Scene.Player.GetComponent<CharacterController>().height, 3);

            // One more second of crawling leads out from under the ceiling, where the same press
            // now stands the player up.
            play.Run("axis Vertical 1", "wait 1", "axis Vertical 0", "press Crouch", "wait 3");
            Assert.Equal(CrawlingState.Standing, play.Scene.SitDown.GetState());
        }

        [Fact]
        public void ForceStandUpStandsACrouchedPlayerAndLeavesAStandingOneAlone()
        {
            var play = new Play();
            play.Run("wait 0.1");
            play.Scene.SitDown.ForceStandUp();
            Assert.Equal(CrawlingState.Standing, play.Scene.SitDown.GetState());

            play.Run("press Crouch", "wait 2.6");
            // On a player that has finished crouching, ForceStandUp starts the stand-up, which is
            // complete 3 s later.
            play.Scene.SitDown.ForceStandUp();
            play.Run("wait 3");
            Assert.Equal(CrawlingState.Standing, play.Scene.SitDown.GetState());
        }
    }
}
