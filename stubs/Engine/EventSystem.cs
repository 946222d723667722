// Stand-in for the engine's event system (UnityEngine.EventSystems): each frame, before Update, it finds the
// UI graphic under the mouse pointer and sends enter/exit, down/up/click and drag/drop events to the handler
// interfaces, as the engine's standalone input module does, plainly: one mouse, three buttons.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI's components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        /// <summary>Active in the hierarchy and enabled.</summary>
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    /// <summary>Marker of the event handler interfaces.</summary>
    public interface IEventSystemHandler
    {
    }

    /// <summary>Gets the pointer coming over its object or a child.</summary>
    public interface IPointerEnterHandler : IEventSystemHandler
    {
        /// <summary>Receives the event.</summary>
        void OnPointerEnter(PointerEventData eventData);
    }

    /// <summary>Gets the pointer leaving its object and children.</summary>
    public interface IPointerExitHandler : IEventSystemHandler
    {
        /// <summary>Receives the event.</summary>
        void OnPointerExit(PointerEventData eventData);
    }

    /// <summary>Gets a button going down over its object or a child.</summary>
    public interface IPointerDownHandler : IEventSystemHandler
    {
        /// <summary>Receives the event.</summary>
        void OnPointerDown(PointerEventData eventData);
    }

    /// <summary>Gets the button going up after it got the down.</summary>
    public interface IPointerUpHandler : IEventSystemHandler
    {
        /// <summary>Receives the event.</summary>
        void OnPointerUp(PointerEventData eventData);
    }

    /// <summary>Gets a click: down and up over the same handler.</summary>
    public interface IPointerClickHandler : IEventSystemHandler
    {
        /// <summary>Receives the event.</summary>
        void OnPointerClick(PointerEventData eventData);
    }

    /// <summary>Told at the press that a drag may follow.</summary>
    public interface IInitializePotentialDragHandler : IEventSystemHandler
    {
        /// <summary>Receives the event.</summary>
        void OnInitializePotentialDrag(PointerEventData eventData);
    }

    /// <summary>Gets the start of a drag.</summary>
    public interface IBeginDragHandler : IEventSystemHandler
    {
        /// <summary>Receives the event.</summary>
        void OnBeginDrag(PointerEventData eventData);
    }

    /// <summary>Gets each move of a drag.</summary>
    public interface IDragHandler : IEventSystemHandler
    {
        /// <summary>Receives the event.</summary>
        void OnDrag(PointerEventData eventData);
    }

    /// <summary>Gets the end of a drag.</summary>
    public interface IEndDragHandler : IEventSystemHandler
    {
        /// <summary>Receives the event.</summary>
        void OnEndDrag(PointerEventData eventData);
    }

    /// <summary>Gets a drag released over its object or a child.</summary>
    public interface IDropHandler : IEventSystemHandler
    {
        /// <summary>Receives the event.</summary>
        void OnDrop(PointerEventData eventData);
    }

    /// <summary>What the pointer hit.</summary>
    public struct RaycastResult
    {
        /// <summary>The object hit, or null.</summary>
        public GameObject gameObject { get; set; }

        /// <summary>Drawing depth: the hit graphic's place in the drawing order.</summary>
        public int depth;

        /// <summary>Sorting order of the hit graphic's root canvas.</summary>
        public int sortingOrder;

        /// <summary>The pointer's screen position.</summary>
        public Vector2 screenPosition;

        /// <summary>The hit point in world space.</summary>
        public Vector3 worldPosition;

        /// <summary>The camera of the hit canvas: null for an overlay canvas.</summary>
        internal Camera eventCamera;
    }

    /// <summary>Base of the data that events carry.</summary>
    public class BaseEventData
    {
        /// <summary>Data for the event system (which may be null here).</summary>
        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        /// <summary>The event system that sends it.</summary>
        protected EventSystem eventSystem { get; }

        /// <summary>Whether a handler marked it used.</summary>
        public bool used { get; private set; }

        /// <summary>Clears the used mark.</summary>
        public void Reset() => used = false;
    }

    /// <summary>The pointer's state that pointer events carry.</summary>
    public class PointerEventData : BaseEventData
    {
        /// <summary>The mouse buttons.</summary>
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        private GameObject press;

        /// <summary>Data for the event system (which may be null here).</summary>
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        /// <summary>The button this data is for.</summary>
        public InputButton button { get; set; }

        /// <summary>Id of the pointer: -1, -2, -3 for the left, right and middle mouse buttons.</summary>
        public int pointerId { get; set; } = -1;

        /// <summary>The pointer's screen position in pixels; (-1, -1) while the cursor is locked.</summary>
        public Vector2 position { get; set; }

        /// <summary>Movement since the last frame.</summary>
        public Vector2 delta { get; set; }

        /// <summary>Where the button went down.</summary>
        public Vector2 pressPosition { get; set; }

        /// <summary>What is under the pointer now.</summary>
        public RaycastResult pointerCurrentRaycast { get; set; }

        /// <summary>What was under the pointer at the press.</summary>
        public RaycastResult pointerPressRaycast { get; set; }

        /// <summary>The object the pointer is over, as the enter events last told it.</summary>
        public GameObject pointerEnter { get; set; }

        /// <summary>The object that got the down (or the click handler when none did).</summary>
        public GameObject pointerPress
        {
            get => press;
            set
            {
                if (press == value) return;
                lastPress = press;
                press = value;
            }
        }

        /// <summary>The press before the current one.</summary>
        public GameObject lastPress { get; private set; }

        /// <summary>The object under the pointer at the press, handler or not.</summary>
        public GameObject rawPointerPress { get; set; }

        /// <summary>The drag handler found at the press.</summary>
        public GameObject pointerDrag { get; set; }

        /// <summary>The click handler found at the press.</summary>
        public GameObject pointerClick { get; set; }

        /// <summary>The objects that got enter and no exit yet.</summary>
        public List<GameObject> hovered { get; } = new List<GameObject>();

        /// <summary>Whether an up may still be a click.</summary>
        public bool eligibleForClick { get; set; }

        /// <summary>Whether a drag is under way.</summary>
        public bool dragging { get; set; }

        /// <summary>Whether the drag waits for the pointer to move the threshold's distance.</summary>
        public bool useDragThreshold { get; set; }

        /// <summary>Presses in a row on the same object, each within 0.3 s.</summary>
        public int clickCount { get; set; }

        /// <summary>Time of the last press.</summary>
        public float clickTime { get; set; }

        /// <summary>The camera of the canvas under the pointer: null for an overlay canvas.</summary>
        public Camera enterEventCamera => pointerCurrentRaycast.eventCamera;

        /// <summary>Whether the pointer moved this frame.</summary>
        public bool IsPointerMoving() => delta.sqrMagnitude > 0f;
    }

    /// <summary>The scene's event system. The pointer's events are dispatched each frame whether or not one is in the scene.</summary>
    public partial class EventSystem : UIBehaviour
    {
        private const float DoubleClickTime = 0.3f;

        private static EventSystem currentOverride;

        private static readonly PointerEventData[] pointers =
        {
            new PointerEventData(null) { button = PointerEventData.InputButton.Left, pointerId = -1 },
            new PointerEventData(null) { button = PointerEventData.InputButton.Right, pointerId = -2 },
            new PointerEventData(null) { button = PointerEventData.InputButton.Middle, pointerId = -3 }
        };

        private static Vector2 lastPosition;
        private static bool hasLastPosition;

        /// <summary>Pixels the pointer must move from the press before a drag begins.</summary>
        public int pixelDragThreshold = 10;

        /// <summary>The event system of the scene: the one set, or the first active and enabled one.</summary>
        public static EventSystem current
        {
            get => currentOverride != null && currentOverride.isActiveAndEnabled ? currentOverride : FindObjectOfType<EventSystem>();
            set => currentOverride = value;
        }

        /// <summary>Called by the frame loop before Update: finds what the pointer is over and sends the pointer's events.</summary>
        internal static void EngineStep()
        {
            var locked = Cursor.lockState == CursorLockMode.Locked;
            // With the cursor locked, the engine does no cursor-based interaction: the pointer is off the screen.
            var position = locked ? new Vector2(-1f, -1f) : (Vector2)Input.mousePosition;
            var delta = hasLastPosition && !locked ? position - lastPosition : Vector2.zero;
            lastPosition = position;
            hasLastPosition = true;
            var hit = locked ? default : Raycast(position);
            var left = pointers[0];
            foreach (var data in pointers)
            {
                data.Reset();
                data.position = position;
                data.delta = delta;
                data.pointerCurrentRaycast = hit;
                if (data != left) data.pointerEnter = left.pointerEnter;
            }
            var over = hit.gameObject;
            ProcessPress(left, 0, over);
            HandleExitAndEnter(left, locked ? null : over);
            ProcessDrag(left, locked);
            for (var i = 1; i < pointers.Length; i++)
            {
                ProcessPress(pointers[i], i, over);
                ProcessDrag(pointers[i], locked);
            }
        }

        /// <summary>The topmost drawn raycast-target graphic whose rectangle holds the point.</summary>
        private static RaycastResult Raycast(Vector2 position)
        {
            var order = Graphic.DrawOrder();
            for (var i = order.Count - 1; i >= 0; i--)
            {
                var g = order[i];
                if (!g.raycastTarget || g.rectTransform == null) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, position, null)) continue;
                g.IsDrawn(out var rootCanvas);
                return new RaycastResult
                {
                    gameObject = g.gameObject,
                    depth = i,
                    sortingOrder = rootCanvas.sortingOrder,
                    screenPosition = position,
                    worldPosition = new Vector3(position.x, position.y, g.transform.position.z),
                    eventCamera = rootCanvas.renderMode == RenderMode.ScreenSpaceCamera ? rootCanvas.worldCamera : null
                };
            }
            return new RaycastResult { screenPosition = position };
        }

        private static int DragThreshold()
        {
            var es = current;
            return es != null ? es.pixelDragThreshold : 10;
        }

        /// <summary>The button's down and up this frame.</summary>
        private static void ProcessPress(PointerEventData data, int button, GameObject over)
        {
            if (Input.GetMouseButtonDown(button))
            {
                data.eligibleForClick = true;
                data.delta = Vector2.zero;
                data.dragging = false;
                data.useDragThreshold = true;
                data.pressPosition = data.position;
                data.pointerPressRaycast = data.pointerCurrentRaycast;
                var newPressed = ExecuteHierarchy<IPointerDownHandler>(over, data, (h, d) => h.OnPointerDown(d));
                var newClick = GetEventHandler<IPointerClickHandler>(over);
                if (newPressed == null) newPressed = newClick;
                var time = Time.unscaledTime;
                if (newPressed == data.lastPress && newPressed != null)
                {
                    data.clickCount = time - data.clickTime < DoubleClickTime ? data.clickCount + 1 : 1;
                }
                else
                {
                    data.clickCount = 1;
                }
                data.pointerPress = newPressed;
                data.rawPointerPress = over;
                data.pointerClick = newClick;
                data.clickTime = time;
                data.pointerDrag = GetEventHandler<IDragHandler>(over);
                if (data.pointerDrag != null)
                {
                    Execute<IInitializePotentialDragHandler>(data.pointerDrag, data, (h, d) => h.OnInitializePotentialDrag(d));
                }
            }
            if (Input.GetMouseButtonUp(button))
            {
                Execute<IPointerUpHandler>(data.pointerPress, data, (h, d) => h.OnPointerUp(d));
                var clickHandler = GetEventHandler<IPointerClickHandler>(over);
                if (data.pointerClick != null && data.pointerClick == clickHandler && data.eligibleForClick)
                {
                    Execute<IPointerClickHandler>(data.pointerClick, data, (h, d) => h.OnPointerClick(d));
                }
                if (data.pointerDrag != null && data.dragging)
                {
                    ExecuteHierarchy<IDropHandler>(over, data, (h, d) => h.OnDrop(d));
                }
                data.eligibleForClick = false;
                data.pointerPress = null;
                data.rawPointerPress = null;
                data.pointerClick = null;
                if (data.pointerDrag != null && data.dragging)
                {
                    Execute<IEndDragHandler>(data.pointerDrag, data, (h, d) => h.OnEndDrag(d));
                }
                data.dragging = false;
                data.pointerDrag = null;
                if (data == pointers[0] && over != data.pointerEnter)
                {
                    HandleExitAndEnter(data, null);
                    HandleExitAndEnter(data, over);
                }
            }
        }

        /// <summary>While a button is held over a drag handler and the pointer moves: begin drag once past the threshold, then drag.</summary>
        private static void ProcessDrag(PointerEventData data, bool locked)
        {
            if (!data.IsPointerMoving() || locked || data.pointerDrag == null) return;
            if (!data.dragging)
            {
                var threshold = DragThreshold();
                if (!data.useDragThreshold || (data.pressPosition - data.position).sqrMagnitude >= threshold * threshold)
                {
                    Execute<IBeginDragHandler>(data.pointerDrag, data, (h, d) => h.OnBeginDrag(d));
                    data.dragging = true;
                }
            }
            if (data.dragging)
            {
                if (data.pointerPress != data.pointerDrag)
                {
                    Execute<IPointerUpHandler>(data.pointerPress, data, (h, d) => h.OnPointerUp(d));
                    data.eligibleForClick = false;
                    data.pointerPress = null;
                    data.rawPointerPress = null;
                }
                Execute<IDragHandler>(data.pointerDrag, data, (h, d) => h.OnDrag(d));
            }
        }

        /// <summary>Exit to the old hovered object and its parents not shared with the new one, then enter to the new one and those parents.</summary>
        private static void HandleExitAndEnter(PointerEventData data, GameObject target)
        {
            if (target == null || data.pointerEnter == null)
            {
                foreach (var h in data.hovered.ToArray())
                {
                    Execute<IPointerExitHandler>(h, data, (x, d) => x.OnPointerExit(d));
                }
                data.hovered.Clear();
                if (target == null)
                {
                    data.pointerEnter = null;
                    return;
                }
            }
            if (data.pointerEnter == target && target != null) return;
            var commonRoot = FindCommonRoot(data.pointerEnter, target);
            if (data.pointerEnter != null)
            {
                for (var t = data.pointerEnter.transform; t != null; t = t.parent)
                {
                    if (commonRoot != null && commonRoot.transform == t) break;
                    Execute<IPointerExitHandler>(t.gameObject, data, (x, d) => x.OnPointerExit(d));
                    data.hovered.Remove(t.gameObject);
                }
            }
            data.pointerEnter = target;
            for (var t = target.transform; t != null && t.gameObject != commonRoot; t = t.parent)
            {
                Execute<IPointerEnterHandler>(t.gameObject, data, (x, d) => x.OnPointerEnter(d));
                data.hovered.Add(t.gameObject);
            }
        }

        private static GameObject FindCommonRoot(GameObject a, GameObject b)
        {
            if (a == null || b == null) return null;
            for (var ta = a.transform; ta != null; ta = ta.parent)
            {
                for (var tb = b.transform; tb != null; tb = tb.parent)
                {
                    if (ta == tb) return ta.gameObject;
                }
            }
            return null;
        }

        /// <summary>The handler components of the type on the object that may get events: the object active, behaviours enabled.</summary>
        private static List<T> Handlers<T>(GameObject target) where T : class, IEventSystemHandler
        {
            var list = new List<T>();
            if (target == null || !target.activeInHierarchy) return list;
            foreach (var c in target.components.ToArray())
            {
                if (c is T handler && !c.destroyed && (c is not Behaviour b || b.isActiveAndEnabled)) list.Add(handler);
            }
            return list;
        }

        /// <summary>Sends the event to every handler on the object; true if it had one. A handler's exception is logged.</summary>
        private static bool Execute<T>(GameObject target, PointerEventData data, Action<T, PointerEventData> call) where T : class, IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (var h in handlers)
            {
                if (h is Component c && c.destroyed) continue;
                try
                {
                    call(h, data);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        /// <summary>Sends the event to the first object, from this one up its parents, that has a handler; returns that object.</summary>
        private static GameObject ExecuteHierarchy<T>(GameObject root, PointerEventData data, Action<T, PointerEventData> call) where T : class, IEventSystemHandler
        {
            if (root == null) return null;
            for (var t = root.transform; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, data, call)) return t.gameObject;
            }
            return null;
        }

        /// <summary>The first object, from this one up its parents, with a handler of the type.</summary>
        private static GameObject GetEventHandler<T>(GameObject root) where T : class, IEventSystemHandler
        {
            if (root == null) return null;
            for (var t = root.transform; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            }
            return null;
        }
    }
}
