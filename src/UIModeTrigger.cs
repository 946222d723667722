/// <summary>
/// Two triggers, one to open and one to close the inventory UI mode.
/// </summary>
public enum UIModeTrigger
{
    InventoryOpen,
    InventoryClose
}
