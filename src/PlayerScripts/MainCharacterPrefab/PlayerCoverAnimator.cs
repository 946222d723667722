/*
 * Drives cover animation on the sibling Animator by caching it, starting in idle cover, and
 * exposing idle, moving and dash methods that each keep InCover true and differ only in
 * CoverMoving and SpeedMagnitude.
 */
using UnityEngine;
using UnityEngine.Animations;

namespace PlayerScripts.MainCharacterPrefab
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Animator))]
    public class PlayerCoverAnimator : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// SpeedMagnitude value written when dashing; normal cover movement writes 1 instead.
        /// </summary>
        [field: SerializeField]
        public float speedDashMagnitudeValue = 2f;

        #region Animation hash ids

        /// <summary>
        /// Hashes are computed once per instance so each SetBool or SetFloat call skips the string
        /// lookup.
        /// </summary>
        private readonly int inCoverHash = Animator.StringToHash("InCover");
        private readonly int coverMovingHash = Animator.StringToHash("CoverMoving");
        private readonly int speedMagnitudeHash = Animator.StringToHash("SpeedMagnitude");

        #endregion

        #endregion

        #region Private fields

        private Animator animator;

        #endregion

        #region Methods

        public void Awake()
        {
            animator = GetComponent<Animator>();
        }

        public void Start()
        {
            animator = GetComponent<Animator>();
            // Start runs after Awake, so the Animator is set when idle cover is applied.
            InCoverIdleState();
        }

        #region State animations

        public void InCoverIdleState()
        {
            animator.SetBool(inCoverHash, true);
            // SpeedMagnitude is not reset here, so it keeps the last moving or dash value.
            animator.SetBool(coverMovingHash, false);
        }

        public void InCoverMovingState()
        {
            animator.SetBool(inCoverHash, true);
            animator.SetBool(coverMovingHash, true);
            animator.SetFloat(speedMagnitudeHash, 1f);
        }

        public void HandleDashingState()
        {
            animator.SetBool(inCoverHash, true);
            animator.SetBool(coverMovingHash, true);
            animator.SetFloat(speedMagnitudeHash, speedDashMagnitudeValue);
        }

        #endregion

        #endregion
    }
}
