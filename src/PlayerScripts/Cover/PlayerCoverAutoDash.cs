using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.InputSystem;
using PlayerScripts.MainCharacterPrefab;

namespace PlayerScripts.Cover
{
    /// <summary>
    /// Компонент, отвечающий за автоматическую перебежку на 90 градусов за стеной (или через внешний угол слева/справа).
    /// Повесьте этот компонент на основной объект игрока.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(PlayerCoverNavmeshAdapter))]
    [RequireComponent(typeof(PlayerCoverEntrance))]
    [RequireComponent(typeof(CoverDashPositioner))]
    [RequireComponent(typeof(CoverPathVisualizer))]
    public class PlayerCoverAutoDash : MonoBehaviour
    {
        /// <summary>
        /// Cached in Awake; the RequireComponent attributes above guarantee all four exist on this
        /// object.
        /// </summary>
        private CoverDashPositioner dashPositioner;
        private PlayerCoverEntrance coverEntrance;
        private PlayerCoverNavmeshAdapter navmeshAdapter;
        private CoverPathVisualizer pathVisualizer;
        /// <summary>
        /// Looked up on every access, so it follows whichever model instance PlayerCoverEntrance
        /// currently holds; null while there is no model.
        /// </summary>
        private NavMeshAgent navAgent =>
            coverEntrance.InstantiatedCharacterModel != null
                ? coverEntrance.InstantiatedCharacterModel.GetComponent<NavMeshAgent>()
                : null;

        [Header("Dash Movement Settings")]
        [SerializeField, Tooltip("Speed of the dash movement")]
        private float dashSpeed = 5.0f;
        public ThirdPersonCameraController thirdPersonCameraController;
        private Coroutine dashCoroutine;
        /// <summary>
        /// Null whenever no preview is shown; ExecuteAutoDash reads .Value, so a dash must only
        /// start after a successful destination search.
        /// </summary>
        private Vector3? dashDestination;
        private bool isAutoDashAvailable;
        private bool isDashing;
        public bool IsDashing => isDashing;

        private void Awake()
        {
            dashPositioner = GetComponent<CoverDashPositioner>();
            coverEntrance = GetComponent<PlayerCoverEntrance>();
            navmeshAdapter = GetComponent<PlayerCoverNavmeshAdapter>();
            pathVisualizer = GetComponent<CoverPathVisualizer>();
        }

        private void Start()
        {
            pathVisualizer?.Initialize();
        }

        /// <summary>
        /// Вызывается PlayerCoverController каждый кадр, когда игрок остановился после движения вдоль стены.
        /// Принимает используемую нормаль стены и направление движения.
        /// </summary>
        public bool CheckAutoDashOpportunity(Vector3 wallNormal, Vector3 moveDirection)
        {
            // While a dash runs, the preview and stored destination are left untouched.
            if (isDashing) return false;
            if (moveDirection == Vector3.zero)
            {
                HideDashPreview();
                return false;
            }

            // A dash is offered only when the wall ends in the direction the player last moved.
            if (!dashPositioner.IsWallEndingInDirection(wallNormal, moveDirection))
            {
                HideDashPreview();
                return false;
            }

            // On success the destination is stored and the preview drawn, which is what lets
            // OnJump start the dash.
            if (dashPositioner.TryFindDashDestination(wallNormal, moveDirection, out Vector3 destination))
            {
                dashDestination = destination;
                isAutoDashAvailable = true;
                pathVisualizer?.ShowPath(transform.position, destination);
                return true;
            }

            HideDashPreview();
            return false;
        }

        /// <summary>
        /// Input System callback for Jump action. Starts automatic dash if available.
        /// </summary>
        public void OnJump(InputValue value)
        {
            // Both flags are checked so a held or repeated jump cannot restart a dash that is
            // already running.
            if (value.isPressed && isAutoDashAvailable && !isDashing)
            {
                StartAutoDash();
            }
        }

        private void StartAutoDash()
        {
            // Only one dash coroutine may run; a leftover one is stopped before the new one
            // starts.
            if (dashCoroutine != null) StopCoroutine(dashCoroutine);
            dashCoroutine = StartCoroutine(ExecuteAutoDash());
        }

        private IEnumerator ExecuteAutoDash()
        {
            // Set first so the controller stops reading move input and moving along the edge
            // during the dash.
            isDashing = true;
            pathVisualizer?.HidePath();

            var model = coverEntrance.InstantiatedCharacterModel;
            if (model == null)
            {
                FinalizeDash();
                yield break;
            }

            var agent = navAgent;
            if (agent == null)
            {
                FinalizeDash();
                yield break;
            }

            // Включаем агента
            agent.enabled = true;
            agent.speed = dashSpeed; // Higher speed for a snappy dash
            // The agent is enabled only for the dash and is disabled again in FinalizeDash or
            // CancelDash.
            agent.SetDestination(dashDestination.Value);

            // Play dashing animation
            var modelAnim = model.GetComponent<PlayerCoverAnimator>();
            modelAnim?.HandleDashingState();

            // Ждем прибытия
            while (agent.pathPending || agent.remainingDistance > 0.1f) yield return null;

            // Arrival means the path is computed and under 0.1 units remain.
            FinalizeDash();
        }

        private void FinalizeDash()
        {
            // Выключаем агента, возвращаем контроль контроллеру
            if (navAgent != null) navAgent.enabled = false;
            // The state is reset before repositioning, so a new preview can be found on the next
            // frame.
            isDashing = false;
            isAutoDashAvailable = false;
            dashDestination = null;
            dashCoroutine = null;
            // A dash that found no model or agent moved nothing, so there is nothing to sync.
            if (navAgent == null) return;

            // Синхронизируем CharacterController с новой позицией агента
            var newWorldPos = navAgent.transform.position;
            // The model sits ModelYOffset above the player root, so the root goes below the agent
            // and the agent returns to that local offset. Example: agent at y 1.2 with offset 1.0
            // puts the root at y 0.2.
            var yOffset = GetComponent<ThirdPersonModeManager>().ModelYOffset;
            coverEntrance.player.transform.position = newWorldPos + new Vector3(0, -yOffset, 0);
            navAgent.transform.localPosition = new Vector3(0, yOffset, 0);

            // Update model rotation to face new edge
            if (coverEntrance.InstantiatedCharacterModel != null)
            {
                UpdateModelRotationAfterDash();
                // Return to idle animation state
                var modelAnim = coverEntrance.InstantiatedCharacterModel.GetComponent<PlayerCoverAnimator>();
                modelAnim?.InCoverIdleState();
            }
            // The camera and light jump straight to the new pivot instead of easing over from the
            // old spot.
            thirdPersonCameraController.SnapToPivot();
            GetComponent<ThirdPersonLightController>().SnapToPivot(thirdPersonCameraController.pivot);
        }

        private void UpdateModelRotationAfterDash()
        {
            // Get the current edge information at new position
            if (navmeshAdapter.TryGetNavMeshEdgeInfo(transform.position, out Vector3 edgeTangent, out _, out _))
            {
                // Align model to face along the edge (similar to PlayerCoverController)
                coverEntrance.InstantiatedCharacterModel.transform.rotation = Quaternion.LookRotation(edgeTangent, Vector3.up);
            }
        }

        public void HideDashPreview()
        {
            isAutoDashAvailable = false;
            dashDestination = null;
            pathVisualizer?.HidePath();
        }

        /// <summary>
        /// Cancels an active dash, stopping the NavMeshAgent and restoring control.
        /// </summary>
        public void CancelDash()
        {
            // When no dash is running, there is nothing to stop or reset.
            if (!isDashing) return;

            if (dashCoroutine != null)
            {
                StopCoroutine(dashCoroutine);
                dashCoroutine = null;
            }

            // Unlike FinalizeDash, the player root is not moved, so it stays where the dash began.
            if (navAgent != null) navAgent.enabled = false;

            isDashing = false;
            HideDashPreview();

            // Return to idle animation
            if (coverEntrance.InstantiatedCharacterModel != null)
            {
                var modelAnim = coverEntrance.InstantiatedCharacterModel.GetComponent<PlayerCoverAnimator>();
                if (modelAnim != null)
                {
                    modelAnim.InCoverIdleState();
                }
            }
        }
    }
}
