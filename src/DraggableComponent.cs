/// <summary>
/// Prop the player can carry in front of the camera. ObjectDragController moves it and switches
/// its rigidbody and collider; this hides the outline while it is held.
/// </summary>
public class DraggableComponent : InteractableComponent
{
    public override InteractableType type => InteractableType.Draggable;

    /// <summary>
    /// Called when the player picks it up. The outline goes off, because the checker stops
    /// reporting the held prop and would never switch it off.
    /// </summary>
    public void StartDragging()
    {
        InteractableDisappeared();
    }

    /// <summary>
    /// Called when the player puts it down; nothing to undo: the checker highlights it again once
    /// it is in view.
    /// </summary>
    public void StopDragging()
    {
    }
}
