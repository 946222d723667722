/*
 * A property attribute carrying one flag, UseDefaultTagFieldDrawer, which is false by default.
 */
using UnityEngine;

namespace AiSoundDetect.Extra
{
    public class TagSelectorAttribute : PropertyAttribute
    {
        public bool UseDefaultTagFieldDrawer = false;
    }
}
