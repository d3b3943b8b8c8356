/*
 * Equips and randomizes humanoid opponents from the item and creature databases.
 * GenerateRandom_Humanoid picks a random humanoid AI asset and hands it to the instance's
 * UserController. It then fills the AI returned from that call with four random armour pieces and
 * a weapon matched to its AI subtype, and sets its turn limits. Next it builds a new
 * CharacterSheet whose override entries are rolled within the ranges held by the StatGenerator,
 * assigns it to the CharacterStatController and applies it. The two small helpers either equip one
 * random weapon of a given type or append one random armour piece to an existing list.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreatureGenerator : MonoBehaviour
{
    public static void Add_HumanoidWeapon(AI humanoidAIInstance, Item.ItemType requestedItemType)
    {
        // The cast needs every item of the requested type to be a Weapon.
        humanoidAIInstance.mainHandWeapon = (Weapon)ItemDatabase.GetRandomItemRef(requestedItemType);
    }

    public static void AddRandom_HumanoidArmour(AI humanoidAIInstance)
    {
        // Appends rather than replaces, so startingArmourList must already exist; the ARMOUR class
        // also includes shields, accessories and the other armour types listed in ItemDatabase.
        humanoidAIInstance.startingArmourList.Add((Armour)ItemDatabase.GetRandomItemRef(ItemDatabase.ItemClass.ARMOUR));
    }

    public static void GenerateRandom_Humanoid(GameObject humanoidInstance, StatGenerator statGenerator)
    {
        // The AI returned by InitializeUserAI, not the database asset passed in, is the object
        // configured in the rest of this method.
        AI ai = humanoidInstance.GetComponent<UserController>().InitializeUserAI(CreatureDatabase.GetRandom_HumanoidAIRef());
        // The float Random.Range includes both ends, so the current scale is multiplied by a
        // factor from 1 to 1.2; for example, 1.1 turns a scale of 2 into 2.2.
        humanoidInstance.transform.localScale *= (Random.Range(1, 1.2f)); // randomize scale amount

        // Randomize Creature Stats
        // AI
        ai.startingArmourList = new List<Armour>
        {
            (Armour)ItemDatabase.GetRandomItemRef(Item.ItemType.BODY),
            (Armour)ItemDatabase.GetRandomItemRef(Item.ItemType.HELMET),
            (Armour)ItemDatabase.GetRandomItemRef(Item.ItemType.GLOVES),
            (Armour)ItemDatabase.GetRandomItemRef(Item.ItemType.BOOTS)
        };
        // Rangers are checked first, and a subclass of either type takes that type's branch. Every
        // other AI gets any item from the whole WEAPON class.
        if (ai is HumanoidRangerAI)
        {
            ai.mainHandWeapon = (Weapon)ItemDatabase.GetRandomItemRef(Item.ItemType.BOW);
        }
        else if (ai is SpearAI)
        {
            ai.mainHandWeapon = (Weapon)ItemDatabase.GetRandomItemRef(Item.ItemType.SPEAR);
        }
        else
        {
            ai.mainHandWeapon = (Weapon)ItemDatabase.GetRandomItemRef(ItemDatabase.ItemClass.WEAPON);
        }
        ai.SetTurnLimits(statGenerator.turnActionLimits, statGenerator.moveDistanceLimits);

        // CharacterSheet
        CharacterSheet sheet = ScriptableObject.CreateInstance(typeof(CharacterSheet)) as CharacterSheet;
        // Each generator entry yields one override entry, with each field rolled between that
        // range's x as the minimum and y as the maximum.
        foreach (StatGenerator.AttributeStatGeneratorEntry entry in statGenerator.attributeStatGenerator)
        {
            sheet.attributeStatOverride.Add(new AttributeStat.AttributeStatOverrideEntry
            {
                overrideStat = entry.overrideStat,
                percentModifier = Random.Range(entry.percentModifier.x, entry.percentModifier.y),
                multiplier = Random.Range(entry.multiplier.x, entry.multiplier.y),
                attributeValue = Random.Range(entry.attributeValue.x, entry.attributeValue.y),
                percentDamageModifier = Random.Range(entry.percentDamageModifier.x, entry.percentDamageModifier.y)
            });
        }
        foreach (StatGenerator.DamageStatGeneratorEntry entry in statGenerator.damageStatGenerator)
        {
            // Where a range holds integers, the integer Random.Range excludes its upper bound, so
            // the + 1 lets y itself be rolled; for example, 2 and 5 give 2 through 5. Fields
            // without + 1 use float ranges, where y is already included.
            sheet.damageStatOverride.Add(new DamageStat.DamageStatOverrideEntry
            {
                overrideStat = entry.overrideStat,
                percentModifier = Random.Range(entry.percentModifier.x, entry.percentModifier.y),
                multiplier = Random.Range(entry.multiplier.x, entry.multiplier.y),
                minFlatDamageModifier = Random.Range(entry.minFlatDamageModifier.x, entry.minFlatDamageModifier.y + 1),
                maxFlatDamageModifier = Random.Range(entry.maxFlatDamageModifier.x, entry.maxFlatDamageModifier.y + 1),
                accuracyFlatModifier = Random.Range(entry.accuracyFlatModifier.x, entry.accuracyFlatModifier.y + 1),
                accuracyPercentModifier = Random.Range(entry.accuracyPercentModifier.x, entry.accuracyPercentModifier.y),
                criticalChanceFlatModifier = Random.Range(entry.criticalChanceFlatModifier.x, entry.criticalChanceFlatModifier.y + 1),
                criticalChancePercentModifier = Random.Range(entry.criticalChancePercentModifier.x, entry.criticalChancePercentModifier.y),
                criticalDamagePercentModifier = Random.Range(entry.criticalDamagePercentModifier.x, entry.criticalDamagePercentModifier.y),
                percentLeechOnHit = Random.Range(entry.percentLeechOnHit.x, entry.percentLeechOnHit.y),
                healOnHit = Random.Range(entry.healOnHit.x, entry.healOnHit.y + 1),
                resistancePercent = Random.Range(entry.resistancePercent.x, entry.resistancePercent.y),
                resistanceFlat = Random.Range(entry.resistanceFlat.x, entry.resistanceFlat.y + 1)
            });
        }

        humanoidInstance.GetComponent<CharacterStatController>().characterSheet = sheet;
        // Runs after the freshly rolled sheet has been assigned to the same component.
        humanoidInstance.GetComponent<CharacterStatController>().ApplyStatOverrides();

        // Uses the name of the AI returned by InitializeUserAI rather than the database asset's
        // name.
        humanoidInstance.name = "Random Opponent - " + ai.name;
    }
}
