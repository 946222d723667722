/// <summary>
/// Six triggers that move a rat between looking around, walking and fleeing.
/// </summary>
public enum RatTriggers
{
    StartLooksAround,
    FinishLooksAround,
    SelectedToGo,
    FinishWalk,
    PlayerFound,
    CalmDown
}
