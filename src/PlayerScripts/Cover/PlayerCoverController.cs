using NaughtyAttributes;
using UnityEngine;
using UnityEngine.InputSystem;
using PlayerScripts.MainCharacterPrefab;

namespace PlayerScripts.Cover
{
    /// <summary>
    /// Контроллер режима cover, отвечающий за движение и вход/выход из cover-режима.
    /// Управляет позицией персонажа вдоль стен и обеспечивает корректную работу в 3D пространстве.
    /// Смонтирован на родителе (игроке), который использует компонент PlayerCoverEntrance и родительский компонент ThirdPersonModeManager.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(CoverWallDetector))]
    [RequireComponent(typeof(PlayerCoverEntrance))]
    [RequireComponent(typeof(PlayerCoverNavmeshAdapter))]
    public class PlayerCoverController : MonoBehaviour
    {
        private CoverWallDetector wallDetector;
        private PlayerCoverEntrance coverEntrance;
        private PlayerCoverNavmeshAdapter navmeshAdapter;
        private PlayerCoverAutoDash autoDash;
        private Vector3 gravityVelocity;

        [SerializeField] private float coverMoveSpeed = 3f;

        [ShowNativeProperty]
        public bool IsPlayerStationary => Mathf.Abs(moveInput.x) < 0.1f;

        [ShowNonSerializedField] private Vector2 moveInput;
        private PlayerCoverAnimator coverAnimator;
        // Внешние зависимости
        private CharacterController characterController => coverEntrance.characterController;
        private PlayerController playerController => coverEntrance.playerController;
        private ObjectDragController objectDragController => coverEntrance.objectDragController;
        private PlayerUIInventory uiInventory => coverEntrance.playerUIInventory;
        [ShowNonSerializedField]
        private Vector3 currentWallNormal;
        [ShowNonSerializedField]
        private Vector3 lastMoveDirection;
        [ShowNonSerializedField]
        public bool IsInCover;
        /// <summary>
        /// All conditions must hold: a wall in front, no inventory open, nothing being dragged, not
        /// standing, grounded, and on the cover agent's NavMesh.
        /// </summary>
        public bool CanStartCover
        {
            get
            {
                if (IsInCover) return false;
                var (wallPoint, _) = wallDetector.GetFrontalWall();
                return wallPoint != null &&
                   !uiInventory.IsInInventory &&
                   !objectDragController.IsAttached &&
                   !playerController.IsStanding &&
                   characterController.isGrounded &&
                   navmeshAdapter.IsPositionOnNavMeshForAgent(transform.position);
            }
        }
        private void Awake()
        {
            wallDetector = GetComponent<CoverWallDetector>();
            coverEntrance = GetComponent<PlayerCoverEntrance>();
            navmeshAdapter = GetComponent<PlayerCoverNavmeshAdapter>();
            autoDash = GetComponent<PlayerCoverAutoDash>();
        }
        /// <summary>
        /// Input System callback for Interact action. Toggles cover mode.
        /// </summary>
        public void OnInteract(InputValue value)
        {
            if (IsInCover)
            {
                ExitCoverMode();
            }
            else
            {
                if (CanStartCover)
                {
                    // The wall is queried again, since the getter above only returned whether one
                    // exists.
                    var (wallPoint, wallNormal) = wallDetector.GetFrontalWall();
                    (IsInCover, coverAnimator) = coverEntrance.EnterCover(wallNormal, wallPoint);
                }
            }
        }

        /// <summary>
        /// Выход из cover-режима.
        /// </summary>
        public void ExitCoverMode()
        {
            // If an auto dash is currently in progress, cancel it first so that modelTransform returns to childed state
            autoDash?.CancelDash();

            coverEntrance.ExitCoverMode();
            IsInCover = false;
            // The next wall starts with no move, so no dash is offered from this wall's direction.
            lastMoveDirection = Vector3.zero;
        }

        public void Update()
        {
            if (IsInCover)
            {
                // Order matters: gravity first, then the move along the wall, then the dash check,
                // which uses the direction and normal this movement just stored.
                ApplyGravity();
                HandleCoverMovement();
                CheckAutoDashOpportunity();
            }
        }
        public void OnMoveCharacter(InputValue value)
        {
            // Input is ignored during a dash, so whatever moveInput held before the dash is still
            // there afterwards.
            if (autoDash != null && autoDash.IsDashing) return;
            moveInput = value.Get<Vector2>();
        }

        /// <summary>
        /// Движение вдоль ребра navmesh в режиме cover.
        /// </summary>
        private void HandleCoverMovement()
        {
            if (autoDash != null && autoDash.IsDashing) return;

            float moveInputAxisX = moveInput.x;
            // A horizontal dead zone of 0.1; vertical input is never used in cover.
            if (Mathf.Abs(moveInputAxisX) < 0.1f)
            {
                coverAnimator?.InCoverIdleState();
                // Not moving, no need to process
                return;
            }

            // Get closest edge info using NavMesh
            var hasEdge = navmeshAdapter.TryGetNavMeshEdgeInfo(transform.position,
                out Vector3 edgeTangent, out Vector3 edgeNormal, out _);

            if (!hasEdge)
            {
                // No edge found, stop movement
                coverAnimator?.InCoverIdleState();
                return;
            }

            // Stored only when an edge is found, so the dash check uses the last valid normal.
            currentWallNormal = edgeNormal;

            // Camera-relative motion along the edge tangent (world space, projected on XZ)
            Vector3 camRight = coverEntrance.thirdPersonCameraController.cameraTransform.right;
            camRight.y = 0f;
            camRight.Normalize();
            // Choose edge direction that best matches camera right
            float dot = Vector3.Dot(camRight, edgeTangent);
            // The sign flips the tangent to match the camera's right, so pressing right moves
            // screen-right whichever way the edge winds.
            Vector3 targetDirection = edgeTangent * Mathf.Sign(dot) * moveInputAxisX;
            // This is kept after input is released; CheckAutoDashOpportunity relies on it to know
            // which wall end to test.
            lastMoveDirection = targetDirection.normalized;

            // Calculate and apply movement along the edge tangent
            Vector3 move = targetDirection * (coverMoveSpeed * Time.deltaTime);
            Vector3 targetPos = transform.position + move;

            // Check if target position is still on navigable area using agent-specific validation
            if (navmeshAdapter.IsPositionOnNavMeshForAgent(targetPos))
            {
                characterController.Move(move);
                // Rotate model to face movement direction
                if (coverEntrance.InstantiatedCharacterModel != null)
                {
                    Vector3 facing = Vector3.ProjectOnPlane(targetDirection, Vector3.up).normalized;
                    if (facing != Vector3.zero)
                    {
                        coverEntrance.InstantiatedCharacterModel.transform.rotation = Quaternion.LookRotation(facing, Vector3.up);
                    }
                }
                coverAnimator?.InCoverMovingState();

            }
            else
            {
                coverAnimator?.InCoverIdleState();
            }
        }

        /// <summary>
        /// Проверяет, нужно ли запустить автоматическую перебежку.
        /// </summary>
        private void CheckAutoDashOpportunity()
        {
            if (autoDash == null || autoDash.IsDashing) return;

            // Игрок не должен двигаться (отпустил A/D)
            if (IsPlayerStationary && lastMoveDirection != Vector3.zero)
            {
                autoDash.CheckAutoDashOpportunity(currentWallNormal, lastMoveDirection);
            }
            else
            {
                autoDash.HideDashPreview();
            }
        }

        /// <summary>
        /// Гравитация.
        /// </summary>
        private void ApplyGravity()
        {
            // The 0.1 unit downward probe moves the controller every frame while grounded, keeping
            // it pressed to the floor.
            if (characterController.isGrounded && (characterController.Move(Vector3.down * 0.1f) & CollisionFlags.Below) != 0)
            {
                // A small constant downward speed stops gravity from building up while grounded.
                gravityVelocity.y = -0.5f;
            }
            else
            {
                gravityVelocity.y += Physics.gravity.y * Time.deltaTime;
                characterController.Move(gravityVelocity * Time.deltaTime);
            }
        }
    }
}
