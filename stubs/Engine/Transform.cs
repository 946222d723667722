// Stand-in for the engine's Transform (UnityEngine): position, rotation and scale in a parent chain.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Where a rotation is applied.</summary>
    public enum Space
    {
        /// <summary>
        /// Only Self is defined in this stub; Unity also has World = 0. Rotate takes its world
        /// branch for any value other than Self.
        /// </summary>
        Self = 1
    }

    /// <summary>Position, rotation and scale of a GameObject, relative to its parent.</summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentInternal;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 localPos = Vector3.zero;
        private Quaternion localRot = Quaternion.identity;
        private Vector3 localScl = Vector3.one;

        public Vector3 localPosition
        {
            get => localPos;
            set => localPos = value;
        }

        public Quaternion localRotation
        {
            get => localRot;
            set => localRot = value.normalized;
        }

        public Vector3 localScale
        {
            get => localScl;
            set => localScl = value;
        }

        public Vector3 localEulerAngles
        {
            get => localRot.eulerAngles;
            set => localRot = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => parentInternal == null ? localPos : parentInternal.TransformPoint(localPos);
            set => localPos = parentInternal == null ? value : parentInternal.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentInternal == null ? localRot : (parentInternal.rotation * localRot).normalized;
            set => localRot = parentInternal == null ? value.normalized : (Quaternion.Inverse(parentInternal.rotation) * value).normalized;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        /// <summary>The product of the scales up the chain (no shear).</summary>
        public Vector3 lossyScale => parentInternal == null ? localScl : Vector3.Scale(parentInternal.lossyScale, localScl);

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }

        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = Quaternion.FromToRotation(Vector3.up, value);
        }

        public Transform parent
        {
            get => parentInternal;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parentInternal != null) t = t.parentInternal;
                return t;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetSiblingIndex(int index)
        {
            // A transform with no parent keeps its place in this stub; in Unity the call reorders
            // it among the scene's root objects.
            if (parentInternal == null) return;
            parentInternal.children.Remove(this);
            parentInternal.children.Insert(Mathf.Clamp(index, 0, parentInternal.children.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        /// <summary>Moves under the new parent, keeping the world pose when asked to.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == this) return;
            var pos = position;
            var rot = rotation;
            var scale = lossyScale;
            parentInternal?.children.Remove(this);
            parentInternal = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (gameObject != null) Engine.RefreshTree(gameObject);
        }

        private static float Div(float a, float b) => Mathf.Abs(b) < 1e-8f ? a : a / b;

        public void SetPositionAndRotation(Vector3 pos, Quaternion rot)
        {
            position = pos;
            rotation = rot;
        }

        public void SetLocalPositionAndRotation(Vector3 pos, Quaternion rot)
        {
            localPos = pos;
            localRotation = rot;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localPos + localRot * Vector3.Scale(localScl, p);
            return parentInternal == null ? local : parentInternal.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var inParent = parentInternal == null ? p : parentInternal.InverseTransformPoint(p);
            var v = Quaternion.Inverse(localRot) * (inParent - localPos);
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);

        public void Rotate(float x, float y, float z, Space relativeTo) => Rotate(new Vector3(x, y, z), relativeTo);

        /// <summary>Rotates by the Euler angles, about the local axes or the world's.</summary>
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
            {
                localRotation = localRot * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        /// <summary>The child found by name, or by a path of names split by '/'.</summary>
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children)
                {
                    if (c.gameObject.name == part) { next = c; break; }
                }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public bool IsChildOf(Transform other)
        {
            for (var t = this; t != null; t = t.parentInternal)
            {
                if (t == other) return true;
            }
            return false;
        }

        /// <summary>
        /// Enumerates a copy of the children taken at the call, so reparenting during the loop does
        /// not change what it yields. Unity's enumerator reads the live children by index as it
        /// goes.
        /// </summary>
        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

        /// <summary>Takes the pose and the place in the hierarchy of another transform (when a RectTransform replaces it).</summary>
        internal void TakeOver(Transform old)
        {
            localPos = old.localPos;
            localRot = old.localRot;
            localScl = old.localScl;
            parentInternal = old.parentInternal;
            if (parentInternal != null)
            {
                var i = parentInternal.children.IndexOf(old);
                parentInternal.children[i] = this;
            }
            foreach (var c in old.children)
            {
                c.parentInternal = this;
                children.Add(c);
            }
            old.children.Clear();
        }
    }

    /// <summary>The transform of a UI object: a rectangle on the screen.</summary>
    public partial class RectTransform : Transform
    {
    }
}
