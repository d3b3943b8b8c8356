/*
 * Holds a character's live stat values and turns them into resource maxima, damage mitigation and
 * HUD text. Awake copies an instance of every stat in StatDatabase and then applies the character
 * sheet's attribute and damage overrides on top. UpdateAllStats pushes the stats into each
 * resource controller on the sibling UserController, then recomputes skill data for the player or
 * the AI. Passive and resource modifiers from status effects come in through ApplyPassive and
 * ApplyResourceModifier. Stat text lines are created lazily on the first text update and are keyed
 * by stat ID.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Awake fetches UserController through this requirement; SkillManager is fetched as well but not
/// required, so on an object without one that field stays null.
/// </summary>
[RequireComponent(typeof(UserController))]
public class CharacterStatController : MonoBehaviour
{
    //Master Stat Input
    public CharacterSheet characterSheet;

    //Output Stats
    private Dictionary<string, Stat> statsInstance;
    private UserController userController;
    private SkillManager skillManager;

    //Live Text Updater
    public IDictionary<string, TextLineController> statDisplayDict;

    void Awake()
    {
        //sets the visible stats at the start up to equal the hard coded characterSheet
        statsInstance = new Dictionary<string, Stat>();
        userController = GetComponent<UserController>();
        skillManager = GetComponent<SkillManager>();

        // initialize a stat dictionary
        foreach (string statID in StatDatabase.statDictionary.Keys)
        {
            // Every database ID gets an entry here, which is what lets later code index
            // statsInstance[id] without checking first.
            statsInstance.Add(statID, StatDatabase.GetStatInstance(statID));
        }
        // Overrides run after the dictionary is filled because they index statsInstance directly;
        // an override ID missing from the database throws KeyNotFoundException.
        ApplyStatOverrides();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Deferring text creation to Start means the lines are built after the Awake calls of
        // objects loaded with the scene.
        UpdateAllStatText();
    }

    /// <summary>
    /// applies overrides from characterSheet to the base stats in statsInstance dictionary
    /// </summary>
    public void ApplyStatOverrides()
    {
        foreach (var stat_pair in characterSheet.attributeStatOverride)
        {
            // A null entry is logged and skipped rather than aborting, so the remaining overrides
            // still apply.
            if (stat_pair.overrideStat == null)
            {
                Debug.Log("WARNING: null stat in " + name + " stat sheet, oops");
                continue;
            }

            statsInstance[stat_pair.overrideStat.id].InitializeCharacterStat(stat_pair);
        }
        // Damage overrides follow the same path; if both lists name the same stat ID, the damage
        // entry is applied last.
        foreach (var stat_pair in characterSheet.damageStatOverride)
        {
            if (stat_pair.overrideStat == null)
            {
                Debug.Log("WARNING: null stat in " + name + " stat sheet, oops");
                continue;
            }
            statsInstance[stat_pair.overrideStat.id].InitializeCharacterStat(stat_pair);
        }
    }

    /// <summary>
    /// refills all resources to their max value
    /// </summary>
    public void RefillAllResources(bool ignoreAdrenaline = true)
    {
        // Resources are handled by type: adrenaline is skipped unless ignoreAdrenaline is false,
        // status bars are always skipped, the stun attribute is reset to 0 rather than filled, and
        // everything else is refilled.
        foreach (ResourceControllerBase resource in userController.resourceDictionary.Values)
        {
            if (resource is AdrenalineController && ignoreAdrenaline)
            {
                continue;
            }

            if (resource is StatusBarController)
            {
                continue;
            }

            if (resource.resourceType == ResourceType.StunAttribute)
            {
                resource.SetValue(0);
                continue;
            }

            resource.Refill();
        }
    }

    public void UpdateAllStats(bool updateStatText)
    {
        foreach(KeyValuePair<ResourceType, ResourceControllerBase> resourcePair in userController.resourceDictionary)
        {
            ResourceControllerBase resource = resourcePair.Value;
            // Each resource's max comes from the stat whose ID equals the ResourceType name,
            // rounded to a whole number; a multiplied value of 104.6 gives 105. A resource type
            // with no stat of that ID throws here.
            float new_max = Mathf.Round(statsInstance[resourcePair.Key.ToString()].GetValueWithMultipliers());
            if (resource is AdrenalineController)
            {
                // Adrenaline reads its own stat and is truncated by the int cast rather than
                // rounded; refill is false, so its current value is not filled.
                resource.SetMax((int)statsInstance["Adrenaline"].GetValueWithMultipliers(), refill:false);
            }
            else if(resource is SliderController)
            {
                // The setter is chosen by GameManager.IsInTown. Resources that are neither
                // adrenaline nor sliders get no max update in this loop.
                if (GameManager.IsInTown == true)
                {
                    resource.SetValueMax(new_max);
                }
                else
                {
                    resource.SetValueScaledMax(new_max);
                }
            }
        }
        // Skill data depends on the new stats, so it is recalculated after all resources are set;
        // the null-conditional lets an NPC without an AI instance pass.
        if(userController.isPlayer)
        {
            skillManager.UpdateSkillBarCalculations();
        }
        else
        {
            userController.aiInstance?.RecalculateAISkills();
        }
        if(updateStatText)
        {
            UpdateAllStatText();
        }
    }

  
    //=================== Stat Text UI functions ======================

    void InitializeStatText()
    {
        // Lines go under the player's stat panel or the shared NPC panel. For an NPC with an AI,
        // an extra first line shows its per-turn action and movement ranges; it is not stored in
        // statDisplayDict, so stat updates never touch it.
        statDisplayDict = new Dictionary<string, TextLineController>();
        //pick player vs NPC stat display objs
        Transform statDisplayObj = (userController.isPlayer) ? HUDManager.manager.playerStatPanel : HUDManager.manager.npcStatDisplayController.npcStatContentParent;
        if(!userController.isPlayer)
        {
            if (userController.aiInstance != null)
            {
                TextLineController textLine = Instantiate(HUDManager.manager.textLinePrefab, statDisplayObj).GetComponent<TextLineController>();
                textLine.lineText.fontSize = 15;
                textLine.InitializeTextLine(null, false, false, true, false);
                Vector2Int actionLimits = userController.aiInstance.GetTurnActionLimits();
                Vector2Int movementLimits = userController.aiInstance.GetTurnMovementLimits();
                textLine.UpdateMainText($"TURN LIMITS: \nActions: {actionLimits.x} - {actionLimits.y}\nMovement: {movementLimits.x} - {movementLimits.y}");
            }
        }
        
        // Alternate lines take the alt alpha, giving the list its striped look.
        bool shade = false;
        // One line per stat, in dictionary enumeration order, each registered under its stat ID so
        // UpdateStatText can find it.
        foreach (var stat in statsInstance.Keys)
        {
            TextLineController textLine = Instantiate(HUDManager.manager.textLinePrefab, statDisplayObj).GetComponent<TextLineController>();
            textLine.lineText.fontSize = 15;
            statDisplayDict.Add(stat, textLine);
            textLine.InitializeTextLine(null, false, false, shade, false);

            shade = !shade;
        }
    }

    void UpdateAllStatText()
    {
        // Summons get no stat text, and returning early also keeps their lines from ever being
        // created.
        if(userController.isSummon)
        {
            return;
        }
        // Whichever of UpdateAllStatText or UpdateStatText runs first builds the lines.
        if (statDisplayDict == null)
        {
            InitializeStatText();
        }

        foreach(var statPair in statDisplayDict)
        {
            statPair.Value.UpdateMainText(statsInstance[statPair.Key].GetCurrentDisplayStatText());
        }
    }

    /// <summary>
    /// given an instance of a stat, update the associated UI with that instance
    /// </summary>
    /// <param name="stat"></param>
    public void UpdateStatText(Stat stat)
    {
        if(userController.isSummon)
        {
            return;
        }
        if (statDisplayDict == null)
        {
            InitializeStatText();
        }

        // IDs without a line are ignored without any log.
        if(statDisplayDict.TryGetValue(stat.id, out TextLineController statTextLine))
        {
            statTextLine.UpdateMainText(statsInstance[stat.id].GetCurrentDisplayStatText());
        }
    }


    //=================== Fetch Snapshot Stat ========================
    public Stat GetCurrentStat(string statID)
    {
        // Unknown IDs log an error and return null, so a caller that dereferences the result
        // throws on a bad ID.
        if(statsInstance.TryGetValue(statID, out Stat stat))
        {
            return stat;
        }

        Debug.LogError(statID + " is an invalid stat ID.");
        return null;
    }
    public AttributeStat GetCurrentAttributeStat(string statID)
    {
        if (statsInstance.TryGetValue(statID, out Stat stat))
        {
            // An ID that exists but names a different kind of stat is reported the same way as a
            // missing one; the damage lookup below follows the same rule.
            if(stat is AttributeStat attributeStat)
            {
                return attributeStat;
            }
        }

        Debug.LogError(statID + " is an invalid attribute stat ID.");
        return null;
    }
    public DamageStat GetCurrentDamageStat(string statID)
    {
        if (statsInstance.TryGetValue(statID, out Stat stat))
        {
            if (stat is DamageStat damageStat)
            {
                return damageStat;
            }
        }

        Debug.LogError(statID + " is an invalid damage stat ID.");
        return null;
    }

    //=================== Handle Damage ========================
    public int CalculateDamageMitigation(List<Stat> tags, float rawDamage)
    {
        // Resistances are summed before use, percentages and flat amounts separately. Raw 100 with
        // one tag at 20% and 5 flat plus All at 10% and 0 flat gives 100 * (1 - 30/100) - 5 = 65,
        // which AllAttribute then turns into the final damage taken.
        float percentModifier = 0.0f;
        float flatModifier = 0.0f;

        //iterate through skill tags to computer resistance modifiers first, if the skill has tags
        if (tags != null && rawDamage > 0)
        {
            foreach (Stat tag in tags)
            {
                // Tags that are not damage stats, and unknown IDs (null result with a logged
                // error), add nothing.
                if (GetCurrentStat(tag.id) is DamageStat damageStat)
                {
                    percentModifier += damageStat._resistancePercent;
                    flatModifier+= damageStat._resistanceFlat;
                }
            }
        }

        //resistance to all damage after tags are factored in
        DamageStat resistanceToAll = GetCurrentDamageStat("All");
        percentModifier += resistanceToAll._resistancePercent;
        flatModifier += resistanceToAll._resistanceFlat;

        //compute the damage after multipliers are factored in
        return GetCurrentAttributeStat("AllAttribute").GetCalculated_DamageTaken(rawDamage * (1 - percentModifier / 100.0f) - flatModifier);
    }

    //=================== Handle Stat Modifiers ========================
    public void ApplyPassive(Stat stat, StatModifierType modifierType, float value)
    {
        // A zero value does nothing; RemovePassive undoes a modifier by sending the negated value
        // through this same path.
        if (stat == null || value == 0) { return; }
        if (statsInstance.TryGetValue(stat.id, out Stat char_stat))
        {
            char_stat.ApplyStatModifier(modifierType, value);
            UpdateStatText(stat);
        }
        else
        {
            Debug.Log("ERROR: Stat\"" + stat.id + "\"not found in character sheet.");
            return;
        }
    }

    public void ApplyResourceModifier(ResourceType resource, Skill.CostType modifierType, float value, StatusEffect sourceStatusEffect)
    {
        // The tags are read before the zero check, so sourceStatusEffect must be non-null even
        // when value is 0.
        List<Stat> effectStats = sourceStatusEffect.tags;
        if (value == 0) { return; }
        if (userController.resourceDictionary.TryGetValue(resource, out ResourceControllerBase userResource))
        {
            float change = 0;
            switch (modifierType)
            {
                // Percentage is taken of the resource's max: value 10 on a max of 200 gives a
                // change of 20. All drains the full max and Refill adds it; an unhandled type logs
                // and leaves change at 0.
                case Skill.CostType.Percentage:
                    change = userResource.maxValue * value / 100;
                    break;
                case Skill.CostType.Numeric:
                    change = value;
                    break;
                case Skill.CostType.All:
                    change = -userResource.maxValue;
                    break;
                case Skill.CostType.Refill:
                    change = userResource.maxValue;
                    break;
                default:
                    Debug.LogError("ERROR: CostType " + modifierType + " not implemented for status effects");
                    break;
            }
            // Life goes through GetHit with the sign flipped, so a positive change arrives as a
            // heal hit and a negative one as a damage hit carrying the effect's tags and name;
            // other resources change directly.
            if (resource == ResourceType.Life)
            {
                userController.GetHit(-change, effectStats, null, sourceStatusEffect.name, change > 0 ? HitType.HEAL : HitType.DEFAULT); //deal damage to the player as a synthetic hit
            }
            else
            {
                userResource.ChangeValue(change);
            }
        }
        else
        {
            Debug.LogError("ERROR: " + resource + " not found in resources for " + gameObject.name);
        }
    }

    public void RemovePassive(Stat stat, StatModifierType statType, float value)
    {
        ApplyPassive(stat, statType, -value);
    }
}
