/*
 * Character asset extending StatBase with a name, a profile and lists of attribute and damage
 * override entries, the kind of entry AttributeStat.InitializeCharacterStat reads its starting
 * values from.
 */
using System.Collections.Generic;

using UnityEngine;

[CreateAssetMenu(menuName = "Character/Character Sheet")]
public class CharacterSheet : StatBase
{
    [Header("For pre-built characters")]
    public string playerProfile;
    public string characterName = "Unnamed";

    [Header("Base Stat Override")]
    public List<AttributeStat.AttributeStatOverrideEntry> attributeStatOverride = new List<AttributeStat.AttributeStatOverrideEntry>();
    
    [Header("Damage Stat Override")]
    public List<DamageStat.DamageStatOverrideEntry> damageStatOverride = new List<DamageStat.DamageStatOverrideEntry>();
}
