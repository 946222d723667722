// Stand-in for the engine's navigation (UnityEngine.AI): walkable areas are flat boxes that the host
// declares (their top face is the surface), NavMesh queries are answered from those boxes, and
// NavMeshAgent walks its transform along straight-line paths between them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    /// <summary>How far a calculated path gets.</summary>
    public enum NavMeshPathStatus
    {
        /// <summary>The path reaches the target.</summary>
        PathComplete = 0,
        /// <summary>The path ends at the reachable point nearest the target.</summary>
        PathPartial = 1,
        /// <summary>No path: the start is not on a walkable area.</summary>
        PathInvalid = 2
    }

    /// <summary>The result of a NavMesh query.</summary>
    public struct NavMeshHit
    {
        /// <summary>The point found on the walkable surface.</summary>
        public Vector3 position { get; set; }

        /// <summary>Up for a sampled point; for an edge, its horizontal normal pointing into the area.</summary>
        public Vector3 normal { get; set; }

        /// <summary>The distance from the query point to the point found.</summary>
        public float distance { get; set; }

        /// <summary>The area mask of the surface found (1: Walkable).</summary>
        public int mask { get; set; }

        /// <summary>Whether the query found a point.</summary>
        public bool hit { get; set; }
    }

    /// <summary>Which agent type's areas, and which area types, a query uses.</summary>
    public struct NavMeshQueryFilter
    {
        /// <summary>The agent type whose walkable areas are searched.</summary>
        public int agentTypeID { get; set; }

        /// <summary>The area types searched; every walkable area here is of type Walkable (bit 0).</summary>
        public int areaMask { get; set; }
    }

    /// <summary>An agent type of the project's navigation settings.</summary>
    public struct NavMeshBuildSettings
    {
        /// <summary>The agent type's id.</summary>
        public int agentTypeID { get; set; }

        /// <summary>The agent's radius.</summary>
        public float agentRadius { get; set; }

        /// <summary>The agent's height.</summary>
        public float agentHeight { get; set; }

        /// <summary>The steepest walkable slope, in degrees.</summary>
        public float agentSlope { get; set; }

        /// <summary>The highest step the agent climbs.</summary>
        public float agentClimb { get; set; }
    }

    /// <summary>A calculated path: its corners and status.</summary>
    public sealed class NavMeshPath
    {
        internal readonly List<Vector3> cornerList = new List<Vector3>();

        /// <summary>The path's corners from start to end (a copy).</summary>
        public Vector3[] corners => cornerList.ToArray();

        /// <summary>How far the path gets.</summary>
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    /// <summary>Queries over the walkable areas, and the host's declaration of them.</summary>
    public static class NavMesh
    {
        /// <summary>The area mask that takes every area type.</summary>
        public const int AllAreas = -1;

        /// <summary>The mask bit of the only area type here, Walkable.</summary>
        internal const int WalkableMask = 1;

        private const float EdgeProbe = 1e-3f;
        private const float SameHeight = 1e-3f;

        /// <summary>A walkable box: its top face is the surface.</summary>
        internal sealed class Area
        {
            public int Id;
            public Bounds Box;
            public int AgentTypeID;

            public float Top => Box.max.y;

            /// <summary>The surface point nearest the given point.</summary>
            public Vector3 Closest(Vector3 p) =>
                new Vector3(Mathf.Clamp(p.x, Box.min.x, Box.max.x), Top, Mathf.Clamp(p.z, Box.min.z, Box.max.z));

            /// <summary>Whether the point's x and z lie within the box's extent.</summary>
            public bool HoldsXZ(Vector3 p) =>
                p.x >= Box.min.x && p.x <= Box.max.x && p.z >= Box.min.z && p.z <= Box.max.z;
        }

        private static readonly List<Area> areas = new List<Area>();
        private static int nextAreaId = 1;

        private static readonly List<(string name, NavMeshBuildSettings settings)> agentTypes = new List<(string name, NavMeshBuildSettings settings)>();

        // ------------------------------------------------------------ host API

        /// <summary>Host: declares an agent type of the project's settings, replacing one of the same name.</summary>
        public static void DefineAgentType(string name, NavMeshBuildSettings settings)
        {
            var index = agentTypes.FindIndex(t => t.name == name);
            if (index >= 0) agentTypes[index] = (name, settings);
            else agentTypes.Add((name, settings));
        }

        /// <summary>Host: declares a walkable box for the named agent type; returns its id.</summary>
        public static int AddWalkableArea(Bounds box, string agentTypeName)
        {
            var type = AgentTypeIDFromName(agentTypeName);
            if (type == -1) throw new ArgumentException($"No agent type named '{agentTypeName}'", nameof(agentTypeName));
            var area = new Area { Id = nextAreaId++, Box = box, AgentTypeID = type };
            areas.Add(area);
            return area.Id;
        }

        /// <summary>Host: removes every walkable area (before a scene is built again).</summary>
        public static void ClearAreas() => areas.Clear();

        /// <summary>Host: the id of the agent type with that name, or -1.</summary>
        public static int AgentTypeIDFromName(string agentTypeName)
        {
            foreach (var (name, settings) in agentTypes)
            {
                if (name == agentTypeName) return settings.agentTypeID;
            }
            return -1;
        }

        // ------------------------------------------------------------ settings

        /// <summary>The number of agent types.</summary>
        public static int GetSettingsCount() => agentTypes.Count;

        /// <summary>The settings of the agent type at the index (agentTypeID -1 when out of range).</summary>
        public static NavMeshBuildSettings GetSettingsByIndex(int index) =>
            index >= 0 && index < agentTypes.Count ? agentTypes[index].settings : new NavMeshBuildSettings { agentTypeID = -1 };

        /// <summary>The name of the agent type with the id, or null.</summary>
        public static string GetSettingsNameFromID(int agentTypeID)
        {
            foreach (var (name, settings) in agentTypes)
            {
                if (settings.agentTypeID == agentTypeID) return name;
            }
            return null;
        }

        /// <summary>The settings of the agent type (the first declared type's sizes for an unknown id).</summary>
        internal static NavMeshBuildSettings SettingsFor(int agentTypeID)
        {
            foreach (var (_, settings) in agentTypes)
            {
                if (settings.agentTypeID == agentTypeID) return settings;
            }
            var fallback = agentTypes[0].settings;
            fallback.agentTypeID = agentTypeID;
            return fallback;
        }

        // ------------------------------------------------------------ queries

        /// <summary>The nearest walkable point of agent type 0's areas within maxDistance.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask) =>
            Sample(sourcePosition, out hit, maxDistance, 0, areaMask);

        /// <summary>The nearest walkable point of the filter's agent type within maxDistance.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, NavMeshQueryFilter filter) =>
            Sample(sourcePosition, out hit, maxDistance, filter.agentTypeID, filter.areaMask);

        /// <summary>The nearest border point of agent type 0's areas around the point.</summary>
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask) =>
            ClosestEdge(sourcePosition, out hit, 0, areaMask);

        /// <summary>The nearest border point of the filter's agent type's areas around the point.</summary>
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, NavMeshQueryFilter filter) =>
            ClosestEdge(sourcePosition, out hit, filter.agentTypeID, filter.areaMask);

        /// <summary>A straight-line path over agent type 0's areas; false when the start is not walkable.</summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path) =>
            FillPath(sourcePosition, targetPosition, 0, areaMask, path);

        /// <summary>A straight-line path over the filter's agent type's areas; false when the start is not walkable.</summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, NavMeshQueryFilter filter, NavMeshPath path) =>
            FillPath(sourcePosition, targetPosition, filter.agentTypeID, filter.areaMask, path);

        private static bool FillPath(Vector3 source, Vector3 target, int agentTypeID, int areaMask, NavMeshPath path)
        {
            var ok = BuildPath(source, target, agentTypeID, areaMask, path.cornerList, out var status);
            path.status = status;
            return ok;
        }

        private static NavMeshHit Miss() => new NavMeshHit
        {
            position = Vector3.positiveInfinity,
            normal = Vector3.zero,
            distance = float.PositiveInfinity,
            mask = 0,
            hit = false
        };

        private static bool Sample(Vector3 p, out NavMeshHit hit, float maxDistance, int agentTypeID, int areaMask)
        {
            hit = Miss();
            if (!Nearest(p, agentTypeID, areaMask, out _, out var point)) return false;
            var d = Vector3.Distance(p, point);
            if (d > maxDistance) return false;
            hit = new NavMeshHit { position = point, normal = Vector3.up, distance = d, mask = WalkableMask, hit = true };
            return true;
        }

        /// <summary>The areas of the agent type that the mask takes.</summary>
        private static IEnumerable<Area> AreasOf(int agentTypeID, int areaMask) =>
            (areaMask & WalkableMask) == 0 ? Enumerable.Empty<Area>() : areas.Where(a => a.AgentTypeID == agentTypeID);

        /// <summary>The nearest surface point of any area of the type, however far.</summary>
        internal static bool Nearest(Vector3 p, int agentTypeID, int areaMask, out Area area, out Vector3 point)
        {
            area = null;
            point = Vector3.positiveInfinity;
            var best = float.PositiveInfinity;
            foreach (var a in AreasOf(agentTypeID, areaMask))
            {
                var q = a.Closest(p);
                var d = (q - p).sqrMagnitude;
                if (d < best)
                {
                    best = d;
                    area = a;
                    point = q;
                }
            }
            return area != null;
        }

        /// <summary>
        /// The nearest surface point of an area of the type that lies close to the point: within twice the
        /// agent type's radius sideways and its height up or down. Paths, agents and isOnNavMesh use this.
        /// </summary>
        internal static bool Map(Vector3 p, int agentTypeID, int areaMask, out Area area, out Vector3 point)
        {
            var settings = SettingsFor(agentTypeID);
            var side = settings.agentRadius * 2f;
            var vertical = settings.agentHeight;
            area = null;
            point = Vector3.positiveInfinity;
            var best = float.PositiveInfinity;
            foreach (var a in AreasOf(agentTypeID, areaMask))
            {
                var q = a.Closest(p);
                var dx = q.x - p.x;
                var dz = q.z - p.z;
                if (dx * dx + dz * dz > side * side || Mathf.Abs(q.y - p.y) > vertical) continue;
                var d = (q - p).sqrMagnitude;
                if (d < best)
                {
                    best = d;
                    area = a;
                    point = q;
                }
            }
            return area != null;
        }

        /// <summary>Two areas of one type join where their extents touch or overlap and their surfaces are a step apart at most.</summary>
        private static bool Connected(Area a, Area b)
        {
            if (a == b || a.AgentTypeID != b.AgentTypeID) return false;
            if (Mathf.Abs(a.Top - b.Top) > SettingsFor(a.AgentTypeID).agentClimb) return false;
            return a.Box.min.x <= b.Box.max.x + SameHeight && b.Box.min.x <= a.Box.max.x + SameHeight
                && a.Box.min.z <= b.Box.max.z + SameHeight && b.Box.min.z <= a.Box.max.z + SameHeight;
        }

        /// <summary>The areas reachable from the area (itself included), in a fixed order.</summary>
        private static List<Area> Component(Area start, int areaMask)
        {
            var pool = AreasOf(start.AgentTypeID, areaMask).ToList();
            var found = new List<Area> { start };
            for (var i = 0; i < found.Count; i++)
            {
                foreach (var other in pool)
                {
                    if (!found.Contains(other) && Connected(found[i], other)) found.Add(other);
                }
            }
            return found;
        }

        /// <summary>The fewest areas to cross from one area to another (both in one component).</summary>
        private static List<Area> Route(Area from, Area to, List<Area> component)
        {
            var previous = new Dictionary<Area, Area> { [from] = null };
            var queue = new Queue<Area>();
            queue.Enqueue(from);
            while (queue.Count > 0)
            {
                var a = queue.Dequeue();
                if (a == to) break;
                foreach (var b in component)
                {
                    if (!previous.ContainsKey(b) && Connected(a, b))
                    {
                        previous[b] = a;
                        queue.Enqueue(b);
                    }
                }
            }
            var route = new List<Area>();
            for (var a = to; a != null; a = previous.TryGetValue(a, out var p) ? p : null) route.Insert(0, a);
            return route;
        }

        /// <summary>
        /// Fills the corners from the start to the end: straight lines, with a corner where the path passes from
        /// one area to the next. Complete when both ends are walkable and joined, partial (to the reachable point
        /// nearest the target) when the target is not, invalid (false) when the start is not walkable.
        /// </summary>
        internal static bool BuildPath(Vector3 source, Vector3 target, int agentTypeID, int areaMask, List<Vector3> corners, out NavMeshPathStatus status)
        {
            corners.Clear();
            if (!Map(source, agentTypeID, areaMask, out var startArea, out var start))
            {
                status = NavMeshPathStatus.PathInvalid;
                return false;
            }
            var component = Component(startArea, areaMask);
            var endMapped = Map(target, agentTypeID, areaMask, out var endArea, out var end);
            if (endMapped && component.Contains(endArea))
            {
                status = NavMeshPathStatus.PathComplete;
            }
            else
            {
                var goal = endMapped ? end : target;
                var best = float.PositiveInfinity;
                foreach (var a in component)
                {
                    var q = a.Closest(goal);
                    var d = (q - goal).sqrMagnitude;
                    if (d < best)
                    {
                        best = d;
                        endArea = a;
                        end = q;
                    }
                }
                status = NavMeshPathStatus.PathPartial;
            }
            corners.Add(start);
            var direct = endArea == startArea
                || (startArea.HoldsXZ(end) && Mathf.Abs(startArea.Top - end.y) <= SameHeight)
                || (endArea.HoldsXZ(start) && Mathf.Abs(endArea.Top - start.y) <= SameHeight);
            if (!direct)
            {
                var route = Route(startArea, endArea, component);
                var prev = start;
                for (var i = 0; i + 1 < route.Count; i++)
                {
                    var a = route[i].Box;
                    var b = route[i + 1].Box;
                    var lo = Vector3.Max(a.min, b.min);
                    var hi = Vector3.Min(a.max, b.max);
                    var corner = new Vector3(
                        Mathf.Clamp(prev.x, Mathf.Min(lo.x, hi.x), Mathf.Max(lo.x, hi.x)),
                        route[i].Top,
                        Mathf.Clamp(prev.z, Mathf.Min(lo.z, hi.z), Mathf.Max(lo.z, hi.z)));
                    if (corner != prev) corners.Add(corner);
                    if (Mathf.Abs(route[i].Top - route[i + 1].Top) > SameHeight)
                    {
                        corner.y = route[i + 1].Top;
                        corners.Add(corner);
                    }
                    prev = corner;
                }
            }
            corners.Add(end);
            return true;
        }

        /// <summary>
        /// Projects the point onto the nearest area, then finds the nearest point of the border of that area's
        /// connected group: each box's side, less the parts where a joined box continues the surface.
        /// </summary>
        private static bool ClosestEdge(Vector3 p, out NavMeshHit hit, int agentTypeID, int areaMask)
        {
            hit = Miss();
            if (!Nearest(p, agentTypeID, areaMask, out var start, out var q)) return false;
            var component = Component(start, areaMask);
            var best = float.PositiveInfinity;
            var bestPoint = Vector3.zero;
            var bestNormal = Vector3.zero;
            foreach (var area in component)
            {
                var min = area.Box.min;
                var max = area.Box.max;
                // Sides along x (at z = min.z facing -z, z = max.z facing +z), then along z.
                var sides = new (bool alongX, float at, float outward)[]
                {
                    (true, min.z, -1f), (true, max.z, 1f), (false, min.x, -1f), (false, max.x, 1f)
                };
                foreach (var (alongX, at, outward) in sides)
                {
                    var from = alongX ? min.x : min.z;
                    var to = alongX ? max.x : max.z;
                    var covered = new List<(float lo, float hi)>();
                    var probe = at + outward * EdgeProbe;
                    foreach (var other in component)
                    {
                        if (!Connected(area, other)) continue;
                        var oMin = other.Box.min;
                        var oMax = other.Box.max;
                        var across = alongX ? (oMin.z, oMax.z) : (oMin.x, oMax.x);
                        if (probe < across.Item1 || probe > across.Item2) continue;
                        covered.Add(alongX ? (oMin.x, oMax.x) : (oMin.z, oMax.z));
                    }
                    var normal = alongX ? new Vector3(0f, 0f, -outward) : new Vector3(-outward, 0f, 0f);
                    foreach (var (lo, hi) in Subtract(from, to, covered))
                    {
                        var t = Mathf.Clamp(alongX ? q.x : q.z, lo, hi);
                        var point = alongX ? new Vector3(t, area.Top, at) : new Vector3(at, area.Top, t);
                        var d = (point - q).sqrMagnitude;
                        if (d < best)
                        {
                            best = d;
                            bestPoint = point;
                            bestNormal = normal;
                        }
                    }
                }
            }
            if (float.IsPositiveInfinity(best)) return false;
            hit = new NavMeshHit
            {
                position = bestPoint,
                normal = bestNormal,
                distance = Mathf.Sqrt(best),
                mask = WalkableMask,
                hit = true
            };
            return true;
        }

        /// <summary>The parts of [from, to] that the covered intervals leave.</summary>
        private static List<(float lo, float hi)> Subtract(float from, float to, List<(float lo, float hi)> covered)
        {
            var result = new List<(float, float)>();
            var start = from;
            foreach (var (lo, hi) in covered.OrderBy(c => c.lo))
            {
                if (hi < start) continue;
                if (lo > to) break;
                if (lo > start) result.Add((start, lo));
                start = Mathf.Max(start, hi);
                if (start >= to) break;
            }
            if (start < to) result.Add((start, to));
            return result;
        }
    }

    /// <summary>
    /// Walks its transform along a straight-line path over its agent type's walkable areas: each frame (while
    /// enabled and active) it moves toward the next corner at its speed, faces the way it moves, and stops
    /// within stoppingDistance of the destination. Its transform sits baseOffset above the surface.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        private const float ArrivalMargin = 1e-3f;

        [SerializeField] private int agentTypeIdValue;
        [SerializeField] private float baseOffsetValue;
        [SerializeField] private float speedValue = 3.5f;
        [SerializeField] private float angularSpeedValue = 120f;
        [SerializeField] private float stoppingDistanceValue;
        [SerializeField] private float radiusValue = 0.5f;
        [SerializeField] private float heightValue = 2f;
        [SerializeField] private int areaMaskValue = NavMesh.AllAreas;
        [SerializeField] private bool updateRotationValue = true;

        [NonSerialized] private List<Vector3> corners = new List<Vector3>();
        [NonSerialized] private int nextCorner;
        [NonSerialized] private bool pathSet;
        [NonSerialized] private Vector3 target;
        [NonSerialized] private NavMeshPathStatus status = NavMeshPathStatus.PathComplete;
        [NonSerialized] private bool stopped;
        [NonSerialized] private Vector3 lastVelocity;
        [NonSerialized] private int velocityFrame = -1;
        [NonSerialized] private int lastTickFrame = -1;
        [NonSerialized] private int pathFrame = -1;

        /// <summary>The agent type whose walkable areas it uses (0 unless set).</summary>
        public int agentTypeID { get => agentTypeIdValue; set => agentTypeIdValue = value; }

        /// <summary>How far the transform sits above the surface.</summary>
        public float baseOffset { get => baseOffsetValue; set => baseOffsetValue = value; }

        /// <summary>Walking speed, units per second.</summary>
        public float speed { get => speedValue; set => speedValue = value; }

        /// <summary>It stops when this close to the destination along its path.</summary>
        public float stoppingDistance { get => stoppingDistanceValue; set => stoppingDistanceValue = value; }

        /// <summary>The agent's radius.</summary>
        public float radius { get => radiusValue; set => radiusValue = value; }

        /// <summary>The agent's height.</summary>
        public float height { get => heightValue; set => heightValue = value; }

        /// <summary>The area types it walks on.</summary>
        public int areaMask { get => areaMaskValue; set => areaMaskValue = value; }

        /// <summary>Whether it holds its movement (the path is kept).</summary>
        public bool isStopped
        {
            get => stopped;
            set => stopped = value;
        }

        /// <summary>Paths are computed at once, so never pending.</summary>
        public bool pathPending => false;

        /// <summary>Whether it has a path (it keeps it after arriving, until ResetPath).</summary>
        public bool hasPath => pathSet;

        /// <summary>The status of its path.</summary>
        public NavMeshPathStatus pathStatus => status;

        /// <summary>Whether it is active and its position is close to a surface of its agent type.</summary>
        public bool isOnNavMesh => isActiveAndEnabled && MapSelf(out _);

        /// <summary>The destination on the surface; its own surface position when it has no path.</summary>
        public Vector3 destination
        {
            get
            {
                if (pathSet) return target;
                return MapSelf(out var here) ? here : Vector3.positiveInfinity;
            }
            set => SetDestination(value);
        }

        /// <summary>The distance along its path to the destination's end; 0 when it has no path.</summary>
        public float remainingDistance
        {
            get
            {
                if (!pathSet) return 0f;
                var here = MapSelf(out var mapped) ? mapped : transform.position - Vector3.up * baseOffsetValue;
                return Remaining(here);
            }
        }

        /// <summary>Its movement over the last frame, per second; zero when it did not move.</summary>
        public Vector3 velocity
        {
            get
            {
                if (!isActiveAndEnabled || Engine.FrameCount - velocityFrame > 1) return Vector3.zero;
                return lastVelocity;
            }
        }

        /// <summary>Computes a path from its position to the point (put on its surface) and follows it; false when it cannot.</summary>
        public bool SetDestination(Vector3 targetPosition)
        {
            if (!isActiveAndEnabled || !MapSelf(out var here)) return false;
            if (!NavMesh.Map(targetPosition, agentTypeIdValue, areaMaskValue, out _, out var end)) return false;
            var list = new List<Vector3>();
            if (!NavMesh.BuildPath(here, end, agentTypeIdValue, areaMaskValue, list, out var newStatus)) return false;
            corners = list;
            nextCorner = 1;
            target = end;
            status = newStatus;
            pathSet = true;
            pathFrame = Engine.FrameCount;
            return true;
        }

        /// <summary>Drops the path; the agent stands.</summary>
        public void ResetPath()
        {
            corners.Clear();
            nextCorner = 0;
            pathSet = false;
            status = NavMeshPathStatus.PathComplete;
            lastVelocity = Vector3.zero;
        }

        /// <summary>Its position put on the nearest close surface of its agent type.</summary>
        private bool MapSelf(out Vector3 point)
        {
            point = Vector3.zero;
            if (gameObject == null) return false;
            var feet = transform.position - Vector3.up * baseOffsetValue;
            return NavMesh.Map(feet, agentTypeIdValue, areaMaskValue, out _, out point);
        }

        /// <summary>The path length from the point through the corners not yet reached.</summary>
        private float Remaining(Vector3 from)
        {
            if (nextCorner >= corners.Count) return 0f;
            var total = Vector3.Distance(from, corners[nextCorner]);
            for (var i = nextCorner + 1; i < corners.Count; i++) total += Vector3.Distance(corners[i - 1], corners[i]);
            return total;
        }

        internal override void EngineTick(float deltaTime)
        {
            // A frame without a tick means it was disabled or inactive, which drops a path set before then.
            if (lastTickFrame >= 0 && lastTickFrame < Engine.FrameCount - 1 && pathFrame <= lastTickFrame) ResetPath();
            lastTickFrame = Engine.FrameCount;
            lastVelocity = Vector3.zero;
            velocityFrame = Engine.FrameCount;
            if (!MapSelf(out var here)) return;
            var start = here;
            if (pathSet && !stopped && deltaTime > 0f)
            {
                var remaining = Remaining(here);
                if (remaining > stoppingDistanceValue)
                {
                    var step = Mathf.Min(Mathf.Max(0f, speedValue) * deltaTime, remaining);
                    // Reaching the stopping distance this frame: end a little inside it, never on its rim.
                    if (remaining - step <= stoppingDistanceValue + ArrivalMargin)
                    {
                        step = Mathf.Min(remaining, Mathf.Max(step, remaining - Mathf.Max(0f, stoppingDistanceValue - ArrivalMargin)));
                    }
                    while (step > 1e-6f && nextCorner < corners.Count)
                    {
                        var corner = corners[nextCorner];
                        var d = Vector3.Distance(here, corner);
                        if (d <= step)
                        {
                            here = corner;
                            step -= d;
                            nextCorner++;
                        }
                        else
                        {
                            here += (corner - here) * (step / d);
                            step = 0f;
                        }
                    }
                    lastVelocity = (here - start) / deltaTime;
                    var flat = new Vector3(lastVelocity.x, 0f, lastVelocity.z);
                    if (updateRotationValue && flat.sqrMagnitude > 1e-8f)
                    {
                        var facing = Quaternion.LookRotation(flat.normalized, Vector3.up);
                        transform.rotation = Quaternion.RotateTowards(transform.rotation, facing, angularSpeedValue * deltaTime);
                    }
                }
            }
            var placed = here + Vector3.up * baseOffsetValue;
            if ((transform.position - placed).sqrMagnitude > 1e-12f) transform.position = placed;
        }
    }
}
