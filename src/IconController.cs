/*
 * Drives one icon for a status effect, reaction or skill, with optional duration and stack text,
 * and shows its tooltip while the pointer is over it. An Initialize method picks the mode, and
 * hidden reactions or skills show hiddenIcon until RevealIcon swaps in the real sprite. Duration
 * and stack counts are kept only as text and parsed back when a tooltip is built. Hover state is
 * tracked so updates rebuild the tooltip only while it is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class IconController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Text durationText;
    [SerializeField] private Text stackText;

    private bool isHidden;

    public Sprite hiddenIcon;

    [Header("Debug")]
    public Reaction reactionSkill;
    public StatusEffect statusEffect;
    public Skill skill;
    public string sourceName;
    public GameObject toolTipLocationOverride;

    private bool isHovered;
    private GameObject sourceObject;
    private Image iconImage;

    private void Awake()
    {
        iconImage = GetComponent<Image>();
    }

    /// <summary>
    /// Leaves isHidden unchanged, so status effect icons are never shown hidden.
    /// </summary>
    public void StatusEffectIconInitialize(StatusEffect _statusEffect, string _sourceName, GameObject _toolTipLocationOverride = null)
    {
        toolTipLocationOverride = _toolTipLocationOverride;

        statusEffect = _statusEffect;
        iconImage.sprite = statusEffect.UIIcon;
        sourceName = _sourceName;
    }

    public void ReactionIconInitialize(Reaction _reactionSkill, bool _isHidden, GameObject _toolTipLocationOverride = null)
    {
        toolTipLocationOverride = _toolTipLocationOverride;

        reactionSkill = _reactionSkill;
        isHidden = _isHidden;
        iconImage.sprite = isHidden ? hiddenIcon : _reactionSkill.icon;
    }

    public void SkillIconInitialize(Skill _skill, bool _isHidden, int duration = 0, int stacks = 0, GameObject _toolTipLocationOverride = null, GameObject _sourceObject = null)
    {
        sourceObject = _sourceObject;
        toolTipLocationOverride = _toolTipLocationOverride;
        
        skill = _skill;
        isHidden = _isHidden;
        iconImage.sprite = isHidden ? hiddenIcon : _skill.icon;

        // A zero or negative duration or stack count leaves that text as it was.
        if (duration > 0)
        {
            durationText.text = duration.ToString();
        }

        if(stacks > 0)
        {
            stackText.text = stacks.ToString();
        }
    }

    public void RevealIcon()
    {
        if (!isHidden)
        {
            return;
        }

        isHidden = false;
        // A reaction's icon is preferred; otherwise the skill's icon is used.
        iconImage.sprite = reactionSkill ? reactionSkill.icon : skill.icon;

        RefreshToolTip();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        ToolTipManager.manager.CloseToolTip();

        isHovered = true;
        CreateToolTip();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHovered = false;
        ToolTipManager.manager.CloseToolTip();
    }

    public void SetDurationText(int remainingDuration)
    {
        durationText.text = remainingDuration.ToString();
        RefreshToolTip();
    }

    public void SetStackText(int newStackCount)
    {
        stackText.text = newStackCount.ToString();
        RefreshToolTip();
    }

    public void CreateToolTip()
    {
        // A reaction takes precedence over a skill, and a skill over a status effect.
        if (reactionSkill)
        {
            ToolTipManager.manager.AssignReactionSkillToolTip(toolTipLocationOverride ?? gameObject, reactionSkill, isHidden);
        }
        else if (skill)
        {
            // Empty text counts as 0, but any other text that is not an integer makes int.Parse
            // throw.
            int stacks = string.IsNullOrEmpty(stackText.text) ? 0 : int.Parse(stackText.text);
            int duration = string.IsNullOrEmpty(durationText.text) ? 0 : int.Parse(durationText.text);
            ToolTipManager.manager.AssignSkillToolTip(toolTipLocationOverride ?? gameObject, skill, duration, false, stacks, -1, isHidden);
        }
        else if (statusEffect && int.TryParse(stackText.text, out int stackValue) && int.TryParse(durationText.text, out int durationValue))
        {
            ToolTipManager.manager.AssignEffectToolTip(toolTipLocationOverride ?? gameObject, statusEffect, sourceName, stackValue, durationValue);
        }
    }

    public void RefreshToolTip()
    {
        if (isHovered)
        {
            ToolTipManager.manager.CloseToolTip();
            CreateToolTip();
        }
    }

    private void OnDestroy()
    {
        // Closes the tooltip if the icon is destroyed while hovered, so it does not stay on
        // screen.
        if (isHovered)
        {
            ToolTipManager.manager.CloseToolTip();
        }
    }
}
