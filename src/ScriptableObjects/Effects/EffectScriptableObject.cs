/*
 * Editor-created asset holding the shared settings of a timed effect: name, duration in seconds,
 * UI bar colour and optional icon, all exposed read-only. Subclasses add behaviour; EffectId
 * returns the name unless overridden, so two effects with the same name share an id.
 */
using UnityEngine;

namespace ScriptableObjects.Effects
{
    [CreateAssetMenu(fileName = "NewEffect", menuName = "Effects/Effect")]
    public class EffectScriptableObject : ScriptableObject
    {
        [SerializeField]
        [Header("Effect Settings")]
        [Tooltip("Display name of the effect")]
        private string effectName;

        [SerializeField]
        [Tooltip("Duration of the effect in seconds")]
        private float duration = 30.0f;

        [SerializeField]
        [Tooltip("Color for the UI progress bar")]
        private Color uiColor = Color.white;

        [SerializeField]
        [Tooltip("Optional icon for the effect UI")]
        private Sprite icon;

        public string EffectName => effectName;
        public float Duration => duration;
        public Color UIColor => uiColor;
        public Sprite Icon => icon;

        /// <summary>
        /// Unique ID for the effect. Default is the effect name. Can be overridden for dynamic IDs.
        /// </summary>
        public virtual string EffectId => effectName;
    }
}
