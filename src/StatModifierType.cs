/// <summary>
/// Only the first kind is numbered, so each value is its position counted from 0: multiplier is 1,
/// healOnHit is 14 and resistanceFlat is 16, and reordering changes them.
/// </summary>
public enum StatModifierType
{
    percentModifier = 0,
    multiplier,
    resourceCostPercentModifier,
    resourceCostAdditionModifier,
    attributeValue,
    percentDamageModifier,
    minFlatDamageModifier,
    maxFlatDamageModifier,
    accuracyFlatModifier,
    accuracyPercentModifier,
    criticalChanceFlatModifier,
    criticalChancePercentModifier,
    criticalDamagePercentModifier,
    percentLeechOnHit,
    healOnHit,
    resistancePercent,
    resistanceFlat
}
