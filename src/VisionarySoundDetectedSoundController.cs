using UnityEngine;

/// <summary>
/// Placeholder part of a visionary, with no behaviour; a takedown removes it with the rest.
/// </summary>
public class VisionarySoundDetectedSoundController : MonoBehaviour
{
}
