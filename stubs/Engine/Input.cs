// Stand-in for the engine's input (UnityEngine.Input and UnityEngine.InputSystem's PlayerInput): it reads
// what the host sets each frame from its typed commands.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Lock modes of the cursor.</summary>
    public enum CursorLockMode
    {
        None,
        Locked
    }

    /// <summary>The mouse cursor's state.</summary>
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    /// <summary>The old input manager: axes and buttons by name, and the mouse.</summary>
    public static class Input
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly HashSet<string> held = new HashSet<string>();
        private static readonly HashSet<string> downThisFrame = new HashSet<string>();
        private static readonly HashSet<string> upThisFrame = new HashSet<string>();
        private static readonly bool[] mouseHeld = new bool[3];
        private static readonly bool[] mouseDown = new bool[3];
        private static readonly bool[] mouseUp = new bool[3];

        public static Vector3 mousePosition { get; private set; } = new Vector3(960, 540, 0);

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;

        public static bool GetButton(string buttonName) => held.Contains(buttonName) || downThisFrame.Contains(buttonName);

        public static bool GetButtonDown(string buttonName) => downThisFrame.Contains(buttonName);

        public static bool GetMouseButtonDown(int button) => mouseDown[button];

        public static bool GetMouseButtonUp(int button) => mouseUp[button];

        /// <summary>Host: sets the axis until changed.</summary>
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        /// <summary>Host: the button is down this frame and stays held until released when asked.</summary>
        public static void PressButton(string buttonName, bool hold)
        {
            if (!held.Contains(buttonName)) downThisFrame.Add(buttonName);
            if (hold) held.Add(buttonName);
            else upThisFrame.Add(buttonName);
        }

        /// <summary>Host: lets a held button go.</summary>
        public static void ReleaseButton(string buttonName)
        {
            if (held.Remove(buttonName)) upThisFrame.Add(buttonName);
        }

        /// <summary>Host: moves the pointer.</summary>
        public static void SetMousePosition(Vector2 position) => mousePosition = new Vector3(position.x, position.y, 0);

        /// <summary>Host: a mouse button goes down or up.</summary>
        public static void SetMouseButton(int button, bool down)
        {
            if (down)
            {
                mouseDown[button] = true;
                mouseHeld[button] = true;
            }
            else
            {
                mouseUp[button] = mouseHeld[button] || mouseDown[button];
                mouseHeld[button] = false;
            }
        }

        internal static void EndFrame()
        {
            downThisFrame.Clear();
            upThisFrame.Clear();
            for (var i = 0; i < 3; i++)
            {
                mouseDown[i] = false;
                mouseUp[i] = false;
            }
        }

        /// <summary>Host: forgets every axis and button, for a fresh start.</summary>
        public static void ResetAll()
        {
            axes.Clear();
            held.Clear();
            EndFrame();
            for (var i = 0; i < 3; i++) mouseHeld[i] = false;
            mousePosition = new Vector3(960, 540, 0);
        }
    }
}

namespace UnityEngine.InputSystem
{
    /// <summary>The value of an action sent to a PlayerInput's object.</summary>
    public class InputValue
    {
        private readonly object value;

        public InputValue(object value) { this.value = value; }

        /// <summary>The value as the type asked for: a Vector2, a float or a bool.</summary>
        public T Get<T>()
        {
            if (value is T t) return t;
            if (typeof(T) == typeof(float)) return (T)(object)(value is bool b ? (b ? 1f : 0f) : value is Vector2 v ? v.magnitude : 0f);
            if (typeof(T) == typeof(bool)) return (T)(object)isPressed;
            if (typeof(T) == typeof(Vector2) && value is float f) return (T)(object)new Vector2(0, f);
            return default;
        }

        public bool isPressed => value is bool b ? b : value is float f ? f > 0.5f : value is Vector2 v && v.sqrMagnitude > 0;
    }

    /// <summary>Sends each action as an On&lt;Action&gt; message to its object and children (the broadcast behaviour).</summary>
    public class PlayerInput : MonoBehaviour
    {
        internal static void Broadcast(string action, object value)
        {
            var message = "On" + action.Replace(" ", "");
            foreach (var input in FindObjectsOfType<PlayerInput>())
            {
                input.gameObject.BroadcastMessage(message, new InputValue(value));
            }
        }
    }
}
