/// <summary>
/// Six states for the Visionary enemy, ranging from sleep to FinishedByPlayer.
/// </summary>
public enum VisionaryState
{
    ActiveStanding,
    Sleep,
    Walk,
    AggressiveStanding,
    Chase,
    FinishedByPlayer
}
