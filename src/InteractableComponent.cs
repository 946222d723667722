/*
 * Base for objects the player can look at and use. It shows an outline while the object is in view
 * and hides it otherwise. For pickups, it also toggles one rendering layer bit when they enter or
 * leave the inventory.
 */
using System;
using UnityEngine;

public abstract class InteractableComponent : MonoBehaviour
{
    public abstract InteractableType type { get; }

    [field: SerializeField] protected MeshRenderer MeshRenderer { get; set; }

    protected Outline outline;

    /// <summary>
    /// The outline must be fetched before InteractableDisappeared runs, because that call starts
    /// every object with its outline hidden. Subclasses call this from their own Awake.
    /// </summary>
    public void Awake()
    {
        outline = GetComponent<Outline>();

        InteractableDisappeared();

        if (MeshRenderer == null)
        {
            MeshRenderer = GetComponent<MeshRenderer>();
        }
    }

    public virtual void InteractableInView()
    {
        outline.enabled = true;
    }

    public virtual void InteractableInInventory(bool inInventory)
    {
        // Only pickups may be stored or dropped; every other type throws.
        if (type != InteractableType.Pickup)
        {
            throw new NotImplementedException($"Нельзя вызывать метод получения/выбрасывания для предмета типа {type}");
        }

        if (MeshRenderer == null)
        {
            throw new ArgumentNullException(
                nameof(MeshRenderer),
                "Настройте meshRenderer свойство для того чтобы переопределять его rendering layer!"
            );
        }

        const uint PlayerPropLayerMask = (1 << 3);

        // Entering the inventory clears bit 3 and leaving sets it again: a mask of 9 becomes 1
        // when the item is stored and 9 again when it is dropped.
        MeshRenderer.renderingLayerMask = inInventory
            ? MeshRenderer.renderingLayerMask & ~PlayerPropLayerMask
            : MeshRenderer.renderingLayerMask | PlayerPropLayerMask;
    }

    public virtual void InteractableDisappeared()
    {
        outline.enabled = false;
    }
}
