/*
 * Builds an in-memory glossary that maps game terms to rich-text descriptions and shows it as a
 * list of buttons under termsTransform. Start fills the dictionary and lists every term, and
 * FindAndShowTerms rebuilds the list from a search string. Each button's click calls
 * ToggleSelection, which highlights that button and shows its description in descriptionText.
 * Every rebuild goes through DeleteTerms first, which also blanks the shown description.
 * ToggleEncylopediaPanelActive opens or closes the panel and holds the HUD hotkey lock while it is
 * open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;
using System;

public class EncyclopediaManager : MonoBehaviour
{
    /// <summary>
    /// Maps term name to description and is filled once in Start. Button labels are its keys, which
    /// is how a clicked button finds its text.
    /// </summary>
    public Dictionary<string, string> encyclopedia;
    /// <summary>
    /// The button currently highlighted, which may be one already destroyed by a rebuild.
    /// </summary>
    private GameObject selectedTerm;
    [Header("Refs")]
    public Color normalColor;
    public Color highlightColor;
    public Text descriptionText;
    [Header("Prefabs")]
    public GameObject termButton;
    public Transform termsTransform;


    // Start is called before the first frame update
    void Start()
    {
        // Dictionary.Add throws on a duplicate key, so each term name added here must be unique.
        encyclopedia = new Dictionary<string, string>();
        encyclopedia.Add("Controls", "Town: " +
            "\nWalk around by clicking a location." +
            "\n\nArena: " +
            "\nClick skills in the skill bar below then select a location to use it." +
            "\nYou can only use skills on cells that are highlighted." +
            "\n\nSkills use different resources (e.g. stamina, mana, etc.) " +
            "your turn ends when you have insufficent resources to use any more skills. " +
            "Press the \"End Turn\" button when this happens. The combat AI currently does not need to spend resources, " +
            "this may or may not change in the future." +
            "\n\nMouse scroll to zoom in and out, toggle the \"Auto Camera\" to unlock the" +
            " camera from the characters. Drag with mouse to move the camera around in this mode.");
        encyclopedia.Add("Damage",
            "<b>Damage</b>:" +
            "\nDamage is calculated by applying damage modifiers (% values) and (grey terms under skill name in tooltip)" +
            " multipliers (indicated with \"x\" e.g. \"1.5x Damage\")" +
            " that match the skill's tags, followed by damage mitigation from resistance. " +
            "Normal damage (i.e. not a critical or glancing blow) are " +
            "shown as red hit numbers." +
            "\n\ni.e. Final Damage = random number in damage range * damage percent modifiers * damage multipliers * (1 - target's resistance % stat with matching tag)" +
            "\n\n<b>Accuracy:</b>" +
            "\n% chance to not deal a \"Glancing Blow\". Glancing blows deal half of the final damage calculated. " +
            "They are indicated with grey hit numbers." +
            "\nSkill tooltips display the base skill accuracy in white lettering followed by the final value after stat " +
            "modifiers in parentheses. The final value is the value used for glancing blow chance rolling." +
            "\n\n<b>Chance To Hit:</b>" +
            "\nChance to hit is determined by a target's % dodge chance. If a skill gets dodged, it deals zero damage. " +
            "This is indicated by blue hit numbers. Some skills have a \"Target Dodge Effectiveness\" modifier. " +
            "\nTarget dodge effectiveness further modifies the target's dodge chance when being hit with the particular" +
            " skill. If a skill tooltip does not have this modifier, it is defaulted to 100% effectiveness." +
            "\nStatus effects use the same dodge system using a seperate dodge stat. Skills that apply multiple " +
            "status effects roll status dodge seperately" +
            "\n\ni.e. % Chance to hit = 100% - (target's dodge chance after stat modifiers * skill target dodge effectiveness)" +

            "\n\n<b>Critical Hits:</b>" +
            "\nCritical hit % chance is indicated in skill tooltips with the white base value followed by the final" +
            " value after stat modifiers in parentheses" +
            "\nCritical hits deal the maximum possible damage in a skill's damage range then modified by stats. " +
            "They are indicated with yellow hit numbers." +
            "\n\ni.e. Critical Hit Damage = maximum value in damage roll * critical hit damage % modifier * critical " +
            "hit damage multiplier * (1 - target's resistance % stat with matching tag)");
        encyclopedia.Add("Tags", "Grey terms under the title in a skill tooltip. Modifiers from buffs, skill tree, etc. will only" +
            " apply to a skill if it has matching tags. " +
            "\nExample: \"+10% Blood damage\" will only apply to skills with the \"Blood\" tag.");
        encyclopedia.Add("Cell", "The fighting arena is split into equal areas called cells. All skills and" +
            " characters must reside in a cell on the stage during a fight.");
        encyclopedia.Add("Reactions", "Some skills are indicated as \"reactions\", these skills apply an effect " +
            "(appears under the resource bars at the top left) on you when they are \"activated\"." +
            "\nSkills are \"activated\" when the opponent uses a skill that does not have the " +
            "\"Does not activate reactions\" modifier.");
        encyclopedia.Add("Stats", "Stats are number values that alter characterstics (e.g. damage, defenses, " +
            "Resource amount) of your character. Stats values can be acquired through the skill tree, equipment, or other skills. ");
        encyclopedia.Add("Adrenaline", "Adrenaline is shown by the bar of squares on the bottom left of the " +
            "screen. The opponent's is on the right. " +
            "\n\nAdrenaline is gained when a character deals and takes damage. The tooltip will show the threshold " +
            "of damage dealt or taken needed for the next point of adrenaline. If either one of these reaches " +
            "the threshold, an adrenaline point is added." +
            "\n\nAdrenaline is intended to be and alternate resource for skills. It is currently an underused mechanic" +
            " (only one skill requires adrenaline).");
        encyclopedia.Add("Status Effects", "Status effects are buffs and debuffs applied to characters by " +
            "skills. These effects usually modify character stats, but some have other unique properties. " +
            "\n\nSkill tooltips show which status effect(s) are applied with number of stacks applied shown in " +
            "square brackets (e.g. [x]). A description of what the status effects do is displayed under each status effect" +
            " entry in grey and italicized lettering.");
        // Lists every term only once the dictionary is filled, because calling it earlier would
        // list nothing.
        ResetTermList();
    }
    /// <summary>
    /// Matching is case-insensitive on both sides. For the search "dodge" no key matches, but the
    /// Damage description does, so only a Damage button is made. For "stat", the keys Stats and
    /// Status Effects match in the first pass, and Damage is added in the second pass because its
    /// description mentions stat modifiers.
    /// </summary>
    public void FindAndShowTerms(string subString)
    {
        // Clears the old buttons and the shown description before either branch rebuilds the list.
        DeleteTerms();
        // An empty search shows the full list rather than no results.
        if (subString == "")
        {
            ResetTermList();
            return;
        }
        string subStringLower = subString.ToLower();
        // Records the keys already given a button, so the description pass below doesn't add a
        // second button for the same term.
        List<string> termsInList = new List<string>();
        foreach (string key in encyclopedia.Keys)
        {
            if (key.ToLower().Contains(subStringLower))
            {
                // Create button & setup listener
                GameObject termButtonInstance = Instantiate(termButton, termsTransform);
                // termButtonInstance is declared inside the loop, so each delegate captures its
                // own button rather than the last one created.
                termButtonInstance.GetComponent<Button>().onClick.AddListener(delegate { ToggleSelection(termButtonInstance); });
                termButtonInstance.GetComponentInChildren<Text>().text = key;

                termsInList.Add(key);
            }
        }
        foreach (KeyValuePair<string, string> kvp in encyclopedia)
        {
            string description = kvp.Value;
            if (description.ToLower().Contains(subStringLower) && !termsInList.Contains(kvp.Key))
            {
                // Create button & setup listener
                GameObject termButtonInstance = Instantiate(termButton, termsTransform);
                termButtonInstance.GetComponent<Button>().onClick.AddListener(delegate { ToggleSelection(termButtonInstance); });
                // The label is found by searching for the first key whose value equals this
                // description. With the distinct descriptions above, that key is kvp.Key.
                termButtonInstance.GetComponentInChildren<Text>().text = encyclopedia.FirstOrDefault(x => x.Value == description).Key;
            }
        }
    }

    /// <summary>
    /// Rebuilds the button list with every key, in the dictionary's enumeration order.
    /// </summary>
    public void ResetTermList()
    {
        DeleteTerms();
        foreach (string key in encyclopedia.Keys)
        {
            // Create button & setup listener
            GameObject termButtonInstance = Instantiate(termButton, termsTransform);
            termButtonInstance.GetComponent<Button>().onClick.AddListener(delegate { ToggleSelection(termButtonInstance); });
            termButtonInstance.GetComponentInChildren<Text>().text = key;
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the loop still sees every child. The old
    /// buttons stay under termsTransform alongside the new ones until then.
    /// </summary>
    public void DeleteTerms()
    {
        // Blanks the description so text from a term that is no longer listed doesn't stay on
        // screen.
        descriptionText.text = "";
        foreach(Transform child in termsTransform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Clicking the button that is already highlighted does nothing, so a term can't be deselected
    /// by clicking it again.
    /// </summary>
    public void ToggleSelection(GameObject selectedButton) 
    {
        Image buttonImage = selectedButton.GetComponent<Image>();
        if (buttonImage.color != highlightColor)
        {
            // Unity treats a destroyed object as false here, so a selection left over from before
            // a rebuild is skipped instead of recolored.
            if (selectedTerm) selectedTerm.GetComponent<Image>().color = normalColor;
            selectedTerm = buttonImage.gameObject;
            buttonImage.color = highlightColor;

            string description;
            // The label was set to a dictionary key when the button was built, so this lookup
            // finds the term's description.
            if (encyclopedia.TryGetValue(buttonImage.GetComponentInChildren<Text>().text, out description))
            {
                descriptionText.text = description;
            }
        }
    }

    /// <summary>
    /// The hotkey lock follows the panel's new state: it is set while the panel is shown and
    /// cleared when it is hidden.
    /// </summary>
    public void ToggleEncylopediaPanelActive(GameObject panel)
    {
        panel.SetActive(!panel.activeSelf);
        HUDManager.isHotKeyLock = panel.activeSelf;
    }

    
}
