/*
 * Filters the player's unlocked skills from a search box and asks ToolTipManager to rebuild the
 * picker grid with the matches. Initialize records the skill-bar button and index that the grid
 * rebuild is for. While the search field is selected, HUD hotkeys are locked and Tab presses an
 * entry in the grid.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PickerToolTipController : MonoBehaviour
{
    public GameObject pickerGrid;
    public GameObject searchInputField;
    public Text searchtext;

    private GameObject button;
    private int buttonIndex;

    public void Initialize(GameObject _button, int _buttonIndex)
    {
        buttonIndex = _buttonIndex;
        button = _button;

        searchInputField.GetComponent<InputField>().Select();
    }

    public void OnTextValueChanged(string subString)
    {
        // An empty search shows every unlocked skill again.
        if (subString == "")
        {
            ClearSearch();
            return;
        }

        string subStringLower = subString.ToLower();
        List<Skill> skillList = new List<Skill>();
        Dictionary<string, Skill> unlockedSkills = GameManager.manager.playerController_1.skillManager.unlockedSkills;
        // Matching is a case-insensitive substring test on the dictionary keys, so "fir" matches a
        // key "Fireball".
        foreach (string entry in unlockedSkills.Keys)
        {
            if (entry.ToLower().Contains(subStringLower))
            {
                skillList.Add(unlockedSkills[entry]);
            }
        }

        ToolTipManager.manager.CloseToolTip();
        ToolTipManager.manager.RebuildSkillPickerGrid(button, buttonIndex, pickerGrid.transform, skillList);
    }

    //// CLEAR BUTTON - Clears input
    public void ClearSearch()
    {
        searchInputField.GetComponent<InputField>().text = "";
        ToolTipManager.manager.RebuildSkillPickerGrid(button, buttonIndex, pickerGrid.transform, new List<Skill>(GameManager.manager.playerController_1.skillManager.unlockedSkills.Values));
    }

    void Update()
    {
        // Checked every frame, so the hotkey lock lifts on the first frame the field loses focus.
        if (EventSystem.current.currentSelectedGameObject == searchInputField)
        {
            HUDManager.isHotKeyLock = true;
            if (KeyBinder.GetKeyDown(KeyCode.Tab))
            {
                // Presses the grid's second child when there is more than one, otherwise the
                // first.
                pickerGrid.transform.GetChild(pickerGrid.transform.childCount > 1 ? 1 : 0).GetComponent<IIconController>().PointerPress();
            }
        }
        else
        {
            HUDManager.isHotKeyLock = false;
        }
    }
}
