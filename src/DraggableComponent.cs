/// <summary>
/// Prop the player can carry in front of the camera. ObjectDragController moves it and switches
/// its rigidbody and collider; this keeps the drag state and hides the outline while held.
/// </summary>
public class DraggableComponent : InteractableComponent
{
    public override InteractableType type => InteractableType.Draggable;

    /// <summary>
    /// Whether the player is carrying it.
    /// </summary>
    public bool IsDragging { get; private set; }

    /// <summary>
    /// Called when the player picks it up. The outline goes off, because the checker stops
    /// reporting the held prop and would never switch it off.
    /// </summary>
    public void StartDragging()
    {
        IsDragging = true;
        InteractableDisappeared();
    }

    /// <summary>
    /// Called when the player puts it down; the checker highlights it again once it is in view.
    /// </summary>
    public void StopDragging()
    {
        IsDragging = false;
    }
}
