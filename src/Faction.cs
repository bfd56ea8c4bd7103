/// <summary>
/// The side a Destructor or a DestructibleModifierFaction is on. None lets damage through, and
/// equal other factions block it.
/// </summary>
public enum Faction
{
    None = 0,
    Player,
    Enemy
}
