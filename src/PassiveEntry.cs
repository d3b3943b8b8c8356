using System;

/// <summary>
/// A stat change with a fixed value, as held by items and skill tree nodes.
/// </summary>
[Serializable]
public class PassiveEntry
{
    public Stat stat;
    public StatModifierType statModifierType;
    public float value;
}
