/// <summary>
/// Four kinds of interactable: draggable, pickup, TV and locker.
/// </summary>
public enum InteractableType
{
    Draggable,
    Pickup,
    Tv,
    Locker
}
