/*
 * Runtime record for one applied effect. It pairs the config asset and logic object with a
 * countdown that EffectsManager lowers each frame and EffectProgressBar reads as a fraction.
 */
using ScriptableObjects.Effects;

namespace PlayerScripts.Effects
{
    /// <summary>
    ///     Represents a currently active effect with runtime data.
    ///     Tracks remaining duration and state.
    /// </summary>
    public class ActiveEffectData
    {
        public ActiveEffectData(EffectScriptableObject config, IMouseEffect logic)
        {
            EffectConfig = config;
            EffectLogic = logic;
            TotalDuration = config.Duration;
            RemainingTime = TotalDuration;
        }

        public EffectScriptableObject EffectConfig { get; }

        public IMouseEffect EffectLogic { get; }

        public float RemainingTime { get; set; }

        public float TotalDuration { get; }

        public float NormalizedProgress
        {
            get
            {
                if (TotalDuration <= 0f)
                {
                    return 0f;
                }

                // Runs from 1 at apply down to 0, e.g. 2.5 of 10 seconds left gives 0.25. It is
                // not clamped, so it turns negative once RemainingTime drops below zero.
                return RemainingTime / TotalDuration;
            }
        }

        public string EffectId => EffectConfig.EffectId;
    }
}
