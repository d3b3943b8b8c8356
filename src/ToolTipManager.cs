using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static ItemAffixDatabase;
using static SkillGraph;

public class ToolTipManager : MonoBehaviour
{
    #region Scene References
    UserController playerController;
    SkillManager playerSkillManager;

    [Header("Debug")]
    public GameObject toolTipObject;
    public GameObject pickerTooltipObject;
    bool isComparableToolTip;

    [HideInInspector]
    public GameObject currentTooltip;
    [HideInInspector]
    public GameObject currentCompareToolTip;
    [HideInInspector]
    public GameObject pickerToolTip;
    GameObject pickerGrid;


    [Header("Refs")]
    public GameObject skillTreeRef;
    public GameObject toolTipParent;

    [Header("ToolTip Prefabs")]
    public GameObject toolTipPrefab;
    public GameObject toolTipLinePrefab;

    [Header("Picker Tooltip Prefabs")]
    public GameObject pickerToolTipPrefab;

    [Header("Icon Prefabs")]
    public GameObject SkillIcon;
    public GameObject SkillTreeIcon;
    public static ToolTipData currentTooltipData;

    #endregion

    public static ToolTipManager manager;
    SkillTreeCanvasController skillTreeCanvasController;
    bool hasScrolledLastFrame;
    void Awake()
    {
        // Singleton initialize
        if (manager == null)
        {
            manager = this;
        }
        else if (manager != null)
        {
            Destroy(this.gameObject);
        }
    }
    private void Start()
    {
        skillTreeCanvasController = skillTreeRef.GetComponent<SkillTreeCanvasController>();
        playerController = GameManager.manager.playerController_1;
        playerSkillManager = GameManager.manager.playerController_1.skillManager;
    }
    public void RecalculateAndMoveCurrentTooltipPosition()
    {
        if (currentTooltip && toolTipObject)  // Recalculate for current tooltip
        {
            CalculateToolTipOffSetAndMove(toolTipParent, toolTipObject);
        }
    }

    /// <summary>
    /// Works out where the tooltip should sit next to the hovered object and starts the placement
    /// coroutine. Does nothing when the hovered object is null or destroyed.
    /// </summary>
    void CalculateToolTipOffSetAndMove(GameObject tooltip, GameObject hoveredOver)  // Call this when initializing tooltip
    {
        if (!hoveredOver)
            return;

        // If in skill tree, get current scale of skill tree canvas
        float scale = 1;
        // In the skill tree the hovered node sits under a zoomable canvas, so its rect size must
        // be multiplied by that canvas scale to get its on-screen size.
        if (skillTreeCanvasController.isActive)
        {
            if (toolTipObject || pickerTooltipObject)
            {
                SkillTreeController currentCanvas = null;
                if (toolTipObject)
                {
                    currentCanvas = toolTipObject.GetComponentInParent<SkillTreeController>();
                }

                // When both are set, the picker's parent canvas wins because it is assigned last.
                if (pickerTooltipObject)
                {
                    currentCanvas = pickerTooltipObject.GetComponentInParent<SkillTreeController>();
                }

                if (currentCanvas)
                {
                    scale = currentCanvas.GetComponent<RectTransform>().localScale.x;
                }
            }
        }
        float objectHeight = 0;
        float objectWidth = 0;
        Vector2 rectTransformDiff = Vector2.zero;
        RectTransform hoveredOnRect = hoveredOver.GetComponent<RectTransform>();
        // UI elements report their size and screen position directly; non-UI objects have no rect,
        // so their width and height stay zero and their position is projected from world space
        // through the main camera.
        if (hoveredOnRect)
        {
            objectHeight = hoveredOnRect.rect.size.y * scale;
            objectWidth = hoveredOnRect.rect.size.x * scale;
            rectTransformDiff = hoveredOnRect.position;
        }
        else
        {
            ToolTipInterface toolTipInterface = hoveredOver.GetComponent<ToolTipInterface>();
            // if using tooltipInterface, grab custom tooltip position
            if (toolTipInterface)
            {
                rectTransformDiff = GameManager.mainCam.WorldToScreenPoint(toolTipInterface.customTooltipPosition.transform.position);
            }
            else // else get its physical location
            {
                rectTransformDiff = GameManager.mainCam.WorldToScreenPoint(hoveredOver.transform.position);
            }
        }

        // Placement runs as a coroutine because it needs a frame to pass for the layout to settle.
        StartCoroutine(ToolTipLayoutRebuildAndAdjust(tooltip, objectWidth, objectHeight, rectTransformDiff));
    }

    public IEnumerator ToolTipLayoutRebuildAndAdjust(GameObject tooltip, float objectWidth, float objectHeight, Vector2 hoveredObjectPosition)
    {
        float pixelPadding = 10f;
        RectTransform tooltipRect = tooltip.GetComponent<RectTransform>();

        // Warning tooltips use local position, if scale is changed, these calculations will not work
        if (tooltipRect.localScale.x != 1 || tooltipRect.localScale.y != 1)
        {
            Debug.LogWarning("WARNING: Tooltip local scale is not 1, off screen checking may be off");
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(tooltipRect);
        // The layout is forced to rebuild and then a frame is waited so the tooltip's rect reports
        // its final size; the width and height read below would otherwise be stale or zero for new
        // line content.
        yield return new WaitForEndOfFrame();  // wait for re-build

        // Apply offset to re-centerize
        float tooltipWidth = tooltipRect.rect.size.x;
        float tooltipHeight = tooltipRect.rect.size.y;

        // First calculate vertical offset
        Vector2 tooltipOffset = new Vector2(0, (objectHeight / 2) + pixelPadding);  // Set default to be above the hovered object
        Vector2 screenOffset = Vector2.zero;

        // This is the scale used for the hudmanager offset above, all tooltips are children of this
        float hudScale = 1 / tooltipRect.lossyScale.y;

        hoveredObjectPosition *= hudScale;  // Hovered object position will be in screen space, convert to tooltip space for calculations
        // This is the top edge of the screen in tooltip space; yTop is compared
        // against it to detect overflow above.
        float screenMaxY = Screen.height * hudScale;
        float screenMaxX = Screen.width * hudScale;


        // Calculate top bounds, width/height offsets
        float yTop = (hoveredObjectPosition.y + tooltipHeight) + tooltipOffset.y;  // Top Bound position of
        float yBottom = hoveredObjectPosition.y + tooltipOffset.y;

        float xMin = hoveredObjectPosition.x - tooltipWidth / 2;
        float xMax = hoveredObjectPosition.x + tooltipWidth / 2;

        // Vertical Slide
        if (yTop > screenMaxY)
        {
            // yDiff is how far the tooltip pokes past the top; sliding down by exactly that amount
            // puts its top edge on the screen edge.
            float yDiff = yTop - screenMaxY;
            tooltipOffset -= new Vector2(0, yDiff);  // Slide the tooltip offset to fit on screen

            // If we will fit the tooltip above the hovered object, or if the hovered object has no height, move slightly up, else slide sideways
            if ((yBottom - yDiff) >= (yBottom - pixelPadding) || objectHeight == 0)
            {
                tooltipOffset = new Vector2(0, (objectHeight / 2) + pixelPadding - yDiff);  // Slide the tooltip offset to fit on screen
            }
            else // Else move to either side of the object
            {
                // Move to left
                if (xMin - (tooltipWidth / 2) - (objectWidth / 2) - pixelPadding > 0)
                {
                    screenOffset = -new Vector2((tooltipWidth / 2) + (objectWidth / 2) + pixelPadding, 0);  // If there is space on left
                }
                // Move to right
                else if (xMax + (tooltipWidth / 2) + (objectWidth / 2) + pixelPadding < screenMaxX)
                {
                    screenOffset = new Vector2((tooltipWidth / 2) + (objectWidth / 2) + pixelPadding, 0);  // If there is space on right
                }
                else // else move below the hover object
                {
                    // Last resort when neither side has room: the whole tooltip goes under the
                    // object, its full height plus half the object height plus padding below the
                    // hovered point.
                    tooltipOffset = -new Vector2(0, tooltipHeight + (objectHeight / 2) + pixelPadding);  // Slide the tooltip offset to fit on screen  // Don't need horizontal adjust, as long is small enough to always fit
                }
            }
        }

        // Then calculate horizontal offset
        // If no screen offset has been set, then do horizontal
        if (screenOffset == Vector2.zero)
        {
            if (xMax > screenMaxX)
            {
                float xSlide = xMax - screenMaxX;
                // Slide to end of screen 
                screenOffset = -new Vector2(xSlide + pixelPadding, 0);
            }
            else if (xMin < 0)
            {
                // Slide to start of screen
                float xSlide = Mathf.Abs(xMin);
                screenOffset = new Vector2(xSlide + pixelPadding, 0);
            }
        }

        Vector3 toolTipPosition = (hoveredObjectPosition + tooltipOffset + screenOffset);
        // Skips sub-pixel moves so repeated recalculation while scrolling does not jitter the
        // tooltip.
        if (Vector2.Distance(tooltipRect.anchoredPosition, toolTipPosition) > 0.1f)  // Don't do small adjustments
            tooltipRect.anchoredPosition = toolTipPosition;

        // Reveal tooltip
        tooltip.GetComponent<CanvasGroup>().alpha = 1;
    }

    /// <summary>
    /// Builds a tooltip from the given data under the shared tooltip parent. A normal tooltip
    /// clears every previous tooltip and its compare tooltip first; a compare tooltip is added next
    /// to the existing one and placed relative to the original hovered object.
    /// </summary>
    public void AssignToolTip(ToolTipData data, bool isCompare = false)
    {
        currentTooltipData = data;
        // When assigning a new tooltip, set this object to the new location
        if (isCompare == false)
        {
            toolTipObject = data.location;

            Destroy(currentCompareToolTip);

            // Destroy old tooltip line pieces
            foreach (Transform child in toolTipParent.transform)
            {
                Destroy(child.gameObject);
            }
        }
        // A skill tooltip is not built on the button that currently owns the picker, so the picker
        // and a tooltip never stack on the same object.
        if (toolTipObject == pickerTooltipObject)  //Prevent actionbar from initializing a skill tooltip on the same object that hovered skills are shown
            return;

        // Instantiate tooltip prefab
        GameObject newToolTip = Instantiate(toolTipPrefab, toolTipParent.transform as RectTransform);

        newToolTip.name = data.title + " tooltip";

        // Keep reference to current tooltip
        if (isCompare)
            currentCompareToolTip = newToolTip;
        else
            currentTooltip = newToolTip;

        // Move tooltip to the front
        toolTipParent.transform.SetAsLastSibling();

        // Get text component
        string colonSpacing = "";
        // The subtitle goes on its own line only when one exists, so titles without a subtitle get
        // no blank line.
        if (data.subTitle != "")
            colonSpacing = "\n";

        // Assign text data to tooltip
        newToolTip.GetComponentInChildren<Text>().text = "<b>" + data.title + "</b>" + colonSpacing + "<size=20>" + data.subTitle + "</size>";
        newToolTip.GetComponentInChildren<Text>().color = data.titleColor;

        // Instantiate new lines
        if (data.info != null)
        {
            for (int i = 0; i < data.info.Count; i++)
            {
                // Empty strings mark optional sections that produced nothing; they are skipped
                // instead of leaving blank lines.
                if (data.info[i] == "")  // If the string is empty, then don't instantiate a line
                {
                    continue;
                }

                GameObject lineGameObject = Instantiate(toolTipLinePrefab, newToolTip.transform);
                lineGameObject.GetComponent<Text>().text = data.info[i];
            }
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(toolTipParent.transform as RectTransform);

        // Reposition tooltips
        if (!isCompare)
            CalculateToolTipOffSetAndMove(toolTipParent, data.location);
        else
            CalculateToolTipOffSetAndMove(toolTipParent, toolTipObject);  // If its a comopare tooltip, calculate compared to the irignal object's position
    }

    /// <summary>
    /// Returns a separator only when text already exists, so joined lines never start with a
    /// newline.
    /// </summary>
    public static string newLineIfExistingString(string input)
    {
        if (input != "")
        {
            return "\n";
        }
        return "";
    }

    /// <summary>
    /// Opens a picker next to a button. mode "Skill" lists unlocked skills; mode "SkillTree" lists
    /// a clear button, the currently equipped tree if it is no longer available, then every
    /// available tree. Any other mode leaves an empty picker and logs an error.
    /// </summary>
    public void AssignPickerToolTip(GameObject button, int index, string mode)
    {
        Destroy(pickerToolTip);
        pickerToolTip = null;
        pickerTooltipObject = button;
        // The previous picker is destroyed before a new one is made, so only one picker exists at
        // a time.
        pickerToolTip = Instantiate(pickerToolTipPrefab, gameObject.transform as RectTransform);
        pickerToolTip.GetComponent<PickerToolTipController>().Initialize(button, index);
        pickerGrid = pickerToolTip.GetComponent<PickerToolTipController>().pickerGrid;
        Transform pickerGridTransform = pickerGrid.transform;

        foreach (Transform child in pickerGridTransform)
        {
            Destroy(child.gameObject);
        }

        CalculateToolTipOffSetAndMove(pickerToolTip, button);

        // Instantiate new skill icons if needed
        if (mode == "Skill")
        {
            List<Skill> skillList = new List<Skill>(playerSkillManager.unlockedSkills.Values);
            RebuildSkillPickerGrid(button, index, pickerGridTransform, skillList);
        }
        else if (mode == "SkillTree")
        {
            pickerToolTip.GetComponentInChildren<Text>().text = "<b>Choose a class:</b>";

            // First create the clear skill tree button (for removing skilltree)
            GameObject newSkillTreeIconClear = Instantiate(SkillTreeIcon, pickerGridTransform);
            newSkillTreeIconClear.GetComponent<SkillTreeIconController>().isClearButton = true;
            newSkillTreeIconClear.GetComponent<SkillTreeIconController>().Initialize(null, index, button);

            // Then create the currently equipped one first
            GameObject currentSkillTreeSlot = button.GetComponent<SkillTreeSlot>().chosenTree;
            if (currentSkillTreeSlot)
            {
                string currentTreeID = currentSkillTreeSlot.GetComponent<LocalSkillTreeReference>().tree.id;

                // The equipped tree is added only when it is missing from the available list, so
                // it appears once and stays selectable even if it was taken out of that list.
                if (!playerSkillManager.availableSkillTrees.Contains(currentTreeID))
                {
                    // Set the icon data for the current skilltree
                    GameObject newSkillTreeIcon = Instantiate(SkillTreeIcon, pickerGridTransform);
                    newSkillTreeIcon.GetComponent<SkillTreeIconController>().Initialize(SkillTreeDatabase.GetSkillTreeRef(currentTreeID, false), index, button);
                }
            }

            // Then create the rest of the skill trees
            foreach (string skilltreeID in playerSkillManager.availableSkillTrees)
            {
                // Set the icon data for the clear choice button
                GameObject newSkillTreeIcon = Instantiate(SkillTreeIcon, pickerGridTransform);
                newSkillTreeIcon.GetComponent<SkillTreeIconController>().Initialize(SkillTreeDatabase.GetSkillTreeRef(skilltreeID, false), index, button);
            }
        }
        else
        {
            // Non-Valid mode!
            Debug.Log("ERROR: Invalid type for picker tooltip.");
        }
    }

    /// <summary>
    /// Refills the picker grid with a clear button followed by each given skill, leaving out the
    /// "Empty" placeholder and skills already on the skill bar so none can be placed twice.
    /// </summary>
    public void RebuildSkillPickerGrid(GameObject button, int index, Transform pickerGridTransform, List<Skill> skillList)
    {
        foreach (Transform child in pickerGridTransform)
        {
            Destroy(child.gameObject);
        }

        pickerToolTip.GetComponentInChildren<Text>().text = "<b>Choose a skill:</b>";

        // First create the clear skill button
        GameObject newSkillIconClear = Instantiate(SkillIcon, pickerGridTransform);
        // A null skill makes this icon act as the clear button.
        newSkillIconClear.GetComponent<SkillIconController>().Initialize(null, index, button);  // Send in a null skill reference, so it will not show and instead be a clear button

        // Update new skill icons if needed
        foreach (Skill skill in skillList)
        {
            if (skill.skillID == "empty")
                continue;

            // Skip if the skill is already on the action bar
            if (playerSkillManager.skillBar.Contains(skill.skillID))
                continue;

            // Set the icon data for the clear choice button
            GameObject newSkillIcon = Instantiate(SkillIcon, pickerGridTransform);
            newSkillIcon.GetComponent<SkillIconController>().Initialize(skill, index, button);

        }
    }

    /// <summary>
    /// Builds an item tooltip from base stats and affixes, with the title and subtitle coloured by
    /// rarity. Marks the tooltip as comparable so holding Left Alt can show the equipped
    /// counterpart.
    /// </summary>
    public void AssignItemToolTip(GridElement itemElementSource, bool isCompare = false, GameObject sourceLocationOverride = null)
    {
        // Set before any building so UpdateCompareToolTip knows the current tooltip is an item.
        isComparableToolTip = true;
        ItemData data = itemElementSource.itemData;
        List<string> textLineInfo = new List<string>();

        // For each base stat, build the text
        if (itemElementSource.ItemRef.baseStats.Count > 0)
        {
            foreach (PassiveEntry basestat in itemElementSource.ItemRef.baseStats)
            {
                if (basestat.stat)
                    textLineInfo.Add("<color=#bdbdbd>" + basestat.stat.GetStatModifierText(basestat.statModifierType, basestat.value) + "</color>");
            }
        }

        // For each affix in the item data, build the text
        foreach (AffixEntry affix in itemElementSource.itemData.affixes)
        {
            Affix affixReference = affix.GetAffixRef();

            // An affix can add both a skill line and a stat line; each is added only when it has
            // entries of that kind.
            if (affixReference.aquireSkills.Length > 0)
            {
                textLineInfo.Add(affixReference.GetSkillTextLine());
            }

            if(affixReference.affixEntries.Length > 0)
            {
                textLineInfo.Add(affixReference.GetTextLine(affix.value));
            }
        }

        ToolTipData Tip = new ToolTipData
        {
            location = sourceLocationOverride ?? itemElementSource.gameObject,
            title = data.itemName,
            subTitle = HUDManager.GetTextWithColor(data.rarity.ToString(), ItemGenerator.instance.rarityColors[(int)data.rarity]),
            info = textLineInfo,
            titleColor = ItemGenerator.instance.rarityColors[(int)data.rarity]
        };

        AssignToolTip(Tip, isCompare);
    }

    /// <summary>
    /// Builds a skill tooltip. remainingDuration replaces the countdown or adds a
    /// remaining-duration line when above zero; isFloorEffect hides weapon and range lines;
    /// statusEffectMultiplier scales shown stacks; remainingActivations shows only for floor
    /// effects when above zero; isHidden shows only an "Unknown" title.
    /// </summary>
    public void AssignSkillToolTip(GameObject source, Skill skill, int remainingDuration = 0, bool isFloorEffect = false, int statusEffectMultiplier = 1, int remainingActivations = -1, bool isHidden = false)
    {
        List<string> textLineInfo = new List<string>();

        if (isHidden)
        {
            ToolTipData unknownEffectTip = new ToolTipData()
            {
                location = source,
                title = "Unknown",
            };
            AssignToolTip(unknownEffectTip);

            return;
        }

        string subTitle = "";

        // Display if this is a reaction or a status effect or card or skill
        if (skill is Reaction)
        {
            subTitle = "Reaction";
        }

        if(skill is Summon summon)
        {
            subTitle = "Cell layer: " + summon.summonCellObjectType;
        }

        // Display skill tags, formated nicely
        string skillTagString = "  ";
        foreach (Stat tag in skill.tags)
        {
            skillTagString += HUDManager.GetTextWithColor(tag.name, ColorSelector.colors.UIGrey);
            skillTagString += "  ";
        }

        if (skillTagString != "  ")  // Only add the tags if some have been added
        {
            textLineInfo.Add(skillTagString);
        }

        // If skill ends turn on use, show it in the tooltip
        if (skill.endsTurn)
        {
            textLineInfo.Add(HUDManager.GetTextWithColor("Ends turn on use", ColorSelector.colors.UIAlert));
        }

        string otherPropsText = "";

        // Self-cast skills are left out because they never target enemies anyway.
        if (!skill.hitNonAllies && !skill.isSelfCast)
            otherPropsText += "Does Not Hit Enemies";

        if (skill.hitAllies)
            otherPropsText += newLineIfExistingString(otherPropsText) + "Can Hit Allies";
        if (skill.hitSelf && !skill.isSelfCast)
            otherPropsText += newLineIfExistingString(otherPropsText) + "Can Hit User";   // only show hit self if not cast on self
        if (otherPropsText != "")
            textLineInfo.Add(otherPropsText);

        // If skill has uses per turn, show it
        if (skill.usesPerTurn > 0)
            textLineInfo.Add("Uses per turn: " + skill.usesPerTurn);

        // If skill changes to other skill on use, show it
        if (skill.nextSkill)
        {
            textLineInfo.Add("Changes to " + skill.nextSkill.displayName + " on use");
        }

        // Match database description with tooltip
        if (skill.description != "" && skill.description != "MISSING")
        {
            textLineInfo.Add(skill.description);
        }

        if (skill.cooldown != 0)
        {
            textLineInfo.Add("Cooldown: " + skill.cooldown + " turn(s)");
        }

        Movement skillMovement = skill as Movement;
        if (skillMovement != null && skillMovement.b_canMoveThroughEntities)
        {
            textLineInfo.Add("Cannot be damaged while traveling");
        }

        if (skill.isSelfCast)
        {
            textLineInfo.Add("Skill can only be used on self");
        }

        if (skill.cellMustBeEmpty)
        {
            Summon summonSkill = skill as Summon;
            if (summonSkill != null && summonSkill.summonCellObjectType == CellObjectType.BACKGROUND)
            {
                textLineInfo.Add("Target cell(s) must not have a background object already");
            }
            else
            {
                // Dont show empty cell requirement if summon is on background cell
                textLineInfo.Add("Target cell(s) must be empty");
            }
        }

        // Add the required weapon(s)
        string weaponString = "Required weapon type(s): ";
        if (skill.allowedWeapons.Count == 0)
        {
            weaponString += "None";
        }
        else
        {
            for (int i = 0; i < skill.allowedWeapons.Count; i++)
            {
                // If index is zero, don't add the string plus operator the
                if (i == 0)
                {
                    weaponString += skill.allowedWeapons[0];
                }
                else
                {
                    weaponString += ", " + skill.allowedWeapons[i];
                }
            }
        }

        // Don't show weapons for floor effects, calculation will not be skill as expected.
        if (!isFloorEffect)
        {
            textLineInfo.Add(weaponString);
        }

        if (skill.ignoreReactions)
        {
            textLineInfo.Add("Does not activate reactions");
        }

        if (skill.repeatCount > 0)
        {
            // A skill that repeats by consuming status stacks reports that instead; both being set
            // only logs a warning and the fixed repeat count is not shown.
            if (!skill.skillRepeatStatusEffectConsumption)
            {
                textLineInfo.Add("Skill repeats " + skill.repeatCount + " times");
            }
            else  // Fallback case if skillRepeatList is not zero length also
            {
                Debug.LogWarning("WARNING: " + skill.name + " has a skillRepeatStatusEffectConsumption and a non-zero repeatCount.");
            }
        }

        // Add this from CheckSkillRepeatStatusEffectConsumption() to show in tooltip, doesn't use same function to prevent making duplicate skills
        if(skill.skillRepeatStatusEffectConsumption)
        {
            textLineInfo.Add("Skill repeats for every " + skill.skillRepeatStatusEffectConsumptionCost + " stack(s) of: " + skill.skillRepeatStatusEffectConsumption.name);
        }

        // Only show range if it has a range
        if (skill.range != 0 && !isFloorEffect)
        {
            if(skill.isCascade && skill is TargetCast)
            {
                textLineInfo.Add("Skill affects each cell in range");
            }
            textLineInfo.Add("Range: " + skill.range + " cell(s)");
        }

        // Add the resource cost text
        string resourceText = "";
        for (int i = 0; i < skill.resourceCosts.Length; i++)
        {
            Skill.CostType type = skill.resourceCosts[i].costType;  // Pull reference up here
            float resourceValue = 0;
            
            // Check instance value for player, currently the skill will not track the instance values, can be changed later
            Stat playerResourceStat = playerController.characterStatController.GetCurrentStat(skill.resourceCosts[i].resourceType.ToString());
            if(playerResourceStat)
            {
                // Adjust for base calculation
                resourceValue = Mathf.Round((playerResourceStat as AttributeStat).GetResourceCostValueWithBase(skill.resourceCosts[i].value));
            }
            else
            {
                Debug.LogError("ERROR: resource stats not found in stat instance");
            }

            string resourceCostName = "";
            if (skill.resourceCosts[i].resourceType == ResourceType.StatusEffect)
            {
                resourceCostName = skill.resourceCosts[i].statusEffectCost.name + " (Status Effect)";
            }
            else
            {
                resourceCostName = skill.resourceCosts[i].resourceType.ToString();
                // The raw enum name assigned just above is replaced by the stat database's display
                // name.
                resourceCostName = StatDatabase.GetStatRef(skill.resourceCosts[i].resourceType.ToString()).displayName;  // Convert to display name
            }

            // Special tooltip case for movement
            if (skill is Movement)
            {  
                resourceText += resourceCostName + " Cost Per Unit: " + resourceValue;
            }
            else
            {   // Regular skill
                switch (type)
                {
                    case Skill.CostType.Numeric:
                        // A positive value is a cost, a negative one is a gain, and zero adds no
                        // text.
                        if(resourceValue > 0)
                            resourceText += resourceCostName + " Cost: " + resourceValue;
                        else if (resourceValue < 0)
                            resourceText += "Gain " + Mathf.Abs(resourceValue) + " " + resourceCostName + " on use";
                        break;
                    case Skill.CostType.Percentage:
                        if (resourceValue > 0)
                            resourceText += resourceCostName + " Cost: " + resourceValue + "% of max";
                        else if (resourceValue < 0)
                            resourceText += "Gain " + Mathf.Abs(resourceValue) + "% of max " + resourceCostName + " on use";
                        break;
                    case Skill.CostType.All:
                        resourceText += "All remaining " + resourceCostName;
                        break;
                    case Skill.CostType.Refill:
                        resourceText += "Refill " + resourceCostName + " on use";
                        break;
                }

                // Add newline to next line of string
                if (i != skill.resourceCosts.Length - 1)
                {
                    resourceText += "\n";
                }
            }
        }

        // Add the resource cost text
        if (resourceText != "")
        {
            resourceText = "Resource Cost(s): \n" + resourceText;
            textLineInfo.Add(resourceText);
        }

        // Add unique reaction tooltip
        if (skill is Reaction)
        {
            int reactionMovement = (skill as Reaction).movement;
            if (reactionMovement > 0)
            {
                textLineInfo.Add("Move forward " + reactionMovement + " cell when reaction is activated");
            }
            else if (reactionMovement < 0)
            {
                textLineInfo.Add("Move back " + Mathf.Abs(reactionMovement) + " cell when reaction is activated");
            }
        }

        // Add unique timedactivation tooltip
        if (skill is TargetCast)
        {
            TargetCast timedActivation = skill as TargetCast;
            if(timedActivation.timedCountdown > 0)
            {
                string turnNumberText = timedActivation.timedCountdown.ToString();
                // A running countdown shows the turns left instead of the skill's full countdown.
                if (remainingDuration > 0)
                {
                    turnNumberText = remainingDuration.ToString();
                }
                textLineInfo.Add("Skill activates on selected cell after " + turnNumberText + " turn(s)");
            }
            else
            {
                if(remainingDuration > 0)
                    textLineInfo.Add("Remaining Duration: " + remainingDuration + " turn(s)");
            }

        }

        // Add projectile count if its greater than 1
        Projectile projSkill = skill as Projectile;
        if (projSkill != null && projSkill.projectileCount > 1)
        {
            textLineInfo.Add("Number of projectiles: " + projSkill.projectileCount);
        }

        // Add AOE Radius
        if (skill.tags.Exists(x => x.id == "AOE") && skill.radius > 0)
        {
            textLineInfo.Add("AOE Radius: " + skill.radius);
        }

        // Add floor effect
        if (skill.floorEffect)
        {
            string spawnChance = "Creates ";
            if (skill.floorEffectPercentChance < 100)
                spawnChance = skill.floorEffectPercentChance.ToString() + "% chance to create ";

            textLineInfo.Add(spawnChance + skill.floorEffect.name);
        }

        // Add custom skill data if any is pressent
        if (skill.customSkillData.Length > 0)
        {
            string customSkillDataString = "";
            for (int i = 0; i < skill.customSkillData.Length; i++)
            {
                customSkillDataString += newLineIfExistingString(customSkillDataString) +
                                        skill.customSkillData[i].toolTipText + " " + skill.customSkillData[i].value.ToString();
            }
            textLineInfo.Add(customSkillDataString);
        }

        if (isFloorEffect && remainingActivations > 0)
            textLineInfo.Add("Remaining Activations: " + remainingActivations);

        if (skill.hitCount > 1)
        {
            textLineInfo.Add("Hits " + skill.hitCount + " times");
        }

        // Add damage data, if exists
        if (skill.minAdjustedDamage != 0 || skill.maxAdjustedDamage != 0 || (skill.damageData.spentResourceDamages != null && skill.damageData.spentResourceDamages.Length > 0))
        {
            if(!skill.damageShotgunning)
                textLineInfo.Add("Damages target once per skill use");

            string damageDataText = "";

            // Accuracy is a multiplier, not a flat modifier, so append 0 percent effectiveness text line
            if (skill.targetDodgeEffectiveness == 0 || skill.alwaysHit)
            damageDataText += "Skill hits can not be dodged" + "\n";
            else if(skill.targetDodgeEffectiveness != 100)
            damageDataText += "Target dodge effectiveness: " + (skill.targetDodgeEffectiveness > 100 ? HUDManager.GetTextWithColor(skill.targetDodgeEffectiveness.ToString(), ColorSelector.colors.deBuffedColor) : HUDManager.GetTextWithColor(skill.targetDodgeEffectiveness.ToString(), ColorSelector.colors.buffedColor)) + "%" + "\n";

            Skill.SkillDamageData damageData = skill.damageData;

            // Each adjusted value is shown in brackets after the base value, green when higher and
            // red when lower; the bracket is left out when both are equal.
            Color accuracyModifierValueColor = skill.adjustedSkillAccuracyPercent > damageData.baseSkillAccuracyPercent ? ColorSelector.colors.buffedColor : ColorSelector.colors.deBuffedColor;
            string accuracyModifiedValue = "(" + HUDManager.GetTextWithColor(skill.adjustedSkillAccuracyPercent.ToString(), accuracyModifierValueColor) + "%)";
            if (skill.adjustedSkillAccuracyPercent == damageData.baseSkillAccuracyPercent)
                accuracyModifiedValue = "";
            damageDataText += "Accuracy Modifier: " + (damageData.baseSkillAccuracyPercent < 0 ? "-" : "+") + Mathf.Abs(damageData.baseSkillAccuracyPercent) + "% " + accuracyModifiedValue + "\n";

            Color critChanceValueColor = skill.adjustedPercentCritChance > damageData.baseCritChance ? ColorSelector.colors.buffedColor : ColorSelector.colors.deBuffedColor;
            string critChanceModifiedValue = "(" + HUDManager.GetTextWithColor(skill.adjustedPercentCritChance.ToString(), critChanceValueColor) + "%)";
            if (skill.adjustedPercentCritChance == damageData.baseCritChance)
                critChanceModifiedValue = "";
            damageDataText += "Critical hit chance: " + damageData.baseCritChance + "% " + critChanceModifiedValue + "\n";

            Color critDamageModifierValueColor = skill.adjustedPercentCritDamage > damageData.baseCritDamagePercent ? ColorSelector.colors.buffedColor : ColorSelector.colors.deBuffedColor;
            string critDamageModifiedValue = "(" + HUDManager.GetTextWithColor(skill.adjustedPercentCritDamage.ToString(), critDamageModifierValueColor) + "x)";
            if (skill.adjustedPercentCritDamage == damageData.baseCritDamagePercent)
                critDamageModifiedValue = "";
            // The critical damage line is only shown when the adjusted multiplier is above zero.
            if(skill.adjustedPercentCritDamage > 0)
                damageDataText += "Critical Damage Multiplier: " + damageData.baseCritDamagePercent + "x " + critDamageModifiedValue + "\n";

            if (skill.minAdjustedDamage == skill.maxAdjustedDamage)
            {
                damageDataText += "Damage: " + skill.minAdjustedDamage;
            }
            else
            {
                damageDataText += "Damage: " + skill.minAdjustedDamage + " - " + skill.maxAdjustedDamage;
            }

            // Add damage from spent resources, if any
            Skill.SpentResourceDamage[] spentResourceDamages = skill.damageData.spentResourceDamages;
            if (spentResourceDamages != null && spentResourceDamages.Length > 0)
            {
                damageDataText += "\n";  // Add newline before
                string spentResourceTextLine = "";
                for (int i = 0; i < spentResourceDamages.Length; i++)
                {
                    Skill.SpentResourceDamage currentResource = spentResourceDamages[i];
                    spentResourceTextLine += newLineIfExistingString(spentResourceTextLine) + "+" + currentResource.multiplier + " damage for each " + currentResource.resourceType + " spent on this skill";
                }
                damageDataText += spentResourceTextLine;
            }

            textLineInfo.Add(damageDataText);
        }

        // Add if adjustedHealOnHit
        if (skill.adjustedHealOnHit != 0 || skill.adjustedPercentLeechOnHit != 0)
        {
            string healOnHitText = "";
            if (skill.adjustedHealOnHit > 0)
                healOnHitText += "Heal " + skill.adjustedHealOnHit + " life on hit";
            if (skill.adjustedPercentLeechOnHit > 0)
            {
                if (healOnHitText != "")
                    healOnHitText += "\n";
                healOnHitText += "Heal " + skill.adjustedPercentLeechOnHit + "% of damage dealt on hit";
            }

            textLineInfo.Add(healOnHitText);
        }

        // Healing text line
        if (skill.minAdjustedHeal != 0 || skill.maxAdjustedHeal != 0)
        {
            string healingText = "";
            if (skill.minAdjustedHeal == skill.maxAdjustedHeal)
            {
                healingText += "Heal: " + skill.minAdjustedHeal;
            }
            else
            {
                healingText += "Heal: " + skill.minAdjustedHeal + " - " + skill.maxAdjustedHeal;
            }

            textLineInfo.Add(healingText);
        }

        // If skill has status effects that trigger on hit, tell the player if they are resisted or not
        if (skill.statusEffects.Count > 0 || skill.knockback != 0)
        {
            if (!skill.effectShotgunning)
                textLineInfo.Add("Applies effects on target once per skill use");

            if (skill.targetEffectDodgeEffectiveness == 0 || skill.alwaysApplyEffects)
                textLineInfo.Add("Skill effects can not be dodged");
            else if (skill.targetEffectDodgeEffectiveness != 100)
                textLineInfo.Add("Target effect dodge effectiveness: " + skill.targetEffectDodgeEffectiveness + "%");
        }

        // Stunning tooltip
        if (skill.minAdjustedStun != 0 || skill.maxAdjustedStun != 0)
        {
            string stunningText = "";
            if (skill.minAdjustedStun == skill.maxAdjustedStun)
            {
                stunningText += "Stun: " + skill.minAdjustedStun;
            }
            else
            {
                stunningText += "Stun: " + skill.minAdjustedStun + " - " + skill.maxAdjustedStun;
            }

            textLineInfo.Add(stunningText);
        }

        if (skill.knockback > 0)
            textLineInfo.Add("Pushes target " + skill.knockback + " cell(s)");
        else if (skill.knockback < 0)
            textLineInfo.Add("Pulls target " + Mathf.Abs(skill.knockback) + " cell(s)");

        // Add applied status effects
        if (skill.statusEffects.Count > 0)
        {
            string statusEffectText = "Applies status effect(s): \n";
            for (int i = 0; i < skill.statusEffects.Count; i++)
            {
                StatusEffect skillStatus = skill.statusEffects[i].statusEffect;
                // Shown stacks are stacks per application times the multiplier. Example: 2 stacks
                // with a multiplier of 3 shows [6].
                statusEffectText += "[" + (skill.statusEffects[i].stacksPerApplication * statusEffectMultiplier) + "] "
                                    + skillStatus.name + " for " + skill.statusEffects[i].duration + " turn(s)";
                string subText = "";
                if (skillStatus.description != "" && skillStatus.description != "MISSING")
                {
                    subText += skillStatus.description;
                }

                // Status text is built for a single stack and labelled "per stack", since the
                // stack count is already shown in the brackets before the name.
                subText += skillStatus.GetStatusText(1, true); // Don't use skillsourcemodifier for determining per stack modifier

                if (subText != "")
                {
                    statusEffectText += HUDManager.GetTextWithColor("\n<i>" + subText + "</i>" + "\nper stack", ColorSelector.colors.UIGrey);
                }

                // Skip adding newline if its the last element
                if (i != skill.statusEffects.Count - 1)
                {
                    statusEffectText += "\n";
                }
            }
            textLineInfo.Add(statusEffectText);
        }

        // If no remaining duration, trigger reaction tooltips, else don't show reactionInfo for floor effects
        ToolTipData Tip = new ToolTipData
        {
            location = source,
            title = skill.displayName,
            info = textLineInfo,
            subTitle = subTitle,  // May want to add rank here or something for upgrades
        };
        // Disable floor effects skill damage
        Tip.isFloorEffect = isFloorEffect;

        AssignToolTip(Tip);

        // After the tooltip has been assigned, recursively add next tooltip, if there is a next skill (ignore if we have already tooltipped this type of skill before, recursions are limited to two)
        if (skill.nextSkill != null && toolTipParent.transform.Find(skill.nextSkill.displayName + " tooltip") == null)
        {
            // The next skill's values are calculated for the player before display so its costs
            // and damage match the current character.
            skill.nextSkill.CalculateSkillData(playerController);  // Copy costs / damages / etc.
            // This call is normal rather than compare, so it clears the tooltip just built; only
            // the last skill in the chain stays visible.
            AssignSkillToolTip(source, skill.nextSkill);
        }

    }

    /// <summary>
    /// Builds a reaction tooltip. A hidden reaction shows only placeholder text; otherwise movement
    /// and the names of applied status effects are listed.
    /// </summary>
    public void AssignReactionSkillToolTip(GameObject source, Reaction skill, bool isHidden)
    {
        List<string> textLineInfo = new List<string>();

        string title = "";
        if (isHidden)
        {
            title = "Unknown Reaction";
            textLineInfo.Add("Unknown Effects");
        }
        // Display if this is a reaction or a status effect or card or skill
        else
        {
            title = skill.displayName;

            int reactionMovement = skill.movement;
            if (reactionMovement > 0)
            {
                textLineInfo.Add("Move forward " + reactionMovement + " cell when reaction is activated");
            }
            else if (reactionMovement < 0)
            {
                textLineInfo.Add("Move back " + Mathf.Abs(reactionMovement) + " cell when reaction is activated");
            }

            // The header is added when there are resource costs even if no status effects exist,
            // so it can appear with nothing listed under it.
            if (skill.statusEffects.Count > 0 || skill.resourceCosts.Length > 0)
            {
                string statusEffectText = "Applies status effect(s) when activated: \n";
                for (int i = 0; i < skill.statusEffects.Count; i++)
                {
                    StatusEffect skillStatus = skill.statusEffects[i].statusEffect;
                    statusEffectText += skillStatus.name;

                    // Skip adding newline if its the last element
                    if (i != skill.statusEffects.Count - 1)
                    {
                        statusEffectText += "\n";
                    }
                }
                textLineInfo.Add(statusEffectText);
            }
        }

        ToolTipData Tip = new ToolTipData
        {
            location = source,
            title = title,
            info = textLineInfo,
        };

        AssignToolTip(Tip);
    }

    /// <summary>
    /// Builds a status effect tooltip with its source, description, effect text for the current
    /// stack count and the turns remaining.
    /// </summary>
    public void AssignEffectToolTip(GameObject source, StatusEffect status, string effectSourceName, int stacks, int duration)
    {
        List<string> textLineInfo = new List<string>();

        // Add source of status effect
        textLineInfo.Add("Source: " + effectSourceName);

        // Flavor text
        if (status.description != "" && status.description != "MISSING")
            textLineInfo.Add(status.description);

        // Add buff debuff tooltip
        string statusModifierString = status.GetStatusText(stacks, false);
        if (statusModifierString != "")
            textLineInfo.Add(statusModifierString);

        // Add duration counter
        textLineInfo.Add(duration + " turn(s) remaining");

        ToolTipData Tip = new ToolTipData
        {
            location = source,
            title = status.name,
            info = textLineInfo,
        };

        AssignToolTip(Tip);
    }

    /// <summary>
    /// Lists current versus max adrenaline, then the damage-dealt and damage-taken counts against
    /// the gain thresholds read from the user's stats.
    /// </summary>
    public void AssignAdrenalineToolTip(AdrenalineController adrenalineController)
    {
        List<string> textLineInfo = new List<string>();

        // Add current adrenaline value
        textLineInfo.Add(adrenalineController.currentValue + "/" + adrenalineController.maxValue);

        // Get user's stat controller to see bonuses
        textLineInfo.Add("Damage Dealt: " + adrenalineController.damageAdrenalineCount + "/"
                                          + adrenalineController.user.GetComponent<CharacterStatController>().GetCurrentStat("ArenalineDamageDealtGain").GetValueWithMultipliers());
        textLineInfo.Add("Damage Taken: " + adrenalineController.damageTakenAdrenalineCount + "/"
                                          + adrenalineController.user.GetComponent<CharacterStatController>().GetCurrentStat("ArenalineDamageTakenGain").GetValueWithMultipliers());

        ToolTipData Tip = new ToolTipData
        {
            location = adrenalineController.tooltipPosition,
            title = "Adrenaline Gain",
            info = textLineInfo,
        };

        AssignToolTip(Tip);
    }

    // Assign the passive node's data
    public void AssignSkillTreeNodeToolTip(PassiveNode nodeRef, GameObject GUINode)
    {
        List<string> textLineInfo = new List<string>();

        for (int i = 0; i < nodeRef.passives.Length; i++)
        {
            PassiveEntry currentEntry = nodeRef.passives[i];
            if (currentEntry.stat)
            {
                textLineInfo.Add(currentEntry.stat.GetStatModifierText(currentEntry.statModifierType, currentEntry.value));
            }
        }

        for (int i = 0; i < nodeRef.skillAquire.Length; i++)
        {
            Skill currentSkill = nodeRef.skillAquire[i];
            if (currentSkill)
            {
                textLineInfo.Add("Aquire " + currentSkill.displayName + " skill");
            }
        }

        ToolTipData Tip = new ToolTipData
        {
            location = GUINode,
            title = nodeRef.title,
            info = textLineInfo,
        };

        AssignToolTip(Tip);
    }

    /// <summary>
    /// Shows the equipped item that fits the same slot next to the current item tooltip. Runs only
    /// for item tooltips, and only once until the compare tooltip is removed.
    /// </summary>
    public void UpdateCompareToolTip()
    {
        if (isComparableToolTip && currentTooltip && !currentCompareToolTip)
        {
            GridElement tooltipItem = toolTipObject.GetComponent<GridElement>();

            // Check if it hovering over a shop item
            if (tooltipItem == null)
            {
                // Shop entries hold the generated item on a separate object, so the grid element
                // is fetched from there.
                tooltipItem = toolTipObject.GetComponent<ShopElement>().generatedItem.GetComponent<GridElement>();
            }

            // If there is a item, show the equipped counterpart
            if (tooltipItem != null)
            {
                 // If the item is already equipped, don't compare items
                if (tooltipItem.equippedAt)
                    return;

                EquipmentContainerBase[] containers = HUDManager.manager.EquipmentPanel.GetComponentsInChildren<EquipmentContainerBase>();

                foreach (EquipmentContainerBase container in containers)
                {
                    if (container.equippedItem && container.EquipmentSlotTypeCheck(tooltipItem.ItemRef))
                    {
                        // Show the compare item tooltip
                        if (container.EquipmentSlotTypeCheck(tooltipItem.ItemRef))
                        {
                            // Hides the original tooltip, we will have to recalculate after, so back up 
                            toolTipParent.GetComponent<CanvasGroup>().alpha = 0;

                            AssignItemToolTip(container.equippedItem, true);
                        }
                    }
                }
            }
            else
            {
                Debug.Log("Item not found for tooltip compare.");
            }
        }
    }

    /// <summary>
    /// Hides and destroys all tooltips under the parent and clears the hovered object and stored
    /// data. Returns early if the parent no longer exists.
    /// </summary>
    public void CloseToolTip()
    {
        if (!toolTipParent)
            return;

        toolTipParent.GetComponent<CanvasGroup>().alpha = 0;
        foreach (Transform child in toolTipParent.transform)
        {
            Destroy(child.gameObject);  // Destroy old ones
        }

        isComparableToolTip = false;

        toolTipObject = null;
        Destroy(currentTooltip);
        currentTooltip = null;
        currentTooltipData = null;  // Clear current tooltip data
    }

    /// <summary>
    /// Closes the picker and releases the hotkey lock so keys work again once the picker is gone.
    /// </summary>
    public void CloseSkillPickerToolTip()
    {
        if (pickerToolTip == null)
            return;

        HUDManager.isHotKeyLock = false;
        pickerToolTip.GetComponent<CanvasGroup>().alpha = 0;
        pickerTooltipObject = null;
        Destroy(pickerToolTip);
    }


    private void Update()
    {
        // Keep recalculating location if its the skill tree by polling in update, nasty but no better way right now
        if (KeyBinder.GetKey(KeyCode.LeftAlt))
        {
            UpdateCompareToolTip();
        }
        else if(currentCompareToolTip)
        {
            // Hide the original tooltip, which will need to be recalculated after
            toolTipParent.GetComponent<CanvasGroup>().alpha = 0;

            Destroy(currentCompareToolTip);
            currentCompareToolTip = null;

            CalculateToolTipOffSetAndMove(toolTipParent, toolTipObject);
        }

        // If the toolTipObject is not active, close the tooltip
        if(toolTipObject && !toolTipObject.activeInHierarchy)
        {
            CloseToolTip();
            CloseSkillPickerToolTip();
        }

        // Scrolling zooms the skill tree canvas or scrolls HUD content, which moves the hovered
        // object, so the tooltip is placed again on scroll.
        if (skillTreeCanvasController.isActive)
        {
            bool isScrolling = Mathf.Abs(Input.GetAxis("Mouse ScrollWheel")) > float.Epsilon;

            if (isScrolling && toolTipObject && toolTipObject.GetComponentInParent<SkillTreeController>() && currentTooltip)
            {
                // Recalculate with new scale, snapping to front to event
                CalculateToolTipOffSetAndMove(toolTipParent, toolTipObject);
            }
        }
        else
        {
            // Recalculate for HUD tooltips with mouseScroll
            bool scrollingThisFrame = Mathf.Abs(Input.GetAxis("Mouse ScrollWheel")) > float.Epsilon;
            // HUD tooltips are only replaced when the pointer is not over UI.
            if (scrollingThisFrame && toolTipObject && currentTooltip && !EventSystem.current.IsPointerOverGameObject())
            {
                CalculateToolTipOffSetAndMove(toolTipParent, toolTipObject);
            }
        }

        if (pickerToolTip)
        {
            if (skillTreeCanvasController.isActive)
            {
                bool isScrolling = Mathf.Abs(Input.GetAxis("Mouse ScrollWheel")) > float.Epsilon;

                // Scrolling the skill tree closes the picker instead of moving it.
                if (isScrolling)
                {
                    CloseSkillPickerToolTip();
                }

                // Holding the left button drags the skill tree, so the picker follows its button
                // while dragging.
                if (Input.GetMouseButton(0) && pickerTooltipObject)
                {
                    CalculateToolTipOffSetAndMove(pickerToolTip, pickerTooltipObject);
                }

                // If the player has pressed escape or X, then close the picker
                if (KeyBinder.GetKey(KeyCode.Escape) || KeyBinder.GetKey(KeyCode.X))
                {
                    CloseSkillPickerToolTip();
                    CloseToolTip();
                }
            }
            else
            {
                // Picker tooltips are closed if they are not hovered over, and some input keys are pressed
                if (!RectTransformUtility.RectangleContainsScreenPoint(pickerToolTip.GetComponent<RectTransform>(), Input.mousePosition))
                {
                    if (Input.GetMouseButton(0))
                    {
                        CloseSkillPickerToolTip();
                        CloseToolTip();
                    }

                    // Escape always closes picker if not hovering
                    if (KeyBinder.GetKey(KeyCode.Escape))
                    {
                        CloseSkillPickerToolTip();
                    }
                }
                // Escape also closes the tooltip if hovering over
                else
                {
                    // If the player has pressed escape, then close the picker
                    if (KeyBinder.GetKey(KeyCode.Escape))
                    {
                        CloseSkillPickerToolTip();
                        CloseToolTip();
                    }
                }
            }
        }

        hasScrolledLastFrame = (Input.GetAxis("Mouse ScrollWheel") != 0f); // forward
    }
}
