/*
 * Using this item eats it through the inventory, which clears its slot and destroys the object.
 */
using UnityEngine;

[RequireComponent(typeof(PickupComponent))]
public class MouseUseable : ItemUseable
{
    public override void Use(ItemUseController itemUseController, PlayerUISlot mySlot)
    {
        itemUseController.inventory.EatFood(pickupComponent, mySlot);
    }
}
