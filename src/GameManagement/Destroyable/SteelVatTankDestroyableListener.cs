/*
 * Destroys the assigned fire object when OnSteelVatTankDestroyed is called; with nothing assigned,
 * the call does nothing.
 */
using UnityEngine;

namespace GameManagement.Destroyable
{
    [DisallowMultipleComponent]
    public class SteelVatTankDestroyableListener : MonoBehaviour
    {
        public GameObject fireGameobject;

        public void OnSteelVatTankDestroyed()
        {
            if (fireGameobject != null)
            {
                Destroy(fireGameobject);
            }
        }
    }
}
