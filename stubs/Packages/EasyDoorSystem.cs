// Stand-in for the Easy Door System package: a door that opens by turning on its hinge.
using UnityEngine;

namespace EasyDoorSystem
{
    /// <summary>
    /// A door whose transform turns on its hinge (about its up axis) when it opens.
    /// </summary>
    public class EasyDoor : MonoBehaviour
    {
        private const float OpenAngle = 90f;

        private bool isOpen;

        /// <summary>
        /// Opens the door: turns it 90 degrees about its up axis and logs it. A door that is already
        /// open stays as it is.
        /// </summary>
        public void OpenDoor()
        {
            if (isOpen)
            {
                return;
            }

            isOpen = true;
            transform.Rotate(0f, OpenAngle, 0f);
            Debug.Log($"Door {name} opens");
        }
    }
}
