/*
 * Asset of ranges for generating an NPC's stats: per-turn action limits, move distance limits, and
 * per-stat entries for attribute and damage stats. Each entry field is a pair of values named
 * after the matching stat field.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "NPC/StatGenerator")]
public class StatGenerator : ScriptableObject
{
    public Vector2Int turnActionLimits = new Vector2Int(1, 3);
    public Vector2Int moveDistanceLimits = new Vector2Int(1, 2);
    [System.Serializable]
    public class AttributeStatGeneratorEntry
    {
        public AttributeStat overrideStat;
        [Space(5)]
        public Vector2 percentModifier;
        public Vector2 multiplier;
        [Space(5)]
        public Vector2 attributeValue;
        public Vector2 percentDamageModifier;
    }
    [System.Serializable]
    public class DamageStatGeneratorEntry
    {
        public DamageStat overrideStat;
        [Space(5)]
        public Vector2 percentModifier;
        public Vector2 multiplier;

        /// <summary>
        /// Integer pairs line up with the int fields of DamageStat's override entry, and float
        /// pairs with its float fields.
        /// </summary>
        public Vector2Int minFlatDamageModifier;
        public Vector2Int maxFlatDamageModifier;
        [Space(5)]
        public Vector2Int accuracyFlatModifier;
        public Vector2 accuracyPercentModifier;
        [Space(5)]
        public Vector2Int criticalChanceFlatModifier;
        public Vector2 criticalChancePercentModifier;
        public Vector2 criticalDamagePercentModifier;
        [Space(5)]
        public Vector2 percentLeechOnHit;
        public Vector2Int healOnHit;
        [Space(5)]
        public Vector2Int resistanceFlat;
        public Vector2 resistancePercent;
    }
    [Header("Base Stat Override")]
    public List<AttributeStatGeneratorEntry> attributeStatGenerator = new List<AttributeStatGeneratorEntry>();
    [Header("Damage Stat Override")]
    public List<DamageStatGeneratorEntry> damageStatGenerator = new List<DamageStatGeneratorEntry>();

}
