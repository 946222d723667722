// Stand-in for the Linework Lite outline package: the settings asset that lists the outlines, which
// src/ loads from Resources. It draws nothing.
using System.Collections.Generic;
using UnityEngine;

namespace LineworkLite.FreeOutline
{
    /// <summary>
    /// The Free Outline settings asset: the outlines it draws.
    /// </summary>
    public class FreeOutlineSettings : ScriptableObject
    {
        /// <summary>
        /// The outlines, of the global Outline type that OutlineFadeController names.
        /// </summary>
        public List<global::Outline> outlines = new List<global::Outline>();
    }
}
