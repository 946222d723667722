using UnityEngine;
using UnityEngine.AI;

namespace PlayerScripts.Cover
{
    /// <summary>
    /// Специализированный адаптер для работы с NavMesh в контексте режима cover.
    /// Инкапсулирует валидацию и вычисления, специфичные для cover-логики.
    /// </summary>
    public class PlayerCoverNavmeshAdapter : MonoBehaviour
    {
        [SerializeField, Tooltip("Name of the NavMesh agent type to use for cover operations")]
        private string agentTypeName = "New Agent";
        
        private int agentTypeId;
        private NavMeshQueryFilter queryFilter;

        private void Awake()
        {
            InitializeAgentType();
        }

        /// <summary>
        /// Initializes the agent type by finding the agent type ID by name.
        /// </summary>
        private void InitializeAgentType()
        {
            agentTypeId = GetAgentTypeIdByName(agentTypeName);

            // Create query filter based on agent type
            queryFilter = new NavMeshQueryFilter();
            // Every query here goes through this filter, so all results refer to the same agent
            // type's baked mesh.
            queryFilter.agentTypeID = agentTypeId;
            queryFilter.areaMask = NavMesh.AllAreas;
        }

        /// <summary>
        /// Gets the agent type ID by searching for the agent type with the specified name.
        /// </summary>
        private int GetAgentTypeIdByName(string targetAgentTypeName)
        {
            // Get the number of agent types in the project
            int agentCount = NavMesh.GetSettingsCount();

            // Iterate through all agent type settings to find one with matching name
            for (int i = 0; i < agentCount; i++)
            {
                NavMeshBuildSettings settings = NavMesh.GetSettingsByIndex(i);
                // Settings are matched by their display name, so the first entry with this name
                // wins.
                string settingsName = NavMesh.GetSettingsNameFromID(settings.agentTypeID);
                
                if (settingsName == targetAgentTypeName)
                {
                    return settings.agentTypeID;
                }
            }

            // If no matching agent type found, return -1 (invalid)
            Debug.LogWarning($"[PlayerCoverNavmeshAdapter] AgentType '{targetAgentTypeName}' not found!");
            return -1;
        }

        /// <summary>
        /// Проверяет, находится ли позиция в пределах проходимой зоны для агента.
        /// </summary>
        public bool IsPositionOnNavMeshForAgent(Vector3 position, float maxDistance = 1.0f)
        {
            // True if any NavMesh point lies within maxDistance, so points up to 1 unit off the
            // mesh still count.
            return NavMesh.SamplePosition(position, out _, maxDistance, queryFilter);
        }

        /// <summary>
        /// Получает ближайшую точку на NavMesh из указанной позиции.
        /// </summary>
        public bool TryGetClosestPointOnNavMesh(Vector3 position, out Vector3 closestPoint, float maxDistance = 1.0f)
        {
            // On failure the input position is returned unchanged, and callers must check the
            // bool.
            closestPoint = position;
            NavMeshHit hit;
            if (NavMesh.SamplePosition(position, out hit, maxDistance, queryFilter))
            {
                closestPoint = hit.position;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Получает информацию о ближайшем ребре navmesh для определения нормализованного тангенса и нормали.
        /// </summary>
        public bool TryGetNavMeshEdgeInfo(Vector3 position, out Vector3 edgeTangent, out Vector3 edgeNormal, out Vector3 closestEdgePoint)
        {
            edgeTangent = Vector3.zero;
            edgeNormal = Vector3.zero;
            closestEdgePoint = position;

            // Try to find the closest edge of the navigable mesh
            NavMeshHit edgeHit;
            if (NavMesh.FindClosestEdge(position, out edgeHit, queryFilter))
            {
                closestEdgePoint = edgeHit.position;
                edgeNormal = edgeHit.normal;
                // Cross(up, normal) gives a horizontal tangent along the edge; its sign is
                // arbitrary, so callers choose the direction.
                edgeTangent = Vector3.Cross(Vector3.up, edgeNormal).normalized;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Находит все ребра вокруг точки с указанным радиусом.
        /// </summary>
        public NavMeshHit[] FindAllNavMeshEdges(Vector3 center, float radius)
        {
            NavMeshHit edgeHit;
            int samples = 8;
            // The center's edge comes first, then the ring scan adds the others.
            NavMeshHit[] hits = new NavMeshHit[samples + 1];
            int validCount = 0;
            if (NavMesh.FindClosestEdge(center, out edgeHit, queryFilter))
                hits[validCount++] = edgeHit;

            for (int i = 0; i < samples; i++)
            {
                // Eight probes 45° apart on a circle of half the radius. Example: radius 2 puts
                // them 1 unit from center.
                float angle = (360f / samples) * i;
                Vector3 offset = new Vector3(
                    Mathf.Cos(angle * Mathf.Deg2Rad) * radius * 0.5f,
                    0,
                    Mathf.Sin(angle * Mathf.Deg2Rad) * radius * 0.5f
                );

                if (NavMesh.FindClosestEdge(center + offset, out edgeHit, queryFilter))
                {
                    bool isUnique = true;
                    for (int j = 0; j < validCount; j++)
                    {
                        // Hits within 0.5 units of an earlier one count as the same edge.
                        if (Vector3.Distance(hits[j].position, edgeHit.position) < 0.5f)
                        {
                            isUnique = false;
                            break;
                        }
                    }

                    if (isUnique)
                        hits[validCount++] = edgeHit;
                }
            }

            // Callers get null, not an empty array, when no edge is found.
            if (validCount == 0)
                return null;

            System.Array.Resize(ref hits, validCount);
            return hits;
        }

        /// <summary>
        /// Проверяет, является ли путь между двумя точками валидным для навигации агента
        /// и не превышает указанную длину.
        /// </summary>
        public bool IsPathValid(Vector3 start, Vector3 end, float maxPathLength, out float pathLength)
        {
            pathLength = 0f;

            NavMeshPath path = new NavMeshPath();
            if (!NavMesh.CalculatePath(start, end, queryFilter, path))
                return false;

            // Partial paths are rejected, so only a path that reaches the end point counts.
            if (path.status != NavMeshPathStatus.PathComplete)
                return false;

            pathLength = CalculatePathLength(path.corners);
            return pathLength <= maxPathLength;
        }

        /// <summary>
        /// Вычисляет длину пути навигации.
        /// </summary>
        private float CalculatePathLength(Vector3[] corners)
        {
            float length = 0f;
            // Sum of the straight corner-to-corner segments; with fewer than two corners the
            // length is 0.
            for (int i = 1; i < corners.Length; i++)
            {
                length += Vector3.Distance(corners[i - 1], corners[i]);
            }
            return length;
        }
    }
}
