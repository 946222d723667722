using Host;
using PlayerScripts.Cover;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Issue 8: cover along the wall, moving in it, the auto-dash over the gap, takedowns.</summary>
    public class CoverTests
    {
        /// <summary>Crouched, from the start to the wall's first piece, facing it at x 5.4.</summary>
        private static readonly string[] ToTheWall =
        {
            "press Crouch", "wait 2.6", "axis Vertical -1", "wait 1.8", "axis Vertical 0",
            "axis Horizontal 1", "wait 1.8", "axis Horizontal 0", "axis Vertical 1", "wait 0.5", "axis Vertical 0", "wait 0.1"
        };

        private static Play InCover()
        {
            var play = new Play();
            play.Run(ToTheWall);
            play.Run("press Interact", "wait 1");
            Assert.True(play.Scene.CoverController.IsInCover);
            return play;
        }

        private static GameObject Model(Play play) => play.Scene.CoverModeManager.InstantiatedCharacterModel;

        [Fact]
        public void InteractAtTheWallEntersCoverInThirdPersonAndInteractLeavesIt()
        {
            var play = new Play();
            play.Run(ToTheWall);
            var s = play.Scene;
            Assert.True(s.CoverController.CanStartCover);
            Assert.Equal("прислониться", s.Prompts.textMesh.text);

            play.Run("press Interact", "wait 1");
            Assert.True(s.CoverController.IsInCover);
            Assert.False(s.SitDown.headTransform.gameObject.activeSelf);
            Assert.False(s.PlayerController.enabled);
            Assert.True(s.CameraRig.gameObject.activeSelf);
            Assert.Equal(5f, s.CoverLight.intensity, 3);
            Assert.InRange(s.Player.transform.position.z, -5.01f, -4.99f);
            Assert.InRange(Mathf.Abs(Model(play).transform.forward.x), 0.99f, 1.01f);
            Assert.InRange(Vector3.Distance(s.Camera.transform.position, Model(play).transform.position + Vector3.up * 1.6f), 4.9f, 5.01f);

            // The mouse orbits the camera; swung down toward the floor it stays above it.
            var before = s.Camera.transform.position;
            play.Run("axis Mouse X 20", "wait 0.02", "axis Mouse X 0", "wait 1");
            Assert.True(Vector3.Distance(before, s.Camera.transform.position) > 1f);
            play.Run("axis Mouse Y 20", "wait 0.02", "axis Mouse Y 0", "wait 1");
            Assert.True(s.Camera.transform.position.y > 0f);

            play.Run("press Interact", "wait 0.1");
            Assert.False(s.CoverController.IsInCover);
            Assert.True(s.SitDown.headTransform.gameObject.activeSelf);
            Assert.True(s.PlayerController.enabled);
            Assert.Equal(0.5f, s.CoverLight.intensity, 3);
            Assert.Null(s.CoverModeManager.InstantiatedCharacterModel);
            Assert.Equal(s.SitDown.headTransform, s.Camera.transform.parent);
        }

        [Fact]
        public void HorizontalMovesAlongTheWallScreenRightAndAnimatesTheModel()
        {
            var play = InCover();
            var s = play.Scene;
            var animator = Model(play).GetComponent<Animator>();
            play.Run("axis Horizontal 1", "wait 0.5");
            Assert.InRange(s.Player.transform.position.x, 6.8f, 6.95f);
            Assert.InRange(s.Player.transform.position.z, -5.01f, -4.99f);
            Assert.InRange(Model(play).transform.forward.x, 0.99f, 1.01f);
            Assert.True(animator.GetBool("CoverMoving"));
            play.Run("axis Horizontal 0", "wait 0.1");
            Assert.False(animator.GetBool("CoverMoving"));

            // With the camera turned to the wall's other side, screen-right runs the other way,
            // and the walk stops near the walkable area's end.
            play.Run("axis Mouse X 90", "wait 0.02", "axis Mouse X 0", "wait 0.5", "axis Horizontal 1", "wait 5");
            Assert.InRange(s.Player.transform.position.x, 4.1f, 5.1f);
            Assert.InRange(Model(play).transform.forward.x, -1.01f, -0.99f);
        }

        [Fact]
        public void StoppedAtTheGapJumpDashesToTheOtherPiece()
        {
            var play = InCover();
            var s = play.Scene;
            var path = s.Player.transform.Find("CoverPathVisualizer").gameObject;

            // Mid-wall there is nothing to dash to.
            play.Run("axis Horizontal 1", "wait 0.1", "axis Horizontal 0", "wait 0.1", "press Jump", "wait 0.1");
            Assert.False(path.activeSelf);
            Assert.False(s.CoverAutoDash.IsDashing);

            play.Run("axis Horizontal 1", "wait 0.2", "axis Horizontal 0", "wait 0.1");
            var start = s.Player.transform.position;
            Assert.True(path.activeSelf);
            Assert.InRange(path.transform.position.x, start.x + 2.4f, start.x + 2.6f);

            play.Run("press Jump", "wait 0.5");
            Assert.True(s.CoverAutoDash.IsDashing);
            Assert.Equal(2f, Model(play).GetComponent<Animator>().GetFloat("SpeedMagnitude"), 3);
            Assert.InRange(Model(play).transform.position.x, start.x + 2.3f, start.x + 2.7f);
            Assert.Equal(start.x, s.Player.transform.position.x, 3);

            play.Run("wait 1");
            Assert.False(s.CoverAutoDash.IsDashing);
            Assert.InRange(s.Player.transform.position.x, start.x + 4.8f, start.x + 5.1f);
            Assert.InRange(Mathf.Abs(Model(play).transform.forward.x), 0.99f, 1.01f);
            Assert.InRange(Vector3.Distance(s.CoverLight.transform.position, Model(play).transform.position + s.CoverLightController.pivotOffset), 0f, 0.01f);
        }

        [Fact]
        public void LeavingCoverMidDashCancelsIt()
        {
            var play = InCover();
            var s = play.Scene;
            play.Run("axis Horizontal 1", "wait 0.3", "axis Horizontal 0", "wait 0.1");
            var start = s.Player.transform.position;
            play.Run("press Jump", "wait 0.3", "press Interact", "wait 0.5");
            Assert.False(s.CoverAutoDash.IsDashing);
            Assert.False(s.CoverController.IsInCover);
            Assert.InRange(Vector3.Distance(start, s.Player.transform.position), 0f, 0.05f);
        }

        [Fact]
        public void CoverNeedsACrouchAtTheWallOnTheAreaWithTheInventoryClosed()
        {
            var play = new Play();
            var s = play.Scene;
            play.Run(ToTheWall[2..]);
            Assert.False(s.CoverController.CanStartCover);
            play.Run("press Crouch", "wait 2.6");
            Assert.True(s.CoverController.CanStartCover);
            play.Run("hold Open inventory", "wait 0.1");
            Assert.False(s.CoverController.CanStartCover);
            play.Run("release Open inventory", "wait 0.1", "axis Vertical -1", "wait 0.3", "axis Vertical 0");
            Assert.False(s.CoverController.CanStartCover);

            // The wall's other face: within reach, but off the cover agent's area.
            s.Player.transform.SetPositionAndRotation(new Vector3(6.6f, 0.55f, -3.8f), Quaternion.Euler(0f, 180f, 0f));
            play.Run("wait 0.1");
            Assert.NotNull(s.Player.GetComponent<CoverWallDetector>().GetFrontalWall().wallPoint);
            Assert.False(s.CoverController.CanStartCover);
        }

        [Fact]
        public void TheDashGoesOnlyToAnEdgeFacingLikeTheWallWithinThePathLength()
        {
            var play = new Play();
            var s = play.Scene;
            s.Player.transform.position = new Vector3(6.3f, 0.55f, -5f);
            Assert.True(s.CoverDashPositioner.TryFindDashDestination(Vector3.back, Vector3.right, out var destination));
            Assert.InRange(Vector3.Distance(destination, new Vector3(11.3f, 0f, -5f)), 0f, 0.01f);
            Assert.False(s.CoverDashPositioner.TryFindDashDestination(Vector3.right, Vector3.right, out _));
            Level.Set(s.CoverDashPositioner, "maxPathLength", 4.9f);
            Assert.False(s.CoverDashPositioner.TryFindDashDestination(Vector3.back, Vector3.right, out _));
        }
    }
}
