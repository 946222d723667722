/*
 * Drives one effect's bar in the UI. Initialize binds it to an ActiveEffectData and sets its
 * colour and name from the config. After that, each frame resizes the fill from the shared
 * progress value, and the bar destroys itself once progress reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PlayerScripts.Effects.UI
{
    [DisallowMultipleComponent]
    public class EffectProgressBar : MonoBehaviour
    {
        [Header("UI References")]
        [SerializeField]
        private Image backgroundImage;
        [SerializeField]
        private Image fillImage;
        [SerializeField]
        private Text effectNameText;

        private ActiveEffectData _effectData;

        public void Initialize(ActiveEffectData effectData)
        {
            _effectData = effectData;

            // Apply UI theme
            if (fillImage != null)
            {
                fillImage.color = effectData.EffectConfig.UIColor;
            }

            if (effectNameText != null)
            {
                effectNameText.text = effectData.EffectConfig.EffectName;
            }

            UpdateVisual();
        }

        private void Update()
        {
            // Until Initialize is called, the bar does nothing.
            if (_effectData == null)
            {
                return;
            }

            UpdateVisual();

            // Self-destruct when progress reaches zero
            if (_effectData.NormalizedProgress <= 0f)
            {
                Destroy(gameObject);
            }
        }

        private void UpdateVisual()
        {
            // Shrink fill from the right according to remaining duration
            if (fillImage != null)
            {
                // The right offset moves left by up to 200 units: progress 0.25 gives -(0.75 ×
                // 200) = -150, and progress 1 gives 0.
                fillImage.rectTransform.offsetMax = new Vector2(
                    -(1f - _effectData.NormalizedProgress) * 200f,
                    fillImage.rectTransform.offsetMax.y
                );
            }
        }
    }
}
