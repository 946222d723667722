using UnityEngine;

namespace Host
{
    /// <summary>
    /// The items' assets: the PickupInfo of each item in front of the start, the tape's cassette,
    /// the CraftRecipes asset with its crafted item's prefab, and the sounds of eating and of the
    /// trigger volume.
    /// </summary>
    public static partial class Assets
    {
        /// <summary>The weapon on the floor.</summary>
        public static readonly PickupInfo PipeInfo = Make.PickupInfo("Труба", PickupType.Weapon);

        /// <summary>The rag that the recipe combines with the stick.</summary>
        public static readonly PickupInfo RagInfo = Make.PickupInfo("Тряпка", PickupType.Other);

        /// <summary>The stick that the recipe combines with the rag.</summary>
        public static readonly PickupInfo StickInfo = Make.PickupInfo("Палка", PickupType.Other);

        /// <summary>What the recipe makes of the rag and the stick.</summary>
        public static readonly PickupInfo TorchInfo = Make.PickupInfo("Факел", PickupType.Other);

        /// <summary>The food on the floor (its effect, if any, is set by the usables' builder).</summary>
        public static readonly PickupInfo CannedFoodInfo = Make.PickupInfo("Консервы", PickupType.Food);

        /// <summary>The recording on the tape in front of the start: two seconds.</summary>
        public static readonly AudioClip TapeRecording = Art.Clip("TapeRecording", 2f);

        /// <summary>What the recording on the tape says.</summary>
        public const string TapeSubtitle = "Не оставайся в коридоре после отбоя.";

        /// <summary>The cassette of the tape in front of the start.</summary>
        public static readonly CassetteInfo TapeCassette = MakeCassette("TapeCassette", TapeRecording, TapeSubtitle);

        /// <summary>The tape in front of the start.</summary>
        public static readonly PickupInfo TapeInfo = Make.PickupInfo("Кассета", PickupType.Tape, cassette: TapeCassette);

        /// <summary>The crafted torch: the prefab that the recipe's result copies.</summary>
        public static readonly PickupComponent TorchPrefab = Level.PrefabAsset(() => Level.Pickup("Torch", TorchInfo, new Vector3(0f, -100f, 0f)));

        /// <summary>The recipes, loaded through ScriptableSingleton: rag with stick makes the torch.</summary>
        public static readonly CraftRecipes Recipes = MakeRecipes();

        /// <summary>Eating a food.</summary>
        public static readonly AudioClip EatClip = Art.Clip("Eat", 1f);

        /// <summary>What the trigger volume plays.</summary>
        public static readonly AudioClip ContextVolumeClip = Art.Clip("Whisper", 2f);

        private static CraftRecipes MakeRecipes()
        {
            var recipes = ScriptableObject.CreateInstance<CraftRecipes>();
            recipes.name = "CraftRecipes";
            recipes.Recipes.Add(new CraftRecipes.CraftRecipe { leftOperand = RagInfo, rightOperand = StickInfo, result = TorchPrefab });
            return recipes;
        }
    }
}
