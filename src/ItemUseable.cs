/*
 * Base for usable items: Awake caches the Animation and PickupComponent on the same object, and
 * subclasses define what Use does with the controller and the item's slot.
 */
using UnityEngine;

public abstract class ItemUseable : MonoBehaviour
{
    protected Animation animationComponent;
    protected PickupComponent pickupComponent;

    public void Awake()
    {
        animationComponent = GetComponent<Animation>();
        pickupComponent = GetComponent<PickupComponent>();
    }

    public abstract void Use(ItemUseController itemUseController, PlayerUISlot mySlot);
}
