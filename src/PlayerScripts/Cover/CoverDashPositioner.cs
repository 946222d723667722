/*
 * Picks a dash destination for a player in cover. It samples NavMesh edges around a point ahead in
 * the movement direction and keeps those whose horizontal normal lines up with the current wall's.
 * Of those, it returns the nearest one that the adapter reports as reachable within the path
 * length limit. NavMesh queries go through the sibling PlayerCoverNavmeshAdapter and wall-end
 * checks through the sibling CoverWallDetector; both are cached in Awake and guaranteed present by
 * RequireComponent. Callers pass the wall normal and movement direction on each call, and the
 * component keeps no state between calls besides its settings.
 */
using UnityEngine;
using UnityEngine.AI;

namespace PlayerScripts.Cover
{
    /// <summary>
    /// Finds NavMesh edges for dash destination calculation.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(PlayerCoverNavmeshAdapter))]
    [RequireComponent(typeof(CoverWallDetector))]
    public class CoverDashPositioner : MonoBehaviour
    {
        [Header("Search Settings")]
        [Tooltip("Distance ahead to search for next cover")]
        [SerializeField] private float dashSearchDistance = 5f;
        [Tooltip("Radius to search for NavMesh edges from target point")]
        [SerializeField] private float edgeSearchRadius = 3f;
        [Tooltip("Maximum valid path length for dash")]
        [SerializeField] private float maxPathLength = 8f;

        /// <summary>
        /// 0.95 accepts an edge whose horizontal normal is within roughly 18 degrees of the wall's
        /// horizontal normal.
        /// </summary>
        [Tooltip("Dot product threshold for matching wall normals")]
        [SerializeField] private float normalMatchThreshold = 0.95f;

        private PlayerCoverNavmeshAdapter navmeshAdapter;
        private CoverWallDetector wallDetector;

        private void Awake()
        {
            navmeshAdapter = GetComponent<PlayerCoverNavmeshAdapter>();
            wallDetector = GetComponent<CoverWallDetector>();
        }

        /// <summary>
        /// Attempts to find a valid dash destination in the movement direction.
        /// </summary>
        public bool TryFindDashDestination(
            Vector3 currentWallNormal,
            Vector3 moveDirection,
            out Vector3 destination)
        {
            // Set first so that every false return leaves the player's current position in
            // destination.
            destination = transform.position;
            
            if (moveDirection == Vector3.zero)
            {
                return false;
            }

            // 1. Find NavMesh edge in movement direction
            Vector3 targetPoint = transform.position + moveDirection * dashSearchDistance;
            
            // The search centre is moveDirection scaled by dashSearchDistance without normalizing,
            // so longer input vectors reach further: direction (1,0,0) from the origin searches
            // around (5,0,0) within a 3-unit radius.
            NavMeshHit[] edgeHits = navmeshAdapter.FindAllNavMeshEdges(targetPoint, edgeSearchRadius);
            
            if (edgeHits == null || edgeHits.Length == 0)
            {
                return false;
            }

            // 2. Match edge normal to current wall normal (XZ plane)
            Vector3 wallNormalXZ = new Vector3(currentWallNormal.x, 0f, currentWallNormal.z).normalized;
            
            // 3. Find best matching edge and validate path
            float minDistance = float.MaxValue;
            Vector3? bestDestination = null;
            
            foreach (NavMeshHit edgeHit in edgeHits)
            {
                // A wall normal with no horizontal part normalizes to zero and gives a dot of 0,
                // so no edge can match it.
                if (IsEdgeNormalMatching(edgeHit.normal, wallNormalXZ))
                {
                    if (navmeshAdapter.IsPathValid(
                        transform.position,
                        edgeHit.position,
                        maxPathLength,
                        out _))
                    {
                        // Among edges that pass both checks, the nearest by straight-line distance
                        // wins, not the one with the shortest path.
                        float distance = Vector3.Distance(transform.position, edgeHit.position);
                        
                        if (distance < minDistance)
                        {
                            minDistance = distance;
                            bestDestination = edgeHit.position;
                        }
                    }
                }
            }

            if (bestDestination.HasValue)
            {
                destination = bestDestination.Value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if the wall ends in the specified direction.
        /// </summary>
        public bool IsWallEndingInDirection(Vector3 wallNormal, Vector3 moveDirection)
        {
            // Pure delegation; the check starts from this object's current position.
            return wallDetector.IsWallEnding(transform.position, wallNormal, moveDirection);
        }

        /// <summary>
        /// Checks if edge normal matches wall normal (dot product threshold).
        /// </summary>
        private bool IsEdgeNormalMatching(Vector3 edgeNormal, Vector3 wallNormalXZ)
        {
            // Heights are dropped so that a sloped edge normal is compared only by its horizontal
            // heading.
            Vector3 edgeNormalXZ = new Vector3(edgeNormal.x, 0f, edgeNormal.z).normalized;
            float dot = Vector3.Dot(edgeNormalXZ, wallNormalXZ);
            
            return dot >= normalMatchThreshold;
        }
    }
}
