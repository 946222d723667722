/*
 * Tests item prompts, picking up, the inventory screen, active slots, drag and drop, recipes,
 * dropping, eating and the dialog window by driving `Play` with key, axis and mouse commands at
 * fixed screen coordinates. `PickedAndOpen` builds the common start: look down, take the first
 * items, hold the inventory open. Slots are numbered row by row, three to a row, so `Slot12` is
 * `Slots[5]` and `Slot10` is `Slots[3]`. `In` reads back which pickup a slot holds.
 */
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Issue 3: items in view, picking up, the inventory screen, active slots and the dialog window.</summary>
    public class ItemsTests
    {
        // Looking 45 degrees down brings the items into view (one line of commands, as README gives it).
        private static readonly string[] LookDown = { "wait 0.1; axis Mouse Y -22.5; wait 0.02; axis Mouse Y 0" };

        // Screen points: slots of the open inventory, the dialog's buttons, outside the inventory.
        private const string Slot00 = "mouse 840 700", Slot01 = "mouse 960 700", Slot02 = "mouse 1080 700";
        /// <summary>
        /// Rows sit at y 700 and 580, columns at x 840, 960 and 1080. Each constant is a "mouse"
        /// command that moves the pointer there.
        /// </summary>
        private const string Slot10 = "mouse 840 580", Slot11 = "mouse 960 580", Slot12 = "mouse 1080 580";
        /// <summary>
        /// The dialog's OK and Cancel buttons, and a point off the inventory that counts as
        /// dropping outside it.
        /// </summary>
        private const string Ok = "mouse 810 450", Cancel = "mouse 1110 450", Outside = "mouse 1500 700";

        /// <summary>The first count items (pipe, rag, stick, food, tape) picked up, the inventory held open.</summary>
        private static Play PickedAndOpen(int count)
        {
            var play = new Play();
            play.Run(LookDown);
            // Each Interact press takes the item currently prompted, so successive presses take
            // the items in the listed order.
            for (var i = 0; i < count; i++) play.Run("press Interact");
            // "hold" keeps the inventory open until a matching "release".
            play.Run("hold Open inventory");
            return play;
        }

        /// <summary>
        /// The pickup held by `Slots[slot]`, or null when that slot is empty.
        /// </summary>
        private static PickupComponent In(Play play, int slot) => play.Scene.Slots[slot].pickedObject;

        [Fact]
        public void NearestItemInViewShowsNameAndOutline()
        {
            var play = new Play();
            var s = play.Scene;
            play.Run(LookDown);
            // Looking down puts the pipe under the prompt: its name, the interact button and its
            // outline.
            Assert.Equal("Труба", s.Prompts.textMesh.text);
            Assert.True(s.Prompts.interactButton.enabled);
            Assert.True(s.Pipe.GetComponent<Outline>().enabled);

            // Looking back up clears the name, the button and the outline together.
            play.Run("axis Mouse Y 22.5", "wait 0.02", "axis Mouse Y 0", "wait 0.02");
            Assert.Equal("", s.Prompts.textMesh.text);
            Assert.False(s.Prompts.interactButton.enabled);
            Assert.False(s.Pipe.GetComponent<Outline>().enabled);
        }

        [Fact]
        public void InteractPicksIntoFirstEmptySlotUnlessFull()
        {
            var play = new Play();
            var s = play.Scene;
            play.Run(LookDown);
            // Two presses fill slots 0 and 1. The rag is parented to the camera and hidden, and
            // the prompt has moved on to the stick.
            var shown = play.Run("press Interact", "press Interact", "wait 0.02", "screen");
            Assert.Contains("sprite ТрубаIcon", shown);
            Assert.Same(s.Pipe, In(play, 0));
            Assert.Same(s.Rag, In(play, 1));
            Assert.Same(s.Camera.transform, s.Rag.transform.parent);
            Assert.False(s.Rag.gameObject.activeSelf);
            Assert.Equal("Палка", s.Prompts.textMesh.text);

            while (s.Inventory.HaveEmptySlot)
            {
                // Torch copies fill every slot left, so the next pick has nowhere to go.
                s.Inventory.PickObject(UnityEngine.Object.Instantiate(Host.Assets.TorchPrefab), s.Inventory.NextEmptySlot);
            }
            play.Run("wait 0.02");
            // With no empty slot, the prompt switches to the full-inventory text with the red
            // cross.
            Assert.Equal("инвентарь заполнен", s.Prompts.textMesh.text);
            Assert.True(s.Prompts.redCrossNotAllowed.enabled);
            play.Run("press Interact", "wait 0.1");
            // Pressing Interact then leaves the stick where it is, still without a parent.
            Assert.Null(s.Stick.transform.parent);
        }

        [Fact]
        public void SelectAndScrollChangeActiveSlotAndHand()
        {
            var play = PickedAndOpen(2);
            var s = play.Scene;
            play.Run("release Open inventory");
            Assert.True(s.Pipe.gameObject.activeSelf);
            // Closing the inventory shows the active pipe in hand at local offset (0.3, -0.3,
            // 0.6).
            Assert.Equal(new Vector3(0.3f, -0.3f, 0.6f), s.Pipe.transform.localPosition);

            play.Run("press SelectSlot2");
            Assert.True(s.Rag.gameObject.activeSelf);
            Assert.False(s.Pipe.gameObject.activeSelf);
            Assert.Equal(1f, s.Slots[0].transform.localScale.x, 3);
            // The active slot is scaled to 1.2 and the others stay at 1.
            Assert.Equal(1.2f, s.Slots[1].transform.localScale.x, 3);

            // The wheel wraps round: from the first slot back to the third.
            play.Run("axis Mouse ScrollWheel -1", "wait 0.02", "axis Mouse ScrollWheel -1", "wait 0.02", "axis Mouse ScrollWheel 0");
            Assert.Same(s.Slots[2], s.ActiveSlots.GetActiveSlot().slot);
            Assert.False(s.Rag.gameObject.activeSelf);

            // While the inventory is open, slot keys are ignored and the third slot stays active.
            play.Run("hold Open inventory", "press SelectSlot1");
            Assert.Same(s.Slots[2], s.ActiveSlots.GetActiveSlot().slot);
        }

        [Fact]
        public void InventoryScreenFreesCursorAndNamesPointedItem()
        {
            var play = PickedAndOpen(4);
            var s = play.Scene;
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.False(s.Prompts.gameObject.activeSelf);
            Assert.True(s.Slots[8].gameObject.activeInHierarchy);
            // Opening frees the cursor, hides the prompts, shows the ninth slot and raises the
            // slot row to y 160 from -440.
            Assert.Equal(160f, s.Slots[0].transform.localPosition.y);

            play.Run("axis Vertical 1", "axis Mouse X 10", "wait 0.5", "axis Vertical 0", "axis Mouse X 0");
            // Movement and mouse look are ignored while the inventory is open: position z and yaw
            // stay at 0.
            Assert.Equal(0f, s.Player.transform.position.z);
            Assert.Equal(0f, s.Player.transform.eulerAngles.y);

            play.Run(Slot10);
            // Hovering the food slot names it and shows a use hint. An empty slot clears both.
            Assert.Equal("Консервы", s.UIInventory.currentHoveredItemLabel.text);
            Assert.EndsWith("съесть", s.UIInventory.supportMessage.text);
            play.Run(Slot12);
            Assert.Equal("", s.UIInventory.currentHoveredItemLabel.text);
            Assert.Equal("", s.UIInventory.supportMessage.text);

            play.Run("release Open inventory");
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.Equal(-440f, s.Slots[0].transform.localPosition.y);
        }

        [Fact]
        public void DragMovesToEmptySlotAndCombinesByRecipe()
        {
            var play = PickedAndOpen(3);
            var s = play.Scene;
            play.Run(Slot01, "down left", Slot12, "up left");
            // The rag dragged from slot 1 to the empty slot 5 stays there.
            Assert.Same(s.Rag, In(play, 5));

            play.Run("down left", Slot02);
            // Dragging it over the stick in slot 2 marks a possible combination and shows a green
            // shadow. Letting go asks for confirmation.
            Assert.True(s.Slots[2].CanCombine);
            var effect = s.Slots[2].GetComponent<Coffee.UIEffects.UIEffect>();
            Assert.True(effect.enabled && effect.shadowColor == Color.green);
            var shown = play.Run("up left", "screen");
            Assert.Contains("\"Объединение : Тряпка с Палка\"", shown);

            play.Run(Cancel, "click left");
            // Cancel leaves the rag in slot 5.
            Assert.Same(s.Rag, In(play, 5));

            play.Run(Slot12, "down left", Slot02, "up left", Ok, "click left", "wait 0.02");
            Assert.Equal("Факел", In(play, 2).pickupInfo.PickupName);
            // OK puts a torch in slot 2. `==` is used because Unity reports destroyed objects as
            // equal to null, which `Assert.Null` would not see.
            Assert.True(s.Rag == null && s.Stick == null);
        }

        [Fact]
        public void DropOutsideAsksAndThrowsToTheFloor()
        {
            var play = PickedAndOpen(2);
            var s = play.Scene;
            var shown = play.Run(Slot01, "down left", Outside, "up left", "screen");
            // Letting go outside asks before dropping. Cancel keeps the rag in slot 1.
            Assert.Contains("\"Будет выброшен Тряпка\"", shown);
            play.Run(Cancel, "click left");
            Assert.Same(s.Rag, In(play, 1));

            // Letting go of the inventory mid-dialog puts the item back.
            play.Run(Slot01, "down left", Outside, "up left", "release Open inventory");
            Assert.False(s.Dialog.gameObject.activeSelf);
            Assert.Same(s.Rag, In(play, 1));

            // Clicks on the dialog's body, or on a slot beside it, reach nothing beneath it.
            play.Run("hold Open inventory", Slot01, "down left", Outside, "up left", "mouse 960 600", "click left", Slot01, "click left");
            // The clicks on the dialog body and on slot 1 leave the dialog open.
            Assert.True(s.Dialog.gameObject.activeSelf);
            play.Run(Ok, "click left", "release Open inventory", "wait 2");
            Assert.Null(In(play, 1));
            // Confirming drops the rag. After 2 s it lies on the floor, 0.1 to 0.2 up, and is
            // prompted again.
            Assert.InRange(s.Rag.transform.position.y, 0.1f, 0.2f);
            Assert.Equal("Тряпка", s.Prompts.textMesh.text);
            play.Run("press Interact");
            // Picking it up again fills slot 1, the first empty slot.
            Assert.Same(s.Rag, In(play, 1));
        }

        [Fact]
        public void MiddleClickThrowsAndRightClickEatsFood()
        {
            var play = PickedAndOpen(4);
            var s = play.Scene;
            play.Run(Slot01, "click middle");
            // A middle click throws the rag out at once, with no dialog, and it is active in the
            // scene.
            Assert.Null(In(play, 1));
            Assert.True(s.Rag.gameObject.activeInHierarchy);

            var eaten = play.Run(Slot10, "click right", "wait 0.02");
            Assert.Null(In(play, 3));
            // A right click on slot 3 eats the food: the slot empties, the object is destroyed and
            // the eating sound plays.
            Assert.True(s.CannedFood == null);
            Assert.Contains("[audio] Player plays Eat", eaten);
        }

        [Fact]
        public void DialogAnswersExamplesOnceThroughButtons()
        {
            var play = new Play();
            var s = play.Scene;
            play.Run("hold Open inventory", "mouse 150 970", "click left");
            Assert.True(s.Dialog.gameObject.activeSelf);
            // The button at (150, 970) opens the first example's dialog. OK writes its reply and
            // closes the dialog.
            Assert.Equal("This is Example 1", s.DialogText.text);
            play.Run(Ok, "click left");
            Assert.Equal("User has pressed OK", s.ExampleText.text);
            Assert.False(s.Dialog.gameObject.activeSelf);

            var logged = play.Run("mouse 380 970", "click left", Cancel, "click left", "click left");
            Assert.Equal("", s.ExampleText.text);
            // The second example is cancelled, then a second click at the Cancel spot finds no
            // dialog, so the cancel line is logged exactly once.
            Assert.Single(logged.Split('\n'), l => l.StartsWith("You have pressed Cancel"));
        }

        [Fact]
        public void TriggerVolumeShowsMessageOnceAndHidesOnExit()
        {
            var play = new Play();
            var s = play.Scene;
            var entered = play.Run("wait 0.1", "axis Vertical -1", "wait 0.7", "axis Vertical 0");
            // Backing into the volume for 0.7 s plays the whisper, opens the dialog and frees the
            // cursor.
            Assert.Contains("[audio] ContextVolume plays Whisper", entered);
            Assert.True(s.Dialog.gameObject.activeSelf);
            Assert.Equal(Host.Level.ContextVolumeMessage, s.DialogText.text);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);

            // Walking out hides it unanswered: the callback that locks the cursor again does not run.
            play.Run("axis Vertical 1", "wait 0.7", "axis Vertical 0");
            Assert.False(s.Dialog.gameObject.activeSelf);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);

            var again = play.Run("axis Vertical -1", "wait 0.7", "axis Vertical 0");
            // Entering the volume again plays no whisper, so the message fires only once.
            Assert.DoesNotContain("Whisper", again);
        }

        [Fact]
        public void RulesOfSlotsAndRecipes()
        {
            // Row then column: with slot 02 and the third row empty, 02 comes first.
            var play = PickedAndOpen(5);
            var s = play.Scene;
            // The stick moves from slot 2 to slot 5.
            play.Run(Slot02, "down left", Slot12, "up left");
            Assert.Same(s.Slots[2], s.Inventory.NextEmptySlot);

            // A full slot that no recipe matches sends the item back to its starting slot.
            play.Run(Slot00, "down left", Slot11, "up left");
            Assert.Same(s.Pipe, In(play, 0));
            Assert.Same(s.Tape, In(play, 4));

            // A non-empty slot refuses an item.
            Assert.Throws<Exception>(() => s.Inventory.PickObject(s.Pipe, s.Slots[4]));

            // The recipe matches in either order: the stick dragged onto the rag.
            play.Run(Slot12, "down left", Slot01, "up left", Ok, "click left");
            // The stick, now in slot 5, dropped on the rag in slot 1 makes a torch in slot 1.
            Assert.Equal("Факел", In(play, 1).pickupInfo.PickupName);
        }
    }
}
