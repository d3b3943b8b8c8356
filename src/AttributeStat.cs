/*
 * Holds one character attribute as a ScriptableObject stat: a base value with an optional cap,
 * plus a percent change to damage taken. A character sheet's override entry seeds both values
 * through InitializeCharacterStat. After that, AddStatData and ApplyStatModifier add to them, and
 * attribute changes go through the capped property setter. GetValueWithMultipliers scales the
 * value by the base class's percent modifier and multiplier, and the two text methods turn
 * modifiers and current totals into display strings.
 */
using System;

using UnityEngine;

[CreateAssetMenu(menuName = "Character/AttributeStat")]
public class AttributeStat : Stat
{
    [System.Serializable]
    public class AttributeStatOverrideEntry : BaseStatOverride
    {
        public AttributeStat overrideStat;
        public float attributeValue;
        public float percentDamageModifier;
    }

    [Header("AttributeStat")]
    [SerializeField]
    private float maxValueCap;
    
    [SerializeField, Space(10)]
    private float _attributeValue;
    public float attributeValue
    {
        // Reads never go below zero, but the stored field may stay negative, so later additions
        // start from the raw total.
        get { return Mathf.Max(0, _attributeValue); }
        set
        {
            if (maxValueCap != 0)
            {
                _attributeValue = Mathf.Min(value, maxValueCap);
            }
            else
            {
                _attributeValue = value;
            }
        }
    }

    [SerializeField]
    private float _percentDamageTaken;
    public int GetCalculated_DamageTaken(float value)
    {
        // Scales incoming damage by the stored percentage and rounds: 50 damage with 20 stored
        // gives 50 × 1.2 = 60, and -50 stored halves it to 25.
        return Mathf.RoundToInt( value * ( _percentDamageTaken / 100 + 1));
    }

    public override float GetValueWithMultipliers()
    {
        // Both modifiers are percentages applied in turn: value 10, PercentModifier 50 and
        // Multiplier 100 give 10 × 1.5 × 2 = 30, then the cap applies.
        float result = attributeValue * (PercentModifier / 100 + 1) * (Multiplier / 100 + 1);
        if (maxValueCap != 0)
        {
            result = Mathf.Min(result, maxValueCap);
        }

        return result;
    }

    public override void InitializeCharacterStat(BaseStatOverride statOverride)
    {
        base.InitializeCharacterStat(statOverride);
        // The override must be an AttributeStatOverrideEntry; for any other type the cast yields
        // null and the next line throws.
        AttributeStatOverrideEntry attributeStatOverrideEntry = statOverride as AttributeStatOverrideEntry;
        
        attributeValue = attributeStatOverrideEntry.attributeValue;
        _percentDamageTaken = attributeStatOverrideEntry.percentDamageModifier;
    }

    public override void AddStatData(Stat newStat)
    {
        base.AddStatData(newStat);
        AttributeStat s = newStat as AttributeStat;
        
        // Adding through the property reapplies the cap to the sum of the stored totals.
        attributeValue = _attributeValue + s._attributeValue;
        _percentDamageTaken += s._percentDamageTaken;
    }

    public override void ApplyStatModifier(StatModifierType modifierType, float value)
    {
        base.ApplyStatModifier(modifierType, value);
        switch (modifierType)
        {
            case StatModifierType.attributeValue:
                attributeValue = _attributeValue + value;
                break;
            case StatModifierType.percentDamageModifier:
                _percentDamageTaken += value;
                break;
            default:
                // Unmatched types in this list pass silently; any other unmatched type logs a
                // warning naming this stat.
                if (modifierType != StatModifierType.resourceCostAdditionModifier
                    && modifierType != StatModifierType.resourceCostPercentModifier
                    && modifierType != StatModifierType.multiplier
                    && modifierType != StatModifierType.percentModifier)
                {
                    Debug.LogFormat("WARNING: \"{0}\" is an unrecognized modifier type on {1} base stat", modifierType, name);
                }
                break;
        }
    }

    public override string GetStatModifierText(StatModifierType statType, float value, bool toolTipMode = false)
    {
        string statModifierText = base.GetStatModifierText(statType, value, toolTipMode);
        if (statModifierText != "") // return base stat result if unique to base class
        {
            return statModifierText;
        }

        string signString = "";
        string valueString = value.ToString();
        // A zero modifier produces no text; negative values carry their own minus sign from
        // ToString, so only positives get a "+".
        if (value == 0)
        {
            return "";
        }
        else if (value > 0)
        {
            signString = "+";
        }

        // Any other type falls through and returns the empty string left from the base call.
        switch (statType)
        {
            case StatModifierType.attributeValue:
                statModifierText = signString + valueString + " to " + displayName;
                break;
            case StatModifierType.percentDamageModifier:
                statModifierText = signString + valueString + "% " + displayName + " damage taken";
                break;
        }

        return statModifierText;
    }

    public override string GetCurrentDisplayStatText()
    {
        string result = displayName.ToUpper() + ": \n";
        string prefixResult = result;

        if (attributeValue != 0)
        {
            result += displayName + " max value: " + Mathf.Round(attributeValue) + "\n";
        }
        if (PercentModifier != 0)
        {
            result += displayName + " % increase: " + Mathf.Round(PercentModifier) + "%\n";
        }
        if (Multiplier != 0)
        {
            // Multiplier is stored as a percentage but shown as a factor, so 50 displays as 1.5x;
            // damage taken is shown as a total, so 20 displays as 120%.
            result += displayName + " multiplier: " + (Multiplier / 100 + 1) + "x\n";
        }
        if (_percentDamageTaken != 0)
        {
            result += displayName + " % damage taken: " + Mathf.Round(_percentDamageTaken + 100) + "%\n";
        }

        // No line was added under the header, so an all-zero stat shows nothing.
        if (result == prefixResult)
        {
            return "";
        }

        return result;
    }
}
