/*
 * A Stat that adds damage ranges, accuracy, critical values, on-hit healing and resistances to the
 * shared percent, multiplier and resource-cost values in Stat. Values arrive three ways:
 * InitializeCharacterStat copies an override entry, AddStatData sums another DamageStat, and
 * ApplyStatModifier adds one modifier. For a skill hit, CreateSkillDamageStatData builds a fresh
 * instance from the skill's base damage, the user's "All" stat and each tag's stat, and the
 * GetCalculated methods then read those totals. The text methods turn single modifiers, or the
 * current totals, into display strings.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Character/DamageStat")]
public class DamageStat : Stat
{
    /// <summary>
    /// Inspector entry that sets every damage field at once when a character stat is initialized.
    /// </summary>
    [System.Serializable]
    public class DamageStatOverrideEntry : BaseStatOverride
    {
        public DamageStat overrideStat;
        public int minFlatDamageModifier;
        public int maxFlatDamageModifier;
        [Space(5)]
        public int accuracyFlatModifier;
        public float accuracyPercentModifier;
        [Space(5)]
        public int criticalChanceFlatModifier;
        public float criticalChancePercentModifier;
        public float criticalDamagePercentModifier;
        [Space(5)]
        public float percentLeechOnHit;
        public int healOnHit;
        [Space(5)]
        public int resistanceFlat;
        public float resistancePercent;
    }

    [Header("DamageStat")]
    int _minFlatDamageModifier;
    int _MaxFlatDamageModifier;

    int _accuracyFlatModifier;
    float _accuracyPercentModifier;

    float _criticalChanceFlatModifier;
    float _criticalChancePercentModifier;
    float _criticalDamagePercentModifier;

    /// <summary>
    /// Scales the flat minimum by percent and multiplier, each as x/100+1, then rounds and clamps
    /// at zero. Example: min 10, PercentModifier 50, Multiplier 20 gives 10*1.5*1.2 = 18.
    /// </summary>
    public int GetCalculated_MinFlatDamage() { return Mathf.Max(0, Mathf.RoundToInt(_minFlatDamageModifier * (PercentModifier / 100 + 1f) * (Multiplier / 100 + 1f))); }
    public int GetCalculated_MaxFlatDamage() { return Mathf.Max(0, Mathf.RoundToInt(_MaxFlatDamageModifier * (PercentModifier / 100 + 1f) * (Multiplier / 100 + 1f))); }
    /// <summary>
    /// Accuracy uses only its own percent, not PercentModifier or Multiplier. Example: flat 80 with
    /// +25 gives round(100) = 100.
    /// </summary>
    public float GetCalculated_Accuracy() { return Mathf.Round(_accuracyFlatModifier * (_accuracyPercentModifier / 100 + 1f)); }
    /// <summary>
    /// Same shape for critical chance. Example: flat 5 with +40 gives round(7) = 7.
    /// </summary>
    public float GetCalculated_CriticalChance() { return Mathf.Round(_criticalChanceFlatModifier * (_criticalChancePercentModifier / 100 + 1f)); }
    /// <summary>
    /// For example, +40% critical damage returns 1.4, and +60% returns 1.6.
    /// </summary>
    public float GetCalculated_CriticalDamageMultiplier() { return (1 + _criticalDamagePercentModifier/100); }

    public int _healOnHit { get; private set; }
    public float _percentLeechOnHit { get; private set; }
    public int _resistanceFlat { get; private set; }
    public float _resistancePercent{ get;  private set;}

    /// <summary>
    /// Int Random.Range excludes its upper bound, hence the +1 so max can be rolled. The roll is
    /// scaled without rounding. Example: min 4, max 6, PercentModifier 50, Multiplier 0 gives 6,
    /// 7.5 or 9.
    /// </summary>
    public override float GetValueWithMultipliers()
    {
        return UnityEngine.Random.Range(_minFlatDamageModifier, _MaxFlatDamageModifier + 1)* ((PercentModifier / 100 + 1f) * (Multiplier / 100 + 1f));
    }
    /// <summary>
    /// The override must be a DamageStatOverrideEntry. The base call sets the shared Stat values
    /// before the damage fields are copied.
    /// </summary>
    public override void InitializeCharacterStat(BaseStatOverride statOverride)
    {
        base.InitializeCharacterStat(statOverride);

        DamageStatOverrideEntry overrideStat =  statOverride as DamageStatOverrideEntry;
        _minFlatDamageModifier = overrideStat.minFlatDamageModifier;
        _MaxFlatDamageModifier = overrideStat.maxFlatDamageModifier;
        _accuracyFlatModifier = overrideStat.accuracyFlatModifier;
        _accuracyPercentModifier = overrideStat.accuracyPercentModifier;
        _criticalChanceFlatModifier = overrideStat.criticalChanceFlatModifier;
        _criticalChancePercentModifier = overrideStat.criticalChancePercentModifier;
        _criticalDamagePercentModifier = overrideStat.criticalDamagePercentModifier;
        _percentLeechOnHit = overrideStat.percentLeechOnHit;
        _healOnHit = overrideStat.healOnHit;
        _resistancePercent = overrideStat.resistancePercent;
        _resistanceFlat = overrideStat.resistanceFlat;
    }
    /// <summary>
    /// The argument must be a DamageStat. The base sums the shared values, then every damage field
    /// is added.
    /// </summary>
    public override void AddStatData(Stat newStat)
    {
        base.AddStatData(newStat);
        DamageStat toAdd = newStat as DamageStat;
 
        _minFlatDamageModifier += toAdd._minFlatDamageModifier;
        _MaxFlatDamageModifier += toAdd._MaxFlatDamageModifier;
        _accuracyFlatModifier += toAdd._accuracyFlatModifier;
        _accuracyPercentModifier += toAdd._accuracyPercentModifier;
        _criticalChanceFlatModifier += toAdd._criticalChanceFlatModifier;
        _criticalChancePercentModifier += toAdd._criticalChancePercentModifier;
        _criticalDamagePercentModifier += toAdd._criticalDamagePercentModifier;
        _healOnHit += toAdd._healOnHit;
        _percentLeechOnHit += toAdd._percentLeechOnHit;
        _resistancePercent += toAdd._resistancePercent;
        _resistanceFlat += toAdd._resistanceFlat;

    }

    //This method is for adding damage data directly from the skill damage object for calculating damage
    public void AddSkillDamageData(Skill.SkillDamageData skillDamageData)
    {
        // Skill base accuracy goes into the percent field, while skill crit chance goes into the
        // flat field. Resistances are left untouched.
        _minFlatDamageModifier += skillDamageData.minBaseDamage;
        _MaxFlatDamageModifier += skillDamageData.maxBaseDamage;
        _accuracyPercentModifier += skillDamageData.baseSkillAccuracyPercent;
        _criticalChanceFlatModifier += skillDamageData.baseCritChance;
        _criticalDamagePercentModifier += skillDamageData.baseCritDamagePercent;
        _healOnHit += skillDamageData.baseHealOnHit;
        _percentLeechOnHit += skillDamageData.basePercentLeechOnHit;
    }
    /// <summary>
    /// The base handles percent, multiplier and resource-cost types. Here integer fields truncate
    /// the value, so 2.7 adds 2.
    /// </summary>
    public override void ApplyStatModifier(StatModifierType modifierType, float value)
    {
        base.ApplyStatModifier(modifierType, value);
        switch (modifierType)
        {
            case StatModifierType.minFlatDamageModifier:
                _minFlatDamageModifier += (int)value;
                break;
            case StatModifierType.maxFlatDamageModifier:
                _MaxFlatDamageModifier += (int)value;
                break;
            case StatModifierType.criticalChancePercentModifier:
                _criticalChancePercentModifier += value;
                break;
            case StatModifierType.criticalChanceFlatModifier:
                _criticalChanceFlatModifier += value;
                break;
            case StatModifierType.criticalDamagePercentModifier:
                _criticalDamagePercentModifier += value;
                break;
            case StatModifierType.accuracyPercentModifier:
                _accuracyPercentModifier += value;
                break;
            case StatModifierType.accuracyFlatModifier:
                _accuracyFlatModifier += (int)value;
                break;
            case StatModifierType.percentLeechOnHit:
                _percentLeechOnHit += value;
                break;
            case StatModifierType.healOnHit:
                _healOnHit += (int)value;
                break;
            case StatModifierType.resistancePercent:
                _resistancePercent += value;
                break;
            case StatModifierType.resistanceFlat:
                _resistanceFlat += (int)value;
                break;
            // Types handled by the base or meant for attribute stats are passed over quietly. Any
            // other type only logs a warning.
            default:
                if(modifierType != StatModifierType.attributeValue && modifierType != StatModifierType.resourceCostAdditionModifier && modifierType != StatModifierType.resourceCostPercentModifier && modifierType != StatModifierType.multiplier)
                {
                    Debug.LogFormat("WARNING: \"{0}\" is an unrecognized modifier type on {1} damage stat", modifierType.ToString(), this.name);
                }
                break;
        }
    }
    /// <summary>
    /// Returns the base text when the base produced any. Otherwise it formats a damage line, and a
    /// zero value gives an empty string.
    /// </summary>
    public override string GetStatModifierText(StatModifierType statType, float value, bool toolTipMode = false)
    {
        string baseText = base.GetStatModifierText(statType, value, toolTipMode);
        if (baseText != "")
        {
            return baseText;
        }

        string modifierText = "";
        string valueText = value.ToString();
        if(value == 0)
        {
            return "";
        }

        string statText; ;
        // An asset named Effect is labelled "Skill Effect".
        if(this.name == "Effect") { statText = "Skill " + this.name; }
        else { statText = this.name; }

        if(value > 0) { modifierText = "+"; }
        // Flat resistance always gets a minus sign, replacing the plus, so 5 shows as "-5 to X
        // damage taken".
        if (statType == StatModifierType.resistanceFlat) { modifierText = "-"; }
         

        switch (statType)
        {
            case StatModifierType.percentModifier:
                modifierText = modifierText + valueText + "% " + statText + " damage";
                break;
            case StatModifierType.multiplier:

                string damage = "";
                if(this.id != "Healing")
                {
                    damage = " damage";
                }
                if (toolTipMode)
                {
                    // Tooltip mode shows the change alone with its sign: value 50 gives "+0.5x".
                    // Otherwise the full factor is shown: "1.5x".
                    modifierText = modifierText + (value / 100) + "x " + statText + damage;
                }
                else
                {
                    modifierText = (1 + value / 100) + "x " + statText + damage;
                }
                break;
            case StatModifierType.resourceCostPercentModifier:
                modifierText = modifierText + valueText + "% to " + statText + " resource costs";
                break;
            case StatModifierType.resourceCostAdditionModifier:
                modifierText = modifierText + valueText + " to " + statText + " resource costs";
                break;
            case StatModifierType.minFlatDamageModifier:
                modifierText = modifierText + valueText + " to minimum " + statText + " damage";
                break;
            case StatModifierType.maxFlatDamageModifier:
                modifierText = modifierText + valueText + " to maximum " + statText + " damage";
                break;
            case StatModifierType.accuracyPercentModifier:
                modifierText = modifierText + valueText + "% accuracy to " + statText + " skills";
                break;
            case StatModifierType.accuracyFlatModifier:
                modifierText = modifierText + valueText + "accuracy to " + statText + " skills";
                break;
            case StatModifierType.criticalChancePercentModifier:
                modifierText = modifierText + valueText + "% critical chance to " + statText + " skills" ;
                break;
            case StatModifierType.criticalChanceFlatModifier:
                modifierText = modifierText + valueText + " critical chance to " + statText + " skills";
                break;
            case StatModifierType.criticalDamagePercentModifier:
                modifierText = modifierText + valueText + "% critical damage to " + statText + " skills";
                break;
            case StatModifierType.percentLeechOnHit:
                // Leech and heal-on-hit lines replace the sign prefix with their own wording.
                modifierText = "Heal " + valueText + "% of " + statText + " damage dealt on hit";
                break;
            case StatModifierType.healOnHit:
                modifierText = "Heal " + valueText + " life on hit";
                break;
            case StatModifierType.resistancePercent:
                modifierText = modifierText + valueText + "% to " + statText + " resistance"; 
                break;
            case StatModifierType.resistanceFlat:
                modifierText = modifierText + valueText + " to " + statText + " damage taken";
                break;
            default:
                Debug.LogError(statType + " not handled for stat modifier text");
                modifierText = "";
                break;
        }

        return modifierText;

    }



    /// <summary>
    /// Sums the skill's base data, the user's "All" stat, then the stat found under each tag's id.
    /// Null tags are logged and skipped. Tags with no DamageStat under their id are skipped
    /// silently.
    /// </summary>
    public static DamageStat CreateSkillDamageStatData(CharacterStatController userStatController, Skill skill)
    {
        // A new instance starts every field at zero, so the sums below become the totals.
        DamageStat newStat = ScriptableObject.CreateInstance<DamageStat>();

        newStat.AddSkillDamageData(skill.damageData);
        newStat.AddStatData(userStatController.GetCurrentStat("All") as DamageStat);

        foreach(Stat tag in skill.tags)
        {
            if(tag == null) { Debug.Log("ERROR: null skill tag"); continue; }
            DamageStat tagStat = userStatController.GetCurrentStat(tag.id) as DamageStat;
            if(tagStat == null)
            {
                continue;
            }
            newStat.AddStatData(tagStat);
        }

        return newStat;
    }
    /// <summary>
    /// Combines the user's "All" stat and the given stat in a new instance, leaving both inputs
    /// unchanged.
    /// </summary>
    public static DamageStat CreateAndCalculateSecondaryDamageData(CharacterStatController userStatController, DamageStat damageStat)
    {
        DamageStat newStat = ScriptableObject.CreateInstance<DamageStat>();
        newStat.AddStatData(userStatController.GetCurrentStat("All") as DamageStat);
        newStat.AddStatData(damageStat);
        return newStat;
    }
    /// <summary>
    /// Lists each non-zero total under an upper-case header line.
    /// </summary>
    public override string GetCurrentDisplayStatText()
    {
        string displayText = displayName.ToUpper() + ": \n";
        string defaultText = displayText;

        if (PercentModifier != 0)
        {
            displayText += displayName + " damage increase: " + Mathf.Round(PercentModifier) + "%" + "\n";
        }
        if(Multiplier != 0)
        {
            // Multiplier is stored as a percent, so it is shown as the (Multiplier/100+1) used in
            // the damage math.
            displayText += displayName + " damage multiplier: " + (Multiplier/100+1) + "x" +"\n";
        }
        // The range line is shown when either bound is non-zero.
        if (_minFlatDamageModifier != 0 || _MaxFlatDamageModifier != 0)
        {
            displayText += String.Format("{0} damage addition: {1} - {2} \n", displayName, _minFlatDamageModifier, _MaxFlatDamageModifier);
        }
        if(_accuracyFlatModifier != 0)
        {
            // Flat accuracy is printed as its raw number followed by a percent sign.
            displayText += displayName + " accuracy: " + _accuracyFlatModifier + "%" + "\n";
        }
        if(_accuracyPercentModifier != 0)
        {
            displayText += displayName + " accuracy increase: " + Mathf.Round(_accuracyPercentModifier) + "%" + "\n";
        }
        if(_criticalChanceFlatModifier != 0)
        {
            displayText += displayName + " base critical chance: " + Mathf.Round(_criticalChanceFlatModifier) + "%" + "\n";
        }
        if(_criticalChancePercentModifier != 0)
        {
            displayText += displayName + " critical chance increase: " + Mathf.Round(_criticalChancePercentModifier) + "%" + "\n";
        }
        if (_criticalDamagePercentModifier != 0)
        {
            // Shown as a factor: a total of 40 becomes "1.4x".
            displayText += displayName + " critical damage multiplier: " + GetCalculated_CriticalDamageMultiplier() + "x" + "\n";
        }
        if(_healOnHit != 0)
        {
            displayText += displayName + " heal on hit: " + _healOnHit + "\n";
        }
        if(_percentLeechOnHit != 0)
        {
            displayText += displayName + " damage gained as life: " + Mathf.Round(_percentLeechOnHit) + "%" + "\n";
        }
        if(_resistancePercent != 0)
        {
            displayText += displayName + " resistance: " + Mathf.Round(_resistancePercent) + "%" + "\n";
        }
        if(_resistanceFlat != 0)
        {
            displayText += displayName + " damage resistance flat: " + Mathf.Round(_resistanceFlat) + "\n";
        }

        

        // If nothing was appended, only the header remains, and an empty string is returned so
        // empty stats show nothing.
        if(displayText == defaultText)
        {
            return "";
        }
        return displayText;

    }

}
