/// <summary>
/// The two outcomes a dialog can return, Ok or Cancel.
/// </summary>
public enum DialogResult
{
    Ok,
    Cancel
}
