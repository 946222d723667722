/*
 * Turns takedowns on while the effect lasts by setting UnlimitedTakedowns on the first
 * TakedownController found under the player, and off on removal; without that flag
 * CanStartTakedown always returns false. OnRefresh leaves the flag unchanged.
 */
using UnityEngine;
using PlayerScripts.Effects;

namespace ScriptableObjects.Effects
{
    [CreateAssetMenu(fileName = "TakedownAbilityEffect", menuName = "Effects/TakedownAbility")]
    public class TakedownAbilityEffect : EffectScriptableObject, IMouseEffect
    {
        public void Apply(PlayerController player)
        {
            // A player without a TakedownController is skipped silently.
            var takedownController = player.GetComponentInChildren<PlayerScripts.Takedown.TakedownController>();
            if (takedownController != null)
            {
                takedownController.UnlimitedTakedowns = true;
            }
        }

        public void Remove(PlayerController player)
        {
            var takedownController = player.GetComponentInChildren<PlayerScripts.Takedown.TakedownController>();
            if (takedownController != null)
            {
                takedownController.UnlimitedTakedowns = false;
            }
        }

        public void OnRefresh()
        {
        }
    }
}
