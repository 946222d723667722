/// <summary>
/// Four pickup categories: weapon, food, tape and other.
/// </summary>
public enum PickupType
{
    Weapon,
    Food,
    Tape,
    Other
}
