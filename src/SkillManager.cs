/*
 * Tracks which skills a character has unlocked and which of them fill the left skill bar, keeping
 * the HUD's skill buttons in step. unlockedSkills maps lower-cased keys to skill instances, and
 * skillBar holds one ID per button. Most methods resolve a slot by looking its ID up in
 * unlockedSkills, so every ID on the bar must be unlocked. Start pads the bar to the HUD's button
 * count; in dev mode it also unlocks every selectable skill and every skill tree before loading
 * the bar. CharacterStatController calls UpdateSkillBarCalculations after stat changes so each bar
 * skill recomputes its data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillManager : MonoBehaviour
{
    //skill bar
    [HideInInspector]
    public Dictionary<string, Skill> unlockedSkills = new Dictionary<string, Skill>();

    [HideInInspector]
    public HashSet<string> availableSkillTrees = new HashSet<string>();

    private UserController userController;
    private DataManager dataManager => DataManager.manager;

    [Header("Debug")]
    public List<string> skillBar;
    public List<int> skillBarCooldowns;

    [HideInInspector]
    public float damageModifier = 1f;

    void Awake()
    {
        userController = GetComponent<UserController>();
    }

    void Start()
    {
        for (int i = 0; i < HUDManager.manager.leftSkillBarCount; i++)
        {
            // Start appends rather than resets, so entries already set in the inspector stay ahead
            // of the padding.
            skillBar.Add("Empty");
        }
        if (GameManager.manager.b_demoMode)
        {
            Debug.Log("WARNING: Loaded DEMO Mode, Restrictions Applied");
        }
        if (GameManager.manager.b_devMode)
        {
            // Skills are unlocked before LoadSkillBar, which indexes unlockedSkills directly for
            // every slot.
            DebugRebuildAndAddAllSkillInstances();
            availableSkillTrees = new HashSet<string>(SkillTreeDatabase.skillTreeDictionary.Keys);
            LoadSkillBar(skillBar);
            Debug.Log("WARNING: Loaded DEV Mode, unlocked all skills");
        }
    }

    public void DebugRebuildAndAddAllSkillInstances()
    {
        unlockedSkills.Clear();
        foreach(var skill in SkillDatabase.GetAllSkills())
        {
            // Skills marked hideFromSelection are left out of the unlocked pool.
            if(skill.hideFromSelection)
            {
                continue;
            }
            unlockedSkills.Add(skill.name.ToLower(), SkillDatabase.GetSkillInstance(skill.skillID));
        }
        // Stats are refreshed first, and for a player that recalculates the bar's skill data
        // before the buttons are rebuilt.
        GetComponent<CharacterStatController>().UpdateAllStats(updateStatText: true);
        for (int j = 0; j < skillBar.Count; j++) // rebuild skill bar instances
        {
            Skill skill = GetSkillInstanceFromSkillBarIndex(j);
            HUDManager.LeftSkillBarList[j].InitializeButtonData(skill);
        }
    }

    public void LoadSkillBar(List<string> skillBarToBeLoaded)
    {
        skillBar = new List<string>(skillBarToBeLoaded);

        // Cooldowns restart at zero, one per loaded slot.
        skillBarCooldowns = new List<int>(new int[skillBar.Count]);

        for (int i = 0; i < skillBarToBeLoaded.Count; i++)
        {
            Skill currentSkill = GetSkillInstanceFromSkillBarIndex(i);

            HUDManager.LeftSkillBarList[i].InitializeButtonData(currentSkill);
        }

        HUDManager.manager.UpdateSkillbarWeaponRequirments();
    }

    public void AddSkill(Skill skill)
    {
        // Adding a skill that is already unlocked does nothing, so its existing instance and state
        // are kept.
        if(unlockedSkills.ContainsKey(skill.skillID.ToLower()) == false)
        {
            unlockedSkills.Add(skill.skillID.ToLower(), SkillDatabase.GetSkillInstance(skill.skillID));
        }
    }

    public void RemoveSkill(Skill remove_skill)
    {
        string removeID = remove_skill.skillID.ToLower();
        if (skillBar.Contains(removeID))
        {
            //remove all usesages in the skill bar if there is more than one use in the skillbar list
            while (skillBar.Contains(removeID))
            {
                int replace_index = skillBar.IndexOf(removeID);
                ReplaceSkill(replace_index, "Empty");
                HUDManager.LeftSkillBarList[replace_index].GetComponent<Image>().sprite = null;
            }
        }
        // The skill leaves the unlocked pool only after the bar has been cleared of it.
        unlockedSkills.Remove(removeID);
    }

    public void ReplaceSkill(int skillBarIndex, string skillID)
    {
        skillID = skillID.ToLower();
        // A missing ID is logged and the slot keeps its skill.
        if(unlockedSkills.TryGetValue(skillID, out Skill instance) == false)
        {
            Debug.LogError("ERROR: Could not find skill " + skillID + " in unlocked skill pool");
            return;
        }
        skillBar[skillBarIndex] = skillID;
        HUDManager.LeftSkillBarList[skillBarIndex].InitializeButtonData(instance);

        // Data is computed for the instance just placed; then the HUD refreshes weapon
        // requirements for the whole bar and resource locks for this slot only.
        GetSkillInstanceFromSkillBarIndex(skillBarIndex).CalculateSkillData(userController);
        HUDManager.manager.UpdateSkillbarWeaponRequirments();
        HUDManager.manager.UpdateSkillBarResourceLocks(skillBarIndex);
    }

    public Skill GetSkillInstanceFromSkillBarIndex(int index)
    {
        // Throws if the slot's ID is not in the unlocked pool.
        return unlockedSkills[skillBar[index].ToLower()];
    }

    /// <summary>
    /// Returns -1 if nothing is found.
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public int GetSkillBarIndex(string id)
    {
        // Searches the HUD buttons rather than skillBar and compares skill IDs case-sensitively.
        SkillButtonHandler handler = HUDManager.LeftSkillBarList.Find(x => x.skillInstance.skillID == id);
        if (handler)
        {
            return handler.skillIndex;
        }
        return -1;
    }

    public void UpdateSkillBarCalculations()
    {
        for (int i = 0; i < skillBar.Count; i++)
        {
            GetSkillInstanceFromSkillBarIndex(i).CalculateSkillData(userController);
        }
    }
}
