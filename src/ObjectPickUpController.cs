/*
 * Puts the pickup currently in view into the next empty inventory slot when Interact is pressed.
 * Each frame Update reads the object in view from the SphereColliderChecker and fires
 * onPickupInViewFound with the pickup name, null when there is none, and whether a slot is free.
 * The event fires only when the pickup or the free-slot state changes.
 */
using UnityEngine;
using UnityEngine.Events;

[DisallowMultipleComponent]
public class ObjectPickUpController : MonoBehaviour
{
    public UnityEvent<string, bool> onPickupInViewFound;
    
    public SphereColliderChecker pickupRadius;
    
    public Inventory inventory;
    
    private PickupComponent pickupInRadius;
    private bool isInventoryHaveEmptySlot = true;

    private void Update()
    {
        var pickupCandidate = pickupRadius.GetCurrentInteractableInViewOrNull();
        var pickup = pickupCandidate == null ? null : pickupCandidate.GetComponent<PickupComponent>();
        
        if (pickupInRadius != pickup)
        {
            pickupInRadius = pickup;
            isInventoryHaveEmptySlot = inventory.HaveEmptySlot;
            onPickupInViewFound.Invoke(pickupInRadius?.pickupInfo?.PickupName, isInventoryHaveEmptySlot);
        }
        else if (pickupInRadius != null)
        {
            var newIsHaveEmptySlot = inventory.HaveEmptySlot;
            if (isInventoryHaveEmptySlot != newIsHaveEmptySlot)
            {
                isInventoryHaveEmptySlot = newIsHaveEmptySlot;
                onPickupInViewFound.Invoke(pickupInRadius.pickupInfo?.PickupName, isInventoryHaveEmptySlot);
            }
        }

        if (Input.GetButtonDown("Interact"))
        {
            if (pickupInRadius != null && isInventoryHaveEmptySlot)
            {
                // The collider is then removed from the checker's list so the stored pickup stops
                // being offered.
                inventory.PickObject(pickupInRadius, inventory.NextEmptySlot);
                
                var objectCollider = pickupInRadius.GetComponent<Collider>();
                if (objectCollider != null)
                {
                    pickupRadius.OnTriggerExit(objectCollider);
                }
            }
        }
        
    }
}
