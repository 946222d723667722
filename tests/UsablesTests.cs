/*
 * Carries the crowbar, knife, crate and food from lanes to the right of the start. It checks
 * breaking the tank, dragging and placing the crate, and eating food for timed effects with
 * progress bars. Each lane is reached by strafing for some seconds from the start, and Go builds a
 * fresh level and plays the step arrays in order. Several tests change the tank's fields through
 * Level.Set before attacking, to take the other break paths.
 */
using System;
using System.Linq;
using GameManagement.Destroyable;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Issue 4: weapons break the tank, dragging the crate, eating food with timed effects.</summary>
    public class UsablesTests
    {
        // Strafing right from the start (3 units a second) to a lane.
        private static readonly string[] ToCrate = Strafe(1.1f), ToCrowbar = Strafe(1.3f), ToKnife = Strafe(1.5f), ToFood = Strafe(1.7f);

        /// <summary>
        /// Waits are formatted with the invariant culture, so the host reads a decimal point. At 3
        /// units a second the four lanes lie at about x 3.3, 3.9, 4.5 and 5.1.
        /// </summary>
        private static string[] Strafe(float seconds, int way = 1) =>
            new[] { $"axis Horizontal {way}", FormattableString.Invariant($"wait {seconds}"), "axis Horizontal 0", "wait 0.02" };

        /// <summary>A fresh level played through the steps.</summary>
        private static Play Go(params string[][] steps)
        {
            var play = new Play();
            foreach (var step in steps) play.Run(step);
            return play;
        }

        /// <summary>
        /// Lets a list of commands be passed to Go as one step.
        /// </summary>
        private static string[] Do(params string[] commands) => commands;

        /// <summary>
        /// Matches names by prefix among the active objects Unity finds.
        /// </summary>
        private static GameObject[] Named(string start) =>
            UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name.StartsWith(start)).ToArray();

        /// <summary>
        /// Picks up the crowbar, then strafes 0.6 s more, 1.8 units, to the tank's lane at about x
        /// 5.7.
        /// </summary>
        private static Play WithCrowbarAtTheTank() => Go(ToCrowbar, Do("press Interact"), Strafe(0.6f));

        /// <summary>
        /// A broken tank has its renderer disabled, so an enabled one means the tank is still
        /// whole.
        /// </summary>
        private static bool TankWhole(Play play) => play.Scene.Tank.GetComponent<MeshRenderer>().enabled;

        [Fact]
        public void TheCrowbarBreaksTheTankIntoChunksThatShrinkAway()
        {
            var play = WithCrowbarAtTheTank();
            var s = play.Scene;
            Assert.True(s.Crosshair.crosshair.enabled);

            // Nothing is printed in the first 0.2 s after Attack and the break sound comes in the
            // next 0.2 s, so the hit lands between the two.
            Assert.Empty(play.Run("press Attack", "wait 0.2"));
            Assert.Contains("[audio] SteelVatTank plays TankBreak", play.Run("wait 0.2"));
            Assert.False(TankWhole(play) || s.Tank.GetComponent<Collider>().enabled);
            // The == null comparison relies on Unity's overloaded equality, which is true for a
            // destroyed object.
            Assert.True(s.TankFire == null);
            var valve = GameObject.Find("Valve(Clone)");
            var chunks = Named("SteelVatTank_Chunk");
            Assert.True(chunks.Length >= 2);
            Assert.All(chunks, c => Assert.Equal(Level.ChunkLayer, c.layer));
            Assert.All(chunks, c => Assert.True(c.GetComponent<Rigidbody>().velocity.sqrMagnitude > 0f));

            // After 5.5 s the valve rests near y 0.15 and the chunks have shrunk. 3.5 s later the
            // tank and every chunk are destroyed.
            play.Run("wait 5.5");
            Assert.InRange(valve.transform.position.y, 0.14f, 0.16f);
            Assert.InRange(chunks[0].transform.localScale.x, 0.05f, 0.4f);
            play.Run("wait 3.5");
            Assert.True(s.Tank == null);
            Assert.Empty(Named("SteelVatTank_Chunk"));
        }

        [Fact]
        public void DraggingLiftsTheCrateAheadOfTheCameraAndSetsItDown()
        {
            var play = Go(ToCrate, Do("press Interact", "wait 0.2"));
            var s = play.Scene;
            Assert.True(s.DragController.IsAttached);
            Assert.False(s.Checker.CanCheckForClosestObject);
            Assert.True(s.Prompts.interactButton.enabled && s.Prompts.canBePlacedButton.enabled);
            Assert.Same(Assets.CanBePlacedSprite, s.Prompts.canBePlacedButton.sprite);

            // A 15 unit turn gives about 30 degrees, and the crate follows to 2 units ahead of the
            // camera, about 2·sin 30° = 1 unit to the side of the lane.
            play.Run("axis Mouse X 15", "wait 0.02", "axis Mouse X 0", "wait 0.2");
            var ahead = s.Camera.transform.position + s.Camera.transform.forward * 2f;
            Assert.True(Vector3.Distance(ahead, s.Crate.transform.position) < 0.01f);
            Assert.True(ahead.x > Level.CrateLane + 0.9f);

            play.Run("axis Mouse X -15", "wait 0.02", "axis Mouse X 0", "wait 0.2", "press Interact", "wait 1");
            Assert.False(s.DragController.IsAttached);
            Assert.True(s.Checker.CanCheckForClosestObject);
            // Set down 2 ahead of the row, it falls onto the table's back edge.
            Assert.InRange(s.Crate.transform.position.y, 1.19f, 1.21f);
            Assert.InRange(s.Crate.transform.position.z, 1.99f, 2.01f);
        }

        [Fact]
        public void WalkingWhileDraggingIsSlowedAndPlacingOutOfClearViewIsRefused()
        {
            // 1.6 s at half speed: 2.4 units, to the tank's lane, where the tank hides the crate.
            var play = Go(ToCrate, Do("press Interact"), Strafe(1.6f));
            var s = play.Scene;
            Assert.InRange(s.Player.transform.position.x, Level.TankLane - 0.05f, Level.TankLane + 0.05f);
            Assert.Same(Assets.CannotBePlacedSprite, s.Prompts.canBePlacedButton.sprite);
            // Placing is refused while the sprite shows the crate cannot be placed, so it stays
            // attached.
            play.Run("press Interact", "wait 0.1");
            Assert.True(s.DragController.IsAttached);

            // Strafing back the same 1.6 s returns to a clear view, where placing works.
            play.Run(Strafe(1.6f, -1));
            Assert.Same(Assets.CanBePlacedSprite, s.Prompts.canBePlacedButton.sprite);
            play.Run("press Interact", "wait 0.1");
            Assert.False(s.DragController.IsAttached);
        }

        [Fact]
        public void EatingAppliesTheFoodsEffectsWithShrinkingBars()
        {
            // Two Interacts pick up the pepper and then the meat into the first two slots.
            var play = Go(ToFood, Do("press Interact", "press Interact", "wait 0.1"));
            var s = play.Scene;
            Assert.Same(s.Pepper, s.Slots[0].pickedObject);
            Assert.Same(s.Meat, s.Slots[1].pickedObject);

            Assert.Contains("[audio] Player plays Eat", play.Run("press Attack", "wait 0.1"));
            Assert.True(s.Pepper == null);
            Assert.Null(s.Slots[0].pickedObject);
            // The pepper's fire resistance disables the tank fire's collider.
            Assert.False(s.TankFire.GetComponent<Collider>().enabled);
            var bar = s.EffectBars.GetComponentInChildren<PlayerScripts.Effects.UI.EffectProgressBar>();
            Assert.Equal("Fire resistance", bar.GetComponentInChildren<UnityEngine.UI.Text>().text);
            var fill = bar.transform.Find("Fill").GetComponent<UnityEngine.UI.Image>();
            Assert.Equal(Assets.FireResistanceEffect.UIColor, fill.color);

            // Right-clicking the meat in the held inventory eats it, which grants unlimited
            // takedowns and adds a second bar.
            play.Run("hold Open inventory", "mouse 960 700", "click right", "release Open inventory", "wait 0.1");
            Assert.True(s.Meat == null);
            Assert.True(s.Takedown.UnlimitedTakedowns);
            Assert.Equal(2, s.EffectBars.transform.childCount);

            play.Run("wait 7.3");
            // After 7.3 s more the first bar's fill is expected at about 100 pixels wide.
            Assert.InRange(fill.rectTransform.rect.width, 95f, 105f);
        }

        [Fact]
        public void TheKnifeIsNotListedAndGivesOnlyABadHit()
        {
            // The knife leaves the crosshair off, and a hit with it only clangs.
            var play = Go(ToKnife, Do("press Interact"), Strafe(0.4f));
            Assert.False(play.Scene.Crosshair.crosshair.enabled);

            var hit = play.Run("press Attack", "wait 0.5");
            Assert.Contains("[audio] SteelVatTank plays MetalClang", hit);
            Assert.DoesNotContain("TankBreak", hit);
            Assert.True(TankWhole(play));
        }

        [Fact]
        public void ASecondHitOnABreakingTankDoesNothing()
        {
            var play = WithCrowbarAtTheTank();
            play.Run("press Attack", "wait 0.5");
            var count = Named("SteelVatTank_Chunk").Length;

            // A second Attack and a direct DestroyDestroyable call on the breaking tank produce no
            // audio and no more chunks.
            var again = play.Run("press Attack", "wait 0.5");
            play.Scene.Tank.DestroyDestroyable(Assets.Crowbar);
            Assert.DoesNotContain("[audio]", again + play.Run("wait 0.02"));
            Assert.Equal(count, Named("SteelVatTank_Chunk").Length);
        }

        [Fact]
        public void WithNoInfoAnyWeaponBreaksTheTankAndAMeshThatCannotBeCutSpawnsNothing()
        {
            var play = WithCrowbarAtTheTank();
            var s = play.Scene;
            var mesh = s.Tank.GetComponent<MeshFilter>().sharedMesh;
            // An empty mesh cannot be cut, so two attacks spawn no valve, play no break sound and
            // leave the tank whole.
            s.Tank.GetComponent<MeshFilter>().sharedMesh = new Mesh();
            var hits = play.Run("press Attack", "wait 0.5") + play.Run("press Attack", "wait 0.5");
            Assert.DoesNotContain("TankBreak", hits);
            Assert.Null(GameObject.Find("Valve(Clone)"));
            Assert.True(TankWhole(play));

            s.Tank.GetComponent<MeshFilter>().sharedMesh = mesh;
            // With the mesh restored and destroyableInfo cleared, the crowbar still breaks the
            // tank, and no exception is printed.
            Level.Set(s.Tank, "destroyableInfo", null);
            var broken = play.Run("wait 0.1", "press Attack", "wait 0.5");
            Assert.DoesNotContain("Exception", broken);
            Assert.False(TankWhole(play));
            Assert.NotNull(GameObject.Find("Valve(Clone)"));
        }

        [Fact]
        public void AttackDoesNothingWithAnEmptySlotWhileDraggingOrInTheInventory()
        {
            // SelectSlot2 picks the empty slot while the crowbar sits in the first, so Attack at
            // the tank prints nothing.
            var play = Go(ToCrowbar, Do("press Interact", "press SelectSlot2"), Strafe(0.6f));
            var s = play.Scene;
            Assert.Same(s.Crowbar, s.Slots[0].pickedObject);
            Assert.Empty(play.Run("press Attack", "wait 0.5"));

            // Holding the inventory blocks the attack even with the crowbar selected.
            play.Run("press SelectSlot1", "hold Open inventory", "press Attack", "wait 0.5", "release Open inventory");
            Assert.True(TankWhole(play));

            // Back to the crate to lift it, then to the tank with the crowbar in hand.
            play.Run(Strafe(0.8f, -1));
            play.Run("press Interact", "wait 0.1");
            Assert.True(s.DragController.IsAttached);
            // Dragging halves the speed, so 1.6 s covers the 2.4 units back to the tank, where
            // Attack again prints nothing.
            play.Run(Strafe(1.6f));
            Assert.Empty(play.Run("press Attack", "wait 0.5"));
            Assert.True(TankWhole(play));
        }

        [Fact]
        public void APrecomputedPartDataForTheSameMeshIsUsedInstead()
        {
            var play = WithCrowbarAtTheTank();
            var parts = ScriptableObject.CreateInstance<DestroyablePartData>();
            var mesh = parts.sourceMesh = play.Scene.Tank.GetComponent<MeshFilter>().sharedMesh;
            parts.chunks = new[]
            {
                new DestroyablePartData.ChunkData { mesh = mesh, localOffset = Vector3.up, isExterior = true },
                new DestroyablePartData.ChunkData { mesh = mesh, localOffset = Vector3.down }
            };
            // Two chunks built from the tank's own mesh, one marked exterior. The spawned chunk
            // names start with Chunk rather than the tank's name, and their material counts are
            // one and two.
            Level.Set(play.Scene.Tank, "_precomputedParts", parts);

            play.Run("press Attack", "wait 0.5");
            Assert.Empty(Named("SteelVatTank_Chunk"));
            var chunks = Named("Chunk");
            Assert.Equal(new[] { 1, 2 }, chunks.Select(c => c.GetComponent<MeshRenderer>().materials.Length).OrderBy(n => n));
            Assert.All(chunks, c => Assert.Equal(Level.ChunkLayer, c.layer));
        }

        [Fact]
        public void TheSameEffectEatenAgainRestartsItsTimeWithNoSecondBar()
        {
            var play = Go(ToFood, Do("press Interact", "press Attack", "wait 5"));
            var s = play.Scene;
            // After 5 s the fire resistance has about 10 s left, so it lasts about 15 s.
            var effect = s.Effects.GetActiveEffect(Assets.FireResistanceEffect.EffectId);
            Assert.InRange(effect.RemainingTime, 9.5f, 10.5f);

            // Eating the pepper again resets the same effect to its full time instead of adding a
            // bar.
            s.FoodEat.EatFood(Assets.Pepper);
            play.Run("wait 0.1");
            Assert.InRange(effect.RemainingTime, 14.5f, 15f);
            Assert.Equal(1, s.EffectBars.transform.childCount);
        }

        [Fact]
        public void WhenTheTimeRunsOutTheEffectIsRemovedAndItsBarGoes()
        {
            var play = Go(ToFood, Do("press Interact", "press Interact", "press Attack", "press SelectSlot2", "press Attack", "wait 0.1"));
            var s = play.Scene;
            Assert.True(s.Takedown.UnlimitedTakedowns);
            Assert.False(s.TankFire.GetComponent<Collider>().enabled);

            // 15 s later the fire resistance has ended, its collider is back and only the takedown
            // bar is left. 5.5 s after that the takedown effect is gone too.
            play.Run("wait 15");
            Assert.True(s.TankFire.GetComponent<Collider>().enabled);
            Assert.Equal(1, s.EffectBars.transform.childCount);

            play.Run("wait 5.5");
            Assert.False(s.Takedown.UnlimitedTakedowns);
            Assert.Null(s.Effects.GetActiveEffect(Assets.TakedownEffect.EffectId));
            Assert.Equal(0, s.EffectBars.transform.childCount);
        }
    }
}
