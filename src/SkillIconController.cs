/*
 * Shows one choice in the skill picker and assigns it to a skill bar slot. Initialize stores the
 * skill, the slot index and the bar button that opened the picker. A left press hands the choice
 * to the player's skill manager and closes the picker and tooltip, and hovering shows the skill's
 * tooltip. The player controller is looked up in Start, so presses need Start to have run first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SkillIconController : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IIconController
{
    private UserController playerController;

    [HideInInspector]
    public int index;
    [HideInInspector]
    public Skill skill;
    [HideInInspector]
    public GameObject selectedButton;

    private void Start()
    {
        playerController = GameManager.manager.playerController_1.GetComponent<UserController>();
    }

    public void Initialize(Skill _skill, int _index, GameObject button)
    {
        index = _index;
        skill = _skill;

        // A null skill stands for the empty choice, and its icon keeps the sprite it already has.
        if(skill)
        {
            GetComponent<Image>().sprite = skill.icon;
        }

        selectedButton = button;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if(eventData.button == PointerEventData.InputButton.Left)
        {
            PointerPress();
        }
    }

    public void PointerPress()
    {
        //If skill icon is null, index is replacing a skill with an empty one.
        if(skill == null)
        {
            playerController.skillManager.ReplaceSkill(index, "Empty");
            // The bar button's sprite is cleared only here; when a real skill is chosen, this code
            // leaves the button's sprite as it is.
            selectedButton.GetComponent<Image>().sprite = null;
        }
        else
        {
            playerController.skillManager.ReplaceSkill(index, skill.skillID);
        }
        ToolTipManager.manager.CloseSkillPickerToolTip();
        ToolTipManager.manager.CloseToolTip();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if(skill == null)
        {
            return;
        }

        // Recomputing the skill against the player first makes the tooltip show values for this
        // player.
        skill.CalculateSkillData(playerController);
        ToolTipManager.manager.AssignSkillToolTip(gameObject, skill);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // With no skill, enter opened no tooltip, so there is nothing to close.
        if (skill == null)
        {
            return;
        }

        ToolTipManager.manager.CloseToolTip();
    }
}
