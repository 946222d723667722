/*
 * Switches the player between the normal camera setup and a third-person view with a spawned
 * character model. EnterMode hides the camera group, instantiates the model under this transform,
 * activates the third-person camera at the angle of angleSource, disables the player's
 * PlayerController, and caches its CharacterController. ExitMode reverses these steps and destroys
 * the model. When called, ApplyMinimalGravity moves the cached CharacterController by gravity
 * alone.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace PlayerScripts.Cover
{
    [DisallowMultipleComponent]
    public class ThirdPersonModeManager : MonoBehaviour
    {
        [SerializeField] private Transform cameraGroupingObject;
        [SerializeField] private ThirdPersonCameraController thirdPersonCameraController;
        [SerializeField] private GameObject characterModelPrefab;
        /// <summary>
        /// Lowers the model in this transform's local space; when EnterMode is called with
        /// applyOffset false, the model sits at the local origin.
        /// </summary>
        [SerializeField] private float modelYOffset = -0.632f;

        private GameObject instantiatedCharacterModel;
        private Animator modelAnimator;
        private PlayerController playerController;
        private CharacterController characterController;
        private Vector3 gravityVelocity;
        private bool isActive;

        public GameObject InstantiatedCharacterModel => instantiatedCharacterModel;
        public Animator ModelAnimator => modelAnimator;
        public float ModelYOffset => modelYOffset;

        public void EnterMode(Transform playerTransform, Transform angleSource, bool applyOffset = true)
        {
            cameraGroupingObject.gameObject.SetActive(false);

            // EnterMode and ExitMode must alternate. A second EnterMode instantiates another
            // model, and this field keeps only the newest.
            instantiatedCharacterModel = Instantiate(characterModelPrefab, transform);
            instantiatedCharacterModel.transform.localPosition = new Vector3(0f, applyOffset ? modelYOffset : 0f, 0f);

            modelAnimator = instantiatedCharacterModel.GetComponent<Animator>();
            if (modelAnimator == null)
            {
                // Guarantees that ModelAnimator is never null after EnterMode, though an Animator
                // added here starts with no controller.
                modelAnimator = instantiatedCharacterModel.AddComponent<Animator>();
            }

            thirdPersonCameraController.gameObject.SetActive(true);
            thirdPersonCameraController.InitializeAngle(angleSource);

            // GetComponentInParent checks playerTransform itself first, then its ancestors.
            playerController = playerTransform.GetComponentInParent<PlayerController>();
            if (playerController != null)
            {
                playerController.enabled = false;
            }

            characterController = playerTransform.GetComponentInParent<CharacterController>();
            isActive = true;
        }

        public void SetCameraPivot(Transform pivot)
        {
            thirdPersonCameraController.pivot = pivot;
            thirdPersonCameraController.SnapToPivot();
        }

        public void ExitMode(Transform playerTransform)
        {
            thirdPersonCameraController.DeactivateThirdPersonView();
            // Hands the pivot back to the player so the third-person camera follows the player
            // again.
            thirdPersonCameraController.pivot = playerTransform;

            if (instantiatedCharacterModel != null)
            {
                Destroy(instantiatedCharacterModel);
                instantiatedCharacterModel = null;
                modelAnimator = null;
            }

            cameraGroupingObject.gameObject.SetActive(true);

            // Uses the controller found by the last EnterMode; if none was found then, nothing is
            // re-enabled.
            if (playerController != null)
            {
                playerController.enabled = true;
            }

            isActive = false;
        }

        public void ApplyMinimalGravity()
        {
            if (characterController == null) return;

            if (characterController.isGrounded)
            {
                // A small downward speed while grounded keeps the controller pressed to the floor,
                // so isGrounded stays true on the next Move.
                gravityVelocity.y = -0.5f;
            }
            else
            {
                // Speed builds up while airborne; with gravity -9.81 at 60 frames per second,
                // about -0.16 is added each frame.
                gravityVelocity.y += Physics.gravity.y * Time.deltaTime;
            }

            // Speed times frame time gives this frame's displacement; grounded at 60 frames per
            // second, that is -0.5 × 0.0167, about -0.008 units.
            characterController.Move(gravityVelocity * Time.deltaTime);
        }
    }
}
