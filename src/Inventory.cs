/*
 * Moves items between the world, the inventory slots and the player's hand. Stored pickups are
 * kept inactive under the player camera, and an item counts as in hand when its object is active.
 * SetPickupInHand and ClearPickupFromHand switch between the two states, and PickupComponent saves
 * and restores physics along the way. Picking, eating, throwing and combining all update slot
 * contents and then recompute NextEmptySlot, which is also refreshed when the UI state machine
 * enters inventory mode.
 */
using System;
using System.Linq;
using Stateless;
using UnityEngine;

public class Inventory : MonoBehaviour, CommonAbstractions.IStateChangeHandler<UIMode, UIModeTrigger>
{
    private const float ThrowForce = 75.0f;

    public Camera playerCamera;
    public FoodEatController foodEatController;

    private Canvas inventoryCanvas;

    /// <summary>
    /// The first empty slot in row-then-column order, or null when every slot is full.
    /// </summary>
    public PlayerUISlot NextEmptySlot { get; private set; }

    public void HandleStateChange(StateMachine<UIMode, UIModeTrigger>.Transition transition)
    {
        if (transition.Destination == UIMode.Inventory)
        {
            RecalculateEmptySlot();
        }
    }

    public void Awake()
    {
        inventoryCanvas = GetComponentInChildren<Canvas>();
        RecalculateEmptySlot();
    }

    public bool HaveEmptySlot => NextEmptySlot != null;

    /// <summary>
    /// The food info is read before the object is destroyed and is then passed to
    /// FoodEatController.
    /// </summary>
    public void EatFood(PickupComponent pickup, PlayerUISlot sourceSlot)
    {
        sourceSlot.SetSlotItem(null);
        ClearPickupFromHand(pickup);

        PickupInfo food = pickup.pickupInfo;
        Destroy(pickup.gameObject);

        foodEatController.EatFood(food);

        RecalculateEmptySlot();
    }

    /// <summary>
    /// A null pickup empties the slot, taking its old item out of the hand first; putting an item
    /// into an occupied slot throws.
    /// </summary>
    public void PickObject(PickupComponent pickup, PlayerUISlot targetSlot)
    {
        if (!targetSlot.IsEmpty && pickup != null)
        {
            throw new Exception("Нельзя класть предметы в непустые слоты");
        }

        if (!targetSlot.IsEmpty && pickup == null)
        {
            ClearPickupFromHand(targetSlot.pickedObject);
        }

        targetSlot.SetSlotItem(pickup);

        if (pickup != null)
        {
            pickup.gameObject.SetActive(false);
            pickup.transform.SetParent(playerCamera.transform);
            pickup.transform.localPosition = Vector3.zero;
            pickup.InteractableInInventory(true);

            // The new item goes into the hand at once only when it lands in the active first-row
            // slot.
            CheckNewObjectFoundInHand(targetSlot.GetComponent<PlayerUIActivableSlot>());
        }

        RecalculateEmptySlot();
    }

    public void CombineItems(PickupComponent source, PlayerUISlot targetNonEmptySlot)
    {
        PickupInfo sourceInfo = source.pickupInfo;
        PickupInfo targetInfo = targetNonEmptySlot.pickedObject.pickupInfo;

        // Operand order does not matter. First throws if no recipe matches the pair, and the
        // earliest matching recipe wins.
        CraftRecipes.CraftRecipe recipe = CraftRecipes.Instance.Recipes
            .First(x => (x.leftOperand == sourceInfo && x.rightOperand == targetInfo) ||
                        (x.rightOperand == sourceInfo && x.leftOperand == targetInfo));

        PickupComponent craftedPickup = Instantiate(recipe.result);
        ClearPickupFromHand(source);

        // The target object is captured before its slot is emptied so that it can still be
        // destroyed afterwards.
        GameObject targetGameObject = targetNonEmptySlot.pickedObject.gameObject;
        PickObject(null, targetNonEmptySlot);

        Destroy(source.gameObject);
        Destroy(targetGameObject);

        PickObject(craftedPickup, targetNonEmptySlot);
        CheckNewObjectFoundInHand(targetNonEmptySlot.GetComponent<PlayerUIActivableSlot>());
    }

    public void ThrowObject(PickupComponent pickup, PlayerUISlot slotSource)
    {
        slotSource.SetSlotItem(null);

        ClearPickupFromHand(pickup);

        pickup.transform.SetParent(null);
        // The item spawns at the camera position and is pushed along the camera's forward
        // direction with a force of 75.
        pickup.transform.position = GetPositionToSpawn();
        pickup.gameObject.SetActive(true);
        pickup.InteractableInInventory(false);
        
        Rigidbody componentRigidbody = pickup.GetComponent<Rigidbody>();
        if (componentRigidbody != null)
        {
            componentRigidbody.AddForce(this.playerCamera.transform.forward * ThrowForce);
        }
        
        RecalculateEmptySlot();
    }

    public void SetPickupInHand(PickupComponent pickup)
    {
        // An inactive object means the item is not in hand. The check stops SetObjectInHand from
        // running twice, which would overwrite the saved physics settings with the in-hand ones.
        if (!pickup.isActiveAndEnabled)
        {
            pickup.SetObjectInHand();
            pickup.gameObject.SetActive(true);
        }
    }

    public void ClearPickupFromHand(PickupComponent pickup)
    {
        if (pickup.isActiveAndEnabled)
        {
            pickup.gameObject.SetActive(false);
            pickup.SetObjectNotInHand();
        }
    }

    private void CheckNewObjectFoundInHand(PlayerUIActivableSlot activableSlot)
    {
        if (activableSlot != null && activableSlot.isSlotActive && !activableSlot.slot.IsEmpty)
        {
            SetPickupInHand(activableSlot.slot.pickedObject);
        }
    }

    private Vector3 GetPositionToSpawn()
    {
        return playerCamera.transform.position;
    }

    private void RecalculateEmptySlot()
    {
        // Inactive slots are included. For example, with empty slots at row 0 column 2 and at row
        // 1 column 0, the row 0 slot is chosen.
        NextEmptySlot = inventoryCanvas
            .GetComponentsInChildren<PlayerUISlot>(true)
            .OrderBy(x => x.Row)
            .ThenBy(x => x.Column)
            .FirstOrDefault(x => x.IsEmpty);
    }
}
