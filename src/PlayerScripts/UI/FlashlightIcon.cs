/*
 * Shows an on or off sprite for the flashlight by subscribing to FlashlightToggleController's
 * state event in Start and unsubscribing in OnDestroy. The sprite only changes on a toggle, so the
 * Image keeps its starting sprite until the first one.
 */
using PlayerScripts.FlashlightAndSense;
using UnityEngine;
using UnityEngine.UI;

namespace PlayerScripts.UI
{
    public class FlashlightIcon : MonoBehaviour
    {
        [SerializeField]
        public FlashlightToggleController FlashlightToggleController;
        [SerializeField]
        public Image Icon;
        [SerializeField]
        public Sprite OnSprite;
        [SerializeField]
        public Sprite OffSprite;

        public void Start()
        {
            FlashlightToggleController.OnFlashlightStateChanged += HandleStateChange;
        }

        public void OnDestroy()
        {
            // The null check covers a controller destroyed before this icon.
            if (FlashlightToggleController != null)
            {
                FlashlightToggleController.OnFlashlightStateChanged -= HandleStateChange;
            }
        }

        public void HandleStateChange(bool on)
        {
            if (on)
            {
                Icon.sprite = OnSprite;
            }
            else
            {
                Icon.sprite = OffSprite;
            }
        }
    }
}
