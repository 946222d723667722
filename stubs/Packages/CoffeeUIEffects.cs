// Stand-in for the Coffee UIEffects package: the UI effect component with the shadow colour that
// src/ sets. It draws nothing.
using UnityEngine;

namespace Coffee.UIEffects
{
    /// <summary>
    /// Adds a visual effect, such as a coloured shadow, to a UI graphic while enabled.
    /// </summary>
    public class UIEffect : MonoBehaviour
    {
        /// <summary>
        /// The colour of the effect's shadow.
        /// </summary>
        public Color shadowColor;
    }
}
