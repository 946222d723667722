// Stand-in for the engine's object model (UnityEngine): Object with its fake null, GameObject,
// Component, Behaviour, MonoBehaviour and ScriptableObject. Messages and the frame loop live in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Base of every engine object; a destroyed object compares equal to null.</summary>
    public class Object
    {
        private static int nextId = 1;
        private readonly int instanceId;
        internal bool destroyed;
        private string objectName = "";

        public Object()
        {
            instanceId = nextId++;
        }

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        public int GetInstanceID() => instanceId;

        public static bool operator ==(Object a, Object b)
        {
            var aNull = a is null || a.destroyed;
            var bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        public override bool Equals(object other)
        {
            if (other is null) return destroyed;
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode() => instanceId;

        public override string ToString() => $"{name} ({GetType().Name})";

        /// <summary>Destroys the object at the end of the frame (or after the delay).</summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj, 0f);

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Instantiate(original, null, false, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Instantiate(original, parent, false, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Engine.Instantiate(original, parent, true, (position, rotation));

        /// <summary>The scene's active objects of the type.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindLive(typeof(T), false).Cast<T>().ToArray();

        /// <summary>The scene's objects of the type, with inactive objects and disabled components if asked.</summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Engine.FindLive(typeof(T), includeInactive).Cast<T>().ToArray();

        public static T FindObjectOfType<T>() where T : Object => (T)Engine.FindLive(typeof(T), false).FirstOrDefault();
    }

    /// <summary>An object of the scene: a transform and its components.</summary>
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;
        internal bool isPrefabAsset;
        private string objectTag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            var t = new Transform();
            Attach(t);
            transform = t;
            Engine.Register(this);
        }

        public Transform transform { get; internal set; }

        public GameObject gameObject => this;

        public string tag
        {
            get => objectTag;
            // Any string is stored as the tag here, unlike Unity, which throws when the tag is not
            // defined in the project's tag list.
            set => objectTag = value;
        }

        /// <summary>
        /// Any int is stored as the layer here, unlike Unity, which rejects values outside 0 to 31
        /// and logs an error.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => active;

        /// <summary>Active itself and under active parents.</summary>
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parentInternal)
                {
                    if (!t.gameObject.active) return false;
                }
                return true;
            }
        }

        /// <summary>A prefab asset or a part of one: no messages, not found in the scene.</summary>
        internal bool IsAsset
        {
            get
            {
                for (var t = transform; t != null; t = t.parentInternal)
                {
                    if (t.gameObject.isPrefabAsset) return true;
                }
                return false;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.RefreshTree(this);
        }

        /// <summary>
        /// Only a plain string comparison is made here, so an undefined tag just gives false,
        /// unlike Unity, which also reports that the tag is not defined.
        /// </summary>
        public bool CompareTag(string value) => objectTag == value;

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the component after those that its RequireComponent attributes name.</summary>
        public Component AddComponent(Type type)
        {
            return Engine.AddComponent(this, type);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t) return t;
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
            {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null && (component is not Object o || o);
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var go in Engine.Walk(this))
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                var c = go.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (var go in Engine.Walk(this))
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                list.AddRange(go.components.OfType<T>());
            }
            return list.ToArray();
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = transform; t != null; t = t.parentInternal)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public void BroadcastMessage(string methodName, object value = null)
        {
            foreach (var go in Engine.Walk(this).ToList())
            {
                Engine.SendToObject(go, methodName, value);
            }
        }

        /// <summary>The first active scene object with the name.</summary>
        public static GameObject Find(string name) => Engine.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.CompareTag(tag));
    }

    /// <summary>Options of SendMessage.</summary>
    public enum SendMessageOptions
    {
        /// <summary>
        /// Only RequireReceiver is declared here, unlike Unity, which also has DontRequireReceiver
        /// and DontRequireReceiver-style calls that need no listener.
        /// </summary>
        RequireReceiver
    }

    /// <summary>A part of a GameObject.</summary>
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject != null ? gameObject.name : base.name;
            set { if (gameObject != null) gameObject.name = value; else base.name = value; }
        }

        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        public bool CompareTag(string value) => gameObject.CompareTag(value);

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>(false);

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        /// <summary>Called by the engine each frame for engine components (agents, sounds, animators).</summary>
        internal virtual void EngineTick(float deltaTime)
        {
        }

        /// <summary>Called when the component is added or copied, before any message.</summary>
        internal virtual void OnAttached()
        {
        }
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        [SerializeField]
        internal bool enabledFlag = true;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                Engine.RefreshComponent(this);
            }
        }

        public bool isActiveAndEnabled => enabledFlag && gameObject != null && gameObject.activeInHierarchy && !gameObject.IsAsset;
    }

    /// <summary>A script component: gets the engine's messages, runs coroutines and invokes.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool enableNotified;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(this, routine, null);

        public void StopAllCoroutines() => Engine.StopAllCoroutines(this);

        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time, -1f);
    }

    /// <summary>A data asset.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        /// <summary>Makes the asset, gives its serialized fields their empty values and sends it Awake and OnEnable.</summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            Serializer.FillEmpty(so);
            Engine.RegisterAsset(so);
            Engine.Send(so, "Awake");
            Engine.Send(so, "OnEnable");
            return so;
        }
    }

    /// <summary>A running coroutine.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal bool done;
        internal float resumeTime;
        internal Coroutine waitingFor;
        internal CustomYieldInstruction waitingInstruction;
        internal int lastFrame = -1;
    }

    /// <summary>Base of what a coroutine yields.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>Resumes the coroutine after that much game time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A yield instruction that holds the coroutine while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }
}
