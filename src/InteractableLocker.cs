/*
 * A locker the player can interact with until its LockerEventProvider reports it opened; this
 * component then removes itself, and the locker is no longer interactable.
 */
using GameManagement.Interactable.Locker;
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(LockerEventProvider))]
public class InteractableLocker : InteractableComponent
{
    [Header("Locker")]
    [SerializeField] public int lockValue = 1445;

    [Header("Audio")]
    [SerializeField] private AudioSource audioSource;

    public LockerEventProvider eventProvider;

    public override InteractableType type => InteractableType.Locker;

    public void Awake()
    {
        base.Awake();

        eventProvider = GetComponent<LockerEventProvider>();

        eventProvider.LockerOpened.AddListener(LockOpenedHandler);
    }

    public void OnDisable()
    {
        InteractableDisappeared();
    }

    /// <summary>
    /// Destroys only this component, not the locker object; OnDisable runs first and hides the
    /// outline.
    /// </summary>
    public void LockOpenedHandler(bool value)
    {
        Destroy(this);
    }
}
