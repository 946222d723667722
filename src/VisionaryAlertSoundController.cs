/*
 * Plays the alert clip once when the executor's state machine enters its alert state from a
 * different state. Every other transition re-arms the clip. Leaving alert and entering it again
 * therefore plays the clip again. An alert-to-alert self-transition also falls to the re-arming
 * branch, but it does not play the clip.
 */
using UnityEngine;
using CommonAbstractions;
using EnemyScripts.Visionary.Actions;
using Stateless;

[DisallowMultipleComponent]
[RequireComponent(typeof(VisionaryActionExecutor))]
[RequireComponent(typeof(AudioSource))]
public class VisionaryAlertSoundController : MonoBehaviour, IStateChangeHandler<string, string>
{
    [Header("Sound Settings")]
    [Tooltip("Звук, проигрывающийся когда прозревающий обнаруживает игрока.")]
    public AudioClip alertSound;

    private VisionaryActionExecutor actionExecutor;
    private AudioSource audioSource;
    private bool hasPlayedSound = false;

    void Start()
    {
        actionExecutor = GetComponent<VisionaryActionExecutor>();
        if (actionExecutor == null)
        {
            Debug.LogWarning("VisionaryAlertSoundController: VisionaryActionExecutor component not found.", this);
        }
        else
        {
            actionExecutor.OnStateChanged.AddListener(HandleStateChange);
        }

        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            Debug.LogWarning("VisionaryAlertSoundController: AudioSource component not found.", this);
        }
    }

    void OnDestroy()
    {
        if (actionExecutor != null)
        {
            actionExecutor.OnStateChanged.RemoveListener(HandleStateChange);
        }
    }

    public void HandleStateChange(StateMachine<string, string>.Transition transition)
    {
        // A move from another state into alert plays the clip and sets the flag; a move out of
        // alert, or an alert self-transition, clears the flag instead.
        if (transition.Destination == VisionaryActionExecutor.AlertState && transition.Source != VisionaryActionExecutor.AlertState)
        {
            if (!hasPlayedSound && alertSound != null && audioSource != null)
            {
                audioSource.PlayOneShot(alertSound);
                hasPlayedSound = true;
            }
        }
        else
        {
            hasPlayedSound = false; // Позволяет воспроизвести звук при следующем столкновении
        }
    }
}
