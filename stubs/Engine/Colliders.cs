// Stand-in for the engine's colliders (UnityEngine): Collider and its box, sphere, capsule and mesh
// shapes, the CharacterController (a capsule that moves by plain box sweeps), and the 2D box collider
// that UI objects carry and that takes part in nothing. The queries that use them are in Physics.cs.
using System;

namespace UnityEngine
{
    /// <summary>A shape of an object that casts and triggers meet; the base of every 3D collider.</summary>
    public class Collider : Component
    {
        private bool colliderEnabled = true;
        private bool colliderIsTrigger;

        /// <summary>Whether the collider takes part in physics (a plain switch: no messages).</summary>
        public bool enabled
        {
            get => colliderEnabled;
            set => colliderEnabled = value;
        }

        /// <summary>A trigger reports overlaps (OnTriggerEnter/Exit) and stops nothing.</summary>
        public bool isTrigger
        {
            get => colliderIsTrigger;
            set => colliderIsTrigger = value;
        }

        /// <summary>The world-space box around the collider.</summary>
        public Bounds bounds => ComputeBounds();

        /// <summary>The Rigidbody on this object or the nearest parent that has one, or null.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                if (gameObject == null) return null;
                for (var t = transform; t != null; t = t.parentInternal)
                {
                    var body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        /// <summary>The point of the collider nearest to the position (the position itself when inside).</summary>
        public Vector3 ClosestPoint(Vector3 position) => ClosestPointOnShape(position);

        /// <summary>Enabled, not destroyed, on an active scene object (not a prefab asset), and with a shape.</summary>
        internal bool TakesPart =>
            !destroyed && colliderEnabled && gameObject != null && !gameObject.destroyed && gameObject.activeInHierarchy
            && !gameObject.IsAsset && HasShape;

        /// <summary>Whether there is a shape (a mesh collider needs a mesh).</summary>
        internal virtual bool HasShape => false;

        /// <summary>
        /// A round shape as a segment swept by a radius, in world space (a sphere when both ends
        /// meet); false for a shape that is not round.
        /// </summary>
        internal virtual bool Segment(out Vector3 a, out Vector3 b, out float r)
        {
            a = b = Vector3.zero;
            r = 0f;
            return false;
        }

        /// <summary>A box shape: its world centre, rotation and half size; false for a shape that is not a box.</summary>
        internal virtual bool BoxShape(out Vector3 center, out Quaternion rotation, out Vector3 half)
        {
            center = half = Vector3.zero;
            rotation = Quaternion.identity;
            return false;
        }

        /// <summary>The world-space box around the shape.</summary>
        internal Bounds ComputeBounds()
        {
            if (Segment(out var a, out var b, out var r)) return CapsuleBounds(a, b, r);
            if (BoxShape(out var c, out var q, out var h)) return BoxBounds(c, q, h);
            return new Bounds(gameObject != null ? transform.position : Vector3.zero, Vector3.zero);
        }

        /// <summary>A ray (unit direction) against the shape grown by the margin; false when it starts inside.</summary>
        internal bool CastShape(Vector3 origin, Vector3 dir, float grow, out float distance, out Vector3 normal)
        {
            if (Segment(out var a, out var b, out var r)) return ShapeCasts.Capsule(origin, dir, a, b, r + grow, out distance, out normal);
            if (BoxShape(out var c, out var q, out var h)) return ShapeCasts.Box(origin, dir, c, q, h, grow, out distance, out normal);
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }

        /// <summary>The shape's point nearest to the position; the position itself when there is no shape.</summary>
        internal Vector3 ClosestPointOnShape(Vector3 position)
        {
            if (Segment(out var a, out var b, out var r)) return CapsuleClosest(position, a, b, r);
            if (BoxShape(out var c, out var q, out var h)) return BoxClosest(position, c, q, h);
            return position;
        }

        /// <summary>The mesh of the object's MeshFilter, if any.</summary>
        internal Mesh FilterMesh()
        {
            var filter = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
            return filter != null ? filter.sharedMesh : null;
        }

        // ------------------------------------------------------------ oriented boxes

        /// <summary>The world pose of a box given in the transform's local space.</summary>
        internal static void WorldBox(Transform t, Vector3 localCenter, Vector3 localSize, out Vector3 center, out Quaternion rotation, out Vector3 half)
        {
            center = t.TransformPoint(localCenter);
            rotation = t.rotation;
            var s = Vector3.Scale(t.lossyScale, localSize * 0.5f);
            half = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
        }

        /// <summary>The axis-aligned box around an oriented one.</summary>
        internal static Bounds BoxBounds(Vector3 center, Quaternion rotation, Vector3 half)
        {
            var ax = rotation * new Vector3(half.x, 0f, 0f);
            var ay = rotation * new Vector3(0f, half.y, 0f);
            var az = rotation * new Vector3(0f, 0f, half.z);
            var extents = new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(center, extents * 2f);
        }

        /// <summary>The oriented box's point nearest to p.</summary>
        internal static Vector3 BoxClosest(Vector3 p, Vector3 center, Quaternion rotation, Vector3 half)
        {
            var local = Quaternion.Inverse(rotation) * (p - center);
            local = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
            return center + rotation * local;
        }

        /// <summary>The capsule's point nearest to p.</summary>
        internal static Vector3 CapsuleClosest(Vector3 p, Vector3 a, Vector3 b, float radius)
        {
            var onSegment = ShapeCasts.ClosestOnSegment(p, a, b);
            var offset = p - onSegment;
            return offset.magnitude <= radius ? p : onSegment + offset.normalized * radius;
        }

        /// <summary>The box around a capsule.</summary>
        internal static Bounds CapsuleBounds(Vector3 a, Vector3 b, float radius)
        {
            var box = new Bounds(a, Vector3.zero);
            box.Encapsulate(b);
            box.Expand(radius * 2f);
            return box;
        }
    }

    /// <summary>A box collider: an oriented box of the size around the centre, in the object's space.</summary>
    public class BoxCollider : Collider
    {
        private Vector3 boxCenter = Vector3.zero;
        private Vector3 boxSize = Vector3.one;
        private bool boxFitted;

        /// <summary>The box's size in the object's space.</summary>
        public Vector3 size
        {
            get => boxSize;
            set => boxSize = value;
        }

        /// <summary>When first added to an object with a mesh, the box fits the mesh, as the engine does.</summary>
        internal override void OnAttached()
        {
            if (boxFitted) return;
            boxFitted = true;
            var mesh = FilterMesh();
            if (mesh == null) return;
            boxCenter = mesh.bounds.center;
            boxSize = mesh.bounds.size;
        }

        internal override bool HasShape => true;

        internal override bool BoxShape(out Vector3 center, out Quaternion rotation, out Vector3 half)
        {
            WorldBox(transform, boxCenter, boxSize, out center, out rotation, out half);
            return true;
        }
    }

    /// <summary>A sphere collider: a sphere of the radius around the centre (scaled by the largest axis of the object's scale).</summary>
    public class SphereCollider : Collider
    {
        private Vector3 sphereCenter = Vector3.zero;
        private float sphereRadius = 0.5f;
        private bool sphereFitted;

        /// <summary>The sphere's radius in the object's space.</summary>
        public float radius
        {
            get => sphereRadius;
            set => sphereRadius = value;
        }

        /// <summary>When first added to an object with a mesh, the sphere fits the mesh, as the engine does.</summary>
        internal override void OnAttached()
        {
            if (sphereFitted) return;
            sphereFitted = true;
            var mesh = FilterMesh();
            if (mesh == null) return;
            var e = mesh.bounds.extents;
            sphereCenter = mesh.bounds.center;
            sphereRadius = Math.Max(e.x, Math.Max(e.y, e.z));
        }

        internal override bool HasShape => true;

        internal override bool Segment(out Vector3 a, out Vector3 b, out float r)
        {
            a = b = transform.TransformPoint(sphereCenter);
            var s = transform.lossyScale;
            r = Math.Abs(sphereRadius) * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return true;
        }
    }

    /// <summary>A capsule collider: a capsule of the radius and full height along an axis of the object (0 = x, 1 = y, 2 = z).</summary>
    public class CapsuleCollider : Collider
    {
        private Vector3 capsuleCenter = Vector3.zero;
        private float capsuleRadius = 0.5f;
        private float capsuleHeight = 2f;
        private int capsuleDirection = 1;
        private bool capsuleFitted;

        /// <summary>The radius of the capsule's ends and body.</summary>
        public float radius
        {
            get => capsuleRadius;
            set => capsuleRadius = value;
        }

        /// <summary>The full height, ends included.</summary>
        public float height
        {
            get => capsuleHeight;
            set => capsuleHeight = value;
        }

        /// <summary>When first added to an object with a mesh, the capsule fits the mesh along its longest axis, as the engine does.</summary>
        internal override void OnAttached()
        {
            if (capsuleFitted) return;
            capsuleFitted = true;
            var mesh = FilterMesh();
            if (mesh == null) return;
            var size = mesh.bounds.size;
            capsuleCenter = mesh.bounds.center;
            capsuleDirection = size.y >= size.x && size.y >= size.z ? 1 : size.x >= size.z ? 0 : 2;
            capsuleHeight = size[capsuleDirection];
            var r = 0f;
            for (var i = 0; i < 3; i++)
            {
                if (i != capsuleDirection) r = Math.Max(r, size[i] * 0.5f);
            }
            capsuleRadius = r;
        }

        internal override bool HasShape => true;

        internal override bool Segment(out Vector3 a, out Vector3 b, out float r)
        {
            var c = transform.TransformPoint(capsuleCenter);
            var s = transform.lossyScale;
            var dir = Mathf.Clamp(capsuleDirection, 0, 2);
            var radial = 0f;
            for (var i = 0; i < 3; i++)
            {
                if (i != dir) radial = Math.Max(radial, Math.Abs(s[i]));
            }
            r = Math.Abs(capsuleRadius) * radial;
            var half = Math.Max(0f, Math.Abs(capsuleHeight * s[dir]) * 0.5f - r);
            var local = Vector3.zero;
            local[dir] = 1f;
            var axis = transform.rotation * local;
            a = c - axis * half;
            b = c + axis * half;
            return true;
        }
    }

    /// <summary>A mesh collider, plainly its mesh's box (oriented with the object); without a mesh it takes part in nothing.</summary>
    public class MeshCollider : Collider
    {
        private Mesh colliderMesh;
        private bool colliderConvex;
        private bool meshTaken;

        /// <summary>The mesh whose box is the shape.</summary>
        public Mesh sharedMesh
        {
            get => colliderMesh;
            set => colliderMesh = value;
        }

        /// <summary>Whether the mesh is used as a convex hull (no effect here: the shape is its box).</summary>
        public bool convex
        {
            get => colliderConvex;
            set => colliderConvex = value;
        }

        /// <summary>When first added, takes the mesh of the object's MeshFilter, as the engine does.</summary>
        internal override void OnAttached()
        {
            if (meshTaken) return;
            meshTaken = true;
            if (colliderMesh == null) colliderMesh = FilterMesh();
        }

        internal override bool HasShape => colliderMesh != null;

        internal override bool BoxShape(out Vector3 center, out Quaternion rotation, out Vector3 half)
        {
            if (colliderMesh == null) return base.BoxShape(out center, out rotation, out half);
            var local = colliderMesh.bounds;
            WorldBox(transform, local.center, local.size, out center, out rotation, out half);
            return true;
        }
    }

    /// <summary>
    /// A character's upright capsule (at transform.position + center, the height along world Y, the
    /// radius) that moves by Move: it stops on what is below (isGrounded, Below), under what is above
    /// (Above) and at what is in the way (Sides), meeting other solid colliders as boxes.
    /// </summary>
    public class CharacterController : Collider
    {
        private float controllerHeight = 2f;
        private float controllerRadius = 0.5f;
        private Vector3 controllerCenter = Vector3.zero;
        private float controllerStepOffset = 0.3f;

        [NonSerialized]
        private bool grounded;

        [NonSerialized]
        private CollisionFlags lastFlags;

        [NonSerialized]
        private Vector3 lastVelocity;

        /// <summary>The capsule's full height, along world Y.</summary>
        public float height
        {
            get => controllerHeight;
            set => controllerHeight = value;
        }

        /// <summary>The capsule's radius.</summary>
        public float radius
        {
            get => controllerRadius;
            set => controllerRadius = value;
        }

        /// <summary>Whether the last Move ended on something below.</summary>
        public bool isGrounded => grounded;

        /// <summary>Moves by the motion: vertically first, stopping on the top of what is below or under what is above, then sideways, stopping at what is in the way.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            if (!TakesPart)
            {
                Debug.LogWarning("CharacterController.Move called on inactive controller");
                return CollisionFlags.None;
            }
            var before = transform.position;
            var displacement = Physics.SweepBox(ComputeBounds(), motion, IsOwn, Math.Max(0f, controllerStepOffset), out var flags);
            transform.position = before + displacement;
            lastFlags = flags;
            grounded = (flags & CollisionFlags.Below) != 0;
            lastVelocity = Time.deltaTime > 0f ? displacement / Time.deltaTime : Vector3.zero;
            return flags;
        }

        /// <summary>Its own colliders: those on its object and its children.</summary>
        private bool IsOwn(Collider c) => ReferenceEquals(c, this) || c.transform.IsChildOf(transform);

        internal override bool HasShape => true;

        internal override bool Segment(out Vector3 a, out Vector3 b, out float r)
        {
            var c = transform.position + controllerCenter;
            r = Math.Abs(controllerRadius);
            var half = Math.Max(0f, Math.Abs(controllerHeight) * 0.5f - r);
            a = c - Vector3.up * half;
            b = c + Vector3.up * half;
            return true;
        }
    }

    /// <summary>Base of the 2D colliders; here they take part in nothing.</summary>
    public class Collider2D : Behaviour
    {
        private Vector2 colliderOffset = Vector2.zero;

        /// <summary>The shape's offset in the object's space.</summary>
        public Vector2 offset
        {
            get => colliderOffset;
            set => colliderOffset = value;
        }
    }

    /// <summary>A 2D box collider, as UI objects carry; it takes part in nothing.</summary>
    public class BoxCollider2D : Collider2D
    {
        private Vector2 boxSize = Vector2.one;

        /// <summary>The box's size.</summary>
        public Vector2 size
        {
            get => boxSize;
            set => boxSize = value;
        }
    }
}
