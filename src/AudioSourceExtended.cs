using System;
using AiSoundDetect;
using UnityEngine;

/// <summary>
/// Plays sounds through the AudioSource beside it. Hearing sounds are also announced to every
/// listener of OnHearingSoundPlayed, which is how enemies hear them.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioSourceExtended : MonoBehaviour
{
    /// <summary>
    /// Raised with the emitter and the sound each time a hearing sound is played.
    /// </summary>
    public static event Action<AudioSourceExtended, HearingSound> OnHearingSoundPlayed;

    private AudioSource audioSource;

    /// <summary>
    /// The AudioSource on this object, looked up once.
    /// </summary>
    public AudioSource AudioSource
    {
        get
        {
            if (audioSource == null)
            {
                audioSource = GetComponent<AudioSource>();
            }

            return audioSource;
        }
    }

    /// <summary>
    /// Plays the clip once over whatever is playing; a null clip plays nothing.
    /// </summary>
    public void PlayOneShot(AudioClip clip)
    {
        if (clip == null)
        {
            return;
        }

        AudioSource.PlayOneShot(clip);
    }

    /// <summary>
    /// Plays the sound's clip and announces the sound, even when it has no clip.
    /// </summary>
    public void PlayOneShot(HearingSound hearingSound)
    {
        if (hearingSound == null)
        {
            return;
        }

        PlayOneShot(hearingSound.clip);
        OnHearingSoundPlayed?.Invoke(this, hearingSound);
    }
}
