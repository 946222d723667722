/*
 * Holds the crafting recipes, each pairing two pickup kinds with a result prefab;
 * Inventory.CombineItems matches the pair in either order and takes the first match.
 */
using System;
using System.Collections.Generic;

public class CraftRecipes : ScriptableSingleton<CraftRecipes>
{
    [Serializable]
    public struct CraftRecipe
    {
        [UnityEngine.SerializeField] public PickupInfo leftOperand;
        [UnityEngine.SerializeField] public PickupInfo rightOperand;
        [UnityEngine.SerializeField] public PickupComponent result;
    }

    [UnityEngine.SerializeField] public List<CraftRecipe> Recipes;
}
