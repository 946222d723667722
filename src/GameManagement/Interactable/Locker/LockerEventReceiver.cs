using UnityEngine;
using UnityEngine.Serialization;

namespace GameManagement.Interactable.Locker
{
    /// <summary>
    /// The opened argument is ignored; every invocation opens the door.
    /// </summary>
    public class LockerEventReceiver : MonoBehaviour
    {
        [SerializeField] private EasyDoorSystem.EasyDoor door;

        public void HandleLockerOpened(bool opened)
        {
            door.OpenDoor();
        }
    }
}
