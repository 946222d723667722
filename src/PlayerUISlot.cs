/*
 * Represents one inventory cell. On Awake it parses its row and column from its object name and
 * adds a hidden child icon image and a collider of the slot's size. After that, it shows the icon
 * of whatever SetSlotItem gives it. Pointer enter and exit start or stop the gif and raise
 * onNonEmptySlotHovered with a snapshot of the slot's state. During a drag, the slot recomputes
 * CanCombine from the craft recipes and shows a UIEffect shadow in the combine colour, or in the
 * hover colour when it is entered while empty.
 */
using GifImporter;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Coffee.UIEffects;

public class PlayerUISlot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public UnityEvent<OnNonEmptySlotHoveredBody> onNonEmptySlotHovered;

    private const float foregroundImageSizeMultiplier = 0.8f;

    public Color hoverShadowColor;
    public Color combineShadowColor;

    private Image slotBackgroundImage;
    private Image foregroundImage;
    private GifPlayer gifPlayer;
    private UIEffect uiEffect;
    private bool isCurrentlyDragging;

    public int Row { get; private set; }
    public int Column { get; private set; }
    public PickupComponent pickedObject { get; private set; }
    public bool CanCombine { get; private set;  }
    public bool IsEmpty => pickedObject == null;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!IsEmpty)
        {
            gifPlayer.enabled = true;
            onNonEmptySlotHovered.Invoke(CreateEventBody(isHovered: true));
        }

        if (isCurrentlyDragging && IsEmpty)
        {
            // An empty slot under a dragged item is highlighted as a drop target, using the hover
            // colour set in OnDraggingItemChanged.
            uiEffect.enabled = true;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // The effect stays on only for combine targets; the event fires even for empty slots so
        // listeners can clear their labels.
        uiEffect.enabled = CanCombine;
        gifPlayer.enabled = false;
        onNonEmptySlotHovered.Invoke(CreateEventBody(isHovered: false));
    }

    private void Awake()
    {
        SetRowAndColumnBasedOnName();
        slotBackgroundImage = GetComponent<Image>();
        slotBackgroundImage.raycastTarget = true;
        gifPlayer = GetComponent<GifPlayer>();
        uiEffect = GetComponent<UIEffect>();

        gifPlayer.ApplyRandomFrame();

        CreateForegroundImage();
        CreateCollider();
    }

    public void ListenToEvent(UnityEvent<PickupComponent> @event)
    {
        @event.AddListener(OnDraggingItemChanged);
    }

    public void OnDraggingItemChanged(PickupComponent newDraggingItem)
    {
        isCurrentlyDragging = newDraggingItem != null;

        if (!isCurrentlyDragging)
        {
            uiEffect.enabled = false;
            CanCombine = false;
        }
        else if (pickedObject != null)
        {
            // True when some recipe pairs the two pickup infos in either order; empty slots skip
            // this and keep the false set when the last drag ended.
            CanCombine = ScriptableSingleton<CraftRecipes>.Instance.Recipes.Any(x => (x.leftOperand == pickedObject.pickupInfo
                && x.rightOperand == newDraggingItem.pickupInfo)
                || (x.rightOperand == pickedObject.pickupInfo
                && x.leftOperand == newDraggingItem.pickupInfo));
        }

        uiEffect.shadowColor = CanCombine ? combineShadowColor : hoverShadowColor;
        uiEffect.enabled = CanCombine;
    }

    public void SetSlotItem(PickupComponent slotItem)
    {
        pickedObject = slotItem;
        if (pickedObject != null)
        {
            foregroundImage.sprite = pickedObject.pickupInfo.PickupIconInInventory;
            foregroundImage.enabled = true;
            return;
        }
        foregroundImage.enabled = false;
    }

    private void SetRowAndColumnBasedOnName()
    {
        string name = gameObject.name;
        // Drops the first four characters and reads the next two as single digits: four characters
        // followed by 12 give Row 1 and Column 2, so each index is limited to 0–9.
        string indexableName = name.Substring(4, name.Length - 4);

        Row = int.Parse(indexableName[0].ToString());
        Column = int.Parse(indexableName[1].ToString());
    }

    private void CreateForegroundImage()
    {
        GameObject foregroundImageObject = new GameObject("ForegroundImage");
        // Local values are kept, so a scaled canvas leaves the icon at scale one inside the slot.
        foregroundImageObject.transform.SetParent(transform, false);
        foregroundImage = foregroundImageObject.AddComponent<Image>();

        RectTransform rectTransform = foregroundImageObject.GetComponent<RectTransform>();
        RectTransform parentRectTransform = GetComponent<RectTransform>();

        // The icon is centred at 80% of the slot size, e.g. a 100×100 slot gets an 80×80 icon.
        rectTransform.sizeDelta = parentRectTransform.sizeDelta * foregroundImageSizeMultiplier;
        rectTransform.localPosition = Vector3.zero;

        foregroundImage.enabled = false;
        // Not a raycast target, so pointer raycasts hit the slot's own background image.
        foregroundImage.raycastTarget = false;
    }

    private void CreateCollider()
    {
        BoxCollider2D collider = gameObject.AddComponent<BoxCollider2D>();
        collider.offset = Vector2.zero;
        collider.size = GetComponent<RectTransform>().sizeDelta;
    }

    private OnNonEmptySlotHoveredBody CreateEventBody(bool isHovered)
    {
        // pickedObject is null in events raised by empty slots.
        return new OnNonEmptySlotHoveredBody()
        {
            hoveredSlotPickup = this.pickedObject,
            isHovered = isHovered,
            isCombineable = CanCombine,
            isCurrentlyDragging = isCurrentlyDragging
        };
    }
}
