/*
 * Grants fire resistance by disabling the collider of every scene object whose name contains
 * "fire" or "Fire" on Apply and re-enabling it on Remove; OnRefresh does nothing.
 */
using UnityEngine;
using PlayerScripts.Effects;

namespace ScriptableObjects.Effects
{
    [CreateAssetMenu(fileName = "FireResistanceEffect", menuName = "Effects/FireResistanceAbility")]
    public class FireResistanceAbilityEffect : EffectScriptableObject, IMouseEffect
    {
        public void Apply(PlayerController player)
        {
            SetColliderFlag(false);
        }

        public void Remove(PlayerController player)
        {
            SetColliderFlag(true);
        }

        public void OnRefresh()
        {
        }

        public void SetColliderFlag(bool active)
        {
            // FindObjectsOfType returns only active objects, so fire objects inactive at that
            // moment keep their collider state; only the first Collider on each matching object is
            // touched.
            var allObjects = GameObject.FindObjectsOfType<GameObject>();
            foreach (var obj in allObjects)
            {
                if (obj.name.Contains("fire") || obj.name.Contains("Fire"))
                {
                    Collider col = obj.GetComponent<Collider>();
                    if (col != null)
                    {
                        col.enabled = active;
                    }
                }
            }
        }
    }
}
