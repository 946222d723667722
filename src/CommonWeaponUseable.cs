/*
 * Using the weapon plays its Animation and remembers the controller; OnHit later reports a hit
 * with this pickup's info to that controller.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
[RequireComponent(typeof(PickupComponent))]
public class CommonWeaponUseable : ItemUseable
{
    private ItemUseController itemUseController;

    public override void Use(ItemUseController itemUseController, PlayerUISlot mySlot)
    {
        this.itemUseController = itemUseController;

        animationComponent.Play();
    }

    /// <summary>
    /// Works only after Use has stored a controller; any earlier call just logs an error and
    /// returns.
    /// </summary>
    public void OnHit()
    {
        if (itemUseController == null)
        {
            Debug.LogError("Слишком рано вызван OnHit");
            return;
        }

        itemUseController.CommonHit(pickupComponent.pickupInfo);
    }
}
