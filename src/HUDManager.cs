/*
 * Runs the in-game HUD as a scene singleton: it builds the left skill bar, tracks which tab is
 * showing on each of the two side panels, and turns key presses into panel, pause and skill
 * actions every frame. Awake creates the skill buttons and the two-slot storage-grid array, and
 * Start then reads GameManager.manager and opens the CHARACTER tab, so that tab should already be
 * registered on one side or an error is logged. SwitchTabWindow writes the visible tab's storage
 * grid into its side's slot, and FindOppositeStorageGrid reads those slots to find the other
 * side's grid. Static fields let other components reach the skill buttons, lock hotkeys or check
 * whether a skill cost preview is showing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using HUDExtensionMethods;

public class HUDManager : MonoBehaviour
{
    public enum PanelTabType
    {
        STASH,
        SHOP,
        SKILLTREE,
        JOURNAL,
        CHARACTER,
        /// <summary>
        /// Equals the count of the five tab members before it, 5.
        /// </summary>
        PANELTABTYPE_NUM
    }

    /// <summary>
    /// Cast to int to index currentOpenStorageGrid, so LEFT is slot 0 and RIGHT is slot 1.
    /// </summary>
    public enum PanelSide
    {
        LEFT,
        RIGHT
    }

    /// <summary>
    /// Each tab type maps to at most one controller per side; registering the same type twice on
    /// one side makes Dictionary.Add throw.
    /// </summary>
    private IDictionary<PanelTabType, TabController> left_TabDict = new Dictionary<PanelTabType, TabController>();
    private IDictionary<PanelTabType, TabController> right_TabDict = new Dictionary<PanelTabType, TabController>();

    /// <summary>
    /// Set by the first HUDManager to wake; later instances leave it unchanged.
    /// </summary>
    public static HUDManager manager;

    /// <summary>
    /// While true, Update returns before reading any hotkey; PickerToolTipController sets it while
    /// its search field is selected.
    /// </summary>
    public static bool isHotKeyLock;

    [Header("SkillBar")]
    public int leftSkillBarCount = 12;  
    /// <summary>
    /// Entry i has skillIndex i and is pressed by numeric hotkey i in Update.
    /// </summary>
    public static List<SkillButtonHandler> LeftSkillBarList;
    /// <summary>
    /// True from ShowSkillCostPreview until ResetSkillCostPreviews, so a reset only runs when a
    /// preview is showing.
    /// </summary>
    public static bool isSkillCostPreviewEnabled;

    [Header("Panel Refs")]
    [SerializeField] private SidePanelManager left_Panel;
    [SerializeField] private SidePanelManager right_Panel;

    public SkillTreeCanvasController skillTreeCanvasController;

    [Header("Status Display Refs")]
    public Text turnText;
    public Text questDisplayText;

    [Space(10)]
    public Transform leftStatusDisplay;
    public Transform leftSummonsDisplay;
    public Transform rightStatusDisplay;
    public Transform rightSummonsDisplay;

    [Space(10)]
    public GameObject textPrompt;

    [Space(10)]
    public GameObject LeftAdrenalineDisplay;
    public GameObject RightAdrenalineDisplay;
    
    [Space(10)]
    public GameObject XPBar;
    public CurrencyDisplayController currencyDisplayController;

    [Header("Stat Display Refs")]
    public Transform playerStatPanel;

    [Space(5)]
    public NPCStatDisplayController npcStatDisplayController;

    [Header("Pause Panel")]
    public GameObject PausePanel;
    public GameObject Keybinds;
    public GameObject leftSkillBar;
    public GameObject SkillButton;

    [Header("Equipment Refs")]
    public GameObject EquipmentPanel;
    public WeaponContainer mainHandSlot;
    public WeaponContainer offHandSlot;

    [Header("Quest Journal")]
    public JournalController journalController;

    [Header("UI Prefabs")]
    public GameObject iconPrefab;
    [Space(10)]
    public GameObject characterCanvasPrefab;
    public GameObject hitSplashPrefab;
    [Space(10)]
    public GameObject textLinePrefab;

    [Header("UI Icons")]
    public Sprite AIActionIcon;

    [Header("Other")]
    public EventSystem eventSystem;

    public DebugControl debugControl;

    private GameManager gameManager;
    /// <summary>
    /// Slot 0 holds the left side's visible tab grid and slot 1 the right side's.
    /// </summary>
    private static StorageGrid[] currentOpenStorageGrid;
    /// <summary>
    /// The running fade, kept so a new prompt can stop it before it hides the new text.
    /// </summary>
    private Coroutine textPromptCO;

    private void Awake()
    {
        if (manager == null)
        {
            manager = this;
        }
    
        // Replaces any turnText set in the inspector; if no child named "Turn Text" exists, Find
        // returns null and GetComponent throws.
        turnText = transform.Find("Turn Text").GetComponent<Text>();
    
        LeftSkillBarList = new List<SkillButtonHandler>();

        // With leftSkillBarCount 12, this creates buttons with skillIndex 0 to 11.
        for (int i = 0; i < leftSkillBarCount; i++)
        {
            GameObject skillButton = GameObject.Instantiate(SkillButton, leftSkillBar.transform);
            SkillButtonHandler skillButtonHandler = skillButton.GetComponent<SkillButtonHandler>();
            skillButtonHandler.skillIndex = i;

            LeftSkillBarList.Add(skillButtonHandler);
        }

        currentOpenStorageGrid = new StorageGrid[2];
    }

    void Start()
    {
        gameManager = GameManager.manager;
        GameManager.manager.UpdateButtonArray();

        // Hides the right status display when there is no second player controller.
        if (!GameManager.manager.playerController_2)
        {
            rightStatusDisplay.gameObject.SetActive(false);
        }

        if (GameManager.IsInTown)
        {
            turnText.gameObject.SetActive(false);
            rightStatusDisplay.gameObject.SetActive(false);
        }

        // With no profile loaded, the XP slider range is set from the required experience for the
        // current Level value; a requirement of 100 gives a range of 100 to 101.
        if (DataManager.currentProfile == null)
        {
            int requiredExp = gameManager.levelExperience.GetExperienceRequired(gameManager.playerController_1.characterStatController.GetCurrentAttributeStat("Level").attributeValue);

            XPBar.GetComponent<Slider>().minValue = requiredExp;
            XPBar.GetComponent<Slider>().maxValue = requiredExp + 1;
        }

        // Opens CHARACTER on whichever side registered it, which needs registration to have
        // happened before Start.
        SwitchTabWindow(PanelTabType.CHARACTER);
    }

    private SidePanelManager GetSidePanel(PanelSide panelSide)
    {
        // Any value other than LEFT yields the right panel.
        SidePanelManager sidePanel = panelSide switch
        {
            PanelSide.LEFT => left_Panel,
            _ => right_Panel,
        };

        return sidePanel;
    }

    /// <summary>
    /// Wraps text in a rich-text color tag using RGBA hex, e.g. opaque red gives
    /// "&lt;color=#FF0000FF&gt;text&lt;/color&gt;".
    /// </summary>
    public static string GetTextWithColor(string text, Color color)
    {
        string html = ColorUtility.ToHtmlStringRGBA(color);
        return $"<color=#{html}>{text}</color>";
    }

    /// <summary>
    /// Returns the other open storage grid. Requires the current storage grid as the parameter.
    /// </summary>
    /// <param name="currentStorageGrid"></param>
    /// <returns></returns>
    public static StorageGrid FindOppositeStorageGrid(StorageGrid currentStorageGrid)
    {
        // Slot 0 is checked first; the first non-null grid that differs from the argument is
        // returned, so if both slots are null or hold only the given grid, an error is logged and
        // null comes back.
        if (currentOpenStorageGrid[0] != null && currentOpenStorageGrid[0] != currentStorageGrid)
        {
            return currentOpenStorageGrid[0];
        }
        else if (currentOpenStorageGrid[1] != null && currentOpenStorageGrid[1] != currentStorageGrid)
        {
            return currentOpenStorageGrid[1];
        }

        Debug.LogError("ERROR: Opposite side storage not found.");
        return null;
    }

    public void UpdateTurnText()
    {   
        turnText.text = "Turn: " + GameManager.manager.turnCount;
    }

    public void ShowQuestCompletion(string name)
    {
        StartCoroutine(ShowQuestCompletionCoroutine(name));
    }

    private IEnumerator ShowQuestCompletionCoroutine(string name)
    {
        CanvasGroup canvasGroup = questDisplayText.GetComponent<CanvasGroup>();

        questDisplayText.text = name + " Completed!";
        questDisplayText.gameObject.SetActive(true);

        // Lowers alpha by 0.01 each fixed update, about 100 steps from 1 toward 0, before the
        // group is switched off.
        for (float i = 1; i > 0; i -= 0.01f)
        {
            canvasGroup.alpha = i;
            yield return new WaitForFixedUpdate();
        }

        canvasGroup.SetState(false);
    }

    public void RegisterSidePanelTabEntry(PanelTabType tabType, TabController tabController, PanelSide side)
    {
        if (side == PanelSide.LEFT)
        {
            left_TabDict.Add(tabType, tabController);
        }
        else
        {
            right_TabDict.Add(tabType, tabController);
        }
    }

    public void ClosePanel(PanelSide panelSide)
    {
        // Tooltips are closed first so none stays over a hidden panel.
        ToolTipManager.manager.CloseToolTip();
        ToolTipManager.manager.CloseSkillPickerToolTip();

        // The right side also hides the skill tree canvas; the left side clears the shop
        // selection.
        if (panelSide == PanelSide.RIGHT)
        {
            skillTreeCanvasController.SetCanvasState(false);
        }
        else
        {
            ShopManager.manager.ClearSelectedShopElement();
        }

        GetSidePanel(panelSide).SetPanelVisibility(false);
    }

    public void OpenPanel(PanelSide panelSide)
    {
        GetSidePanel(panelSide).SetPanelVisibility(true);
    }

    public void DisplayTextPrompt(string text, Color color, float duration = 0f)
    {
        // Stopping the earlier fade keeps it from fading and closing this new prompt; the color
        // set below also restores full alpha if the old fade had lowered it.
        if (textPromptCO != null)
        {
            StopCoroutine(textPromptCO);
        }

        textPrompt.GetComponent<Text>().text = text;
        textPrompt.GetComponent<Text>().color = color;
        textPrompt.SetActive(true);

        // A duration of 0 leaves the prompt showing until CloseTextPrompt or the next prompt.
        if (duration != 0)
        {
            textPromptCO = StartCoroutine(FadeOutTextPrompt(duration));
        }
    }

    public void CloseTextPrompt()
    {
        textPrompt.SetActive(false);
    }

    public IEnumerator FadeOutTextPrompt(float duration)
    {
        yield return new WaitForSeconds(duration);

        Color c = textPrompt.GetComponent<Text>().color;

        // Lowers alpha by 0.05 each frame, about 20 frames from 1 toward 0, then hides the prompt.
        for (float i = 1f; i >= 0f; i -= 0.05f)
        {
            c.a = i;
            textPrompt.GetComponent<Text>().color = c;
            yield return null;
        }

        CloseTextPrompt();
    }

    public void UpdateSkillbarWeaponRequirments()
    {
        // A skill with no allowed weapons is always unlocked; otherwise it unlocks only when the
        // main-hand item's type is in the list, so an empty main hand locks it, and the off hand
        // is never checked.
        foreach (var skillSlot in LeftSkillBarList)
        {
            Skill skill = GameManager.manager.playerController_1.skillManager.GetSkillInstanceFromSkillBarIndex(skillSlot.skillIndex);
            
            if (skill.allowedWeapons.Count == 0)
            {
                skillSlot.SetWeaponLockedState(false);
            }
            else if (mainHandSlot.equippedItem && skill.allowedWeapons.Contains(mainHandSlot.equippedItem.ItemRef.itemType))
            {
                skillSlot.SetWeaponLockedState(false);
            }
            else
            {
                skillSlot.SetWeaponLockedState(true);
            }
        }
    }

    /// <summary>
    /// With singleIndex -1 every skill-bar slot is rechecked; any other value rechecks only that
    /// slot. Indices come from sm.skillBar, so LeftSkillBarList needs at least as many entries.
    /// </summary>
    public void UpdateSkillBarResourceLocks(int singleIndex = -1)
    {
        SkillManager sm = gameManager.playerController_1.skillManager;

        if (!sm)
        {
            return;
        }

        for (int i = 0; i < sm.skillBar.Count; i++)
        {
            if (singleIndex == -1 || i == singleIndex)
            {
                // Cost data uses multiplier 1; a slot is locked when the resource check fails
                // unless freeSkillCost is set.
                var skillResourceData = sm.GetSkillInstanceFromSkillBarIndex(i).GenerateSkillResourceData(gameManager.playerController_1, 1);

                if (!gameManager.playerController_1.SkillResourceCheck(skillResourceData) && !gameManager.playerController_1.freeSkillCost)
                {
                    LeftSkillBarList[i].UpdateResourceLockedState(true);
                }
                else
                {
                    LeftSkillBarList[i].UpdateResourceLockedState(false);
                }
            }
        }
    }

    public void TogglePanel(PanelSide panelSide)
    {
        // The panel counts as open when its canvas group is interactable.
        if (GetSidePanel(panelSide).GetPanelVisibilityState())
        {
            ClosePanel(panelSide);
        }
        else
        {
            OpenPanel(panelSide);
        }
    }

    public void TogglePanelActive(GameObject panel)
    {
        panel.SetActive(!panel.activeSelf);
    }

    public void ToggleAutoCamera()
    {
        ArenaCameraController.ToggleAutoCamera();
    }

    public void CloseAllPanels()
    {
        ClosePanel(PanelSide.LEFT);
        ClosePanel(PanelSide.RIGHT);
    }

    public void SwitchTabWindow(PanelTabType tabType)
    {
        // A type missing from the left dictionary is looked up on the right; if it is missing
        // there too, an error is logged and nothing changes.
        PanelSide side = left_TabDict.ContainsKey(tabType) ? PanelSide.LEFT : PanelSide.RIGHT;
        IDictionary<PanelTabType, TabController> selectedSidePanel = (side == PanelSide.LEFT ? left_TabDict : right_TabDict);
        
        if (selectedSidePanel.ContainsKey(tabType))
        {
            // Shows only the requested tab on its side and hides the others; the side panel itself
            // is not opened here.
            foreach (var tabEntry in selectedSidePanel)
            {
                tabEntry.Value.SetWindowVisibilityState(tabEntry.Key == tabType);

                if (tabEntry.Key == tabType)
                {
                    // Records the shown tab's grid for its side so FindOppositeStorageGrid can
                    // pair it with the other side.
                    currentOpenStorageGrid[(int)side] = tabEntry.Value.tabStorageGrid;
                }
            }
        }
        else
        {
            Debug.LogError("Tab \"" + tabType.ToString() + "\" does not exist.");
        }
    }

    public void SetTabVisibilityState(bool state, PanelTabType tabType)
    {
        PanelSide side = left_TabDict.ContainsKey(tabType) ? PanelSide.LEFT : PanelSide.RIGHT;
        IDictionary<PanelTabType, TabController> selectedSidePanel = (side == PanelSide.LEFT ? left_TabDict : right_TabDict);

        // The indexer throws KeyNotFoundException when the type is registered on neither side.
        TabController tabController = selectedSidePanel[tabType];
        tabController.SetTabButtonState(state);

        // Showing a tab also switches to it; hiding one hides its button and window.
        if (state)
        {
            SwitchTabWindow(tabType);
        }
        else
        {
            tabController.SetWindowVisibilityState(false);
        }
    }

    public void ShowSkillCostPreview(Skill skillInstance, int multiplier = 1)
    {
        // Clearing an earlier preview first keeps previews of two skills from being shown at once.
        if (isSkillCostPreviewEnabled)
        {
            ResetSkillCostPreviews();
        }

        UserController uc = GameManager.manager.playerController_1.GetComponent<UserController>();
        IDictionary<ResourceType, ResourceControllerBase> resourceDictionary = uc.resourceDictionary;

        var skillCostData = skillInstance.GenerateSkillResourceData(uc, multiplier);

        foreach (var costEntry in skillCostData)
        {
            // Cost entries whose resource type the player lacks are skipped.
            if (resourceDictionary.TryGetValue(costEntry.resourceType, out ResourceControllerBase resourceController))
                {
                resourceController.PreviewCost(costEntry.calculatedCost);
            }
        }

        isSkillCostPreviewEnabled = true;
    }

    public void ResetSkillCostPreviews()
    {
        if (!isSkillCostPreviewEnabled)
        {
            return;
        }

        foreach (var resourceController in GameManager.manager.playerController_1.resourceDictionary.Values)
        {
            resourceController.ResetPreview();
        }

        isSkillCostPreviewEnabled = false;
    }

    private void Update()
    {
        if (isHotKeyLock)
        {
            return;
        }

        // Ending the turn and the numeric skill keys only work outside town.
        if (!GameManager.IsInTown)
        {
            if (KeyBinder.GetKeyDown(KeyCode.Space))
            {
                GameManager.manager.playerController_1.EndTurn();
            }

            // Both the main-row key and the keypad key at index i press skill slot i, so
            // LeftSkillBarList needs an entry for every index of numericKeyCodes.
            for (int i = 0; i < KeyBinder.numericKeyCodes.Length; i++)
            {
                if (KeyBinder.GetKeyDown(KeyBinder.numericKeyCodes[i]) || KeyBinder.GetKeyDown(KeyBinder.keypadNumericKeyCodes[i]))
                {
                    LeftSkillBarList[i].SkillButtonPress(null);
                }
            }
        }

        //Battle log
        if (KeyBinder.GetKeyDown(KeyCode.B))
        {
            BattleLog.ToggleWindow();
        }

        //NPC stats display
        if (KeyBinder.GetKeyDown(KeyCode.P))
        {
            NPCStatDisplayController.ToggleWindow();
        }

        if (KeyBinder.GetKeyDown(KeyCode.Z))
        {
            // The left panel opens by key only in town or in dev mode.
            if (GameManager.IsInTown || GameManager.manager.b_devMode)
            {
                TogglePanel(PanelSide.LEFT);
            }
        }

        if (KeyBinder.GetKeyDown(KeyCode.X))
        {
            TogglePanel(PanelSide.RIGHT);
        }

        // Toggles the right panel and then shows the journal tab, so if the panel was open this
        // closes it while still switching the tab.
        if (KeyBinder.GetKeyDown(KeyCode.J))
        {
            TogglePanel(PanelSide.RIGHT);
            SwitchTabWindow(PanelTabType.JOURNAL);
        }

        if (KeyBinder.GetKeyDown(KeyCode.D))
        {
            CloseAllPanels();
        }

        // Escape is ignored while KeyBinder waits for a key; with a grid system present it also
        // does nothing in target mode.
        if (KeyBinder.GetKeyDown(KeyCode.Escape) && KeyBinder.waitingForKey == false)
        {
            if (GridSystem.manager)
            {
                if (!GridSystem.manager.isTargetMode)
                {
                    TogglePanelActive(PausePanel);
                }
            }
            else
            {
                TogglePanelActive(PausePanel);
            }
        }
    }
}
