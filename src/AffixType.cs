using System;

/// <summary>
/// A stat change of an affix; its value is the one rolled for the affix.
/// </summary>
[Serializable]
public class AffixType
{
    public Stat stat;
    public StatModifierType statModifierType;
}
