using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Watches the rat's trigger collider for the Player-tagged collider. IsPlayerInside is updated
/// before each event, so guards that read it during a listener already see the new value.
/// </summary>
[DisallowMultipleComponent]
public class RatPlayerDetector : MonoBehaviour
{
    private const string PlayerTag = "Player";

    /// <summary>
    /// Raised with the player's object when it enters the trigger.
    /// </summary>
    public UnityEvent<GameObject> onPlayerEntered = new UnityEvent<GameObject>();

    /// <summary>
    /// Raised when the player leaves the trigger.
    /// </summary>
    public UnityEvent onPlayerExited = new UnityEvent();

    /// <summary>
    /// Whether the player is inside the trigger.
    /// </summary>
    public bool IsPlayerInside { get; private set; }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag(PlayerTag))
        {
            return;
        }

        IsPlayerInside = true;
        onPlayerEntered.Invoke(other.gameObject);
    }

    private void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag(PlayerTag))
        {
            return;
        }

        IsPlayerInside = false;
        onPlayerExited.Invoke();
    }
}
