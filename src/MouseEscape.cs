using UnityEngine;
using UnityEngine.AI;
using NaughtyAttributes;

/// <summary>
/// Flees from the assigned player every frame while enabled and the player is set; does nothing
/// while the player is null.
/// </summary>
[RequireComponent(typeof(NavMeshAgent))]
[DisallowMultipleComponent]
public class MouseEscape : MonoBehaviour
{
    public float stuckTimeThreshold = 1f;
    public float escapeLength = 10f;
    public float randomEscapeLength = 5f;
    public float samplePositionMaxDistance = 2f;
    public float speed = 6f;

    [ReadOnly] public GameObject player;

    private NavMeshAgent navAgent;
    private float stuckTimer = 0f;
    private Vector3 lastPosition;
    private bool isAvoidingCorner;

    private void Start()
    {
        navAgent = GetComponent<NavMeshAgent>();
        if (navAgent == null)
        {
            Debug.LogError("NavMeshAgent не найден на объекте мыши.");
        }

        lastPosition = transform.position;
    }

    private void Update()
    {
        // Both checks guard the whole frame, so clearing the player is enough to stop steering
        // without disabling the component.
        if (navAgent != null && player != null)
        {
            navAgent.speed = speed;
            // Проверка, осталась ли мышь на месте
            if (Vector3.Distance(transform.position, lastPosition) < 0.1f)
            {
                // Counts time spent within 0.1 units of where the mouse last was when it moved that
                // far; e.g. with a threshold of 1, a second there triggers a random redirect.
                stuckTimer += Time.deltaTime;
            }
            else
            {
                stuckTimer = 0f; // Сбрасываем таймер, если мышь продолжает движение
                // Kept until the mouse has moved 0.1 units, so slow movement at any frame rate
                // is not taken for being stuck.
                lastPosition = transform.position;
            }

            // Если мышь застряла на стыке стен
            if (stuckTimer >= stuckTimeThreshold)
            {
                ChangeDirectionToAvoidCorners();
            }
            // A random escape point is walked to before the flight goes on, so the flee destination
            // below does not replace it.
            if (isAvoidingCorner && (navAgent.pathPending || navAgent.remainingDistance > navAgent.stoppingDistance)) return;
            isAvoidingCorner = false;
            // Обычный алгоритм убегания
            Vector3 fleeDirection = (transform.position - player.transform.position).normalized;
            NavMeshHit hit;
            // Samples a point escapeLength away from the player, e.g. 10 units, snapped onto the
            // NavMesh within samplePositionMaxDistance; failure usually means a wall blocks that
            // way.
            if (NavMesh.SamplePosition(transform.position + fleeDirection * escapeLength, out hit, samplePositionMaxDistance, NavMesh.AllAreas))
            {
                navAgent.SetDestination(hit.position);
            }
            else
            {
                MoveAlongWall();
            }
        }
    }

    /// <summary>
    /// A random escape left unfinished is dropped, so the next flight starts with fleeing.
    /// </summary>
    private void OnDisable()
    {
        isAvoidingCorner = false;
    }

    // Метод для случайного изменения направления, если мышь застряла на стыке
    private void ChangeDirectionToAvoidCorners()
    {
        Vector3 randomDirection = Random.insideUnitSphere.normalized;
        // Zeroing Y after normalising shortens the vector, so the offset can be well under
        // randomEscapeLength.
        randomDirection.y = 0;  // Ограничим движения мыши только по плоскости X-Z

        NavMeshHit hit;
        if (NavMesh.SamplePosition(transform.position + randomDirection * randomEscapeLength, out hit, samplePositionMaxDistance, NavMesh.AllAreas))
        {
            navAgent.SetDestination(hit.position);
            isAvoidingCorner = true;
        }

        // Reset even when sampling fails, so the next retry waits another full threshold.
        stuckTimer = 0f;
    }

    // Метод для движения вдоль стены
    private void MoveAlongWall()
    {
        // Slides along the nearest NavMesh edge in whichever direction does not point towards the
        // player.
        NavMeshHit wallHit;
        if (NavMesh.FindClosestEdge(transform.position, out wallHit, NavMesh.AllAreas))
        {
            // Найдем вектор, параллельный стене
            var wallDirection = Vector3.Cross(wallHit.normal, Vector3.up).normalized;

            // Убедимся, что движение идет не к игроку
            var awayFromPlayerDirection = transform.position - player.transform.position;
            // A negative dot product means the wall tangent points against the away-from-player
            // vector, so it is flipped.
            if (Vector3.Dot(awayFromPlayerDirection.normalized, wallDirection) < 0)
            {
                wallDirection = -wallDirection; // Если направление к игроку, обратим его
            }

            // Переместим мышь вдоль стены, но не к игроку
            NavMeshHit targetHit;
            if (NavMesh.SamplePosition(transform.position + wallDirection * randomEscapeLength, out targetHit, samplePositionMaxDistance, NavMesh.AllAreas))
            {
                navAgent.SetDestination(targetHit.position);
            }
            else
            {
                // Если по направлению идти нельзя, выбираем противоположное направление
                NavMeshHit reverseHit;
                // Tries the reverse tangent, which may lead towards the player; if both fail, the
                // destination is left unchanged.
                if (NavMesh.SamplePosition(transform.position - wallDirection * randomEscapeLength, out reverseHit, samplePositionMaxDistance, NavMesh.AllAreas))
                {
                    navAgent.SetDestination(reverseHit.position);
                }
            }
        }
    }
}
