/// <summary>
/// A user's resources; each name is also the ID of the AttributeStat that holds its max.
/// </summary>
public enum ResourceType
{
    Life,
    Health,
    Mana,
    Stamina,
    Adrenaline,
    Armour,
    Block,
    StunAttribute,
    Reaction,
    Buff,
    Debuff,
    StatusEffect,
    NULL
}
