/*
 * Plays the eating sound for any food, null included, and applies the food's effect only when it
 * is an IMouseEffect and an EffectsManager instance exists.
 */
using PlayerScripts.Effects;
using UnityEngine;

public class FoodEatController : MonoBehaviour
{
    [SerializeField] private AudioSourceExtended audioSourceExtended;
    public AudioClip clip; 

    public void EatFood(PickupInfo food)
    {
        audioSourceExtended.PlayOneShot(clip);
        
        if (food?.EffectToApply is IMouseEffect effect)
        {
            EffectsManager.Instance?.ApplyEffect(food.EffectToApply, effect);
        }
    }
}
