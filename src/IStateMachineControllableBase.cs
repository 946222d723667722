/// <summary>
/// A contract for giving the current state as a display string.
/// </summary>
public interface IStateMachineControllableBase
{
    string GetCurrentStateDisplay();
}
