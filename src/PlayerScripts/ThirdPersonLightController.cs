/*
 * Moves a point light with the third-person camera pivot and brightens it while the player is in
 * cover or performing a takedown. Update polls both controllers, changes intensity only when that
 * mode flips, and repositions the light every frame. Each switch sets intensity from the base
 * value read in Awake, so repeated switches never compound.
 */
using UnityEngine;
using PlayerScripts.Cover;
using PlayerScripts.Takedown;

namespace PlayerScripts
{
    [DisallowMultipleComponent]
    public class ThirdPersonLightController : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private TakedownController takedownController;
        [SerializeField]
        public ThirdPersonCameraController thirdPersonCameraController;

        private PlayerCoverController coverController;

        [Header("Свет")]
        [SerializeField]
        public Light pointLight;

        /// <summary>
        /// With a base intensity of 2 and the default 10, the light runs at 20 in third-person
        /// mode.
        /// </summary>
        [Tooltip("Во скольлко раз свечение делать сильнее")]
        [SerializeField]
        public float ThirdPersonLightMultiplier = 10f;

        [SerializeField]
        public Vector3 pivotOffset = new Vector3(0f, 1.5f, 0f);

        /// <summary>
        /// Captured once in Awake; stays 0 if no light was assigned at that point.
        /// </summary>
        float originalPointLightIntensity;
        /// <summary>
        /// Last applied mode, starting false, so the first Update changes intensity only if cover
        /// or a takedown is already active.
        /// </summary>
        private bool isInThirdPersonMode;

        private void Awake()
        {
            coverController = GetComponent<PlayerCoverController>();
            if (pointLight != null)
            {
                originalPointLightIntensity = pointLight.intensity;
            }
        }

        private void Update()
        {
            bool newState = IsInThirdPersonMode();

            if (newState != isInThirdPersonMode)
            {
                isInThirdPersonMode = newState;
                ApplyThirdPersonMode(isInThirdPersonMode);
            }

            // Runs in both modes; SnapToPivot performs the same move for an explicitly given
            // pivot.
            pointLight.transform.position =
                thirdPersonCameraController.pivot.transform.position + pivotOffset;
        }

        /// <summary>
        /// Moves the third-person light to the pivot position plus the offset.
        /// </summary>
        public void SnapToPivot(Transform pivot)
        {
            if (pivot == null) return;
            pointLight.transform.position = pivot.transform.position + pivotOffset;
        }

        private bool IsInThirdPersonMode()
        {
            if (coverController != null && coverController.IsInCover)
                return true;

            if (takedownController != null && takedownController.IsPerformingTakedown)
                return true;

            return false;
        }

        private void ApplyThirdPersonMode(bool thirdPersonActive)
        {
            if (pointLight != null)
            {
                if (thirdPersonActive)
                {
                    pointLight.intensity = originalPointLightIntensity * ThirdPersonLightMultiplier;
                }
                else
                {
                    pointLight.intensity = originalPointLightIntensity;
                }
            }
        }
    }
}
