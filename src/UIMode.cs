/// <summary>
/// Two UI modes: the plain screen or the inventory.
/// </summary>
public enum UIMode
{
    Screen,
    Inventory
}
