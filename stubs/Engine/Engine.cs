// Stand-in for the engine's runtime (UnityEngine): the object registry, messages, the scene-load order,
// prefabs, Instantiate and Destroy, coroutines, Invoke and the frame loop. The host drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The engine's part that the host program drives: scenes, frames and input.</summary>
    public static class Engine
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Object> assets = new List<Object>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly List<(Object target, float time)> delayedDestroys = new List<(Object, float)>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        private static readonly List<(string name, object value)> pendingActions = new List<(string, object)>();
        private static int building;
        private static string pendingScene;
        private static bool inFrame;

        /// <summary>Where Debug and the audio lines print; standard output unless the host sets another.</summary>
        public static TextWriter Output { get; set; } = Console.Out;

        /// <summary>The scene that is loaded now.</summary>
        public static string ActiveScene { get; private set; } = "";

        public static int FrameCount { get; private set; }

        private sealed class InvokeEntry
        {
            public MonoBehaviour Target;
            public string Method;
            public float Time;
            public float Repeat;
        }

        // ---------------------------------------------------------------- scenes and building

        /// <summary>Registers the code that builds a scene under its name.</summary>
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Destroys every scene object and builds the named scene anew.</summary>
        public static void LoadScene(string name)
        {
            // A call made inside a frame is held until the frame has ended, and a call made
            // outside a frame loads at once. Unity's SceneManager.LoadScene never loads
            // immediately: the load finishes in the next frame.
            if (inFrame)
            {
                pendingScene = name;
                return;
            }
            // Every root object that is not a prefab asset is destroyed together with its
            // children. Unity spares objects marked with DontDestroyOnLoad, but this filter keeps
            // only prefab assets.
            foreach (var go in objects.Where(g => !g.destroyed && g.transform.parentInternal == null && !g.isPrefabAsset).ToList())
            {
                DestroyNow(go);
            }
            ActiveScene = name;
            BeginBuild();
            try
            {
                scenes[name]();
            }
            finally
            {
                EndBuild();
            }
        }

        /// <summary>While building, components get no messages.</summary>
        public static void BeginBuild() => building++;

        /// <summary>Ends the build: every active component gets Awake and OnEnable, then Start before its first Update.</summary>
        public static void EndBuild()
        {
            building--;
            if (building > 0) return;
            foreach (var go in LiveObjects().ToList())
            {
                foreach (var c in go.components.ToList())
                {
                    RefreshComponent(c);
                }
            }
        }

        /// <summary>Marks the object as a prefab asset: no messages, not found by Find, Physics or the event system.</summary>
        public static void MarkPrefab(GameObject go) => go.isPrefabAsset = true;

        /// <summary>Makes an asset findable by Resources.Load under its name.</summary>
        public static void AddResource(Object asset)
        {
            if (!assets.Contains(asset)) assets.Add(asset);
        }

        internal static void Register(GameObject go) => objects.Add(go);

        internal static void RegisterAsset(Object asset) => assets.Add(asset);

        internal static IEnumerable<Object> Assets => assets.Where(a => !a.destroyed);

        /// <summary>Scene objects that are not prefab assets and not destroyed.</summary>
        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(g => !g.destroyed && !g.IsAsset);

        /// <summary>Components of the type (or GameObjects) in the scene, active only unless asked.</summary>
        internal static IEnumerable<Object> FindLive(Type type, bool includeInactive)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return assets.Where(a => !a.destroyed && type.IsInstanceOfType(a));
            }
            var live = LiveObjects().Where(g => includeInactive || g.activeInHierarchy).ToList();
            if (type == typeof(GameObject)) return live;
            return live.SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)
                && (includeInactive || c is not Behaviour b || b.enabled));
        }

        /// <summary>Every object whose type fits: scene objects, prefabs and assets.</summary>
        internal static IEnumerable<Object> FindAll(Type type)
        {
            var list = new List<Object>();
            list.AddRange(assets.Where(a => !a.destroyed && type.IsInstanceOfType(a)));
            foreach (var go in objects.Where(g => !g.destroyed))
            {
                if (type.IsInstanceOfType(go)) list.Add(go);
                list.AddRange(go.components.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
            }
            return list;
        }

        /// <summary>The object and its descendants, parents first.</summary>
        internal static IEnumerable<GameObject> Walk(GameObject root)
        {
            var stack = new Stack<Transform>();
            stack.Push(root.transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                yield return t.gameObject;
                for (var i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }

        // ---------------------------------------------------------------- components and messages

        /// <summary>The types being added on each object, so that requirements in a cycle add each type once.</summary>
        private static readonly HashSet<(GameObject, Type)> addingComponents = new HashSet<(GameObject, Type)>();

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type.GetCustomAttributes(typeof(DisallowMultipleComponent), true).Length > 0 && go.GetComponent(type) != null)
            {
                Debug.LogWarning($"Can't add {type.Name} to {go.name}: it allows only one");
                return null;
            }
            addingComponents.Add((go, type));
            try
            {
                foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                {
                    foreach (var required in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    {
                        if (required == null) continue;
                        if (required == typeof(RectTransform) || required == typeof(Transform))
                        {
                            if (required == typeof(RectTransform)) SwapToRectTransform(go);
                            continue;
                        }
                        // A type already being added further out (a cycle of requirements) is left to that call.
                        if (addingComponents.Any(a => ReferenceEquals(a.Item1, go) && required.IsAssignableFrom(a.Item2))) continue;
                        if (go.GetComponent(required) == null) AddComponent(go, required);
                    }
                }
            }
            finally
            {
                addingComponents.Remove((go, type));
            }
            if (type == typeof(RectTransform))
            {
                SwapToRectTransform(go);
                return go.transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            go.Attach(c);
            Serializer.FillEmpty(c);
            c.OnAttached();
            RefreshComponent(c);
            return c;
        }

        /// <summary>A UI object's Transform becomes a RectTransform with the same pose and place.</summary>
        internal static void SwapToRectTransform(GameObject go)
        {
            if (go.transform is RectTransform) return;
            var old = go.transform;
            var rt = new RectTransform();
            rt.gameObject = go;
            rt.TakeOver(old);
            go.components[go.components.IndexOf(old)] = rt;
            go.transform = rt;
            old.destroyed = true;
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                var methods = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition).ToList();
                if (methods.Count > 0)
                {
                    found = methods.OrderByDescending(m => m.GetParameters().Length).First();
                    break;
                }
            }
            methodCache[(type, name)] = found;
            return found;
        }

        /// <summary>Calls the named message on the object if it has one; an exception is logged, as the engine does.</summary>
        internal static bool Send(Object target, string name, object arg = null)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] args;
            if (ps.Length == 0)
            {
                args = null;
            }
            else if (arg == null || ps[0].ParameterType.IsInstanceOfType(arg))
            {
                args = new[] { arg };
            }
            else
            {
                return false;
            }
            try
            {
                var result = m.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb && (name == "Start" || name.StartsWith("On")))
                {
                    StartCoroutine(mb, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        /// <summary>Sends the message to every script on the object.</summary>
        internal static void SendToObject(GameObject go, string name, object arg)
        {
            foreach (var c in go.components.ToList())
            {
                if (c is MonoBehaviour mb && !mb.destroyed && mb.isActiveAndEnabled) Send(mb, name, arg);
            }
        }

        /// <summary>Brings the component's messages up to date with its object's state.</summary>
        internal static void RefreshComponent(Component c)
        {
            if (c is not MonoBehaviour mb) return;
            var go = mb.gameObject;
            if (building > 0 || mb.destroyed || go == null || go.destroyed || go.IsAsset) return;
            var goActive = go.activeInHierarchy;
            if (goActive && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
                if (mb.destroyed || go.destroyed) return;
                goActive = go.activeInHierarchy;
            }
            var shouldEnable = goActive && mb.enabledFlag;
            if (shouldEnable && !mb.enableNotified)
            {
                mb.enableNotified = true;
                Send(mb, "OnEnable");
            }
            else if (!shouldEnable && mb.enableNotified)
            {
                mb.enableNotified = false;
                Send(mb, "OnDisable");
            }
            if (!goActive)
            {
                foreach (var co in coroutines.Where(x => x.owner == mb)) co.done = true;
            }
        }

        internal static void RefreshTree(GameObject root)
        {
            if (building > 0) return;
            foreach (var go in Walk(root).ToList())
            {
                foreach (var c in go.components.ToList()) RefreshComponent(c);
            }
        }

        // ---------------------------------------------------------------- destroy

        internal static void Destroy(Object obj, float delay)
        {
            if (obj is null || obj.destroyed) return;
            if (delay > 0)
            {
                delayedDestroys.Add((obj, Time.time + delay));
            }
            else if (!pendingDestroys.Contains(obj))
            {
                pendingDestroys.Add(obj);
            }
        }

        /// <summary>Destroys at once: OnDisable and OnDestroy to each script, children included.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    var all = Walk(go).ToList();
                    foreach (var g in all)
                    {
                        foreach (var c in g.components.ToList()) DestroyComponent(c, false);
                    }
                    foreach (var g in all)
                    {
                        foreach (var c in g.components) c.destroyed = true;
                        g.destroyed = true;
                        objects.Remove(g);
                    }
                    go.transform.parentInternal?.children.Remove(go.transform);
                    go.transform.parentInternal = null;
                    break;
                case Transform t:
                    DestroyNow(t.gameObject);
                    break;
                case Component comp:
                    DestroyComponent(comp, true);
                    break;
                default:
                    obj.destroyed = true;
                    assets.Remove(obj);
                    break;
            }
        }

        private static void DestroyComponent(Component c, bool remove)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb && !c.gameObject.IsAsset)
            {
                if (mb.enableNotified)
                {
                    mb.enableNotified = false;
                    Send(mb, "OnDisable");
                }
                if (mb.awoken) Send(mb, "OnDestroy");
                foreach (var co in coroutines.Where(x => x.owner == mb)) co.done = true;
                invokes.RemoveAll(i => i.Target == mb);
            }
            if (remove)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        // ---------------------------------------------------------------- instantiate

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, (Vector3 position, Quaternion rotation)? pose)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                var sourceRoot = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>();
                building++;
                GameObject copy;
                try
                {
                    copy = CopyTree(sourceRoot, map);
                    foreach (var pair in map.ToList())
                    {
                        if (pair.Key is Component from && pair.Value is Component to)
                        {
                            Serializer.CopyFields(from, to, map);
                        }
                    }
                    copy.name = sourceRoot.name + "(Clone)";
                    var t = copy.transform;
                    var src = sourceRoot.transform;
                    if (pose.HasValue)
                    {
                        if (parent != null) t.SetParent(parent, false);
                        t.position = pose.Value.position;
                        t.rotation = pose.Value.rotation;
                    }
                    else if (parent != null)
                    {
                        if (worldPositionStays)
                        {
                            t.position = src.position;
                            t.rotation = src.rotation;
                            t.SetParent(parent, true);
                        }
                        else
                        {
                            t.SetParent(parent, false);
                        }
                    }
                    else
                    {
                        t.position = src.position;
                        t.rotation = src.rotation;
                    }
                    foreach (var c in map.Values.OfType<Component>()) c.OnAttached();
                }
                finally
                {
                    building--;
                }
                RefreshTree(copy);
                return original is GameObject ? copy : map[original];
            }
            var clone = (Object)Activator.CreateInstance(original.GetType(), true);
            Serializer.CopyAllFields(original, clone);
            clone.name = original.name + "(Clone)";
            if (clone is ScriptableObject) RegisterAsset(clone);
            return clone;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            map[source] = copy;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.SetActive(source.activeSelf);
            if (source.transform is RectTransform) SwapToRectTransform(copy);
            var st = source.transform;
            var ct = copy.transform;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            map[st] = ct;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(nc);
                map[c] = nc;
            }
            foreach (var child in st.children.ToList())
            {
                var cc = CopyTree(child.gameObject, map);
                cc.transform.parentInternal = ct;
                ct.children.Add(cc.transform);
            }
            return copy;
        }

        // ---------------------------------------------------------------- coroutines and invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            var co = new Coroutine { owner = owner, root = routine, lastFrame = FrameCount };
            co.stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return co;
            }
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        private static void Advance(Coroutine co)
        {
            co.waitingFor = null;
            co.waitingInstruction = null;
            co.resumeTime = 0;
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    co.done = true;
                    return;
                }
                var top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case null:
                        return;
                    case WaitForSeconds w:
                        co.resumeTime = Time.time + w.seconds;
                        return;
                    case Coroutine other:
                        if (other.done) continue;
                        co.waitingFor = other;
                        return;
                    case CustomYieldInstruction custom:
                        if (!custom.keepWaiting) continue;
                        co.waitingInstruction = custom;
                        return;
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    default:
                        // Any other yielded value waits only until the next frame's coroutine
                        // step, after Update. In Unity, WaitForEndOfFrame resumes at the end of
                        // the same frame and WaitForFixedUpdate resumes after the next physics
                        // step.
                        return;
                }
            }
        }

        private static void StepCoroutines()
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (co.lastFrame == FrameCount) continue;
                if (co.resumeTime > Time.time + 1e-5f) continue;
                if (co.waitingFor != null && !co.waitingFor.done) continue;
                if (co.waitingInstruction != null && co.waitingInstruction.keepWaiting) continue;
                co.lastFrame = FrameCount;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine, IEnumerator enumerator)
        {
            foreach (var co in coroutines.Where(c => c.owner == owner && (c == routine || (enumerator != null && c.root == enumerator))))
            {
                co.done = true;
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.Where(c => c.owner == owner)) co.done = true;
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay, float repeat)
        {
            invokes.Add(new InvokeEntry { Target = target, Method = method, Time = Time.time + delay, Repeat = repeat });
        }

        private static void StepInvokes()
        {
            foreach (var entry in invokes.ToList())
            {
                if (entry.Time > Time.time + 1e-5f || !invokes.Contains(entry)) continue;
                if (entry.Repeat > 0) entry.Time += entry.Repeat;
                else invokes.Remove(entry);
                if (!entry.Target.destroyed) Send(entry.Target, entry.Method);
            }
        }

        // ---------------------------------------------------------------- input from the host

        /// <summary>Queues a PlayerInput action to be sent in the next frame.</summary>
        public static void SendAction(string name, object value) => pendingActions.Add((name, value));

        // ---------------------------------------------------------------- the frame

        /// <summary>Runs one frame of the given length.</summary>
        public static void Step(float deltaTime)
        {
            inFrame = true;
            FrameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            try
            {
                foreach (var mb in LiveBehaviours())
                {
                    if (!mb.started && mb.isActiveAndEnabled && !mb.destroyed && mb.awoken)
                    {
                        mb.started = true;
                        Send(mb, "Start");
                    }
                }
                Physics.EngineStep();
                foreach (var (name, value) in pendingActions.ToList())
                {
                    InputSystem.PlayerInput.Broadcast(name, value);
                }
                pendingActions.Clear();
                EventSystems.EventSystem.EngineStep();
                foreach (var mb in LiveBehaviours())
                {
                    if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Send(mb, "Update");
                }
                StepCoroutines();
                StepInvokes();
                foreach (var go in LiveObjects().ToList())
                {
                    if (!go.activeInHierarchy) continue;
                    foreach (var c in go.components.ToList())
                    {
                        if (c.destroyed || c is MonoBehaviour) continue;
                        if (c is Behaviour b && !b.enabled) continue;
                        c.EngineTick(deltaTime);
                    }
                }
                foreach (var mb in LiveBehaviours())
                {
                    if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Send(mb, "LateUpdate");
                }
                foreach (var (target, time) in delayedDestroys.ToList())
                {
                    if (time <= Time.time + 1e-5f)
                    {
                        delayedDestroys.Remove((target, time));
                        pendingDestroys.Add(target);
                    }
                }
                while (pendingDestroys.Count > 0)
                {
                    var list = pendingDestroys.ToList();
                    pendingDestroys.Clear();
                    foreach (var o in list) DestroyNow(o);
                }
            }
            finally
            {
                inFrame = false;
                Input.EndFrame();
            }
            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components)
                {
                    if (c is MonoBehaviour mb) list.Add(mb);
                }
            }
            return list;
        }
    }

    /// <summary>The engine's clock.</summary>
    public static class Time
    {
        /// <summary>
        /// Set each frame to whatever length the host passes to Step, with no cap and no scaling.
        /// Unity clamps deltaTime to Time.maximumDeltaTime and scales it by Time.timeScale, and
        /// this Time has neither.
        /// </summary>
        public static float deltaTime { get; internal set; } = 0.02f;
        public static float time { get; internal set; }
        /// <summary>
        /// The same value as time here, since this Time has no timeScale. In Unity, unscaledTime
        /// ignores Time.timeScale and can differ from time.
        /// </summary>
        public static float unscaledTime => time;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    /// <summary>Prints the game's log lines to the engine's output.</summary>
    public static class Debug
    {
        public static void Log(object message) => Engine.Output.WriteLine(message);

        public static void LogWarning(object message) => Engine.Output.WriteLine("Warning: " + message);

        /// <summary>
        /// The context object is ignored and only the message is printed. Unity uses the context to
        /// link the console entry to that object.
        /// </summary>
        public static void LogWarning(object message, Object context) => LogWarning(message);

        public static void LogError(object message) => Engine.Output.WriteLine("Error: " + message);

        /// <summary>
        /// As with LogWarning, the context is dropped here, unlike Unity, which ties the logged
        /// error to it.
        /// </summary>
        public static void LogError(object message, Object context) => LogError(message);

        public static void LogException(Exception e) => Engine.Output.WriteLine("Exception: " + e);
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>A loaded scene.</summary>
    public struct Scene
    {
        /// <summary>
        /// Only the name is carried. Unity's Scene also exposes members such as buildIndex, path
        /// and isLoaded.
        /// </summary>
        public string name { get; internal set; }
    }

    /// <summary>Loads the scenes that the host registers.</summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };

        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}
