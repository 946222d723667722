/*
 * Turns pointer input over the inventory slots into item moves. A left press lifts an item onto a
 * cursor-following image. Releasing it drops the item into an empty slot, onto a combinable item
 * after a confirmation dialog, or outside the inventory bounds after a throw dialog; otherwise it
 * goes back where it came from. A middle press throws a slot's item at once, and a right press
 * eats it if it is food. The lifted item and its start slot live in two fields from press until
 * FinishDragging, and each pickup and drag end is broadcast to the slots through
 * onDraggingItemChanged.
 */
using CommonAbstractions;
using Stateless;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class PlayerUIDragnDrop : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler, IStateChangeHandler<UIMode, UIModeTrigger>
{
    /// <summary>
    /// Dialog prefixes; the item names are appended in OnPointerUp and GetCombineTextDialog.
    /// </summary>
    private const string WillBeThrownText = "Будет выброшен ";
    private const string WillBeCombinedText = "Объединение : ";
    private const string WithText = " с ";

    /// <summary>
    /// Raised with the lifted item on pickup and with null when a drag ends; Start subscribes each
    /// slot under the canvas.
    /// </summary>
    public UnityEvent<PickupComponent> onDraggingItemChanged;
    public Image DraggingImage;
    public Image InventoryBounds;

    private Canvas inventoryCanvas;
    private Inventory inventory;

    /// <summary>
    /// Both stay set from the left press until FinishDragging, so dialog callbacks that run later
    /// still see the lifted item and its origin.
    /// </summary>
    private PlayerUISlot initialDraggingSlot;
    private PickupComponent draggingItem;

    public void HandleStateChange(StateMachine<UIMode, UIModeTrigger>.Transition transition)
    {
        // Leaving inventory mode mid-drag hides any dialog and calls OnPointerUp(null). With null,
        // TryGetSlot gives null and IsOutsideInventoryBounds gives false, so no dialog opens and
        // the item returns to initialDraggingSlot without a hover re-enter.
        if (transition.Destination == UIMode.Screen)
        {
            if (draggingItem != null)
            {
                DialogWindow.Hide();
                OnPointerUp(null);
            }
            TriggerPointerExitForAllSlots();
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (draggingItem != null)
        {
            UpdateDraggingImagePos(eventData);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            PlayerUISlot targetClickedSlot = TryGetSlot(eventData);
            if (targetClickedSlot != null && !targetClickedSlot.IsEmpty)
            {
                initialDraggingSlot = targetClickedSlot;
                draggingItem = targetClickedSlot.pickedObject;
                // Null is handed to the start slot while dragging; each release path later passes
                // the item back through PickObject, ThrowObject or CombineItems.
                inventory.PickObject(null, initialDraggingSlot);
                // Clears the hover label and effect of the slot just emptied before the slots
                // learn a drag began.
                initialDraggingSlot.OnPointerExit(eventData);

                DraggingImage.sprite = draggingItem.pickupInfo.PickupIconInInventory;
                DraggingImage.enabled = true;
                UpdateDraggingImagePos(eventData);
                onDraggingItemChanged.Invoke(draggingItem);
            }
        }
        else if (eventData.button == PointerEventData.InputButton.Middle)
        {
            PlayerUISlot targetClickedSlot = TryGetSlot(eventData);
            if (targetClickedSlot != null && !targetClickedSlot.IsEmpty)
            {
                // Throws at once, with no confirmation, unlike a drag released outside the bounds.
                inventory.ThrowObject(targetClickedSlot.pickedObject, targetClickedSlot);
                targetClickedSlot.OnPointerExit(eventData);
            }
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            PlayerUISlot targetClickedSlot = TryGetSlot(eventData);
            if (targetClickedSlot != null && !targetClickedSlot.IsEmpty && targetClickedSlot.pickedObject.pickupInfo.PickupType == PickupType.Food)
            {
                // Kept in a local so the same object reaches EatFood after the exit handler has
                // run.
                var eaten = targetClickedSlot.pickedObject;
                targetClickedSlot.OnPointerExit(eventData);
                inventory.EatFood(eaten, targetClickedSlot);
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (draggingItem != null)
        {
            PlayerUISlot pressedSlot = TryGetSlot(eventData);
            // A release over no slot but inside InventoryBounds is not a throw; it falls through
            // to the return-to-start case.
            if (pressedSlot == null && IsOutsideInventoryBounds(eventData))
            {
                DialogWindow.ShowDialog(WillBeThrownText + draggingItem.pickupInfo.PickupName, (res) =>
                {
                    if (res == DialogResult.Ok)
                    {
                        inventory.ThrowObject(draggingItem, initialDraggingSlot);
                    }
                    else
                    {
                        inventory.PickObject(draggingItem, initialDraggingSlot);
                    }
                    // Either answer ends the drag on the start slot; null event data skips the
                    // hover re-enter.
                    FinishDragging(initialDraggingSlot, null);
                });
                return;
            }

            // can combine
            if (pressedSlot?.CanCombine == true)
            {
                DialogWindow.ShowDialog(GetCombineTextDialog(pressedSlot), (res) =>
                {
                    if (res == DialogResult.Ok)
                    {
                        inventory.CombineItems(draggingItem, pressedSlot);
                        FinishDragging(pressedSlot, null);
                    }
                    else
                    {
                        inventory.PickObject(draggingItem, initialDraggingSlot);
                        FinishDragging(initialDraggingSlot, null);
                    }
                });
                return;
            }

            // An empty slot receives the item; an occupied slot that cannot combine, or no slot at
            // all, sends it back to the start slot.
            PlayerUISlot targetSlot = pressedSlot?.IsEmpty == true ? pressedSlot : initialDraggingSlot;
            inventory.PickObject(draggingItem, targetSlot);
            FinishDragging(targetSlot, eventData);
        }
    }

    private string GetCombineTextDialog(PlayerUISlot targetNonEmptySlot)
    {
        return WillBeCombinedText + draggingItem.pickupInfo.PickupName + WithText + targetNonEmptySlot.pickedObject.pickupInfo.PickupName;
    }

    /// <summary>
    /// Clears the drag state and broadcasts null first, so slots reset CanCombine; only then is the
    /// target re-entered, which shows the ordinary hover instead of the combine label.
    /// </summary>
    private void FinishDragging(PlayerUISlot targetSlot, PointerEventData eventData)
    {
        initialDraggingSlot = null;
        draggingItem = null;
        DraggingImage.enabled = false;
        onDraggingItemChanged.Invoke(null);

        if (eventData != null && RectTransformUtility.RectangleContainsScreenPoint(targetSlot.GetComponent<RectTransform>(), eventData.position, eventData.enterEventCamera))
        {
            targetSlot.OnPointerEnter(eventData);
        }
    }

    public void Start()
    {
        inventoryCanvas = GetComponentInChildren<Canvas>();
        inventory = GetComponent<Inventory>();
        DraggingImage.enabled = false;

        // Inactive slots are included because screen mode deactivates most canvas children.
        foreach (PlayerUISlot slot in inventoryCanvas.GetComponentsInChildren<PlayerUISlot>(includeInactive: true))
        {
            slot.ListenToEvent(onDraggingItemChanged);
        }
    }

    private bool IsOutsideInventoryBounds(PointerEventData eventData)
    {
        if (eventData == null)
        {
            return false;
        }
        // Null event data counts as inside, which keeps the cancel path away from the throw
        // dialog.
        return !RectTransformUtility.RectangleContainsScreenPoint(InventoryBounds.GetComponent<RectTransform>(), eventData.position, eventData.enterEventCamera);
    }

    private void UpdateDraggingImagePos(PointerEventData eventData)
    {
        // Maps the pointer's screen position into the canvas's local space so the image follows
        // the cursor.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            inventoryCanvas.GetComponent<RectTransform>(),
            eventData.position,
            inventoryCanvas.worldCamera,
            out Vector2 localPoint
        );
        DraggingImage.rectTransform.localPosition = localPoint;
    }

    private static PlayerUISlot TryGetSlot(PointerEventData eventData)
    {
        if (eventData == null)
        {
            return null;
        }
        GameObject pressedGameObject = eventData.pointerCurrentRaycast.gameObject;

        if (pressedGameObject != null)
        {
            // The raycast may hit a child of a slot, so the parent chain is searched too.
            return pressedGameObject.GetComponent<PlayerUISlot>() ?? pressedGameObject.GetComponentInParent<PlayerUISlot>();
        }
        return null;
    }

    private void TriggerPointerExitForAllSlots()
    {
        // Skipped while the canvas is inactive; the null event data is never read by
        // OnPointerExit.
        if (inventoryCanvas?.isActiveAndEnabled == true)
        {
            foreach (PlayerUISlot slot in inventoryCanvas.GetComponentsInChildren<PlayerUISlot>(includeInactive: true))
            {
                slot.OnPointerExit(null);
            }
        }
    }
}
