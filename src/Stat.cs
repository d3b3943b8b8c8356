/*
 * Abstract base for character stats, holding the shared percent modifier, multiplier and
 * resource-cost modifiers. Subclasses add fields and override the init, add, modify and text
 * methods, calling the base first so the shared values are updated too. Percent and multiplier
 * each scale a value as x/100+1, and the two factors are multiplied.
 */
using UnityEngine;

public abstract class Stat : StatBase
{
    [HideInInspector] public string id;
 
    [SerializeField] private float _resourceCostPercentModifier;
    private float resourceCostAdditionModifier;

    /// <summary>
    /// The setter clamps at -100, so the cost factor x/100+1 never drops below zero. Every write in
    /// this class, including sums, goes through it.
    /// </summary>
    public float ResourceCostPercentModifier {
        get { return _resourceCostPercentModifier; }
        private set { _resourceCostPercentModifier = Mathf.Max(-100, value); }
    }

    /// <summary>
    /// Adds the flat change before scaling. Example: base 10, addition 2, percent -50 gives
    /// (10+2)*0.5 = 6.
    /// </summary>
    public float GetResourceCostValueWithBase(float baseValue)
    {
        return (baseValue + resourceCostAdditionModifier) * (ResourceCostPercentModifier / 100 + 1f);
    }
    public string displayName = "MISSING";
    protected float PercentModifier { get; private set; }
    protected float Multiplier { get; private set; }

    /// <summary>
    /// Data for the shared values. Subclasses extend it and cast it back in
    /// InitializeCharacterStat.
    /// </summary>
    public class BaseStatOverride 
    {
        public float percentModifier;
        public float multiplier;

        public float resourceCostAdditionModifier;
        public float resourceCostPercentModifier;
    }

    public abstract float GetValueWithMultipliers();
    public abstract string GetCurrentDisplayStatText();
    /// <summary>
    /// Example: base 20, percent 50, multiplier 100 gives 20*1.5*2 = 60.
    /// </summary>
    public float GetValueWithMultipliersFromBaseValue(float baseValue)
    {
        return baseValue * ((PercentModifier / 100 + 1f) * (Multiplier / 100 + 1f));
    }

    /// <summary>
    /// Sums another stat's shared values into this one, leaving the other stat unchanged.
    /// </summary>
    public virtual void AddStatData(Stat newStat)
    {
        PercentModifier += newStat.PercentModifier;
        Multiplier += newStat.Multiplier;
        resourceCostAdditionModifier += newStat.resourceCostAdditionModifier;
        ResourceCostPercentModifier += newStat.ResourceCostPercentModifier;
    }

    /// <summary>
    /// Replaces the shared values rather than adding to them.
    /// </summary>
    public virtual void InitializeCharacterStat(BaseStatOverride statOverride)
    {
        PercentModifier = statOverride.percentModifier;
        Multiplier = statOverride.multiplier;
        resourceCostAdditionModifier = statOverride.resourceCostAdditionModifier;
        ResourceCostPercentModifier = statOverride.resourceCostPercentModifier;
    }

    /// <summary>
    /// Types not listed do nothing here and are left to subclasses.
    /// </summary>
    public virtual void ApplyStatModifier(StatModifierType modifierType, float value)
    {
        switch (modifierType)
        {
            case StatModifierType.percentModifier:
                PercentModifier += value;
                break;
            case StatModifierType.multiplier:
                Multiplier += value;
                break;
            case StatModifierType.resourceCostPercentModifier:
                ResourceCostPercentModifier += value;
                break;
            case StatModifierType.resourceCostAdditionModifier:
                resourceCostAdditionModifier += value;
                break;
            case StatModifierType.attributeValue:
                break;
        }
    }

    /// <summary>
    /// Returns an empty string for zero values and for types this switch does not cover. DamageStat
    /// relies on that empty result to know when to format its own text.
    /// </summary>
    public virtual string GetStatModifierText(StatModifierType statType, float value, bool toolTipMode = false)
    {
        string modifierText = "";
        string prefixText = "";
        string valueText = value.ToString();
        if (value == 0)
        {
            return "";
        }

        string statText; ;
        if (this.name == "Effect") { statText = "Skill " + this.name; }
        else { statText = this.name; }

        if (value > 0) { prefixText = "+"; }
        if (statType == StatModifierType.resistanceFlat) { prefixText = "-"; }


        switch (statType)
        {
            case StatModifierType.percentModifier:
                // Only damage stats get the word "damage". The Healing stat skips it in the
                // multiplier line.
                if(this is DamageStat)
                {
                    modifierText = prefixText + valueText + "% " + statText + " damage";
                }
                else
                {
                    modifierText = prefixText + valueText + "% " + statText;
                }
                break;
            case StatModifierType.multiplier:

                string damage = "";
                if (this is DamageStat && this.id != "Healing")
                {
                    damage = " damage";
                }
                if (toolTipMode)
                {
                    modifierText = prefixText + (value / 100) + "x " + statText + damage;
                }
                else
                {
                    modifierText = (1 + value / 100) + "x " + statText + damage;
                }
                break;
            case StatModifierType.resourceCostPercentModifier:
                modifierText = prefixText + valueText + "% to " + statText + " resource costs";
                break;
            case StatModifierType.resourceCostAdditionModifier:
                modifierText = prefixText + valueText + " to " + statText + " resource costs";
                break;
            case StatModifierType.attributeValue:
                break;
        }

        return modifierText; ;
    }
}
