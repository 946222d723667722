using GameManagement.Other;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The items' part of the level: the player's inventory and its drag and drop, the modal
    /// dialog window, the example of its use, the items on the floor in front of the
    /// start and the trigger volume behind it.
    /// </summary>
    public static partial class Level
    {
        /// <summary>Where the items lie: the weapon nearest, then the rag, the stick, the food and the tape.</summary>
        public static readonly Vector3 PipeSpot = new Vector3(0f, 0.15f, 1.2f);

        /// <summary>The trigger volume's centre, behind the start.</summary>
        public static readonly Vector3 ContextVolumeSpot = new Vector3(0f, 1f, -2.5f);

        /// <summary>The message that the trigger volume shows.</summary>
        public const string ContextVolumeMessage = "Здесь кто-то был. Лучше не шуметь.";

        static partial void BuildItems()
        {
            BuildInventory();
            BuildDialogWindow();
            BuildExample();
            BuildFloorItems();
            BuildContextVolume();
        }

        private static void BuildInventory()
        {
            var s = Current;
            var player = s.Player;

            s.FoodEat = player.AddComponent<FoodEatController>();
            Set(s.FoodEat, "audioSourceExtended", player.GetComponent<AudioSourceExtended>());
            s.FoodEat.clip = Assets.EatClip;

            s.Inventory = player.AddComponent<Inventory>();
            s.Inventory.playerCamera = s.Camera;
            s.Inventory.foodEatController = s.FoodEat;
            s.PickUp.inventory = s.Inventory;
            s.ActiveSlots.inventory = s.Inventory;
            s.ItemUse.inventory = s.Inventory;
            s.UIInventory.OnStateChanged.AddPersistentListener(s.Inventory, nameof(Inventory.HandleStateChange));

            // The bounds lie under the slots (drawn first, not pointed at); the dragged image lies on top.
            var canvas = s.InventoryCanvas.transform;
            s.InventoryBounds = UIImage("InventoryBounds", canvas, new Vector3(0f, 40f, 0f), new Vector2(400f, 380f), Art.Sprite("InventoryPanel"));
            s.InventoryBounds.raycastTarget = false;
            s.InventoryBounds.transform.SetAsFirstSibling();
            s.DraggingImage = UIImage("DraggingImage", canvas, Vector3.zero, new Vector2(80f, 80f), null);
            s.DraggingImage.raycastTarget = false;

            // On the root: the slots' pointer events reach it up their parents.
            s.DragnDrop = player.AddComponent<PlayerUIDragnDrop>();
            s.DragnDrop.DraggingImage = s.DraggingImage;
            s.DragnDrop.InventoryBounds = s.InventoryBounds;
            s.UIInventory.OnStateChanged.AddPersistentListener(s.DragnDrop, nameof(PlayerUIDragnDrop.HandleStateChange));
        }

        private static void BuildDialogWindow()
        {
            var s = Current;
            // A modal window: a root canvas whose full-screen raycast image holds the panel and
            // takes every click beneath it while shown.
            var canvasObject = new GameObject("DialogCanvas");
            canvasObject.AddComponent<Canvas>().sortingOrder = 10;

            var blocker = UIImage("DialogWindow", canvasObject.transform, Vector3.zero, new Vector2(1920f, 1080f), Art.Sprite("DialogBlocker"));
            var panel = UIImage("DialogPanel", blocker.transform, Vector3.zero, new Vector2(700f, 300f), Art.Sprite("DialogPanel"));
            s.DialogText = LegacyText("DialogText", panel.transform, new Vector3(0f, 50f, 0f), new Vector2(650f, 150f), "");
            s.DialogOk = TextButton("OkButton", panel.transform, new Vector3(-150f, -90f, 0f), "OK");
            s.DialogCancel = TextButton("CancelButton", panel.transform, new Vector3(150f, -90f, 0f), "Отмена");

            s.Dialog = blocker.gameObject.AddComponent<DialogWindow>();
            Set(s.Dialog, "messageText", s.DialogText);
            Set(s.Dialog, "okButton", s.DialogOk);
            Set(s.Dialog, "cancelButton", s.DialogCancel);
        }

        private static void BuildExample()
        {
            var s = Current;
            // A scene object of its own in the top left corner; its buttons work while the cursor is free.
            var canvasObject = new GameObject("ExampleCanvas");
            canvasObject.AddComponent<Canvas>().sortingOrder = 5;
            s.Example = canvasObject.AddComponent<Example>();
            s.ExampleText = LegacyText("ExampleText", canvasObject.transform, new Vector3(-660f, 500f, 0f), new Vector2(560f, 50f), "");
            Set(s.Example, "Text", s.ExampleText);
            s.ExampleButton1 = UIImage("Example1Button", canvasObject.transform, new Vector3(-810f, 430f, 0f), new Vector2(200f, 60f), Art.Sprite("Example1")).gameObject.AddComponent<Button>();
            s.ExampleButton1.onClick.AddPersistentListener(s.Example, nameof(Example.MakeExample1));
            s.ExampleButton2 = UIImage("Example2Button", canvasObject.transform, new Vector3(-580f, 430f, 0f), new Vector2(200f, 60f), Art.Sprite("Example2")).gameObject.AddComponent<Button>();
            s.ExampleButton2.onClick.AddPersistentListener(s.Example, nameof(Example.MakeExample2));
        }

        private static void BuildFloorItems()
        {
            var s = Current;
            s.Pipe = Pickup("Pipe", Assets.PipeInfo, PipeSpot);
            s.Rag = Pickup("Rag", Assets.RagInfo, new Vector3(-0.5f, 0.15f, 1.3f));
            s.Stick = Pickup("Stick", Assets.StickInfo, new Vector3(0.5f, 0.15f, 1.4f));
            s.CannedFood = Pickup("CannedFood", Assets.CannedFoodInfo, new Vector3(-0.5f, 0.15f, 1.6f));
            s.Tape = Pickup("Tape", Assets.TapeInfo, new Vector3(0.5f, 0.15f, 1.75f));
        }

        private static void BuildContextVolume()
        {
            var s = Current;
            var go = new GameObject("ContextVolume");
            go.transform.position = ContextVolumeSpot;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(1f, 2f, 1f);
            var source = go.AddComponent<AudioSource>();
            s.ContextVolume = go.AddComponent<TriggerContextVolume>();
            s.ContextVolume.Content = ContextVolumeMessage;
            s.ContextVolume.audioSource = source;
            s.ContextVolume.Clip = Assets.ContextVolumeClip;
        }

        /// <summary>A legacy UI text at the local position with the size; the pointer passes through it.</summary>
        private static Text LegacyText(string name, Transform parent, Vector3 localPosition, Vector2 size, string text)
        {
            var go = Child(name, parent, localPosition);
            var label = go.AddComponent<Text>();
            label.text = text;
            label.raycastTarget = false;
            ((RectTransform)go.transform).sizeDelta = size;
            go.transform.localPosition = localPosition;
            return label;
        }

        /// <summary>A 200x60 button with its image and a label.</summary>
        private static Button TextButton(string name, Transform parent, Vector3 localPosition, string label)
        {
            var image = UIImage(name, parent, localPosition, new Vector2(200f, 60f), Art.Sprite("Button"));
            LegacyText(name + "Label", image.transform, Vector3.zero, new Vector2(180f, 50f), label);
            return image.gameObject.AddComponent<Button>();
        }
    }
}
