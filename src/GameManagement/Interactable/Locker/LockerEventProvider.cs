/*
 * Raises LockerOpened with true on the first frame openLocker is set. Because eventCalled is never
 * cleared, later changes never raise it again.
 */
using UnityEngine;
using UnityEngine.Events;

namespace GameManagement.Interactable.Locker
{
    public class LockerEventProvider : MonoBehaviour
    {
        public UnityEvent<bool> LockerOpened;
        [SerializeField] public bool openLocker = false;
        private bool eventCalled = false;

        void Update()
        {
            if (openLocker && !eventCalled) 
            {
                LockerOpened.Invoke(true);
                eventCalled = true;
            }
        }
    }
}
