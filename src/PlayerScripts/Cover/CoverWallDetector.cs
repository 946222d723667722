using UnityEngine;

namespace PlayerScripts.Cover
{
    /// <summary>
    /// Detects walls using raycast forward from the camera.
    /// </summary>
    [DisallowMultipleComponent]
    public class CoverWallDetector : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned before GetFrontalWall is called; it is dereferenced without a check.
        /// </summary>
        [Tooltip("камера")]
        public Camera singleCamera;

        [Tooltip("Дистанция луча для обнаружения стены")]
        [SerializeField] private float rayDistance = 0.6f;
        [Tooltip("Допуск вертикальности стены (если |normal.y| <= tolerance, стена считается вертикальной)")]
        [SerializeField] private float verticalTolerance = 0.1f;
        [Tooltip("Слой маска для лучевой проверки")]
        public LayerMask layerMask = ~0;

        /// <summary>
        /// Обнаруживает фронтальную стену по направлению камеры
        /// </summary>
        public (Vector3? wallPoint, Vector3? wallNormal) GetFrontalWall()
        {
            // Обнаруживает фронтальную стену прямо по направлению от камеры
            Vector3 rayOrigin = singleCamera.transform.position;
            Vector3 rayDirection = singleCamera.transform.forward;

            // Casts a short ray along the camera's view, only against layers in layerMask.
            if (Physics.Raycast(rayOrigin, rayDirection, out RaycastHit hit, rayDistance, layerMask))
            {
                Vector3 wallPoint = hit.point;
                Vector3 wallNormal = hit.normal;
                
                // Проверяем, что стена вертикальна (с допуском)
                if (Mathf.Abs(wallNormal.y) <= verticalTolerance)
                {
                    return (wallPoint, wallNormal);
                }
            }
            
            return (null, null);
        }

        /// <summary>
        /// Checks if wall ends in the move direction (for dash logic).
        /// Performs a raycast towards the wall from a point ahead of the player in moveDirection.
        /// </summary>
        public bool IsWallEnding(Vector3 playerPosition, Vector3 wallNormal, Vector3 moveDirection)
        {
            // Probes from 1.5 units ahead along moveDirection, 1 unit back toward the wall; no hit
            // means the wall has ended.
            float checkRayDistance = 1f; // Distance to check towards the wall
            
            // Start ray ahead of the player along moveDirection
            Vector3 rayStart = playerPosition + moveDirection * 1.5f;
            // Assumes wallNormal points out of the wall, so its negation aims at the wall surface.
            Vector3 rayDirection = -wallNormal; // Direction towards the wall (perpendicular to wall plane)
            
            // Perform raycast from the point ahead towards the wall
            bool hasWall = Physics.Raycast(rayStart, rayDirection, checkRayDistance, layerMask);
            
            // If no wall found in that direction, the wall is ending
            return !hasWall;
        }
    }
}
