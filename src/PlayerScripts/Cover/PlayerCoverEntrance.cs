/*
 * Puts the player into cover against a wall and takes them out again. Awake caches the mode
 * manager and NavMesh adapter, and Start reads the player's CharacterController, PlayerController,
 * drag and inventory components into public fields that PlayerCoverController checks before it
 * allows cover. EnterCover switches to third-person mode, turns the model to face along the wall,
 * starts the cover idle animation, moves the character controller to a point just off the wall,
 * and makes the model the camera pivot. ExitCoverMode clears the dash preview and leaves the mode.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using PlayerScripts.MainCharacterPrefab;
namespace PlayerScripts.Cover
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(ThirdPersonModeManager))]
    [RequireComponent(typeof(PlayerCoverController))]
    [RequireComponent(typeof(PlayerCoverNavmeshAdapter))]
    public class PlayerCoverEntrance : MonoBehaviour
    {
        [Tooltip("объект к которому присобачена камера до того как вошли в cover-режим")]
        public Transform cameraGroupingObject;

        [Tooltip("игрок (parent-объект)")]
        public Transform player;

        [Tooltip("камера для вида от третьего лица")]
        public ThirdPersonCameraController thirdPersonCameraController;

        private ThirdPersonModeManager modeManager;
        private PlayerCoverNavmeshAdapter navmeshAdapter;

        [HideInInspector]
        public CharacterController characterController;
        [HideInInspector]
        public PlayerController playerController;
        [HideInInspector]
        public ObjectDragController objectDragController;
        [HideInInspector]
        public PlayerUIInventory playerUIInventory;

        [SerializeField] private float coverOffset = 0.5f; // Отступ от стены для корректного позиционирования
        /// <summary>
        /// Forwards to the mode manager on every access, so the auto-dash and the controller always
        /// see the model that exists now.
        /// </summary>
        public GameObject InstantiatedCharacterModel => modeManager.InstantiatedCharacterModel;
        private void Awake()
        {
            modeManager = GetComponent<ThirdPersonModeManager>();
            navmeshAdapter = GetComponent<PlayerCoverNavmeshAdapter>();
        }
        public void Start()
        {
            // These fields are filled only in Start, so they stay null until the first frame.
            characterController = player.GetComponent<CharacterController>();
            playerController = player.GetComponent<PlayerController>();
            objectDragController = player.GetComponentInChildren<ObjectDragController>();
            playerUIInventory = player.GetComponentInChildren<PlayerUIInventory>();
        }
        /// <summary>
        /// Вход в режим cover
        /// </summary>
        public (bool result, PlayerCoverAnimator animatorRef) EnterCover([DisallowNull] Vector3? wallNormal, [DisallowNull] Vector3? frontalWallPoint)
        {
            // Entire cover-режим is considered universal third-person режим
            modeManager.EnterMode(player, player, true);

            // Align the instantiated character model to face away from the wall (like looking ahead)
            // Calculate direction along the wall (perpendicular to wall normal)
            Vector3 wallDirection = Vector3.Cross(Vector3.up, wallNormal.Value).normalized;
            // Uses the same Cross(up, normal) formula as the adapter's edge tangent, so the facing
            // here matches movement along NavMesh edges. For example, a normal of (0,0,1) gives a
            // direction of (1,0,0).
            modeManager.InstantiatedCharacterModel.transform.rotation = Quaternion.LookRotation(wallDirection, Vector3.up);
            var coverAnimator = modeManager.InstantiatedCharacterModel.GetComponent<PlayerCoverAnimator>();
            if (coverAnimator != null)
            {
                coverAnimator.InCoverIdleState();
            }

            // The cover point is pushed out from the wall by coverOffset. For example, a wall
            // point of (2,0,5) with a normal of (0,0,-1) gives (2,0,4.5).
            Vector3 targetPosition = frontalWallPoint.Value + coverOffset * wallNormal.Value;
            
            // Check if target position is on NavMesh and move directly to it
            if (navmeshAdapter.TryGetClosestPointOnNavMesh(targetPosition, out Vector3 closestPoint))
            {
                Debug.Log($"navmesh позиция {closestPoint}");
                // Move takes a displacement rather than a position, and collisions can stop it
                // short of the NavMesh point.
                Vector3 navMeshMovement = closestPoint - transform.position;
                characterController.Move(navMeshMovement);
            }
            else
            {
                Vector3 move = targetPosition - transform.position;
                characterController.Move(move);
            }
            modeManager.SetCameraPivot(modeManager.InstantiatedCharacterModel.transform);
            // Always reports success. The animator may be null, and the controller calls it only
            // through null-conditional calls.
            return (true, coverAnimator);
        }

        /// <summary>
        /// Выход из режима cover
        /// </summary>
        public void ExitCoverMode()
        {
            // PlayerCoverController.ExitCoverMode has already cancelled any running dash before it
            // calls this method.
            GetComponent<PlayerCoverAutoDash>()?.HideDashPreview();
            modeManager.ExitMode(player);
        }
    }
}
