/// <summary>
/// Four rat states, ranging from standing still to running from the player.
/// </summary>
public enum RatState
{
    Still,
    LooksAround,
    Going,
    RunningFromPlayer
}
