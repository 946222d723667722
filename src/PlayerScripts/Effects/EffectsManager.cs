/*
 * Keeps the list of active player effects. It applies each one's logic to the player on arrival,
 * counts its duration down every frame and removes it when time runs out. The first instance to
 * wake becomes the static Instance, where EffectUIContainer finds it and listens to the applied
 * and removed events to draw bars. Effects are keyed by EffectId, so a second apply with the same
 * ID refreshes the existing entry instead of stacking a new one.
 */
using System;
using System.Collections.Generic;
using ScriptableObjects.Effects;
using UnityEngine;

namespace PlayerScripts.Effects
{
    [DisallowMultipleComponent]
    public class EffectsManager : MonoBehaviour
    {
        /// <summary>
        ///     Singleton instance for easy access from effect scripts.
        /// </summary>
        public static EffectsManager Instance { get; private set; }

        [Header("References")]
        [SerializeField]
        private PlayerController playerController;

        private readonly List<ActiveEffectData> _activeEffects = new();

        public event Action<ActiveEffectData> OnEffectApplied;

        public event Action<string> OnEffectRemoved;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                // Only the extra component is destroyed, not its GameObject, so the other
                // components on a duplicate object stay.
                Destroy(this);
                return;
            }

            Instance = this;

            if (playerController == null)
            {
                playerController = GetComponent<PlayerController>();
            }
        }

        private void Update()
        {
            UpdateEffectDurations();
        }

        /// <summary>
        ///     Applies an effect to the player.
        ///     If effect with same ID already active, refreshes duration.
        /// </summary>
        /// <param name="effectConfig">Effect configuration ScriptableObject</param>
        /// <param name="effectLogic">Effect implementation instance</param>
        public void ApplyEffect(EffectScriptableObject effectConfig, IMouseEffect effectLogic)
        {
            if (effectConfig == null || effectLogic == null)
            {
                Debug.LogWarning("[EffectsManager] Cannot apply null effect or config");
                return;
            }

            ActiveEffectData existingEffect = GetActiveEffect(effectConfig.EffectId);

            // On refresh the passed effectLogic is dropped and the existing one kept. Apply is not
            // called again and OnEffectApplied is not raised, so listeners keep the bar they
            // already have, which reads the reset time from the same object.
            if (existingEffect != null)
            {
                existingEffect.RemainingTime = existingEffect.TotalDuration;
                existingEffect.EffectLogic.OnRefresh();

                return;
            }

            ActiveEffectData newEffect = new(effectConfig, effectLogic);
            _activeEffects.Add(newEffect);
            newEffect.EffectLogic.Apply(playerController);
            OnEffectApplied?.Invoke(newEffect);
        }

        /// <summary>
        ///     Finds an active effect by its ID.
        /// </summary>
        public ActiveEffectData GetActiveEffect(string effectId)
        {
            return _activeEffects.Find(e => e.EffectId == effectId);
        }

        private void UpdateEffectDurations()
        {
            // Walks backwards so that RemoveAt on the current index does not shift entries that
            // are still to be visited.
            for (int i = _activeEffects.Count - 1; i >= 0; i--)
            {
                ActiveEffectData effect = _activeEffects[i];
                effect.RemainingTime -= Time.deltaTime;

                if (effect.RemainingTime <= 0f)
                {
                    RemoveEffectAt(i);
                }
            }
        }

        private void RemoveEffectAt(int index)
        {
            ActiveEffectData effect = _activeEffects[index];
            // The logic is removed from the player before the entry leaves the list, and the event
            // carries only the ID.
            effect.EffectLogic.Remove(playerController);
            _activeEffects.RemoveAt(index);
            OnEffectRemoved?.Invoke(effect.EffectId);
        }
    }
}
