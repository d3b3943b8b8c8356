/*
 * Drives a fixed HUD button for player 1 that either ends the turn or activates a set skill, and
 * shows that skill's tooltip on hover. The player's own instance of the skill is looked up by ID
 * on first hover and cached in skillInstance, which ButtonPress then passes on. Start makes the
 * button non-interactable in town, or in the arena when flagged, unless dev mode is on.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DefaultButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Skill skill;
    public bool isEndTurnButton;
    public bool disableInTown;
    public bool disableInArena;

    private UserController playerController;
    private Skill skillInstance;

    // Start is called before the first frame update
    void Start()
    {
        // Only player 1 is ever bound.
        playerController = GameManager.manager.playerController_1;
        if (skill)
            GetComponent<Image>().sprite = skill.icon;

        if (disableInTown == true && GameManager.IsInTown == true && !GameManager.manager.b_devMode)
        {
            GetComponent<Button>().interactable = false;
        }

        if(disableInArena == true)
        {
            // Build index 2 is the arena, as the console's teleport help lists it.
            if (SceneManager.GetActiveScene().buildIndex == 2 && !GameManager.manager.b_devMode)
            {
                GetComponent<Button>().interactable = false;
            }
        }
    }

    public void ButtonPress()
    {
        // Nothing happens in town, or before Start has set the player.
        if (playerController == null || GameManager.IsInTown) return;
        if (!isEndTurnButton)
            playerController.ActivateSkill(skillInstance, null);
        else
            playerController.EndTurn();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (isEndTurnButton || !skill)
        {
            return;
        }
        // Once found, the cached instance is reused without another lookup.
        if (skillInstance)
        {
            ToolTipManager.manager.AssignSkillToolTip(gameObject, skillInstance, 0, false, 1, -1, false);
            return;
        }
        // TryGetValue writes the found instance, or null on a miss, into skillInstance.
        if (!playerController.skillManager.unlockedSkills.TryGetValue(skill.skillID, out skillInstance))
        {
            Debug.LogError("ERROR: Player does not have default button's skill: " + skill.skillID);
        }
        ToolTipManager.manager.AssignSkillToolTip(gameObject, skillInstance, 0, false, 1, -1, false);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Closes only a tooltip that a found skill could have opened.
        if (skillInstance)
        {
            ToolTipManager.manager.CloseToolTip();
        }
    }
}
