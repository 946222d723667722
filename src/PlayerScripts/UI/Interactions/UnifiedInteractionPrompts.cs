/*
 * Each frame recomputes four prompts on PlayerUIInteractableObjects: the TV and locker prompts
 * from the object currently in view of the sphere checker, and the cover and takedown prompts from
 * whether those controllers could start right now. Nothing is cached between frames, so a prompt
 * follows its condition immediately. The locker controller is looked up on the checker's object in
 * Start, before the first Update.
 */
using UnityEngine;
using PlayerScripts.Cover;
using PlayerScripts.Takedown;

namespace PlayerScripts.UI.Interactions
{
    /// <summary>
    /// Manages the hints shown for the interact key.
    /// </summary>
    [DisallowMultipleComponent]
    public class UnifiedInteractionPrompts : MonoBehaviour
    {
        [SerializeField]
        private PlayerCoverController playerCoverController;
        [SerializeField]
        private TakedownController takedownController;
        [SerializeField]
        private PlayerUIInteractableObjects uiInteractable;
        [SerializeField]
        private SphereColliderChecker sphereColliderChecker;
        [SerializeField]
        private ActiveSlotController activeSlotController;

        LockerInteractionController lockerInteractionController;

        public void Start()
        {
            lockerInteractionController = sphereColliderChecker.GetComponent<LockerInteractionController>();
            if (lockerInteractionController == null)
            {
                Debug.LogError("cant fidn lockerInteractionController!");
            }
        }

        private void Update()
        {
            // Without the prompt target no prompt is touched, leaving the previous ones as they
            // were.
            if (uiInteractable == null)
            {
                return;
            }

            HandleTvPrompt();

            uiInteractable.ShowCoverPrompt(ShouldShowCoverPrompt());
            uiInteractable.ShowTakedownPrompt(ShouldShowTakedownPrompt());

            HandleLocker();
        }

        private bool ShouldShowCoverPrompt()
        {
            if (playerCoverController == null)
                return false;

            return playerCoverController.CanStartCover;
        }

        private bool ShouldShowTakedownPrompt()
        {
            if (takedownController == null)
                return false;

            return takedownController.CanStartTakedown;
        }

        private void HandleTvPrompt()
        {
            if (sphereColliderChecker == null || activeSlotController == null)
            {
                uiInteractable.ShowTvPrompt(false, "", true);
                return;
            }

            var interactable = sphereColliderChecker.GetCurrentInteractableInViewOrNull();
            var tv = interactable?.GetComponent<InteractableTv>();

            // No TV prompt when nothing in view is a TV or the TV is already playing.
            if (tv == null || tv.isPlaying)
            {
                uiInteractable.ShowTvPrompt(false, "", true);
                return;
            }

            var activeSlot = activeSlotController.GetActiveSlot();
            // A TV in view with no tape in the active slot shows "вам требуется кассета" (you need
            // a cassette); this is the only case passing false as the third argument.
            if (activeSlot?.slot?.pickedObject == null ||
                activeSlot.slot.pickedObject.pickupInfo?.PickupType != PickupType.Tape)
            {
                uiInteractable.ShowTvPrompt(true, "вам требуется кассета", false);
                return;
            }

            // With a tape in the slot the prompt names it, e.g. a tape named A gives "прослушать
            // кассету A" (listen to tape A).
            var tapeName = activeSlot.slot.pickedObject.pickupInfo.PickupName;
            uiInteractable.ShowTvPrompt(true, $"прослушать кассету {tapeName}", true);
        }

        void HandleLocker()
        {
            if (sphereColliderChecker == null || activeSlotController == null)
            {
                uiInteractable.ShowLockerPrompt(false);
                return;
            }

            var interactable = sphereColliderChecker.GetCurrentInteractableInViewOrNull();
            var locker = interactable?.GetComponent<InteractableLocker>();
            if (locker == null)
            {
                uiInteractable.ShowLockerPrompt(false);
                return;
            }

            // Shown only while the locker's event provider does not report it open and no opening
            // is in progress.
            uiInteractable.ShowLockerPrompt(!locker.eventProvider.openLocker && !lockerInteractionController.IsOpening);
        }
    }
}
