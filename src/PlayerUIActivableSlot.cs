using UnityEngine;

/// <summary>
/// Marks a first-row slot as the one in hand. The active slot shows its activeFrame, or, when no
/// frame is set, is drawn at activeScale times its size.
/// </summary>
[DisallowMultipleComponent]
public class PlayerUIActivableSlot : MonoBehaviour
{
    /// <summary>
    /// The slot whose item goes to the hand; taken from this object when unset.
    /// </summary>
    public PlayerUISlot slot;

    /// <summary>
    /// Whether this slot is the active one; the value set in the scene is shown on Awake.
    /// </summary>
    public bool isSlotActive;

    [SerializeField] private GameObject activeFrame;
    [SerializeField] private float activeScale = 1.2f;

    private Vector3 inactiveScale = Vector3.one;

    private void Awake()
    {
        if (slot == null)
        {
            slot = GetComponent<PlayerUISlot>();
        }

        inactiveScale = transform.localScale;
        SetSlotActive(isSlotActive);
    }

    /// <summary>
    /// Makes this slot the active one or not, and shows it.
    /// </summary>
    public void SetSlotActive(bool isActive)
    {
        isSlotActive = isActive;

        if (activeFrame != null)
        {
            activeFrame.SetActive(isActive);
        }
        else
        {
            transform.localScale = isActive ? inactiveScale * activeScale : inactiveScale;
        }
    }
}
