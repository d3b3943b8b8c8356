/*
 * Describes an item affix as an asset: a set of stat modifier entries plus skills, all driven by
 * one rolled value. The same value goes to every entry when building text and when applying or
 * removing the affix. For that reason, RemoveAffix must get the value that ApplyAffix used.
 * OnEnable maps each rarity to its roll range array.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName ="Items/Affix")]
public class Affix : StatBase
{

    [Header("Stat Change Data")]
    public AffixType[] affixEntries;
    public Skill[] aquireSkills;
    public enum AffixGroup { A = 0, B, C, D, E , NUM_AFFIXGROUP }
    public AffixGroup group;

    [Header("Roll Ranges for each rarity")]
    public int[] range0 = new int[2];
    public int[] range1 = new int[2];
    public int[] range2 = new int[2];
    public int[] range3 = new int[2];
    public int[] range4 = new int[2];


    /// <summary>
    /// Rebuilt in OnEnable and keyed by the integer value of ItemGenerator.Rarity, so lookups must
    /// cast the rarity to int.
    /// </summary>
    public IDictionary<int, int[]> rollRanges;
  

    /// <summary>
    /// Builds one line per affix entry, separated by newlines. An empty entry list gives an empty
    /// string.
    /// </summary>
    public string GetTextLine(float value)
    {
        string text = "";

        foreach(AffixType affix in affixEntries)
        {
            if(text != "")
            {
                text += "\n";
            }
         
            text += affix.stat.GetStatModifierText(affix.statModifierType, value);
        }

        return text;
    }
    public string GetSkillTextLine()
    {
        string text = "";

        foreach (Skill skill in aquireSkills)
        {
            if (text != "")
            {
                text += "\n";
            }

            text += "Aquire " + skill.skillID + " skill";
        }

        return text;
    }

    /// <summary>
    /// Adds the skills first, then applies each entry as a passive with the same value. RemoveAffix
    /// undoes both steps with the matching calls.
    /// </summary>
    public void ApplyAffix(UserController userController, float value)
    {
        foreach(Skill skill in aquireSkills)
        {
            userController.skillManager.AddSkill(skill);
        }

        foreach (AffixType affix in affixEntries)
        {
            userController.characterStatController.ApplyPassive(affix.stat, affix.statModifierType, value);
        }

    }
    public void RemoveAffix(UserController userController, float value)
    {
        foreach (Skill skill in aquireSkills)
        {
            userController.skillManager.RemoveSkill(skill);
        }

        foreach (AffixType affix in affixEntries)
        {
            userController.characterStatController.RemovePassive(affix.stat, affix.statModifierType, value);
        }

    
    }

    public void OnEnable()
    {
        rollRanges = new Dictionary<int, int[]>()
        {
            { (int)ItemGenerator.Rarity.Salvaged, range0 },
            { (int)ItemGenerator.Rarity.Forged, range1 },
            { (int)ItemGenerator.Rarity.Enchanted, range2 },
            { (int)ItemGenerator.Rarity.Blessed, range3 },
            { (int)ItemGenerator.Rarity.God, range4 }
        };
    }
}
