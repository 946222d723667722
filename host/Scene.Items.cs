using GameManagement.Other;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>The player's inventory wiring, the dialog window, the items in front of the start and the trigger volume.</summary>
    public partial class Scene
    {
        /// <summary>The player's inventory, on the player root.</summary>
        public Inventory Inventory;

        /// <summary>The inventory's drag and drop, on the player root.</summary>
        public PlayerUIDragnDrop DragnDrop;

        /// <summary>Eats the food that the inventory hands it, on the player root.</summary>
        public FoodEatController FoodEat;

        /// <summary>The image that follows the pointer while an item is dragged.</summary>
        public Image DraggingImage;

        /// <summary>The inventory's bounds: an item dropped outside them is thrown out.</summary>
        public Image InventoryBounds;

        /// <summary>The dialog window's panel in the player's UI.</summary>
        public DialogWindow Dialog;

        /// <summary>The dialog window's text.</summary>
        public Text DialogText;

        /// <summary>The dialog window's OK button.</summary>
        public Button DialogOk;

        /// <summary>The dialog window's Cancel button.</summary>
        public Button DialogCancel;

        /// <summary>The example of the dialog window's use, in its own canvas.</summary>
        public Example Example;

        /// <summary>The example's text.</summary>
        public Text ExampleText;

        /// <summary>The button that calls Example.MakeExample1.</summary>
        public Button ExampleButton1;

        /// <summary>The button that calls Example.MakeExample2.</summary>
        public Button ExampleButton2;

        /// <summary>The weapon on the floor (its use is added by the usables' builder).</summary>
        public PickupComponent Pipe;

        /// <summary>The rag on the floor: the recipe combines it with the stick.</summary>
        public PickupComponent Rag;

        /// <summary>The stick on the floor: the recipe combines it with the rag.</summary>
        public PickupComponent Stick;

        /// <summary>The food on the floor.</summary>
        public PickupComponent CannedFood;

        /// <summary>The tape on the floor, with its cassette.</summary>
        public PickupComponent Tape;

        /// <summary>The trigger volume behind the start that shows a message.</summary>
        public TriggerContextVolume ContextVolume;
    }
}
