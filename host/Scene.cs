/*
 * Holds plain public references to the player's objects and controllers: movement, sitting,
 * camera, pickup, dragging, slots, TV, locker, mode manager, takedown and the inventory UI. The
 * class's other declarations add the cover, creature, flashlight, item, rat, TV and usable fields,
 * and nothing here sets any of them.
 */
using System.Collections.Generic;
using PlayerScripts.Cover;
using PlayerScripts.Takedown;
using UnityEngine;

namespace Host
{
    /// <summary>The parts of the built scene that the tests and the builders look up.</summary>
    public partial class Scene
    {
        public GameObject Player;
        public PlayerController PlayerController;
        public PlayerSitDownController SitDown;
        public Camera Camera;
        public SphereColliderChecker Checker;
        public ItemUseController ItemUse;
        public ObjectDragController DragController;
        public ActiveSlotController ActiveSlots;
        public ObjectPickUpController PickUp;
        public TvInteractionController TvInteraction;
        public LockerInteractionController Locker;
        /// <summary>
        /// A separate field from CoverModeManager; which manager it holds depends only on what is
        /// assigned to it.
        /// </summary>
        public ThirdPersonModeManager ModeManager;
        public TakedownController Takedown;
        public Canvas InventoryCanvas;
        public PlayerUIInventory UIInventory;
        public List<PlayerUISlot> Slots;
        public PlayerUIInteractableObjects Prompts;
    }
}
