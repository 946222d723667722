/*
 * Works out each frame what the held weapon can act on, and applies a hit when the attack input
 * fires. GetCurrentItemUseable returns the usable item in the active slot, but only while nothing
 * is being dragged and the inventory UI is closed. Update then casts a short ray from the camera
 * through FindTargetsInReach and sets the view flags and the stun duration. OnAttack passes this
 * controller and the slot to the item's Use. CommonHit applies a hit with a given weapon by
 * running the same ray again, breaking or bad-hitting a destroyable and stunning a stun
 * controller.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using EnemyScripts.Visionary.Stun;
using GameManagement.Destroyable;
using UnityEngine;
using UnityEngine.InputSystem;

[DisallowMultipleComponent]
[RequireComponent(typeof(ObjectDragController))]
[RequireComponent(typeof(ActiveSlotController))]
public class ItemUseController : MonoBehaviour
{
    /// <summary>
    /// Reach of the interaction ray in world units; FindTargetsInReach builds its ray length from
    /// this.
    /// </summary>
    private const float interactionDistance = 1.5f;
    
    public LayerMask rayCastLayerMask;

    [SerializeField]
    public Camera playerCamera;

    [NotNull]
    public PlayerUIInventory uiInventory;

    [NotNull]
    public Inventory inventory;
    
    public AudioClip stunHitSound;

    private ObjectDragController dragController;
    private ActiveSlotController activeSlotController;
    private AudioSourceExtended audioSourceExtended;

    /// <summary>
    /// Recomputed in Update every frame; true only when a weapon is held and the target under the
    /// ray accepts that weapon.
    /// </summary>
    public bool IsDestroyableInView { get; private set; }
    public bool IsStunnableVisionaryInView { get; private set; }
    public float CurrentStunDuration { get; private set; }


    private void Awake()
    {
        dragController = GetComponent<ObjectDragController>();
        activeSlotController = GetComponent<ActiveSlotController>();
        audioSourceExtended = GetComponentInParent<AudioSourceExtended>();
    }

    public void Update()
    {
        // The stun values are reset first so they stay false and 0 on every path that finds no
        // stunnable target; IsDestroyableInView is instead set on each branch below.
        IsStunnableVisionaryInView = false;
        CurrentStunDuration = 0f;
        var (itemUseable, currentSlot) = GetCurrentItemUseable();
        if (itemUseable != null)
        {
            // An empty slot or missing info makes this null, which compares unequal to Weapon and
            // leads to the else branch.
            var pickupInfo = currentSlot?.pickedObject?.pickupInfo;
            if (pickupInfo?.PickupType == PickupType.Weapon)
            {
                var (possibleDestroyable, stunController) = FindTargetsInReach();
                
                // A destroyable counts only if this exact weapon is in its list; any other weapon
                // would merely give a bad hit. With no info or no list any weapon breaks it.
                var info = possibleDestroyable?.DestroyableInfo;
                if (possibleDestroyable != null && (info == null || info.canBeDestroyedWith == null || info.canBeDestroyedWith.Any(x => x.Weapon == pickupInfo)))
                {
                    IsDestroyableInView = true;
                }
                else
                {
                    IsDestroyableInView = false;
                }

                // The player position is passed in, so whether a stun is possible can depend on
                // where the player stands as well as on the weapon.
                if (stunController != null && stunController.CanBeStunned(pickupInfo, transform.position))
                {
                    IsStunnableVisionaryInView = true;
                    CurrentStunDuration = stunController.GetStunDuration(pickupInfo);
                }
            }
            else
            {
                IsDestroyableInView = false;
            }
        }
        else
        {
            IsDestroyableInView = false;
        }
        
    }

    public void OnAttack(InputValue value)
    {
        var (itemUseable, currentSlot) = GetCurrentItemUseable();
        if (itemUseable != null)
        {
            // The item receives this controller and its slot, which gives it access to CommonHit
            // and the state exposed here.
            itemUseable.Use(this, currentSlot);
        }
    }

    public void CommonHit(PickupInfo weapon)
    {
        // The ray is cast again at hit time instead of reusing Update's result, so the target
        // matches the camera at the moment of the hit.
        var (possibleDestroyable, stunController) = FindTargetsInReach();
        
        if (possibleDestroyable != null)
        {
            // With no info or no weapon list any weapon breaks it, as DestroyDestroyable allows.
            var info = possibleDestroyable.DestroyableInfo;
            if (info == null || info.canBeDestroyedWith == null || info.canBeDestroyedWith.Any(x => x.Weapon == weapon))
            {
                possibleDestroyable.DestroyDestroyable(weapon);
            }
            else
            {
                possibleDestroyable.ExecuteBadHit();
            }
        }

        // A destroyable and a stun controller found by the same ray are both handled in one call;
        // the sound plays only when TryStun reports success.
        if (stunController != null && stunController.TryStun(weapon, transform.position))
        {
            if (stunHitSound != null && audioSourceExtended != null)
            {
                audioSourceExtended.PlayOneShot(stunHitSound);
            }
        }
    }
        

    private (IDestroyable, VisionaryStunController) FindTargetsInReach()
    {
        var start     = playerCamera.transform.position;

        // desired minus start is forward times interactionDistance, so with the unit-length
        // transform forward, rayLength is 1.5.
        var desired   = start + playerCamera.transform.forward * interactionDistance;
        var direction = desired - start;
        var rayLength = direction.magnitude;
        
        // Trigger colliders are ignored, and only layers in rayCastLayerMask can be hit.
        if (Physics.Raycast(
                start,
                direction,
                out var hit,
                rayLength,
                rayCastLayerMask.value,
                QueryTriggerInteraction.Ignore
            )) 
        {
            var destroyable = hit.transform.gameObject.GetComponent<IDestroyable>();
            var stunController = hit.transform.gameObject.GetComponent<VisionaryStunController>();
            // The stun controller may sit on a parent of the collider that was hit, so a hit on a
            // child collider still finds it; the destroyable must be on the hit object itself.
            if (stunController==null)
            {
                stunController = hit.transform.gameObject.GetComponentInParent<VisionaryStunController>();
            }
            
            return (destroyable, stunController);
        }
        return (null, null);
    }

    private (ItemUseable, PlayerUISlot) GetCurrentItemUseable()
    {
        // Returns no item while an object is dragged or the inventory is open, so Update reports
        // no targets and OnAttack does nothing.
        if (!dragController.IsAttached && !uiInventory.IsInInventory)
        {
            var activeSlot = activeSlotController.GetActiveSlot();
            if (activeSlot != null && !activeSlot.slot.IsEmpty)
            {
                // The ItemUseable must be on the picked object itself; a component on a child is
                // not found.
                var itemUseable = activeSlot.slot.pickedObject.GetComponent<ItemUseable>();
                if (itemUseable != null)
                {
                    return (itemUseable, activeSlot.slot);
                }
            }
        }
        return (null, null);
    }
}
