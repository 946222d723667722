/*
 * Switches both lights on or off together on each OnToggleFlashlight call and tells subscribers
 * the resulting state through OnFlashlightStateChanged.
 */
using System;
using UnityEngine;

namespace PlayerScripts.FlashlightAndSense
{
    public class FlashlightToggleController : MonoBehaviour
    {
        public Light spotlight;
        public Light thirdPersonLight;

        private bool turnedOff = false;

        public event Action<bool> OnFlashlightStateChanged;

        public void OnToggleFlashlight()
        {
            if (turnedOff)
            {
                spotlight.enabled = true;
                thirdPersonLight.enabled = true;

            }
            else
            {
                spotlight.enabled = false;
                thirdPersonLight.enabled = false;
            }
            turnedOff = !turnedOff;

            // turnedOff has already been flipped, so negating it sends true when the lights have
            // just been turned on.
            OnFlashlightStateChanged?.Invoke(!turnedOff);
        }
    }
}
