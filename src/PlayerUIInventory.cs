/*
 * Runs a two-state UI mode machine, screen and inventory, driven from Update by the open-inventory
 * button. On each mode entry it shows or hides the inventory canvas children, the
 * interactable-objects UI and the cursor. It also listens to each slot's hover event to fill a
 * label with the hovered item's name, or, during a drag, with a combine or cannot-combine prefix,
 * and to show a support message with an eat hint for food.
 */
using CommonAbstractions;
using Stateless;
using TMPro;
using UnityEngine;

public class PlayerUIInventory : IStateMachineControllable<UIMode, UIModeTrigger>
{
    private const string CantCombineText = "Невозможно объединить с ";
    private const string CombineWithText = "Объединить с ";
    private const string SupportMessageCanBeEaten = "\n\n<sprite index=2> - съесть";

    public PlayerUIInteractableObjects playerUIInteractable;
    public Canvas inventoryCanvas;

    public TextMeshProUGUI currentHoveredItemLabel;
    public TextMeshProUGUI supportMessage;

    public bool IsInInventory => StateMachine.State == UIMode.Inventory;

    public void Start()
    {
        StateMachine = new StateMachine<UIMode, UIModeTrigger>(UIMode.Screen);
        StateMachine
            .Configure(UIMode.Screen)
            .OnEntry(SwitchToScreenMode)
            .Permit(UIModeTrigger.InventoryOpen, UIMode.Inventory);
        StateMachine
            .Configure(UIMode.Inventory)
            .OnEntry(SwitchToInventoryMode)
            .Permit(UIModeTrigger.InventoryClose, UIMode.Screen);
        ConfigureStateEntries();

        // Stateless does not run OnEntry for the initial state, so screen mode is applied here
        // directly.
        SwitchToScreenMode();

        foreach (PlayerUISlot slot in inventoryCanvas.GetComponentsInChildren<PlayerUISlot>(includeInactive: true))
        {
            slot.onNonEmptySlotHovered.AddListener(OnNonEmptySlotHovered);
        }

        supportMessage.enabled = false;
    }

    public void Update()
    {
        // GetButton reports the held state, so the inventory stays open only while the button is
        // held; repeated fires each frame do nothing because the current state has no transition
        // for them.
        if (Input.GetButton("Open inventory"))
        {
            StateMachine.FireIfCan(UIModeTrigger.InventoryOpen);
        }
        else if (StateMachine.State == UIMode.Inventory)
        {
            StateMachine.FireIfCan(UIModeTrigger.InventoryClose);
        }
    }

    public void OnNonEmptySlotHovered(OnNonEmptySlotHoveredBody @event)
    {
        if (@event.isHovered)
        {
            if (!@event.isCurrentlyDragging)
            {
                currentHoveredItemLabel.text = @event.hoveredSlotPickup.pickupInfo.PickupName;
                supportMessage.enabled = true;

                if (@event.hoveredSlotPickup.pickupInfo.PickupType == PickupType.Food)
                {
                    // The hint is appended, and the exit branch passes the same constant to
                    // RemoveSuffix, pairing each hover with a removal.
                    supportMessage.text += SupportMessageCanBeEaten;
                }
            }
            else
            {
                if (!@event.isCombineable)
                {
                    currentHoveredItemLabel.text = CantCombineText + @event.hoveredSlotPickup.pickupInfo.PickupName;
                }
                else
                {
                    currentHoveredItemLabel.text = CombineWithText + @event.hoveredSlotPickup.pickupInfo.PickupName;
                }

            }
        }
        else
        {
            // Exit events also come from empty slots, so this branch clears the label regardless
            // of what was hovered.
            currentHoveredItemLabel.text = string.Empty;

            supportMessage.enabled = false;
            supportMessage.text = supportMessage.text.RemoveSuffix(SupportMessageCanBeEaten);
        }
    }

    public void SwitchToInventoryMode()
    {
        foreach (Transform child in inventoryCanvas.transform)
        {
            child.gameObject.SetActive(true);
        }
        playerUIInteractable.gameObject.SetActive(false);

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    public void SwitchToScreenMode()
    {
        foreach (Transform child in inventoryCanvas.transform)
        {
            // First-row slots stay active in screen mode, where PlayerUIFirstRowSlot places them.
            if (child.GetComponent<PlayerUIFirstRowSlot>() == null)
            {
                child.gameObject.SetActive(false);
            }
        }
        playerUIInteractable.gameObject.SetActive(true);

        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }
}
