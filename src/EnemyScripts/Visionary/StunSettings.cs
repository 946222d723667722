/*
 * An asset-held table that maps each pickup weapon to how long it stuns a Visionary, reached
 * through the ScriptableSingleton instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EnemyScripts.Visionary
{
    [Serializable]
    public class WeaponStunMapping
    {
        public PickupInfo Weapon;
        [Min(0f)] public float StunDuration;
    }

    [CreateAssetMenu(fileName = "StunSettings", menuName = "Fetidity/Visionary/StunSettings")]
    public class StunSettings : ScriptableSingleton<StunSettings>
    {
        [SerializeField] private List<WeaponStunMapping> stunMappings = new List<WeaponStunMapping>();

        public float GetStunDuration(PickupInfo weapon)
        {
            if (weapon == null)
                return 0f;

            // A linear search by reference; if a weapon appears in more than one entry, the first
            // entry wins.
            foreach (WeaponStunMapping mapping in stunMappings)
            {
                if (mapping.Weapon == weapon)
                    return mapping.StunDuration;
            }

            // A weapon that is not listed, like a null weapon, gets 0, which CanStun reports as
            // unable to stun.
            return 0f;
        }

        public bool CanStun(PickupInfo weapon)
        {
            return GetStunDuration(weapon) > 0f;
        }
    }
}
