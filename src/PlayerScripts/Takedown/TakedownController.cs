/*
 * Runs a takedown of a nearby enemy. Update reads the interact button, and if CanStartTakedown
 * passes, TryStartTakedown strips the target's sensing, AI, physics and navigation components,
 * then starts TakedownSequence. The coroutine hands both characters to TakedownEntrance and plays
 * their animations with root motion for SequenceDuration seconds; FinishTakedown then leaves the
 * enemy as a static body and returns the player to normal. While isPerformingTakedown is set,
 * input is ignored and only minimal gravity is applied.
 */
using System.Collections;
using EnemyScripts.Visionary;
using EnemyScripts.Visionary.Actions;
using EnemyScripts.Visionary.Actions.Contexts;
using EnemyScripts.Visionary.Stun;
using PlayerScripts;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering.Universal;
using UnityEngine.Serialization;

namespace PlayerScripts.Takedown
{
    [DisallowMultipleComponent]
    public class TakedownController : MonoBehaviour
    {
        /// <summary>
        /// Trigger checker whose current in-view interactable is the takedown target;
        /// FormerlySerializedAs on these fields keeps values saved under the old underscore names.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("_pickupRadius")]
        private SphereColliderChecker PickupRadius;

        /// <summary>
        /// Limit in world units between the player root and the target root; at 3.0 a target 3.2
        /// away is refused and one 2.9 away passes.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("_takedownDistance")]
        private float TakedownDistance = 3.0f;

        [SerializeField]
        [FormerlySerializedAs("_takedownAnimatorController")]
        private RuntimeAnimatorController TakedownAnimatorController;

        /// <summary>
        /// Fixed wait in seconds between starting the animations and finishing; it is not tied to
        /// the clip length.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("_sequenceDuration")]
        private float SequenceDuration = 7f;

        [SerializeField]
        [FormerlySerializedAs("_playerAnimationTrigger")]
        private string PlayerAnimationTrigger = "Takedown";

        private TakedownEntrance entrance;
        private Transform playerTransform;
        private CharacterController characterController;
        private PlayerSitDownController playerSitDownController;
        private bool isPerformingTakedown = false;

        /// <summary>
        /// Enables takedowns. Set by takedown-ability effects.
        /// </summary>
        public bool UnlimitedTakedowns { get; set; } = false;

        /// <summary>
        /// Whether the player is currently performing a takedown.
        /// </summary>
        public bool IsPerformingTakedown => isPerformingTakedown;

        private Animator visionaryAnimator;
        /// <summary>
        /// Target animator's root-motion setting from before the takedown, restored after the wait;
        /// it holds a single value, and Update's early return keeps a second takedown from starting
        /// meanwhile.
        /// </summary>
        private bool originalVisionaryRootMotion;

        private void Awake()
        {
            entrance = GetComponent<TakedownEntrance>();
            playerTransform = GetComponentInParent<PlayerController>()?.transform;
            characterController = GetComponentInParent<CharacterController>();
            playerSitDownController = GetComponentInParent<PlayerSitDownController>();
        }

        public void Start()
        {
            UpdateMyPositionToCapsuleDownPoint();
        }

        private void UpdateMyPositionToCapsuleDownPoint()
        {
            // Puts this object half the controller height below its parent, e.g. height 1.8 gives
            // local position (0, -0.9, 0).
            transform.localPosition = new Vector3(0, -characterController.height / 2f, 0);
        }

        /// <summary>
        /// Whether the player can start a takedown (has target, is grounded, etc.)
        /// </summary>
        public bool CanStartTakedown
        {
            get
            {
                // Checks run in order and the first failure returns false;
                // UnifiedInteractionPrompts reads this every frame to decide the takedown prompt.
                if (characterController == null || !characterController.isGrounded)
                    return false;

                // UnlimitedTakedowns is the on switch, set and cleared by TakedownAbilityEffect,
                // so without that effect no takedown can start.
                if (!UnlimitedTakedowns || PickupRadius == null)
                    return false;

                var playerSitDownState = playerSitDownController.GetState();
                // Refused during the SittingDown and StandingUp transitions, allowed in the other
                // states.
                if (playerSitDownState == CrawlingState.SittingDown ||
                    playerSitDownState == CrawlingState.StandingUp)
                    return false;

                GameObject currentTarget = PickupRadius.GetCurrentInteractableInViewOrNull();
                if (currentTarget == null || !currentTarget.CompareTag("AI"))
                    return false;

                var executor = currentTarget.GetComponentInParent<VisionaryActionExecutor>();
                if (executor == null)
                    return false;

                if (executor.GetState() == nameof(ChaseActionContext))
                    return false;

                // Distance is measured from the player root, not from this capsule-bottom object.
                if (Vector3.Distance(playerTransform.position, currentTarget.transform.position) > TakedownDistance)
                    return false;

                return true;
            }
        }

        private void Update()
        {
            // Returning here also skips the interact check and the capsule repositioning for the
            // whole sequence.
            if (isPerformingTakedown)
            {
                entrance.ModeManager.ApplyMinimalGravity();
                return;
            }

            if (Input.GetButtonDown("Interact"))
            {
                TryStartTakedown();
            }

            var playerSitDownState = playerSitDownController.GetState();
            if (playerSitDownState == CrawlingState.SittingDown
            || playerSitDownState == CrawlingState.StandingUp)
            {
                UpdateMyPositionToCapsuleDownPoint();
            }
        }

        private void TryStartTakedown()
        {
            if (!CanStartTakedown)
            {
                return;
            }

            GameObject closestTarget = PickupRadius.GetCurrentInteractableInViewOrNull();

            if (closestTarget.tag != "AI")
            {
                return;
            }

            var executor = closestTarget.GetComponentInParent<VisionaryActionExecutor>();
            // A Rigidbody on the executor's object marks a valid enemy; without one the takedown
            // aborts with an error log and nothing is removed.
            var rb = executor.GetComponent<Rigidbody>();
            if (rb != null)
            {
                // Destroy is deferred to the end of the frame, so these components still exist
                // while TakedownSequence runs up to its first yield.
                Destroy(closestTarget.GetComponent<VisionaryAlertController>());
                Destroy(closestTarget.GetComponent<VisionaryAlertSoundController>());
                Destroy(closestTarget.GetComponent<VisionaryEyeLightController>());
                Destroy(closestTarget.GetComponent<VisionaryOnScreenPointerController>());
                Destroy(closestTarget.GetComponent<VisionarySoundDetectionController>());
                Destroy(closestTarget.GetComponent<VisionarySoundDetectedSoundController>());
                Destroy(closestTarget.GetComponent<StunTimerDisplay>());
                Destroy(closestTarget.GetComponent<VisionaryStunController>());
                Destroy(executor);
                Destroy(rb);
                Destroy(closestTarget.GetComponent<NavMeshAgent>());
                Destroy(closestTarget.GetComponentInChildren<UniversalAdditionalLightData>());
                Destroy(closestTarget.GetComponentInChildren<Light>());
                Debug.Log("all removed");
            }
            else
            {
                Debug.LogError("NOOOOOOOOO WE ARE GOING TO MAKE TAKEDOWN ON NON-VISIONARY SHIIIIT");
                return;
            }
            // Targets without a Collider on this object skip this step; otherwise PickupRadius
            // receives the exit callback before the collider is switched off.
            Collider closestTargetCollider = closestTarget.GetComponent<Collider>();
            if (closestTargetCollider != null)
            {
                PickupRadius.OnTriggerExit(closestTargetCollider);
                closestTargetCollider.enabled = false;
            }
            StartCoroutine(TakedownSequence(closestTarget));
        }

        private IEnumerator TakedownSequence(GameObject visionary)
        {
            // Set before anything else so Update stops taking input and ThirdPersonLightController
            // switches to its brighter mode.
            isPerformingTakedown = true;

            entrance.EnterTakedown(playerTransform, visionary);

            if (TakedownAnimatorController != null && entrance.ModeManager.ModelAnimator != null)
            {
                entrance.ModeManager.ModelAnimator.runtimeAnimatorController = TakedownAnimatorController;
            }

            // This still finds the agent queued for destruction in TryStartTakedown, because
            // StartCoroutine runs this code in the same frame, before the deferred Destroy
            // happens.
            if (visionary.GetComponent<NavMeshAgent>() != null)
            {
                Destroy(visionary.GetComponent<NavMeshAgent>());
            }

            if (visionary.GetComponent<VisionaryActionExecutor>() != null)
            {
                visionary.GetComponent<VisionaryActionExecutor>().enabled = false;
            }

            VisionaryPlayerDetection detection = visionary.GetComponentInChildren<VisionaryPlayerDetection>();
            if (detection != null)
            {
                detection.enabled = false;
            }

            // Requests the FinishedByPlayer state on the enemy's own state machine.
            visionary.GetComponent<VisionaryStateMachineControllable>().FireIfCan(VisionaryState.FinishedByPlayer);

            visionaryAnimator = visionary.GetComponentInChildren<Animator>();

            // Root motion lets the takedown clips move both characters; the enemy's previous
            // setting is saved inside EnableRootMotion.
            EnableRootMotion(entrance.ModeManager.ModelAnimator);
            EnableRootMotion(visionaryAnimator);

            if (entrance.ModeManager.ModelAnimator != null)
            {
                entrance.ModeManager.ModelAnimator.SetTrigger(PlayerAnimationTrigger);
            }

            yield return new WaitForSeconds(SequenceDuration);

            DisableRootMotion(entrance.ModeManager.ModelAnimator);
            DisableRootMotion(visionaryAnimator);

            FinishTakedown(visionary);
        }

        private void FinishTakedown(GameObject visionary)
        {
            // After the re-parenting and mode exit, the enemy's colliders and animator are
            // disabled and its Rigidbody removed, leaving a static body.
            entrance.ExitTakedown(playerTransform, visionary);

            if (visionary != null)
            {
                Collider[] visionaryColliders = visionary.GetComponentsInChildren<Collider>();
                foreach (Collider col in visionaryColliders)
                {
                    col.enabled = false;
                }

                Animator visionaryAnimator = visionary.GetComponentInChildren<Animator>();
                if (visionaryAnimator != null)
                {
                    visionaryAnimator.enabled = false;
                }

                Rigidbody visionaryRb = visionary.GetComponent<Rigidbody>();
                if (visionaryRb != null)
                {
                    Destroy(visionaryRb);
                }
            }

            // Clearing the flag last re-enables input in Update and returns the third-person light
            // to normal intensity.
            isPerformingTakedown = false;
        }

        /// <summary>
        /// The player model always gets root motion on; any other animator has its current value
        /// saved in originalVisionaryRootMotion first.
        /// </summary>
        private void EnableRootMotion(Animator animator)
        {
            if (animator == null) return;

            if (animator == entrance.ModeManager.ModelAnimator)
            {
                animator.applyRootMotion = true;
                return;
            }

            originalVisionaryRootMotion = animator.applyRootMotion;
            animator.applyRootMotion = true;
        }

        /// <summary>
        /// The player model always ends with root motion off, while the enemy gets back the value
        /// EnableRootMotion saved.
        /// </summary>
        private void DisableRootMotion(Animator animator)
        {
            if (animator == null) return;

            if (animator == entrance.ModeManager.ModelAnimator)
            {
                animator.applyRootMotion = false;
                return;
            }

            animator.applyRootMotion = originalVisionaryRootMotion;
        }
    }
}
