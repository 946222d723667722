/*
 * An attribute with no members, used to tag AIHearing's state fields.
 */
using UnityEngine;

namespace AiSoundDetect.Extra
{
    public class ReadOnlyInspectorAttribute : PropertyAttribute { }
}
