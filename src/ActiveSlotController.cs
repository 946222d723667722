/*
 * Tracks which first-row slot is active and keeps the held item in step with it. The three select
 * handlers and the scroll handler all go through ChangeActiveSlotTo, which takes the old slot's
 * item out of the hand through Inventory and puts the new slot's item in. No switch happens while
 * the inventory screen is open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

[DisallowMultipleComponent]
public class ActiveSlotController : MonoBehaviour
{
    public List<PlayerUIActivableSlot> firstRowSlots;
    public PlayerUIInventory uiInventory;
    public Inventory inventory;

    /// <summary>
    /// Index into firstRowSlots. It starts at 0, so the first slot is active until the first
    /// switch.
    /// </summary>
    private int currentActiveSlot;

    public PlayerUIActivableSlot GetActiveSlot()
    {
        return firstRowSlots[currentActiveSlot];
    }

    public void OnSelectSlot1(InputValue value)
    {
        ChangeActiveSlotTo(0);
    }

    public void OnSelectSlot2(InputValue value)
    {
        ChangeActiveSlotTo(1);
    }

    public void OnSelectSlot3(InputValue value)
    {
        ChangeActiveSlotTo(2);
    }

    public void OnScrollSlots(InputValue value)
    {
        int shift = Mathf.RoundToInt(value.Get<float>());

        // The second ensures non-negative results
        int to = (currentActiveSlot + shift + firstRowSlots.Count) % firstRowSlots.Count;

        // With three slots, slot 0 active and a scroll of -1, to = (0 - 1 + 3) % 3 = 2, so
        // scrolling wraps from the first slot to the last. If the shift is larger than the slot
        // count, the result can still be negative, and the range check in ChangeActiveSlotTo then
        // drops it.
        ChangeActiveSlotTo(to);
    }

    private void ChangeActiveSlotTo(int to)
    {
        if (uiInventory.IsInInventory || to < 0 || to >= firstRowSlots.Count)
        {
            return;
        }

        // Reselecting the active slot does nothing, so its item is not hidden and then shown
        // again.
        if (currentActiveSlot != to)
        {
            firstRowSlots[currentActiveSlot].SetSlotActive(false);

            if (!firstRowSlots[currentActiveSlot].slot.IsEmpty)
            {
                inventory.ClearPickupFromHand(firstRowSlots[currentActiveSlot].slot.pickedObject);
            }

            currentActiveSlot = to;
            firstRowSlots[currentActiveSlot].SetSlotActive(true);

            if (!firstRowSlots[currentActiveSlot].slot.IsEmpty)
            {
                inventory.SetPickupInHand(firstRowSlots[currentActiveSlot].slot.pickedObject);
            }
        }
    }
}
