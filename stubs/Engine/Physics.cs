// Stand-in for the engine's 3D physics queries (UnityEngine): layers and layer masks, ray and sphere
// casts against the scene's colliders, the trigger enter/exit checks of each frame, and the plain box
// sweeps that the CharacterController and the Rigidbody move with. Colliders are in Colliders.cs and the
// Rigidbody in Rigidbody.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A set of layers (bit i = layer i); layer names are those the host declares.</summary>
    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] layerNames = NewLayerNames();

        [SerializeField]
        private int m_Mask;

        /// <summary>The mask's bits.</summary>
        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        /// <summary>The mask's bits as an int.</summary>
        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        /// <summary>A mask with these bits.</summary>
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        private static string[] NewLayerNames()
        {
            var names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        /// <summary>The index of the named layer, or -1.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return Array.IndexOf(layerNames, layerName);
        }
    }

    /// <summary>Whether a query hits trigger colliders.</summary>
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    /// <summary>Where a CharacterController.Move met other colliders.</summary>
    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    /// <summary>What a ray or sphere cast met.</summary>
    public struct RaycastHit
    {
        private Vector3 m_Point;
        private Vector3 m_Normal;
        private float m_Distance;
        private Collider m_Collider;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
        }

        /// <summary>The point in the world where the cast met the collider.</summary>
        public Vector3 point
        {
            get => m_Point;
            set => m_Point = value;
        }

        /// <summary>The surface's normal at the point.</summary>
        public Vector3 normal
        {
            get => m_Normal;
            set => m_Normal = value;
        }

        /// <summary>From the cast's origin to the hit.</summary>
        public float distance
        {
            get => m_Distance;
            set => m_Distance = value;
        }

        /// <summary>The collider that was hit.</summary>
        public Collider collider => m_Collider;

        /// <summary>The transform of the hit collider's Rigidbody, or of the collider when it has none.</summary>
        public Transform transform
        {
            get
            {
                if (m_Collider == null) return null;
                var body = m_Collider.attachedRigidbody;
                return body != null ? body.transform : m_Collider.transform;
            }
        }
    }

    /// <summary>The scene's physics: gravity, casts against colliders and the trigger checks.</summary>
    public static partial class Physics
    {
        /// <summary>The mask of every layer but Ignore Raycast.</summary>
        public const int DefaultRaycastLayers = -5;

        /// <summary>The acceleration of falling bodies.</summary>
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        /// <summary>Whether queries with UseGlobal hit triggers (the engine's default: true).</summary>
        public static bool queriesHitTriggers { get; set; } = true;

        // ------------------------------------------------------------ ray casts

        /// <summary>Whether the ray meets a collider within the distance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out _);
        }

        /// <summary>The nearest collider that the ray meets within the distance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        /// <summary>Whether the ray meets a collider within the distance.</summary>
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out _);
        }

        /// <summary>The nearest collider that the ray meets within the distance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        /// <summary>Every collider that the ray meets within the distance, in no particular order.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return CastAll(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        }

        /// <summary>The nearest collider that a sphere moved along the ray meets (a ray against shapes grown by the radius); colliders the sphere overlaps at the start are not hit.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, Mathf.Max(0f, radius), maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        private static bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask,
            QueryTriggerInteraction triggers, out RaycastHit hitInfo)
        {
            hitInfo = default;
            var found = false;
            foreach (var hit in CastAll(origin, direction, radius, maxDistance, layerMask, triggers))
            {
                if (!found || hit.distance < hitInfo.distance)
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        private static List<RaycastHit> CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask,
            QueryTriggerInteraction triggers)
        {
            var hits = new List<RaycastHit>();
            var dir = direction.normalized;
            if (dir == Vector3.zero || maxDistance < 0f || float.IsNaN(maxDistance)) return hits;
            var hitTriggers = triggers == QueryTriggerInteraction.Collide || (triggers == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (var c in SceneColliders())
            {
                if (c.isTrigger && !hitTriggers) continue;
                if ((layerMask & (1 << (c.gameObject.layer & 31))) == 0) continue;
                if (!c.CastShape(origin, dir, radius, out var distance, out var normal)) continue;
                if (distance > maxDistance) continue;
                var point = origin + dir * distance - normal * radius;
                hits.Add(new RaycastHit(c, point, normal, distance));
            }
            return hits;
        }

        // ------------------------------------------------------------ the scene's colliders

        /// <summary>The colliders that take part: enabled, on active scene objects (not prefab assets), with a shape.</summary>
        internal static List<Collider> SceneColliders()
        {
            var list = new List<Collider>();
            foreach (var go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components)
                {
                    if (c is Collider col && col.TakesPart) list.Add(col);
                }
            }
            return list;
        }

        // ------------------------------------------------------------ triggers

        private sealed class TriggerPair
        {
            public Collider A;
            public Collider B;
        }

        private static readonly Dictionary<(int, int), TriggerPair> triggerPairs = new Dictionary<(int, int), TriggerPair>();
        private static readonly List<(int, int)> triggerOrder = new List<(int, int)>();

        /// <summary>Each frame: OnTriggerExit for the pairs that stopped overlapping (or lost a collider), then OnTriggerEnter for the new ones.</summary>
        internal static void EngineStep()
        {
            var colliders = SceneColliders();
            var bounds = new Dictionary<Collider, Bounds>();
            foreach (var c in colliders) bounds[c] = c.bounds;
            var current = new List<(int, int)>();
            var currentSet = new HashSet<(int, int)>();
            var newPairs = new Dictionary<(int, int), TriggerPair>();
            foreach (var t in colliders)
            {
                if (!t.isTrigger) continue;
                var tb = bounds[t];
                foreach (var o in colliders)
                {
                    if (ReferenceEquals(o, t) || ReferenceEquals(o.gameObject, t.gameObject)) continue;
                    var body = t.attachedRigidbody;
                    if (body != null && ReferenceEquals(body, o.attachedRigidbody)) continue;
                    if (!tb.Intersects(bounds[o])) continue;
                    var key = Key(t, o);
                    if (!currentSet.Add(key)) continue;
                    current.Add(key);
                    newPairs[key] = new TriggerPair { A = t, B = o };
                }
            }
            foreach (var key in triggerOrder.ToList())
            {
                if (currentSet.Contains(key)) continue;
                var pair = triggerPairs[key];
                triggerPairs.Remove(key);
                triggerOrder.Remove(key);
                SendPair(pair.A, pair.B, "OnTriggerExit");
                SendPair(pair.B, pair.A, "OnTriggerExit");
            }
            foreach (var key in current)
            {
                if (triggerPairs.ContainsKey(key)) continue;
                var pair = newPairs[key];
                // A script's answer to an earlier pair may have turned this one off.
                if (!pair.A.TakesPart || !pair.B.TakesPart) continue;
                triggerPairs[key] = pair;
                triggerOrder.Add(key);
                SendPair(pair.A, pair.B, "OnTriggerEnter");
                SendPair(pair.B, pair.A, "OnTriggerEnter");
            }
        }

        private static (int, int) Key(Collider a, Collider b)
        {
            var x = a.GetInstanceID();
            var y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        /// <summary>Sends the message about the other collider to the collider's object and to its Rigidbody's object.</summary>
        private static void SendPair(Collider self, Collider other, string message)
        {
            var go = self.gameObject;
            if (go is null || go.destroyed) return;
            Engine.SendToObject(go, message, other);
            var body = self.attachedRigidbody;
            if (body != null && !ReferenceEquals(body.gameObject, go) && !body.gameObject.destroyed)
            {
                Engine.SendToObject(body.gameObject, message, other);
            }
        }

        // ------------------------------------------------------------ box sweeps for movers

        private const float Skin = 1e-3f;

        /// <summary>
        /// Moves a world box by the motion against the boxes of the other solid colliders: first up or
        /// down (stopping on the top of what is below, or under what is above), then along x and along z
        /// (stopping at what is in the way). A collider the box is already deep inside does not stop it,
        /// except one whose top is below the box's middle, which the box is lifted out of when it moves
        /// down. Obstacles no higher than stepOffset above the box's bottom are stepped onto. Returns the
        /// displacement that was allowed.
        /// </summary>
        internal static Vector3 SweepBox(Bounds box, Vector3 motion, Func<Collider, bool> skip, float stepOffset, out CollisionFlags flags)
        {
            flags = CollisionFlags.None;
            var obstacles = new List<Bounds>();
            foreach (var c in SceneColliders())
            {
                if (c.isTrigger || skip(c)) continue;
                obstacles.Add(c.bounds);
            }
            var start = box.center;

            // Up or down.
            var dy = motion.y;
            var floorTop = float.NegativeInfinity;
            var ceilingBottom = float.PositiveInfinity;
            foreach (var b in obstacles)
            {
                if (!Overlap(box, b, 0) || !Overlap(box, b, 2)) continue;
                if (b.max.y <= box.center.y) floorTop = Math.Max(floorTop, b.max.y);
                else if (b.min.y >= box.center.y) ceilingBottom = Math.Min(ceilingBottom, b.min.y);
            }
            if (dy < 0f && box.min.y + dy <= floorTop + Skin)
            {
                dy = floorTop - box.min.y;
                flags |= CollisionFlags.Below;
            }
            else if (dy > 0f && box.max.y + dy >= ceilingBottom - Skin)
            {
                dy = Math.Max(0f, Math.Min(dy, ceilingBottom - box.max.y));
                flags |= CollisionFlags.Above;
            }
            box.center += new Vector3(0f, dy, 0f);

            // Along x, then along z.
            var beforeSides = box.center;
            foreach (var axis in new[] { 0, 2 })
            {
                var d = motion[axis];
                if (Math.Abs(d) < 1e-9f) continue;
                var other = axis == 0 ? 2 : 0;
                foreach (var b in obstacles)
                {
                    if (!Overlap(box, b, 1) || !Overlap(box, b, other)) continue;
                    if (stepOffset > 0f && b.max.y <= box.min.y + stepOffset) continue;
                    if (Overlap(box, b, axis)) continue;
                    if (d > 0f && b.min[axis] >= box.max[axis] - Skin && box.max[axis] + d > b.min[axis])
                    {
                        d = Math.Max(0f, b.min[axis] - box.max[axis]);
                        flags |= CollisionFlags.Sides;
                    }
                    else if (d < 0f && b.max[axis] <= box.min[axis] + Skin && box.min[axis] + d < b.max[axis])
                    {
                        d = Math.Min(0f, b.max[axis] - box.min[axis]);
                        flags |= CollisionFlags.Sides;
                    }
                }
                var c = box.center;
                c[axis] += d;
                box.center = c;
            }

            // Onto a step that the side move ran into.
            if (stepOffset > 0f && box.center != beforeSides)
            {
                var stepTop = float.NegativeInfinity;
                foreach (var b in obstacles)
                {
                    if (!OverlapAll(box, b)) continue;
                    if (b.max.y > box.min.y && b.max.y <= box.min.y + stepOffset + Skin) stepTop = Math.Max(stepTop, b.max.y);
                }
                if (!float.IsNegativeInfinity(stepTop))
                {
                    var lifted = box;
                    lifted.center += new Vector3(0f, stepTop - box.min.y, 0f);
                    var blocked = obstacles.Any(b => OverlapAll(lifted, b) && !OverlapAll(new Bounds(beforeSides, box.size), b));
                    if (blocked)
                    {
                        box.center = beforeSides;
                        flags |= CollisionFlags.Sides;
                    }
                    else
                    {
                        box = lifted;
                        flags |= CollisionFlags.Below;
                    }
                }
            }
            return box.center - start;
        }

        private static bool Overlap(Bounds a, Bounds b, int axis) => a.min[axis] < b.max[axis] - Skin && a.max[axis] > b.min[axis] + Skin;

        private static bool OverlapAll(Bounds a, Bounds b) => Overlap(a, b, 0) && Overlap(a, b, 1) && Overlap(a, b, 2);
    }

    /// <summary>Ray tests against the plain shapes: oriented boxes, spheres and capsules.</summary>
    internal static class ShapeCasts
    {
        private const float Tiny = 1e-5f;

        /// <summary>A ray (unit direction) against an oriented box grown by a margin; false when the origin is inside or the box is behind.</summary>
        internal static bool Box(Vector3 origin, Vector3 dir, Vector3 center, Quaternion rotation, Vector3 halfExtents, float grow,
            out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            var inv = Quaternion.Inverse(rotation);
            var o = inv * (origin - center);
            var d = inv * dir;
            var tMin = float.NegativeInfinity;
            var tMax = float.PositiveInfinity;
            var hitAxis = -1;
            var hitSign = 0f;
            for (var i = 0; i < 3; i++)
            {
                var h = halfExtents[i] + grow;
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < -h || o[i] > h) return false;
                    continue;
                }
                var t1 = (-h - o[i]) / d[i];
                var t2 = (h - o[i]) / d[i];
                var sign = -1f;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                    sign = 1f;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    hitAxis = i;
                    hitSign = sign;
                }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            if (hitAxis < 0 || tMin < -Tiny || tMax <= Tiny) return false;
            distance = Math.Max(0f, tMin);
            var n = Vector3.zero;
            n[hitAxis] = hitSign;
            normal = rotation * n;
            return true;
        }

        private static bool SphereRoots(Vector3 origin, Vector3 dir, Vector3 center, float radius, out float t1, out float t2)
        {
            var m = origin - center;
            var b = Vector3.Dot(m, dir);
            var c = Vector3.Dot(m, m) - radius * radius;
            var disc = b * b - c;
            if (disc < 0f)
            {
                t1 = t2 = 0f;
                return false;
            }
            var s = MathF.Sqrt(disc);
            t1 = -b - s;
            t2 = -b + s;
            return true;
        }

        /// <summary>A ray (unit direction) against a capsule (segment a-b, radius); false when the origin is inside or the capsule is behind.</summary>
        internal static bool Capsule(Vector3 origin, Vector3 dir, Vector3 a, Vector3 b, float radius, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            var closest = ClosestOnSegment(origin, a, b);
            if ((origin - closest).sqrMagnitude < (radius - Tiny) * (radius - Tiny)) return false;
            var best = float.PositiveInfinity;
            var bestNormal = Vector3.zero;
            foreach (var end in new[] { a, b })
            {
                if (SphereRoots(origin, dir, end, radius, out var t1, out var t2) && t1 >= -Tiny && t2 > Tiny && t1 < best)
                {
                    best = Math.Max(0f, t1);
                    bestNormal = (origin + dir * best - end).normalized;
                }
            }
            var axis = b - a;
            var length = axis.magnitude;
            if (length > 1e-6f)
            {
                var u = axis / length;
                var m = origin - a;
                var dp = dir - u * Vector3.Dot(dir, u);
                var mp = m - u * Vector3.Dot(m, u);
                var qa = Vector3.Dot(dp, dp);
                if (qa > 1e-12f)
                {
                    var qb = Vector3.Dot(mp, dp);
                    var qc = Vector3.Dot(mp, mp) - radius * radius;
                    var disc = qb * qb - qa * qc;
                    if (disc >= 0f)
                    {
                        var s = MathF.Sqrt(disc);
                        var t1 = (-qb - s) / qa;
                        var t2 = (-qb + s) / qa;
                        var along = Vector3.Dot(m + dir * t1, u);
                        if (t1 >= -Tiny && t2 > Tiny && along >= 0f && along <= length && t1 < best)
                        {
                            best = Math.Max(0f, t1);
                            bestNormal = (mp + dp * best).normalized;
                        }
                    }
                }
            }
            if (float.IsPositiveInfinity(best)) return false;
            distance = best;
            normal = bestNormal;
            return true;
        }

        /// <summary>The point of the segment a-b nearest to p.</summary>
        internal static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            var ab = b - a;
            var len2 = Vector3.Dot(ab, ab);
            if (len2 < 1e-12f) return a;
            var t = Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
            return a + ab * t;
        }
    }
}
