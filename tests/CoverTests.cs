/*
 * Drives a scripted Play session with input commands (press, hold, release, axis, wait) and
 * asserts on the scene's cover, camera rig, auto-dash and takedown components. The shared step
 * arrays bring the player to fixed spots. InCover builds on ToTheWall, and most cover tests start
 * from it. Each test makes its own Play, so no scene state carries from one test to the next. The
 * rule tests at the end skip the walking: they place the player directly or set fields to reach
 * each rule's edge.
 */
using EnemyScripts.Visionary.Actions;
using EnemyScripts.Visionary.Actions.Contexts;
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

        /// <summary>The meat taken, crouched, to 2.4 behind the creature waiting at (20, 20) facing +z.</summary>
        private static readonly string[] BehindTheCreature =
        {
            "axis Horizontal 1", "wait 1.7", "axis Horizontal 0", "wait 0.02", "press Interact", "press Interact",
            "press Crouch", "wait 2.6", "axis Horizontal 1", "wait 4.97", "axis Horizontal 0",
            "axis Vertical 1", "wait 4", "axis Vertical 0", "wait 4.5", "axis Vertical 1", "wait 1.87", "axis Vertical 0"
        };

        /// <summary>
        /// Builds a fresh session, walks it to the wall and presses Interact, then asserts that
        /// cover was entered. Any test built on it fails here first if the approach steps stop
        /// reaching the wall.
        /// </summary>
        private static Play InCover()
        {
            var play = new Play();
            play.Run(ToTheWall);
            play.Run("press Interact", "wait 1");
            Assert.True(play.Scene.CoverController.IsInCover);
            return play;
        }

        /// <summary>
        /// Reads as null once cover is left, which the first test checks.
        /// </summary>
        private static GameObject Model(Play play) => play.Scene.CoverModeManager.InstantiatedCharacterModel;

        /// <summary>
        /// Keeps only the floor-plane part, so (1, 3, 2) becomes (1, 0, 2); distances between such
        /// points ignore height.
        /// </summary>
        private static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);

        [Fact]
        public void InteractAtTheWallEntersCoverInThirdPersonAndInteractLeavesIt()
        {
            // Entering cover hides the first-person head, disables the player controller, raises
            // the cover light and moves the camera onto the rig. Leaving undoes each of these.
            var play = new Play();
            var s = play.Scene;
            play.Run(ToTheWall);
            Assert.Equal("прислониться", s.Prompts.textMesh.text);

            play.Run("press Interact", "wait 1");
            Assert.False(s.SitDown.headTransform.gameObject.activeSelf);
            Assert.False(s.PlayerController.enabled);
            // The third argument is the number of decimal places compared, so 5 must match to
            // three places.
            Assert.Equal(5f, s.CoverLight.intensity, 3);
            Assert.InRange(s.Player.transform.position.z, -5.01f, -4.99f);
            Assert.InRange(Mathf.Abs(Model(play).transform.forward.x), 0.99f, 1.01f);
            Assert.Same(s.CameraRig.transform, s.Camera.transform.parent);
            // The camera orbits a point 1.6 above the model at a distance between 4.9 and 5.01.
            Assert.InRange(Vector3.Distance(s.Camera.transform.position, Model(play).transform.position + Vector3.up * 1.6f), 4.9f, 5.01f);

            // The mouse orbits the camera; swung down toward the floor it stays above it.
            var before = s.Camera.transform.position;
            // A mouse pulse lasts a single 0.02 step and is set back to zero; the following wait
            // lets the camera settle before its position is read.
            play.Run("axis Mouse X 20", "wait 0.02", "axis Mouse X 0", "wait 1");
            Assert.True(Vector3.Distance(before, s.Camera.transform.position) > 1f);
            play.Run("axis Mouse Y 20", "wait 0.02", "axis Mouse Y 0", "wait 1");
            Assert.True(s.Camera.transform.position.y > 0f);

            // After leaving, the camera is back on the head, the light is back at 0.5 and the
            // model is gone.
            play.Run("press Interact", "wait 0.1");
            Assert.False(s.CoverController.IsInCover);
            Assert.Same(s.SitDown.headTransform, s.Camera.transform.parent);
            Assert.True(s.SitDown.headTransform.gameObject.activeSelf);
            Assert.True(s.PlayerController.enabled);
            Assert.Equal(0.5f, s.CoverLight.intensity, 3);
            Assert.Null(Model(play));
        }

        [Fact]
        public void HorizontalMovesAlongTheWallScreenRightAndAnimatesTheModel()
        {
            // Starting at x 5.4, half a second of Horizontal 1 ends between 6.8 and 6.95, about
            // 2.8 to 3.1 units per second.
            var play = InCover();
            var s = play.Scene;
            var animator = Model(play).GetComponent<Animator>();
            play.Run("axis Horizontal 1", "wait 0.5");
            Assert.InRange(s.Player.transform.position.x, 6.8f, 6.95f);
            Assert.InRange(Model(play).transform.forward.x, 0.99f, 1.01f);
            Assert.True(animator.GetBool("CoverMoving"));
            play.Run("axis Horizontal 0", "wait 0.1");
            Assert.False(animator.GetBool("CoverMoving"));

            // With the camera turned to the wall's other side screen-right runs the other way,
            // and the walk stops near the walkable area's end.
            play.Run("axis Mouse X 90", "wait 0.02", "axis Mouse X 0", "wait 0.5", "axis Horizontal 1", "wait 5");
            // After the camera turns 90 degrees, screen-right now lowers x, and the walk stops
            // between 4.1 and 5.1 rather than going on.
            Assert.InRange(s.Player.transform.position.x, 4.1f, 5.1f);
            Assert.InRange(Model(play).transform.forward.x, -1.01f, -0.99f);
        }

        [Fact]
        public void StoppedAtTheGapJumpDashesToTheOtherPieceAndLeavingCancelsTheDash()
        {
            var play = InCover();
            var s = play.Scene;
            // This child of the player is active exactly when a dash is on offer, so its active
            // flag and position show the offer.
            var path = s.Player.transform.Find("CoverPathVisualizer").gameObject;

            // Mid-wall there is nothing to dash to.
            play.Run("axis Horizontal 1", "wait 0.1", "axis Horizontal 0", "wait 0.1", "press Jump", "wait 0.1");
            Assert.False(path.activeSelf);
            Assert.False(s.CoverAutoDash.IsDashing);

            // Another 0.2 seconds right reaches the gap, and the path marker sits 1.85 to 2.1
            // ahead in x.
            play.Run("axis Horizontal 1", "wait 0.2", "axis Horizontal 0", "wait 0.1");
            var start = s.Player.transform.position;
            Assert.True(path.activeSelf);
            Assert.InRange(path.transform.position.x, start.x + 1.85f, start.x + 2.1f);

            // During the dash only the model moves (2.3 to 2.7 ahead after 0.5 seconds, with
            // SpeedMagnitude at 2), while the player transform stays at the start.
            play.Run("press Jump", "wait 0.5");
            Assert.True(s.CoverAutoDash.IsDashing);
            Assert.Equal(2f, Model(play).GetComponent<Animator>().GetFloat("SpeedMagnitude"), 3);
            Assert.InRange(Model(play).transform.position.x, start.x + 2.3f, start.x + 2.7f);
            Assert.Equal(start.x, s.Player.transform.position.x, 3);

            // Interact during the dash both cancels it and leaves cover, with the player within
            // 0.05 of where the dash began.
            play.Run("press Interact", "wait 0.1");
            Assert.False(s.CoverAutoDash.IsDashing);
            Assert.InRange(Vector3.Distance(start, s.Player.transform.position), 0f, 0.05f);

            // Cover entered again offers the dash only after a move.
            play.Run("press Interact", "wait 0.1", "press Jump", "wait 0.1");
            Assert.False(s.CoverAutoDash.IsDashing);
            play.Run("axis Horizontal 1", "wait 0.02", "axis Horizontal 0", "wait 0.1", "press Jump", "wait 1.5");
            Assert.False(s.CoverAutoDash.IsDashing);
            Assert.InRange(s.Player.transform.position.x, start.x + 3.8f, start.x + 4.1f);
            Assert.InRange(Mathf.Abs(Model(play).transform.forward.x), 0.99f, 1.01f);
            Assert.InRange(Vector3.Distance(s.CoverLight.transform.position, Model(play).transform.position + s.CoverLightController.pivotOffset), 0f, 0.01f);
        }

        [Fact]
        public void ADashWithNoAgentOnTheModelEndsAtOnce()
        {
            var play = InCover();
            var s = play.Scene;
            var path = s.Player.transform.Find("CoverPathVisualizer").gameObject;
            play.Run("axis Horizontal 1", "wait 0.3", "axis Horizontal 0", "wait 0.1");
            Assert.True(path.activeSelf);
            // Destroy is deferred, so the wait 0.02 before Jump lets the agent really be gone when
            // the dash starts.
            UnityEngine.Object.Destroy(Model(play).GetComponent<UnityEngine.AI.NavMeshAgent>());
            // The text Run returns must not mention an exception, and the dash must not stay
            // running without the agent.
            Assert.DoesNotContain("Exception", play.Run("wait 0.02", "press Jump", "wait 0.1"));
            Assert.False(s.CoverAutoDash.IsDashing);
        }

        [Fact]
        public void TheRigTakesTheMainCameraWhenNoneIsAssignedAndGivesARootCameraBackToTheRoot()
        {
            var play = new Play();
            var s = play.Scene;
            play.Run("wait 0.1");
            // The camera is detached and the rig's camera field cleared before the rig is
            // activated, so the rig must find the main camera on its own.
            s.Camera.transform.SetParent(null);
            s.CameraRig.cameraTransform = null;
            s.CameraRig.gameObject.SetActive(true);
            Assert.Same(s.CameraRig.transform, s.Camera.transform.parent);

            // A camera that had no parent goes back to the root and stays active.
            s.CameraRig.DeactivateThirdPersonView();
            Assert.Null(s.Camera.transform.parent);
            Assert.True(s.Camera.gameObject.activeInHierarchy);
        }

        [Fact]
        public void WithTheMeatEatenInteractTakesTheCreatureDown()
        {
            var play = new Play();
            var s = play.Scene;
            play.Run(BehindTheCreature);
            play.Run("press Interact", "wait 0.1");
            Assert.True(s.Creature.GetComponent<VisionaryActionExecutor>() && s.Creature.GetComponent<VisionaryOnScreenPointerController>());

            // After selecting slot 2 and attacking, the prompt shows the takedown text.
            play.Run("press SelectSlot2", "press Attack", "wait 0.1");
            Assert.Equal("добить", s.Prompts.textMesh.text);
            // The takedown strips the creature's action executor, its child light, its on-screen
            // pointer and its sound controller, and the returned text must contain "all removed".
            Assert.Contains("all removed", play.Run("press Interact", "wait 0.1"));
            Assert.True(s.Takedown.IsPerformingTakedown);
            Assert.Null(s.Creature.GetComponent<VisionaryActionExecutor>());
            Assert.Null(s.Creature.GetComponentInChildren<Light>());
            Assert.False(s.Creature.GetComponent<VisionaryOnScreenPointerController>() || s.Creature.GetComponent<VisionarySoundDetectedSoundController>());
            var model = s.ModeManager.InstantiatedCharacterModel;
            // The model is placed so that a point 1.88 ahead of it lies within 0.05 of the
            // creature on the floor plane.
            Assert.InRange(Vector3.Distance(Flat(model.transform.position + model.transform.forward * 1.88f), Flat(s.Creature.transform.position)), 0f, 0.05f);
            Assert.Same(Assets.TakedownAnimatorController, s.ModeManager.ModelAnimator.runtimeAnimatorController);
            Assert.True(s.ModeManager.ModelAnimator.GetBool("Takedown") && s.ModeManager.ModelAnimator.applyRootMotion);
            Assert.False(s.PlayerController.enabled);
            Assert.Equal(5f, s.CoverLight.intensity, 3);

            // Seven seconds later the takedown has ended, the creature is finished with its
            // collider and animator off, and control is back with the player.
            play.Run("wait 7");
            Assert.False(s.Takedown.IsPerformingTakedown);
            Assert.Equal(VisionaryState.FinishedByPlayer, s.CreatureBody.GetState());
            Assert.False(s.Creature.GetComponent<Collider>().enabled || s.Creature.GetComponent<Animator>().enabled);
            Assert.True(s.PlayerController.enabled);
            Assert.Null(s.ModeManager.InstantiatedCharacterModel);
        }

        // ------------------------------------------------------------ the rules

        [Fact]
        public void CoverNeedsACrouchAtTheWallOnTheAreaWithTheInventoryClosed()
        {
            var play = new Play();
            var s = play.Scene;
            // Skipping the first two steps (the crouch and its wait) brings the player to the wall
            // standing, which alone blocks cover.
            play.Run(ToTheWall[2..]);
            Assert.False(s.CoverController.CanStartCover);
            play.Run("press Crouch", "wait 2.6");
            Assert.True(s.CoverController.CanStartCover);
            // An open inventory blocks cover. After it is closed, backing away for 0.3 seconds
            // blocks cover by distance.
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
            // The nearest of the edges found around the point 5 ahead, (11.3, 0, -5), and on a ring
            // about it.
            Assert.InRange(Vector3.Distance(destination, new Vector3(10.24f, 0f, -5f)), 0f, 0.01f);
            // With a wall direction of right no edge facing like the wall is found.
            Assert.False(s.CoverDashPositioner.TryFindDashDestination(Vector3.right, Vector3.right, out _));
            // The destination at x 10.24 lies 3.94 from the start at x 6.3, so a path limit of 3.9
            // is too short and the search fails.
            Level.Set(s.CoverDashPositioner, "maxPathLength", 3.9f);
            Assert.False(s.CoverDashPositioner.TryFindDashDestination(Vector3.back, Vector3.right, out _));
        }

        [Fact]
        public void ATakedownNeedsTheEffectACloseCreatureNotChasingAndNoCrouchUnderWay()
        {
            var play = new Play();
            var s = play.Scene;
            // Here the creature is in view but too far, and takedowns are not unlocked, so both
            // blocks are checked one at a time.
            s.Player.transform.SetPositionAndRotation(new Vector3(13.6f, 1f, 13.6f), Quaternion.Euler(0f, 45f, 0f));
            play.Run("wait 0.1");
            Assert.Same(s.Creature, s.Checker.GetCurrentInteractableInViewOrNull());
            Assert.False(s.Takedown.CanStartTakedown);
            s.Takedown.UnlimitedTakedowns = true;
            Assert.False(s.Takedown.CanStartTakedown);

            s.Player.transform.position = new Vector3(14.3f, 1f, 14.3f);
            play.Run("wait 0.1");
            Assert.True(s.Takedown.CanStartTakedown);
            // A crouch press with no wait leaves the crouch under way, which blocks the takedown
            // until a second press and a wait let it settle.
            play.Run("press Crouch");
            Assert.False(s.Takedown.CanStartTakedown);
            play.Run("press Crouch", "wait 0.1");
            Assert.True(s.Takedown.CanStartTakedown);

            // Pushing the alert and chase contexts puts the creature in pursuit, which blocks the
            // takedown even at close range.
            s.CreatureExecutor.Push(new VisionaryAlertActionContext { Player = s.Player });
            s.CreatureExecutor.Push(new ChaseActionContext { Player = s.Player });
            Assert.False(s.Takedown.CanStartTakedown);
        }
    }
}
