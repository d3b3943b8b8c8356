using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Skill bar slot that greys out while any of five independent locks is set and turns white only
/// once all are clear.
/// </summary>
public class SkillButtonHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    [HideInInspector]
    public UserController playerController;
    public Text coolDownText, keyText, useCountText, objectLimitText;

    [Header("Debug")]
    public int skillIndex;
    public Skill skillInstance = null;

    [Header("Locks")]
    public bool weaponLocked;
    public bool cooldownLocked, resourceLocked, useCountLocked, objectLimitLocked;
    public int currentUseCount;


    [HideInInspector]
    public bool hovered;

    private bool highlighted;

    void Start()
    {
        playerController = GameManager.manager.playerController_1.GetComponent<UserController>();
        // Buttons for a non-player controller keep a null reference, which disables hover previews
        // and presses.
        playerController = playerController.isPlayer ? playerController : null;

        // Slots 0-9 get keys 1..9 then 0 through (i+1)%10, e.g. index 9 gives "0"; slots 10 and 11
        // take "-" and "=".
        if(skillIndex == 10)
        {
            keyText.text = "-";
        }
        else if (skillIndex == 11)
        {
            keyText.text = "=";
        }
        else
        {
            keyText.text = ((skillIndex + 1) % 10).ToString();
        }
        
    }

    //Assigns a given skill to this button.
    public void InitializeButtonData(Skill skill)
    {
        skillInstance = skill;
        GetComponent<Image>().sprite = skill.icon;

        // Locks from the previous skill must not carry over to the new one.
        ResetLockStates();
        
        if(skill.usesPerTurn == 0)
        {
            useCountText.text = "";
            // -1 marks an unlimited skill, so it never matches the zero that sets the use-count
            // lock.
            currentUseCount = -1;
        }
        else
        {
            currentUseCount = skill.usesPerTurn;
            useCountText.text = currentUseCount.ToString();
        }

        if(skill.skillObjectCountLimit == 0)
        {
            objectLimitText.text = "";
        }
        else
        {
            objectLimitText.text = skill.skillObjectCountLimit.ToString();
        }
    }

    /// <summary>
    /// True only when no lock is set, so a single unlock never whitens a button another lock still
    /// holds.
    /// </summary>
    private bool SkillUnLockCheck()
    {
        return !weaponLocked && !cooldownLocked && !useCountLocked && !resourceLocked && !objectLimitLocked;
    }

    private void ResetLockStates()
    {
        weaponLocked = false;
        cooldownLocked = false;
        useCountLocked = false;
        resourceLocked = false;
        objectLimitLocked = false;
    }

    public void SetWeaponLockedState(bool state)
    {
        weaponLocked = state;

        if(state)
        {
            GetComponent<Image>().color = Color.gray;
        }
        else
        {
            //Don't alter button appearance if an appropriate weapon was found but the skill is still cooling down.
            if(SkillUnLockCheck())
            {
                GetComponent<Image>().color = Color.white;
            }
            
        }
    }

    /// <summary>
    /// A positive remaining cooldown locks the button and shows the count; zero or less clears the
    /// lock and its text.
    /// </summary>
    public void UpdateCooldownLockedState(int remainingCooldown)
    {
        if(remainingCooldown > 0)
        {
            //If skill cooldown is active, disable button and show indicator.
            cooldownLocked = true;
            coolDownText.text = remainingCooldown.ToString();
            GetComponent<Image>().color = Color.gray;
        }
        else
        {
            //Otherwise re-enable the button if no other locks are present and restore button visuals.
            cooldownLocked = false;

            coolDownText.text = "";

            //Don't alter button appearance if skill is still locked from other source like equipment
            if(SkillUnLockCheck())
            {
                GetComponent<Image>().color = Color.white;
            }
        }
    }

    public void UpdateUseCountLockedState(int remainingTurnCount)
    {
        currentUseCount = remainingTurnCount;
        // Zero uses left locks the button, but it only greys and shows "0" when the skill has a
        // per-turn limit at all.
        if (remainingTurnCount == 0)
        {
            useCountLocked = true;

            if (skillInstance.usesPerTurn > 0)
            {
                useCountText.text = currentUseCount.ToString();
                GetComponent<Image>().color = Color.gray;
            }
            else
            {
                useCountText.text = "";
            }
            
        }
        else
        {
            useCountLocked = false;
            useCountText.text = remainingTurnCount.ToString();
            //Don't alter button appearance if button is still locked by additional locks
            if (SkillUnLockCheck())
            {
                GetComponent<Image>().color = Color.white;
            }
        }
    }

    public void UpdateObjectLimitLockedState(int currentObjectCount)
    {
        // A limit of zero or less means unlimited, so the lock state and text are left as they
        // are.
        if(skillInstance.skillObjectCountLimit <= 0)
        {
            return;
        }

        // For example a limit of 3 with 5 placed objects gives -2, which is clamped to 0 for the
        // display.
        int objectLimitRemainder = skillInstance.skillObjectCountLimit - currentObjectCount;

        if(objectLimitRemainder <= 0)
        {
            objectLimitRemainder = 0;
            objectLimitLocked = true;
            GetComponent<Image>().color = Color.gray;
        }
        else
        {
            objectLimitLocked = false;
            if(SkillUnLockCheck())
            {
                GetComponent<Image>().color = Color.white;
            }
        }
        objectLimitText.text = objectLimitRemainder.ToString();
    }

    public void UpdateResourceLockedState(bool state)
    {
        if (state)
        {
            resourceLocked = true;
            GetComponent<Image>().color = Color.gray;
        }
        else
        {
            resourceLocked = false;
            //Don't alter button appearance if button is still locked by additional locks
            if (SkillUnLockCheck())
            {
                GetComponent<Image>().color = Color.white;
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        //Set hover flag true
        hovered = true;

        //If not attached to a player unit, or assigned an empty slot, do not show highlight. 
        if(playerController == null || skillInstance.skillID == "empty")
        {
            return;
        }  

        //Highlight range of skill
        if (GameManager.manager.buttonInteractableState && !GameManager.IsInTown)
        {
            GridSystem.manager.HighlightSkillRange(playerController.GetComponent<GridInterface>().cellIndex, skillInstance);
        }

        // Skill data is recalculated for this player before the tooltip reads it.
        skillInstance.CalculateSkillData(playerController);
        ToolTipManager.manager.AssignSkillToolTip(gameObject, skillInstance);

        // In target mode the highlight and cost preview belong to the targeting flow, so hover
        // leaves them alone.
        if(!GameManager.IsInTown && !GridSystem.manager.isTargetMode)
        {
            HUDManager.manager.ShowSkillCostPreview(skillInstance);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        //Set hover flag false
        hovered = false;

        if (playerController == null || skillInstance.skillID == "empty")
        {
            return;
        }

        // Mirrors the enter conditions so only previews this button created are cleared.
        if(!GameManager.IsInTown && !GridSystem.manager.isTargetMode)
        {
            GridSystem.manager.ResetHighlight();
        }

        ToolTipManager.manager.CloseToolTip();

        if(!GameManager.IsInTown && !GridSystem.manager.isTargetMode)
        {
            HUDManager.manager.ResetSkillCostPreviews();
        }
    }

    //Called by a pointer down event. Override to handle attached avatar logic without requiring a gameobject reference.
    public void OnPointerDown(PointerEventData eventData)
    {
        SkillButtonPress(eventData);
    }

    /// <summary>
    /// Also callable without a pointer event, for example from a key press, which is then treated
    /// as a left click.
    /// </summary>
    public void SkillButtonPress(PointerEventData eventData = null)
    {
        if (playerController == null)
            return;

        //Empty eventData indicates no pointer event input, and script called directly.
        if(eventData == null)
        {
            eventData = new PointerEventData(HUDManager.manager.eventSystem);
            eventData.button = PointerEventData.InputButton.Left;
        }
        else if(eventData.button == PointerEventData.InputButton.Left)
        {
            // A real left click clears the hover range highlight before the skill may be used.
            GridSystem.manager.ResetHighlight();
        }

        //Right Button
        if (eventData.button == PointerEventData.InputButton.Right) //Display skill picker
        {
            //Skill Bar Utility Button at index 0 cannot be edited so it is immediatly exited.
            if (skillIndex == 0)
            {
                TextDisplayManager.manager.DisplayErrorText("This button can not be changed.");
                return;
            }

            if (GameManager.manager.b_demoMode)
            {
                if (SceneManager.GetActiveScene().buildIndex == 1 && DataManager.manager.preBuiltPlayer)
                {
                    return;
                }
            }

            // A right click while the left button is held does not open the picker.
            if (Input.GetMouseButton(0))
            {
                return;
            }

            //No skill picker for cooling down skills
            if (cooldownLocked)
            {
                TextDisplayManager.manager.DisplayErrorText("Skill in Cooldown");
                return;
            }

            ToolTipManager.manager.AssignPickerToolTip(gameObject, skillIndex, "Skill");
            ToolTipManager.manager.CloseToolTip();
        }
        //Left Button
        else if (eventData.button == PointerEventData.InputButton.Left && GameManager.manager.playerController_1.skillManager.skillBar[skillIndex].ToLower() != "empty" && !GameManager.IsInTown)
        {
            if (weaponLocked)
            {
                TextDisplayManager.manager.DisplayErrorText("Weapon Requirements not met");
                return;
            }

            if (cooldownLocked)
            {
                TextDisplayManager.manager.DisplayErrorText("Skill in Cooldown");
                return;
            }


            if (useCountLocked)
            {
                TextDisplayManager.manager.DisplayErrorText("No more skill uses available this turn");
                return;
            }


            if (resourceLocked)
            {
                playerController.ShowNotEnoughResourceMessage(skillInstance.GenerateSkillResourceData(playerController, 1));
                return;
            }


            if (objectLimitLocked)
            {
                TextDisplayManager.manager.DisplayErrorText("Maximum count of " + skillInstance.displayName + " instances: " + skillInstance.skillObjectCountLimit);
                return;
            }

            //IF Caller is an instance of the skill control button, check if the utility button is enabled before executing skill.
            if (GetComponent<Button>().interactable)
            {
                playerController.SkillButton(skillIndex);
                return;
            }
        }
        
    }
}
