// Stand-in for the engine's UI (UnityEngine, UnityEngine.UI): Sprite, Canvas, the members of RectTransform,
// RectTransformUtility, and the graphics (Image, Text), Button and LayoutElement. Nothing is drawn: a root
// screen canvas covers the screen whatever its parents, so world units under it are screen pixels (origin
// bottom left, 1920x1080), and a graphic's screen rectangle is its RectTransform's rectangle there; the event
// system (EventSystem.cs) and the host's screen listing read it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>A 2D picture asset; here a named placeholder that the host makes.</summary>
    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        /// <summary>Host: a placeholder sprite with the name.</summary>
        public static Sprite Create(string name) => new Sprite { name = name };
    }

    /// <summary>How a canvas is placed.</summary>
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    /// <summary>The root of a UI: the graphics under an enabled screen canvas are drawn and can be pointed at.</summary>
    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public sealed class Canvas : Behaviour
    {
        [SerializeField]
        private RenderMode mode = RenderMode.ScreenSpaceOverlay;

        [SerializeField]
        private int order;

        [SerializeField]
        private Camera camera;

        /// <summary>Overlay (the default) or camera canvases are on the screen; world-space ones are not drawn here.</summary>
        public RenderMode renderMode
        {
            get => mode;
            set => mode = value;
        }

        /// <summary>Drawing order of a root canvas: higher is drawn later, on top.</summary>
        public int sortingOrder
        {
            get => order;
            set => order = value;
        }

        /// <summary>The camera of a ScreenSpaceCamera canvas; the pixels map the same way here.</summary>
        public Camera worldCamera
        {
            get => camera;
            set => camera = value;
        }

        /// <summary>The outermost canvas above this one (or this one).</summary>
        public Canvas rootCanvas
        {
            get
            {
                var root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }

        /// <summary>Brings every root screen canvas's rectangle to the screen (done before each use here; the host may call it too).</summary>
        public static void ForceUpdateCanvases()
        {
            foreach (var go in Engine.LiveObjects().ToList())
            {
                foreach (var c in go.components.OfType<Canvas>().ToList())
                {
                    if (!c.destroyed) c.Drive();
                }
            }
        }

        /// <summary>Drives the root canvas above the transform (or on it), if there is one.</summary>
        internal static void DriveRootOf(Transform t)
        {
            Canvas root = null;
            for (; t != null; t = t.parent)
            {
                var c = t.GetComponent<Canvas>();
                if (c != null) root = c;
            }
            root?.Drive();
        }

        /// <summary>As the engine drives a root screen canvas: whatever its parents, its rectangle is the screen,
        /// 1920x1080 centred on (960, 540), unrotated, scale one; world units under it are screen pixels and a
        /// child at local (0, 0) sits at the screen's centre. World-space and nested canvases are left alone.</summary>
        internal void Drive()
        {
            if (mode == RenderMode.WorldSpace || rootCanvas != this || transform is not RectTransform rt) return;
            var ps = rt.parent == null ? Vector3.one : rt.parent.lossyScale;
            rt.rotation = Quaternion.identity;
            rt.localScale = new Vector3(Inverse(ps.x), Inverse(ps.y), Inverse(ps.z));
            rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
        }

        /// <summary>Takes the screen's place as soon as it is added.</summary>
        internal override void OnAttached() => Drive();

        private static float Inverse(float v) => Mathf.Abs(v) < 1e-8f ? 1f : 1f / v;
    }

    /// <summary>The transform of a UI object: a rectangle placed by anchors in its parent's rectangle.</summary>
    public partial class RectTransform
    {
        [SerializeField]
        private Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);

        [SerializeField]
        private Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);

        [SerializeField]
        private Vector2 pivotValue = new Vector2(0.5f, 0.5f);

        [SerializeField]
        private Vector2 sizeDeltaValue = new Vector2(100f, 100f);

        /// <summary>The lower-left anchor, as a fraction of the parent's rectangle (centre by default).</summary>
        public Vector2 anchorMin
        {
            get => anchorMinValue;
            set
            {
                var ap = anchoredPosition;
                anchorMinValue = value;
                anchoredPosition = ap;
            }
        }

        /// <summary>The upper-right anchor, as a fraction of the parent's rectangle (centre by default).</summary>
        public Vector2 anchorMax
        {
            get => anchorMaxValue;
            set
            {
                var ap = anchoredPosition;
                anchorMaxValue = value;
                anchoredPosition = ap;
            }
        }

        /// <summary>The point of the rectangle, as a fraction of its size, that sits at the transform's position (centre by default).</summary>
        public Vector2 pivot
        {
            get => pivotValue;
            set
            {
                var ap = anchoredPosition;
                pivotValue = value;
                anchoredPosition = ap;
            }
        }

        /// <summary>The size added to the anchors' span; with the default (point) anchors it is the rectangle's size.</summary>
        public Vector2 sizeDelta
        {
            get => sizeDeltaValue;
            set => sizeDeltaValue = value;
        }

        /// <summary>The pivot's position from its anchor point; with the default anchors it is localPosition's x and y.</summary>
        public Vector2 anchoredPosition
        {
            get
            {
                var lp = localPosition;
                return new Vector2(lp.x, lp.y) - AnchorReference();
            }
            set
            {
                var r = AnchorReference() + value;
                localPosition = new Vector3(r.x, r.y, localPosition.z);
            }
        }

        /// <summary>The upper-right corner's offset from the upper-right anchor; setting it moves that corner only.</summary>
        public Vector2 offsetMax
        {
            get => anchoredPosition + Mul(sizeDelta, Vector2.one - pivot);
            set
            {
                var offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Mul(offset, pivot);
            }
        }

        /// <summary>The rectangle in its own local space, around the pivot.</summary>
        public Rect rect
        {
            get
            {
                var p = ParentRect();
                var span = Mul(anchorMaxValue - anchorMinValue, p.size);
                var w = span.x + sizeDeltaValue.x;
                var h = span.y + sizeDeltaValue.y;
                return new Rect(-pivotValue.x * w, -pivotValue.y * h, w, h);
            }
        }

        /// <summary>The rectangle's corners in world space (screen pixels for a screen canvas): lower left, upper left, upper right, lower right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Canvas.DriveRootOf(this);
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            var r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }

        /// <summary>Host: the rectangle on the screen in pixels (the box around its world corners).</summary>
        public Rect screenRect
        {
            get
            {
                var corners = new Vector3[4];
                GetWorldCorners(corners);
                var min = corners[0];
                var max = corners[0];
                foreach (var c in corners)
                {
                    min = Vector3.Min(min, c);
                    max = Vector3.Max(max, c);
                }
                return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
            }
        }

        private Rect ParentRect() => parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        /// <summary>Where the pivot sits, in the parent's space, when anchoredPosition is zero.</summary>
        private Vector2 AnchorReference()
        {
            var p = ParentRect();
            var min = p.min + Mul(anchorMinValue, p.size);
            var max = p.min + Mul(anchorMaxValue, p.size);
            return min + Mul(max - min, pivotValue);
        }

        private static Vector2 Mul(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
    }

    /// <summary>Screen points against UI rectangles.</summary>
    public static class RectTransformUtility
    {
        /// <summary>Whether the screen point falls in the rectangle; pixels are world units here, whatever the camera.</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (rect == null) return false;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);
        }

        /// <summary>The screen point in the rectangle's local space (from its pivot), where the line through it
        /// along the screen's depth meets the rectangle's plane; false when the plane is edge-on.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (rect == null) return false;
            Canvas.DriveRootOf(rect);
            var origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
            var direction = Vector3.forward;
            var normal = rect.rotation * Vector3.forward;
            var denom = Vector3.Dot(direction, normal);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            var t = Vector3.Dot(rect.position - origin, normal) / denom;
            var hit = origin + direction * t;
            var local = rect.InverseTransformPoint(hit);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Base of the UI's visible elements: a coloured rectangle on a canvas that the pointer can hit.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color colorValue = Color.white;

        [SerializeField]
        private bool raycastTargetValue = true;

        /// <summary>The tint (white by default).</summary>
        public virtual Color color
        {
            get => colorValue;
            set => colorValue = value;
        }

        /// <summary>Whether the pointer can hit it (true by default); a hit blocks what lies below.</summary>
        public virtual bool raycastTarget
        {
            get => raycastTargetValue;
            set => raycastTargetValue = value;
        }

        /// <summary>Its transform, a RectTransform.</summary>
        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>Host: its rectangle on the screen, in pixels.</summary>
        public Rect screenRect
        {
            get
            {
                var rt = rectTransform;
                if (rt != null) return rt.screenRect;
                var p = transform.position;
                return new Rect(p.x, p.y, 0f, 0f);
            }
        }

        /// <summary>Whether it is a UI element drawn by a canvas (a 3D text is not).</summary>
        internal virtual bool DrawsOnCanvas => true;

        /// <summary>Host: the graphics on the screen now, in drawing order (the last is on top): active,
        /// enabled, under a screen canvas whose canvases up the hierarchy are all enabled; not prefab assets.</summary>
        public static IReadOnlyList<Graphic> AllVisible => DrawOrder();

        /// <summary>Host: one line for the screen listing: type, object name, what it shows and its rectangle.</summary>
        public virtual string Describe() => $"{GetType().Name} \"{name}\"{ColorText()} {FormatRect(screenRect)}";

        /// <summary>" color RGBA(...)" unless the colour is plain white.</summary>
        protected string ColorText() => color == Color.white ? "" : $" color {color}";

        /// <summary>A rectangle as x, y (lower left), width and height in whole pixels.</summary>
        internal static string FormatRect(Rect r) => FormattableString.Invariant($"[x {r.x:F0}, y {r.y:F0}, w {r.width:F0}, h {r.height:F0}]");

        /// <summary>Whether it is drawn now; gives the sorting order of its root canvas.</summary>
        internal bool IsDrawn(out Canvas rootCanvas)
        {
            rootCanvas = null;
            if (destroyed || !enabled || !DrawsOnCanvas || gameObject == null || !gameObject.activeInHierarchy || gameObject.IsAsset) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var c in t.gameObject.components)
                {
                    if (c is Canvas canvasComponent && !c.destroyed)
                    {
                        if (!canvasComponent.enabled) return false;
                        rootCanvas = canvasComponent;
                    }
                }
            }
            return rootCanvas != null && rootCanvas.renderMode != RenderMode.WorldSpace;
        }

        /// <summary>The drawn graphics, back to front: by root canvas sortingOrder, then hierarchy order (parents before children, siblings in order).</summary>
        internal static List<Graphic> DrawOrder()
        {
            Canvas.ForceUpdateCanvases();
            var entries = new List<(Graphic graphic, int order, int index)>();
            var index = 0;
            foreach (var root in Engine.LiveObjects().Where(g => g.transform.parent == null).ToList())
            {
                foreach (var go in Engine.Walk(root))
                {
                    index++;
                    if (!go.activeInHierarchy) continue;
                    foreach (var c in go.components)
                    {
                        if (c is Graphic g && g.IsDrawn(out var rootCanvas)) entries.Add((g, rootCanvas.sortingOrder, index));
                    }
                }
            }
            return entries.OrderBy(e => e.order).ThenBy(e => e.index).Select(e => e.graphic).ToList();
        }

        /// <summary>Escapes line breaks so a text prints on one line.</summary>
        internal static string OneLine(string text) => (text ?? "").Replace("\r", "").Replace("\n", "\\n");
    }

    /// <summary>A graphic that a mask could clip; no masks here.</summary>
    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>Shows a sprite (or a plain rectangle of its colour when it has none).</summary>
    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite spriteValue;

        [SerializeField]
        private float fillAmountValue = 1f;

        /// <summary>The sprite shown.</summary>
        public Sprite sprite
        {
            get => spriteValue;
            set => spriteValue = value;
        }

        /// <inheritdoc />
        public override string Describe()
        {
            var fill = fillAmountValue < 1f ? FormattableString.Invariant($" fill {fillAmountValue:F2}") : "";
            return $"Image \"{name}\" sprite {(spriteValue != null ? spriteValue.name : "none")}{fill}{ColorText()} {FormatRect(screenRect)}";
        }
    }

    /// <summary>The legacy UI text.</summary>
    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string textValue = "";

        /// <summary>The text shown.</summary>
        public virtual string text
        {
            get => textValue;
            set => textValue = value ?? "";
        }

        /// <inheritdoc />
        public override string Describe() => $"Text \"{name}\" \"{OneLine(textValue)}\"{ColorText()} {FormatRect(screenRect)}";
    }

    /// <summary>Base of the controls that react to the pointer.</summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private bool interactableValue = true;

        /// <summary>Interactable, with nothing above it turning interaction off.</summary>
        public virtual bool IsInteractable() => interactableValue;

        /// <summary>The button went down on it: taken here, so it goes no further up the parents.</summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        /// <summary>The button went up after a press on it.</summary>
        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        /// <summary>The pointer came over it.</summary>
        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        /// <summary>The pointer left it.</summary>
        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }
    }

    /// <summary>A button: a left click on it (through the event system) invokes onClick.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        /// <summary>The event a click raises.</summary>
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        /// <summary>Raised on each left click while active and interactable.</summary>
        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        /// <summary>A click: with the left button, and when active and interactable, raises onClick.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    /// <summary>Sizes that a layout group would read; no layout group is run here, so it only holds them.</summary>
    public class LayoutElement : UIBehaviour
    {
        [SerializeField]
        private float preferredHeightValue = -1f;

        /// <summary>The preferred height, or -1 for none.</summary>
        public float preferredHeight
        {
            get => preferredHeightValue;
            set => preferredHeightValue = value;
        }
    }
}
