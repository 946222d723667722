/*
 * Keeps one progress bar per active effect under this transform, spawning bars on the
 * EffectsManager's applied event and destroying them on its removed event. Bars are tracked by
 * effect ID so that one bar exists per effect. After each change, the LayoutElement's preferred
 * height is set so that a parent layout can size the stack.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PlayerScripts.Effects.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(LayoutElement))]
    public class EffectUIContainer : MonoBehaviour
    {
        [Header("Prefab")]
        [SerializeField]
        private GameObject progressBarPrefab;

        [Header("Container Settings")]
        [SerializeField]
        private float barHeight = 30f;
        [SerializeField]
        private float barSpacing = 5f;

        private EffectsManager _effectsManager;
        private LayoutElement _layoutElement;

        private readonly Dictionary<string, EffectProgressBar> _activeBars = new();

        private void Awake()
        {
            _layoutElement = GetComponent<LayoutElement>();
        }

        private void Start()
        {
            // Read in Start rather than Awake so that, for objects loaded together,
            // EffectsManager's Awake has already set Instance; only events raised after
            // subscribing produce bars.
            _effectsManager = EffectsManager.Instance;

            if (_effectsManager == null)
            {
                Debug.LogWarning("[EffectUIContainer] EffectsManager instance not found");

                return;
            }

            _effectsManager.OnEffectApplied += HandleEffectApplied;
            _effectsManager.OnEffectRemoved += HandleEffectRemoved;
        }

        private void OnDestroy()
        {
            if (_effectsManager != null)
            {
                _effectsManager.OnEffectApplied -= HandleEffectApplied;
                _effectsManager.OnEffectRemoved -= HandleEffectRemoved;
            }
        }

        private void HandleEffectApplied(ActiveEffectData effectData)
        {
            if (_activeBars.ContainsKey(effectData.EffectId))
            {
                return;
            }

            SpawnProgressBar(effectData);
            UpdatePreferredHeight();
        }

        private void HandleEffectRemoved(string effectId)
        {
            if (!_activeBars.TryGetValue(effectId, out EffectProgressBar progressBar))
            {
                return;
            }

            _activeBars.Remove(effectId);

            // The bar may already have destroyed itself when its progress hit zero. The null check
            // covers that case, while the dictionary entry is still dropped.
            if (progressBar != null)
            {
                Destroy(progressBar.gameObject);
            }

            UpdatePreferredHeight();
        }

        private void SpawnProgressBar(ActiveEffectData effectData)
        {
            GameObject barInstance = Instantiate(progressBarPrefab, transform);
            EffectProgressBar progressBar = barInstance.GetComponent<EffectProgressBar>();

            // A prefab without EffectProgressBar yields no bar and no dictionary entry, so the
            // height stays unchanged.
            if (progressBar == null)
            {
                Debug.LogError("[EffectUIContainer] ProgressBar prefab missing EffectProgressBar component");
                Destroy(barInstance);

                return;
            }

            progressBar.Initialize(effectData);
            _activeBars[effectData.EffectId] = progressBar;
        }

        private void UpdatePreferredHeight()
        {
            int barCount = _activeBars.Count;

            if (barCount == 0)
            {
                _layoutElement.preferredHeight = 0f;

                return;
            }

            // Bars plus the gaps between them: 3 bars at height 30 with spacing 5 give 3×30 + 2×5
            // = 100.
            _layoutElement.preferredHeight = (barCount * barHeight) + ((barCount - 1) * barSpacing);
        }
    }
}
