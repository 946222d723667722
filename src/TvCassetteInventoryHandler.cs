/*
 * Takes a cassette out of the player's active inventory slot for the TV. RemoveCassetteFromHand
 * clears the slot through Inventory.PickObject and returns the held item with its CassetteInfo. It
 * returns (null, null) when there is no active slot, no item, the item is not a Tape, or the item
 * has no cassette info.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(ActiveSlotController))]
public class TvCassetteInventoryHandler : MonoBehaviour
{
    [SerializeField] private Inventory inventory;
    ActiveSlotController activeSlotController;

    private void Awake()
    {
        activeSlotController = GetComponent<ActiveSlotController>();
    }

    public (PickupComponent, CassetteInfo) RemoveCassetteFromHand()
    {
        var activeSlot = activeSlotController.GetActiveSlot();
        var handItem = activeSlot?.slot?.pickedObject;

        if (handItem == null || handItem.pickupInfo.PickupType != PickupType.Tape)
            return (null, null);

        var cassetteInfo = handItem.pickupInfo.CassetteInfo;
        if (cassetteInfo == null)
            return (null, null);

        inventory.PickObject(null, activeSlot.slot);

        return (handItem, cassetteInfo);
    }
}
