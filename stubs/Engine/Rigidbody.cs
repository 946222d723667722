// Stand-in for the engine's Rigidbody (UnityEngine): its settings, forces that change its velocity, and a
// plain step each frame: a body that is not kinematic falls under gravity, moves by its velocity and
// comes to rest on the collider below it (its colliders' box swept against the other solid colliders).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>How AddForce changes the velocity.</summary>
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        Acceleration = 5
    }

    /// <summary>Axes along or about which a body does not move.</summary>
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64
    }

    /// <summary>How a body's drawn pose is smoothed (no effect here).</summary>
    public enum RigidbodyInterpolation
    {
        None = 0
    }

    /// <summary>How a body's collisions are found (no effect here).</summary>
    public enum CollisionDetectionMode
    {
        Discrete = 0,
        Continuous = 1
    }

    /// <summary>A body moved by physics: gravity, forces and its velocity, stopped by other colliders.</summary>
    [DisallowMultipleComponent]
    public class Rigidbody : Component
    {
        /// <summary>Friction of a body resting on something: the speed along the ground falls by this times |gravity| each second.</summary>
        private const float GroundFriction = 0.6f;

        private float bodyMass = 1f;
        private float bodyAngularDrag = 0.05f;
        private bool bodyUseGravity = true;
        private bool bodyIsKinematic;
        private RigidbodyConstraints bodyConstraints = RigidbodyConstraints.None;
        private RigidbodyInterpolation bodyInterpolation = RigidbodyInterpolation.None;
        private CollisionDetectionMode bodyDetection = CollisionDetectionMode.Discrete;

        [NonSerialized]
        private Vector3 bodyVelocity;

        [NonSerialized]
        private Vector3 bodyAngularVelocity;

        [NonSerialized]
        private bool bodyGrounded;

        /// <summary>Whether gravity pulls the body.</summary>
        public bool useGravity
        {
            get => bodyUseGravity;
            set => bodyUseGravity = value;
        }

        /// <summary>A kinematic body is moved only by its transform: no gravity, no forces.</summary>
        public bool isKinematic
        {
            get => bodyIsKinematic;
            set => bodyIsKinematic = value;
        }

        /// <summary>Pose smoothing (kept, no effect).</summary>
        public RigidbodyInterpolation interpolation
        {
            get => bodyInterpolation;
            set => bodyInterpolation = value;
        }

        /// <summary>Collision detection mode (kept, no effect).</summary>
        public CollisionDetectionMode collisionDetectionMode
        {
            get => bodyDetection;
            set => bodyDetection = value;
        }

        /// <summary>The body's velocity in world units per second.</summary>
        public Vector3 velocity
        {
            get => bodyVelocity;
            set => bodyVelocity = value;
        }

        /// <summary>Adds a force (by default over one physics step) to the velocity; kinematic bodies ignore it.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (bodyIsKinematic) return;
            switch (mode)
            {
                case ForceMode.Force:
                    bodyVelocity += force * (Time.fixedDeltaTime / bodyMass);
                    break;
                case ForceMode.Acceleration:
                    bodyVelocity += force * Time.fixedDeltaTime;
                    break;
                case ForceMode.Impulse:
                    bodyVelocity += force / bodyMass;
                    break;
                default:
                    bodyVelocity += force;
                    break;
            }
        }

        /// <summary>
        /// Pushes the body away from the explosion's position (lowered by upwardsModifier), with the force
        /// falling linearly to nothing at the radius (a radius of 0 reaches everywhere).
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f,
            ForceMode mode = ForceMode.Force)
        {
            if (bodyIsKinematic) return;
            var center = WorldCenter();
            var distance = Vector3.Distance(center, explosionPosition);
            var colliders = OwnColliders();
            if (colliders.Count > 0)
            {
                distance = float.PositiveInfinity;
                foreach (var c in colliders) distance = Math.Min(distance, Vector3.Distance(c.ClosestPoint(explosionPosition), explosionPosition));
            }
            if (explosionRadius > 0f && distance > explosionRadius) return;
            var from = explosionPosition - Vector3.up * upwardsModifier;
            var direction = (center - from).normalized;
            if (direction == Vector3.zero) direction = Vector3.up;
            var scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            AddForce(direction * (explosionForce * scale), mode);
        }

        /// <summary>The solid colliders that move with this body: its object's and its children's that have no nearer body.</summary>
        private List<Collider> OwnColliders()
        {
            var list = new List<Collider>();
            foreach (var go in Engine.Walk(gameObject))
            {
                foreach (var comp in go.components)
                {
                    if (comp is Collider c && c.TakesPart && !c.isTrigger && ReferenceEquals(c.attachedRigidbody, this)) list.Add(c);
                }
            }
            return list;
        }

        private Vector3 WorldCenter()
        {
            var colliders = OwnColliders();
            if (colliders.Count == 0) return transform.position;
            var box = colliders[0].bounds;
            for (var i = 1; i < colliders.Count; i++) box.Encapsulate(colliders[i].bounds);
            return box.center;
        }

        /// <summary>Each frame: gravity and damping change the velocity, then the body moves by it, stopping on what is below and at what is in the way.</summary>
        internal override void EngineTick(float deltaTime)
        {
            if (bodyIsKinematic || deltaTime <= 0f || gameObject.IsAsset) return;
            if (bodyUseGravity) bodyVelocity += Physics.gravity * deltaTime;
            bodyAngularVelocity *= Math.Max(0f, 1f - bodyAngularDrag * deltaTime);
            if ((bodyConstraints & RigidbodyConstraints.FreezePositionX) != 0) bodyVelocity.x = 0f;
            if ((bodyConstraints & RigidbodyConstraints.FreezePositionY) != 0) bodyVelocity.y = 0f;
            if ((bodyConstraints & RigidbodyConstraints.FreezePositionZ) != 0) bodyVelocity.z = 0f;

            var motion = bodyVelocity * deltaTime;
            var colliders = OwnColliders();
            if (colliders.Count == 0)
            {
                transform.position += motion;
            }
            else
            {
                var box = colliders[0].bounds;
                for (var i = 1; i < colliders.Count; i++) box.Encapsulate(colliders[i].bounds);
                var own = new HashSet<Collider>(colliders);
                var moved = Physics.SweepBox(box, motion, c => own.Contains(c) || ReferenceEquals(c.attachedRigidbody, this), 0f, out var flags);
                transform.position += moved;
                bodyGrounded = (flags & CollisionFlags.Below) != 0;
                if (bodyGrounded && bodyVelocity.y < 0f) bodyVelocity.y = 0f;
                if ((flags & CollisionFlags.Above) != 0 && bodyVelocity.y > 0f) bodyVelocity.y = 0f;
                if (Math.Abs(moved.x - motion.x) > 1e-6f) bodyVelocity.x = 0f;
                if (Math.Abs(moved.z - motion.z) > 1e-6f) bodyVelocity.z = 0f;
                if (bodyGrounded)
                {
                    var along = new Vector3(bodyVelocity.x, 0f, bodyVelocity.z);
                    var speed = along.magnitude;
                    var slowed = Math.Max(0f, speed - GroundFriction * Physics.gravity.magnitude * deltaTime);
                    along = speed > 1e-6f ? along * (slowed / speed) : Vector3.zero;
                    bodyVelocity = new Vector3(along.x, bodyVelocity.y, along.z);
                    bodyAngularVelocity = Vector3.zero;
                }
            }

            var spin = bodyAngularVelocity;
            if ((bodyConstraints & RigidbodyConstraints.FreezeRotationX) != 0) spin.x = 0f;
            if ((bodyConstraints & RigidbodyConstraints.FreezeRotationY) != 0) spin.y = 0f;
            if ((bodyConstraints & RigidbodyConstraints.FreezeRotationZ) != 0) spin.z = 0f;
            var angle = spin.magnitude * deltaTime * Mathf.Rad2Deg;
            if (angle > 1e-6f) transform.rotation = Quaternion.AngleAxis(angle, spin.normalized) * transform.rotation;
        }
    }
}
