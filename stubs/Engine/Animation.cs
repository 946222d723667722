// Stand-in for the engine's animation (UnityEngine, UnityEngine.Animations): the Animator keeps its
// parameters (no state machine runs), the legacy Animation plays a clip over its length and sends the
// clip's events at their times, and AnimationCurve evaluates its keys.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    /// <summary>An animator controller asset; only its name is kept.</summary>
    public class RuntimeAnimatorController : Object
    {
        /// <summary>An unnamed controller.</summary>
        public RuntimeAnimatorController()
        {
        }

        /// <summary>A controller with the name.</summary>
        public RuntimeAnimatorController(string name)
        {
            this.name = name;
        }
    }

    /// <summary>Drives a model's animation from parameters; here it keeps the parameters for the host to show.</summary>
    public sealed class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();

        [SerializeField]
        private RuntimeAnimatorController controller;

        [SerializeField]
        private bool rootMotion;

        [NonSerialized]
        private Dictionary<string, object> parameterValues = new Dictionary<string, object>();

        /// <summary>The parameters set so far, by name, in the order first set (float, int or bool; a set trigger is true).</summary>
        public IReadOnlyDictionary<string, object> Parameters => parameterValues;

        /// <summary>The controller asset.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set => controller = value;
        }

        /// <summary>Whether the animation moves the object.</summary>
        public bool applyRootMotion
        {
            get => rootMotion;
            set => rootMotion = value;
        }

        /// <summary>The id of a parameter or state name (CRC-32 of its UTF-8 bytes); the name is remembered.</summary>
        public static int StringToHash(string name)
        {
            name ??= "";
            uint crc = 0xFFFFFFFF;
            foreach (var b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            var hash = unchecked((int)~crc);
            hashNames[hash] = name;
            return hash;
        }

        /// <summary>The name behind a hash from StringToHash, or the number.</summary>
        public static string HashToName(int id) => hashNames.TryGetValue(id, out var name) ? name : id.ToString();

        /// <summary>Sets a float parameter.</summary>
        public void SetFloat(string name, float value) => parameterValues[name] = value;

        /// <summary>Sets a float parameter by id.</summary>
        public void SetFloat(int id, float value) => SetFloat(HashToName(id), value);

        /// <summary>A float parameter, 0 if unset.</summary>
        public float GetFloat(string name) => parameterValues.TryGetValue(name, out var v) ? Convert.ToSingle(v) : 0f;

        /// <summary>Sets an int parameter.</summary>
        public void SetInteger(string name, int value) => parameterValues[name] = value;

        /// <summary>An int parameter, 0 if unset.</summary>
        public int GetInteger(string name) => parameterValues.TryGetValue(name, out var v) ? Convert.ToInt32(v) : 0;

        /// <summary>Sets a bool parameter.</summary>
        public void SetBool(string name, bool value) => parameterValues[name] = value;

        /// <summary>Sets a bool parameter by id.</summary>
        public void SetBool(int id, bool value) => SetBool(HashToName(id), value);

        /// <summary>A bool parameter (or trigger), false if unset.</summary>
        public bool GetBool(string name) => parameterValues.TryGetValue(name, out var v) && Convert.ToBoolean(v);

        /// <summary>Sets a trigger; with no state machine to take it, it stays set until reset.</summary>
        public void SetTrigger(string name) => parameterValues[name] = true;
    }

    /// <summary>A call that a clip makes at a time: a function name with an optional parameter.</summary>
    [Serializable]
    public sealed class AnimationEvent
    {
        /// <summary>The time in the clip, in seconds.</summary>
        public float time;

        /// <summary>The method called on the object's scripts.</summary>
        public string functionName = "";

        /// <summary>The argument for a string parameter.</summary>
        public string stringParameter = "";

        /// <summary>The argument for a float parameter.</summary>
        public float floatParameter;

        /// <summary>The argument for an int parameter.</summary>
        public int intParameter;

        /// <summary>The argument for an object parameter.</summary>
        public Object objectReferenceParameter;

        /// <summary>Whether a missing receiver is an error.</summary>
        public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;
    }

    /// <summary>An animation asset: here a length and its events.</summary>
    public sealed class AnimationClip : Object
    {
        private float clipLength;
        private AnimationEvent[] clipEvents = new AnimationEvent[0];

        /// <summary>An empty clip.</summary>
        public AnimationClip()
        {
        }

        /// <summary>The length in seconds (set by the host, since the stand-in has no curves).</summary>
        public float length
        {
            get => clipLength;
            set => clipLength = Math.Max(0f, value);
        }

        /// <summary>Whether the clip is for the legacy Animation component.</summary>
        public bool legacy { get; set; }

        /// <summary>A copy of the events, in time order; setting stores a sorted copy.</summary>
        public AnimationEvent[] events
        {
            get => (AnimationEvent[])clipEvents.Clone();
            set => clipEvents = (value ?? new AnimationEvent[0]).Where(e => e != null).OrderBy(e => e.time).ToArray();
        }

        /// <summary>Adds an event.</summary>
        public void AddEvent(AnimationEvent evt)
        {
            if (evt == null) return;
            clipEvents = clipEvents.Append(evt).OrderBy(e => e.time).ToArray();
        }

        /// <summary>The time that playing takes: the length, or the last event's time if later.</summary>
        internal float PlayLength => clipEvents.Length == 0 ? clipLength : Math.Max(clipLength, clipEvents[clipEvents.Length - 1].time);
    }

    /// <summary>The legacy animation player: plays a clip over its length and sends its events at their times.</summary>
    public sealed class Animation : Behaviour
    {
        [SerializeField]
        private AnimationClip defaultClip;

        [NonSerialized]
        private AnimationClip current;

        [NonSerialized]
        private float playTime;

        [NonSerialized]
        private bool playing;

        /// <summary>The clip that Play() plays.</summary>
        public AnimationClip clip
        {
            get => defaultClip;
            set => defaultClip = value;
        }

        /// <summary>Plays the default clip from its start; false if there is none.</summary>
        public bool Play() => Begin(defaultClip);

        private bool Begin(AnimationClip toPlay)
        {
            if (toPlay == null) return false;
            current = toPlay;
            playTime = 0f;
            playing = true;
            return true;
        }

        /// <summary>Advances the clip; sends the events whose times are passed; stops at the clip's end.</summary>
        internal override void EngineTick(float deltaTime)
        {
            if (!playing || current == null) return;
            var clipPlaying = current;
            var from = playTime;
            var to = playTime + deltaTime;
            var end = clipPlaying.PlayLength;
            var finished = to >= end - 1e-5f;
            playTime = to;
            foreach (var e in clipPlaying.events)
            {
                if (e.time < from || (!finished && e.time >= to)) continue;
                Fire(clipPlaying, e);
                if (destroyed || !playing || current != clipPlaying || playTime != to) return;
            }
            if (finished)
            {
                playing = false;
                current = null;
                playTime = 0f;
            }
        }

        /// <summary>Calls the event's function on the object's scripts, with the argument its parameter asks for.</summary>
        private void Fire(AnimationClip played, AnimationEvent e)
        {
            if (string.IsNullOrEmpty(e.functionName)) return;
            var received = false;
            foreach (var c in gameObject.components.ToList())
            {
                if (c is not MonoBehaviour mb || mb.destroyed || !mb.isActiveAndEnabled) continue;
                var method = FindReceiver(mb.GetType(), e.functionName);
                if (method == null) continue;
                received = true;
                Engine.Send(mb, e.functionName, ArgumentFor(method, e));
            }
            if (!received && e.messageOptions == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError($"'{gameObject.name}' AnimationEvent '{e.functionName}' on animation '{played.name}' has no receiver! Are you missing a component?");
            }
        }

        private static MethodInfo FindReceiver(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    .OrderByDescending(m => m.GetParameters().Length)
                    .FirstOrDefault();
                if (found != null) return found;
            }
            return null;
        }

        private static object ArgumentFor(MethodInfo method, AnimationEvent e)
        {
            var ps = method.GetParameters();
            if (ps.Length == 0) return null;
            var p = ps[0].ParameterType;
            if (p == typeof(float)) return e.floatParameter;
            if (p == typeof(int)) return e.intParameter;
            if (p == typeof(string)) return e.stringParameter;
            if (p == typeof(AnimationEvent)) return e;
            if (typeof(Object).IsAssignableFrom(p)) return e.objectReferenceParameter;
            return null;
        }
    }

    /// <summary>A key of an AnimationCurve: a value at a time with its tangents.</summary>
    [Serializable]
    public struct Keyframe
    {
        /// <summary>The key's time.</summary>
        public float time;

        /// <summary>The key's value.</summary>
        public float value;

        /// <summary>The slope arriving at the key.</summary>
        public float inTangent;

        /// <summary>The slope leaving the key.</summary>
        public float outTangent;

        /// <summary>A key with flat tangents.</summary>
        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }
    }

    /// <summary>A curve through keys, Hermite between them (straight where the tangents are the slope), flat outside them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField]
        private Keyframe[] curveKeys = new Keyframe[0];

        /// <summary>An empty curve.</summary>
        public AnimationCurve()
        {
        }

        /// <summary>A curve through the keys.</summary>
        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary>A copy of the keys in time order; setting stores a sorted copy.</summary>
        public Keyframe[] keys
        {
            get => (Keyframe[])curveKeys.Clone();
            set => curveKeys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray();
        }

        /// <summary>The curve's value at the time.</summary>
        public float Evaluate(float time)
        {
            if (curveKeys.Length == 0) return 0f;
            if (time <= curveKeys[0].time) return curveKeys[0].value;
            var last = curveKeys[curveKeys.Length - 1];
            if (time >= last.time) return last.value;
            var i = 0;
            while (i + 1 < curveKeys.Length && curveKeys[i + 1].time < time) i++;
            var k0 = curveKeys[i];
            var k1 = curveKeys[i + 1];
            var dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            var t = (time - k0.time) / dt;
            var t2 = t * t;
            var t3 = t2 * t;
            var h00 = 2f * t3 - 3f * t2 + 1f;
            var h10 = t3 - 2f * t2 + t;
            var h01 = -2f * t3 + 3f * t2;
            var h11 = t3 - t2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}

namespace UnityEngine.Animations
{
    /// <summary>Axes that animation constraints act on (the namespace exists for src's using).</summary>
    public enum Axis
    {
    }
}
