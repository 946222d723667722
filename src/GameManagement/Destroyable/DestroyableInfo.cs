using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameManagement.Destroyable
{
    /// <summary>
    /// One weapon that breaks the object, with the sound of the break.
    /// </summary>
    [Serializable]
    public class DestroyableWeapon
    {
        public PickupInfo Weapon;
        public AudioClip DestroySound;
    }

    /// <summary>
    /// Which weapons break a destroyable; any other weapon only gives a bad hit.
    /// </summary>
    [CreateAssetMenu(fileName = "DestroyableInfo", menuName = "Fetidity/DestroyableInfo")]
    public class DestroyableInfo : ScriptableObject
    {
        public List<DestroyableWeapon> canBeDestroyedWith = new List<DestroyableWeapon>();
    }
}
