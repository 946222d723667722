using UnityEngine;
using NaughtyAttributes;
using UnityEngine.Serialization;

/// <summary>
///  ▸ Defines a rectangular patrol area around this GameObject's position.
///  ▸ Provides helper methods for clamping and sampling points within that area.
/// </summary>
[DisallowMultipleComponent]
public class RatPatrolZone : MonoBehaviour
{
    [Header("Patrol Bounds")]
    [FormerlySerializedAs("_boundsSize")] [SerializeField] private Vector3 boundsSize = new Vector3(5f, 1f, 5f);
    
    [ShowNativeProperty]
    public Vector3 Center => transform.position;
    public Vector3 BoundsSize => boundsSize;

    /// <summary>
    /// Attempts to find a random NavMesh‐valid point within the bounds.
    /// </summary>
    public bool TryGetRandomPoint(out Vector3 point, float sampleDistance = 2f)
    {
        // A uniform offset within a box of half-size boundsSize/2 on X and Z; e.g. for 5×5 the
        // offset is in [-2.5, 2.5].
        Vector3 offset = new Vector3(
            Random.Range(-boundsSize.x / 2f, boundsSize.x / 2f),
            0f,
            Random.Range(-boundsSize.z / 2f, boundsSize.z / 2f)
        );
        Vector3 randomPos = Center + offset;
        
        UnityEngine.AI.NavMeshHit hit;
        // The snapped point can lie up to sampleDistance outside the box, so the rat may later be
        // judged out of bounds and sent back to the centre.
        if (UnityEngine.AI.NavMesh.SamplePosition(randomPos, out hit, sampleDistance, UnityEngine.AI.NavMesh.AllAreas))
        {
            point = hit.position;
            return true;
        }

        // Callers that ignore the result receive the world origin here.
        point = Vector3.zero;
        return false;
    }

    /// <summary>
    /// Falls back to the raw centre, which may be off the NavMesh, so SetDestination can still fail
    /// there.
    /// </summary>
    public Vector3 GetCenterOnNavMesh(float sampleDistance = 2f)
    {
        UnityEngine.AI.NavMeshHit hit;
        if (UnityEngine.AI.NavMesh.SamplePosition(Center, out hit, sampleDistance, UnityEngine.AI.NavMesh.AllAreas))
        {
            return hit.position;
        }
        // If no valid point found, fall back to the object’s transform position:
        return transform.position;
    }

    /// <summary>
    /// Checks whether worldPosition is inside the X and Z bounds (ignores Y entirely).
    /// </summary>
    public bool IsPositionInBoundsIgnoreHeight(Vector3 worldPosition)
    {
        float halfX = boundsSize.x / 2f;
        float halfZ = boundsSize.z / 2f;
        var center = Center;

        // Inclusive edges: a point exactly on the border counts as inside.
        bool insideX = worldPosition.x >= center.x - halfX && worldPosition.x <= center.x + halfX;
        bool insideZ = worldPosition.z >= center.z - halfZ && worldPosition.z <= center.z + halfZ;

        return insideX && insideZ;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0f, 1f, 0f, 0.3f);
        // The gizmo shows boundsSize.y, but the bounds check never uses it.
        Gizmos.DrawWireCube(Center, boundsSize);

        Gizmos.color = new Color(0f, 1f, 0f, 0.1f);
        Gizmos.DrawCube(Center, boundsSize);
        
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(Center, 0.15f);
    }
}
