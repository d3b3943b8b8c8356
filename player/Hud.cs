// The objects that the Town and the arena scenes share, made in code as the scenes hold them: the managers,
// the HUD canvas with its panels, and the UI prefabs that the HUD's scripts instantiate.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Builds, in code, the objects that the Town and arena scenes share. The static fields keep the
/// most recent build, and each new build replaces them.
/// </summary>
public static class Hud
{
    /// <summary>
    /// Set by BuildCanvas and kept for code that needs the scene's HUD after the build.
    /// </summary>
    public static HUDManager hudManager;
    public static GameManager gameManager;
    /// <summary>
    /// The transform of the inactive "Prefabs" holder. Prefab, Find and Pick all use it, so
    /// BuildManagers must run before BuildCanvas.
    /// </summary>
    public static Transform prefabs;

    // Building blocks
    public static GameObject Node(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    /// <summary>
    /// The RectTransform is added before any other component, so UI components added here or later
    /// sit on a RectTransform object. Point relies on this to treat an object as a canvas element.
    /// </summary>
    public static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        GameObject go = Node(name, parent, typeof(RectTransform));
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    /// <summary>
    /// A child holding a legacy Text. Screen lists it only while its text is non-empty.
    /// </summary>
    public static Text Label(string name, Transform parent, string text = "")
    {
        Text label = Ui(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    public static TextMeshProUGUI TmpLabel(string name, Transform parent, string text = "")
    {
        TextMeshProUGUI label = Ui(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// An Image and a Button, with a child "Text" label. Because a Button handles pointer clicks,
    /// Screen prints the label with a "[click NAME]" hint. Without onClick, the button does nothing
    /// unless a script adds a listener.
    /// </summary>
    public static Button MakeButton(string name, Transform parent, string text, UnityEngine.Events.UnityAction onClick = null)
    {
        GameObject go = Ui(name, parent, typeof(Image));
        Button button = go.AddComponent<Button>();
        Label("Text", go.transform, text);
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    /// <summary>
    /// The CanvasGroup lets the window be faded: Screen's Hidden test reads its alpha, and Tab
    /// hands it to the window's TabController.
    /// </summary>
    public static GameObject Window(string name, Transform parent)
    {
        return Ui(name, parent, typeof(Image), typeof(CanvasGroup));
    }

    /// <summary>
    /// Templates sit under the inactive holder, so they are never active in the hierarchy: Find and
    /// Screen skip them, and their scripts do not wake until a copy is made.
    /// </summary>
    public static GameObject Prefab(string name, params Type[] components)
    {
        return Ui(name, prefabs, components);
    }

    // The scene's managers that live outside the HUD canvas. Made first, as their Awake loads the databases
    // and the theme that the other objects read when they wake.
    public static void BuildManagers()
    {
        GameObject holder = Node("Prefabs", null);
        holder.SetActive(false);
        prefabs = holder.transform;

        Node("DataManager", null, typeof(DataManager));
        ColorSelector colorSelector = Node("ColorSelector", null).AddComponent<ColorSelector>();
        // colorsRef is private and is reached through Set. If the theme asset is missing, AssetAt
        // logs a warning and null is stored.
        Set(colorSelector, "colorsRef", AssetAt<ColorTheme>("Data/ColorTheme"));
        Node("EventManager", null, typeof(EventManager));
    }

    // The player character: the creature prefab as the scene holds it, marked as the player and without an AI.
    public static UserController Player(string name, Vector3 position)
    {
        GameObject prefab = AssetAt<GameObject>("Prefabs/Characters/Player");
        if (prefab == null)
        {
            Debug.LogError("No player prefab at Assets/Prefabs/Characters/Player");
            return null;
        }
        GameObject go = UnityEngine.Object.Instantiate(prefab);
        go.name = name;
        go.transform.position = position;
        return go.GetComponent<UserController>();
    }

    // GameManager, made before the HUD and the player so that it starts first; the scene sets the player once made.
    public static GameManager BuildGameManager()
    {
        gameManager = Node("GameManager", null).AddComponent<GameManager>();
        // The GamePlayer flags are copied once, when the object is made. Changing them afterwards
        // does not reach this GameManager.
        gameManager.b_AIvsAI = GamePlayer.aiVsAi;
        gameManager.b_devMode = true;
        gameManager.b_demoMode = GamePlayer.demoMode;
        gameManager.levelExperience = AssetAt<Experience>("Data/Experience");
        // A new, empty AudioMixer is made here rather than loaded from an asset.
        gameManager.mixer = new UnityEngine.Audio.AudioMixer();
        Set(gameManager, "testStatGenerator", AssetAt<StatGenerator>("Data/StatGenerator"));
        return gameManager;
    }

    // The HUD canvas: HUDManager and everything that it and the panel scripts look up.
    public static HUDManager BuildCanvas(bool town)
    {
        BuildPrefabs();

        GameObject canvas = Ui("HUD", null, typeof(Canvas), typeof(GraphicRaycaster));
        hudManager = canvas.AddComponent<HUDManager>();
        HUDManager hud = hudManager;
        Transform root = canvas.transform;

        // The EventSystem sits at the scene root, not under the HUD canvas.
        EventSystem eventSystem = Node("EventSystem", null).AddComponent<EventSystem>();
        hud.eventSystem = eventSystem;

        KeyBinder keyBinder = Node("KeyBinder", root).AddComponent<KeyBinder>();
        GameObject keyBindPrompt = Ui("Key Bind Prompt", root, typeof(Image));
        Label("Text", keyBindPrompt.transform);
        keyBindPrompt.SetActive(false);
        keyBinder.keyBindPrompt = keyBindPrompt;

        Inventory inventory = Node("Inventory", root).AddComponent<Inventory>();
        inventory.cursorItemLayer = Ui("Cursor Item Layer", root);
        ItemGenerator itemGenerator = Node("ItemGenerator", null).AddComponent<ItemGenerator>();
        itemGenerator.baseItemPrefab = Pick("Prefabs/UI/Item", "Item");
        itemGenerator.rarity0 = Color.white;
        itemGenerator.rarity1 = new Color(0.4f, 0.6f, 1f);
        // Rarity colours from 0 to 4, as RGB values from 0 to 1. For example, rarity 2 is (1, 1,
        // 0.3).
        itemGenerator.rarity2 = new Color(1f, 1f, 0.3f);
        itemGenerator.rarity3 = new Color(1f, 0.5f, 0f);
        itemGenerator.rarity4 = new Color(0.7f, 0.3f, 1f);

        hud.turnText = Label("Turn Text", root, "Turn: 1");
        hud.questDisplayText = Label("Quest Display Text", root);
        // The quest text gets its own CanvasGroup so it can be faded, and it starts inactive.
        hud.questDisplayText.gameObject.AddComponent<CanvasGroup>();
        hud.questDisplayText.gameObject.SetActive(false);

        hud.leftStatusDisplay = StatusDisplay("Left Status Display", root);
        hud.rightStatusDisplay = StatusDisplay("Right Status Display", root);
        // Only the right-hand display gets the AI move panel.
        BuildAIMoveDisplay(hud.rightStatusDisplay);
        // Transform.Find looks for the "Adrenaline" child that StatusDisplay made. The two names
        // must match, or .gameObject is read on null.
        hud.LeftAdrenalineDisplay = hud.leftStatusDisplay.Find("Adrenaline").gameObject;
        hud.RightAdrenalineDisplay = hud.rightStatusDisplay.Find("Adrenaline").gameObject;
        hud.leftSummonsDisplay = Ui("Left Summons Display", root).transform;
        hud.rightSummonsDisplay = Ui("Right Summons Display", root).transform;

        hud.textPrompt = Label("Text Prompt", root).gameObject;
        hud.textPrompt.SetActive(false);

        TextDisplayManager textDisplayManager = Node("TextDisplayManager", root).AddComponent<TextDisplayManager>();
        textDisplayManager.errorText = Label("Error Text", root);
        textDisplayManager.errorText.gameObject.SetActive(false);

        GameObject xpBar = Ui("XP Bar", root);
        xpBar.AddComponent<Slider>();
        hud.XPBar = xpBar;

        hud.currencyDisplayController = CurrencyDisplay("Currency Display", root);

        // Skill bar: HUDManager fills it with copies of the skill button; its parent holds the buttons that
        // GameManager turns off while a skill runs.
        GameObject skillBarPanel = Ui("Skill Bar Panel", root);
        hud.leftSkillBar = Ui("Skill Bar", skillBarPanel.transform);
        hud.SkillButton = Pick("Prefabs/UI/SkillButton", "Skill Button");
        if (!town)
        {
            // These lambdas read GameManager.manager and HUDManager.manager when the button is
            // clicked, not now, so those statics only need to be set by the time of the click.
            MakeButton("End Turn Button", skillBarPanel.transform, "End Turn", () => GameManager.manager.playerController_1.EndTurn());
            MakeButton("Auto Camera Button", skillBarPanel.transform, "Auto Camera", () => HUDManager.manager.ToggleAutoCamera());
        }

        hud.iconPrefab = Pick("Prefabs/UI/Icon", "Icon");
        hud.characterCanvasPrefab = Pick("Prefabs/UI/CharacterCanvas", "Character Canvas");
        hud.hitSplashPrefab = Pick("Prefabs/UI/HitSplash", "Hit Splash");
        hud.textLinePrefab = Pick("Prefabs/UI/TextLine", "Text Line");

        BuildPausePanel(hud, root);
        BuildModalWindow(root);
        ToolTipManager toolTipManager = BuildToolTips(root);
        BuildSidePanels(hud, root);
        // This must follow BuildSidePanels, which is where skillTreeCanvasController is made.
        toolTipManager.skillTreeRef = hud.skillTreeCanvasController.gameObject;
        BuildNpcStatDisplay(hud, root);

        GameObject debugPanel = Ui("Debug Panel", root);
        debugPanel.SetActive(false);
        DebugControl debugControl = Node("DebugControl", root).AddComponent<DebugControl>();
        Set(debugControl, "debugPanel", debugPanel);
        hud.debugControl = debugControl;
        // The town button teleports to scene 1 and is allowed only in scene 2. The arena button
        // teleports to scene 2 and is allowed only in scene 1.
        DebugTeleport("Town Teleport Button", debugPanel.transform, debugControl, 1, 2);
        DebugTeleport("Arena Teleport Button", debugPanel.transform, debugControl, 2, 1);

        BuildBattleLog(root);
        BuildConsole(root);
        BuildEncyclopedia(root);

        // QuestManager is made last, as a child of the HUD.
        Node("QuestManager", root, typeof(QuestManager));
        return hud;
    }

    /// <summary>
    /// Makes six resource sliders, an "Adrenaline" child, and three status bars named from the
    /// enum, such as "Buff Bar", "Debuff Bar" and "Reaction Bar".
    /// </summary>
    static Transform StatusDisplay(string name, Transform parent)
    {
        Transform display = Ui(name, parent).transform;
        StatusSlider(display, ResourceType.Life);
        StatusSlider(display, ResourceType.Armour);
        StatusSlider(display, ResourceType.Block);
        StatusSlider(display, ResourceType.Mana);
        StatusSlider(display, ResourceType.Stamina);
        StatusSlider(display, ResourceType.StunAttribute);

        AdrenalineController adrenaline = Ui("Adrenaline", display).AddComponent<AdrenalineController>();
        adrenaline.resourceType = ResourceType.Adrenaline;
        adrenaline.tooltipPosition = adrenaline.gameObject;
        // Adrenaline elements are copies of the asset prefab, or of the plain "Adrenaline Element"
        // template if no asset is found.
        adrenaline.adrenalineElementPrefab = Pick("Prefabs/UI/AdrenalineElement", "Adrenaline Element");

        foreach (ResourceType type in new[] { ResourceType.Buff, ResourceType.Debuff, ResourceType.Reaction })
        {
            StatusBarController bar = Ui(type + " Bar", display).AddComponent<StatusBarController>();
            bar.resourceType = type;
        }
        return display;
    }

    /// <summary>
    /// Makes an object named from the enum, for example "Life Slider". The main Slider sits on that
    /// object, and the decay and preview sliders sit on children with their own Slider components.
    /// </summary>
    static SliderController StatusSlider(Transform parent, ResourceType type)
    {
        GameObject go = Ui(type + " Slider", parent);
        SliderController controller = go.AddComponent<SliderController>();
        controller.resourceType = type;
        controller.slider = go.AddComponent<Slider>();
        controller.sliderText = Label("Text", go.transform);
        GameObject decay = Ui("Decay Slider", go.transform);
        controller.decaySlider = decay.AddComponent<Slider>();
        GameObject preview = Ui("Preview Slider", go.transform);
        controller.previewSlider = preview.AddComponent<Slider>();
        return controller;
    }

    /// <summary>
    /// Used both on the HUD and inside the "Shop Element" template. Each display has Gold, Silver
    /// and Bronze children, which are set into private fields.
    /// </summary>
    static CurrencyDisplayController CurrencyDisplay(string name, Transform parent)
    {
        GameObject go = Ui(name, parent);
        CurrencyDisplayController controller = go.AddComponent<CurrencyDisplayController>();
        Set(controller, "goldDisplay", TextDisplay("Gold", go.transform));
        Set(controller, "silverDisplay", TextDisplay("Silver", go.transform));
        Set(controller, "bronzeDisplay", TextDisplay("Bronze", go.transform));
        return controller;
    }

    static TextDisplayController TextDisplay(string name, Transform parent)
    {
        TextDisplayController display = Ui(name, parent).AddComponent<TextDisplayController>();
        display.titleText = TmpLabel("Title", display.transform);
        display.secondaryText = TmpLabel("Secondary", display.transform);
        return display;
    }

    /// <summary>
    /// Builds the pause menu, the profile list and the key binding list. The volume value of 1 is
    /// set before the listener is added, so building the slider does not call SetVolume; the
    /// default maximum is 1, so the slider starts at its top.
    /// </summary>
    static void BuildPausePanel(HUDManager hud, Transform root)
    {
        GameObject menu = Ui("Menu", root);
        MenuManager menuManager = menu.AddComponent<MenuManager>();
        GameObject pausePanel = Ui("Pause Panel", menu.transform, typeof(Image));
        hud.PausePanel = pausePanel;
        menuManager.profileText = Label("Profile Text", pausePanel.transform);
        menuManager.returnButton = MakeButton("Return To Town Button", pausePanel.transform, "Return to Town");
        MakeButton("Reload Button", pausePanel.transform, "Reload", () => MenuManager.manager.ReloadLevelButton());
        MakeButton("Quit Button", pausePanel.transform, "Quit", () => MenuManager.manager.Quit());
        Slider volume = Ui("Volume Slider", pausePanel.transform).AddComponent<Slider>();
        volume.minValue = 0.0001f;
        volume.value = 1f;
        volume.onValueChanged.AddListener(menuManager.SetVolume);
        MakeButton("Keybinds Button", pausePanel.transform, "Keybinds", () => HUDManager.manager.TogglePanelActive(HUDManager.manager.Keybinds));

        // The save manager sits beside the pause panel rather than inside it, so it is not turned
        // off with the panel.
        GameObject saves = Ui("Save Manager", menu.transform);
        SaveManager saveManager = saves.AddComponent<SaveManager>();
        saveManager.UItext = Pick("Prefabs/UI/ProfileButton", "Profile Button");
        saveManager.profiles = Ui("Profiles", saves.transform);
        MakeButton("Switch Profile Button", saves.transform, "Switch Profile", () => MenuManager.manager.saveManager.SwitchToSelectedProfile());
        menuManager.saveManager = saveManager;

        GameObject keybinds = Ui("Keybinds", pausePanel.transform);
        // Each of the eight keys gets a line holding a KeyBindElement with that key as its
        // default, a label and a button, both showing the key's enum name.
        foreach (KeyCode key in new[] { KeyCode.Space, KeyCode.B, KeyCode.P, KeyCode.Z, KeyCode.X, KeyCode.J, KeyCode.D, KeyCode.Escape })
        {
            GameObject line = Ui("Keybind " + key, keybinds.transform);
            line.SetActive(true);
            KeyBindElement element = line.AddComponent<KeyBindElement>();
            element.defaultKey = key;
            element.keyText = Label("Key Name", line.transform, key.ToString());
            element.keyButton = MakeButton("Key Button", line.transform, key.ToString());
        }
        // The list and the pause panel are turned off only after their children exist. While the
        // panel is off, the list under it stays hidden too.
        keybinds.SetActive(false);
        hud.Keybinds = keybinds;
        pausePanel.SetActive(false);
    }

    /// <summary>
    /// A single hidden window with two buttons. Each button's text component is taken from the
    /// child label that MakeButton made, so scripts can relabel the buttons.
    /// </summary>
    static void BuildModalWindow(Transform root)
    {
        ModalWindowController modal = Node("ModalWindowController", root).AddComponent<ModalWindowController>();
        GameObject window = Ui("Modal Window", root, typeof(Image));
        modal.ModalWindow = window;
        modal.title = Label("Title", window.transform);
        modal.prompt = Label("Prompt", window.transform);
        modal.button1 = MakeButton("Button 1", window.transform, "");
        modal.button1Text = modal.button1.GetComponentInChildren<Text>();
        modal.button2 = MakeButton("Button 2", window.transform, "");
        modal.button2Text = modal.button2.GetComponentInChildren<Text>();
        window.SetActive(false);
    }

    /// <summary>
    /// Tooltips are made under their own layer, whose CanvasGroup-bearing parent lets them be
    /// faded. Each template is the asset prefab if one exists, or else the scene's own template.
    /// </summary>
    static ToolTipManager BuildToolTips(Transform root)
    {
        GameObject layer = Ui("ToolTips", root);
        ToolTipManager toolTipManager = layer.AddComponent<ToolTipManager>();
        toolTipManager.toolTipParent = Ui("ToolTip Parent", layer.transform, typeof(CanvasGroup));
        toolTipManager.toolTipPrefab = Pick("Prefabs/UI/ToolTip", "ToolTip");
        toolTipManager.toolTipLinePrefab = Pick("Prefabs/UI/ToolTipLine", "ToolTip Line");
        toolTipManager.pickerToolTipPrefab = Pick("Prefabs/UI/PickerToolTip", "Picker ToolTip");
        toolTipManager.SkillIcon = Pick("Prefabs/UI/SkillIcon", "Skill Icon");
        toolTipManager.SkillTreeIcon = Pick("Prefabs/UI/SkillTreeIcon", "Skill Tree Icon");
        return toolTipManager;
    }

    /// <summary>
    /// left_Panel and right_Panel are private HUDManager fields, set through reflection. Each tab
    /// below pairs a window with a storage grid, or with null where there is none.
    /// </summary>
    static void BuildSidePanels(HUDManager hud, Transform root)
    {
        SidePanelManager left = SidePanel("Left Panel", root, HUDManager.PanelSide.LEFT);
        SidePanelManager right = SidePanel("Right Panel", root, HUDManager.PanelSide.RIGHT);
        Set(hud, "left_Panel", left);
        Set(hud, "right_Panel", right);

        // Left: the stash and the shop, opened by the town's buildings.
        GameObject stashWindow = TabWindow("Stash Window", left);
        // inventorySize becomes {8, 10}, that is, 8 rows by 10 columns.
        StorageGrid stash = Storage<StorageGrid>("Stash Grid", stashWindow.transform, StorageID.Stash, 8, 10);
        Tab("Stash Tab", left, HUDManager.PanelTabType.STASH, stashWindow, stash);

        GameObject shopWindow = TabWindow("Shop Window", left);
        ShopManager shopManager = shopWindow.AddComponent<ShopManager>();
        shopManager.shopPanel = Ui("Shop Panel", shopWindow.transform);
        shopManager.shopElement = Pick("Prefabs/UI/ShopElement", "Shop Element");
        // The shop container has a 0 by 0 grid, and its Image is added after the storage is made.
        ShopContainer shopContainer = Storage<ShopContainer>("Shop Container", shopWindow.transform, StorageID.ShopContainer, 0, 0);
        shopContainer.gameObject.AddComponent<Image>();
        shopContainer.shop = shopManager;
        shopManager.shopContainer = shopContainer.gameObject;
        shopManager.buyButton = MakeButton("Buy Button", shopWindow.transform, "Buy", () => ShopManager.manager.BuySelected()).gameObject;
        Tab("Shop Tab", left, HUDManager.PanelTabType.SHOP, shopWindow, shopContainer);

        // Right: character (equipment, inventory, stats), skill trees and the journal.
        GameObject characterWindow = TabWindow("Character Window", right);
        GameObject equipment = Ui("Equipment Panel", characterWindow.transform);
        hud.EquipmentPanel = equipment;
        // Each equipment slot accepts one item type. Both ring slots use RING, and the two hands
        // use SWORD and SHIELD.
        hud.mainHandSlot = Equipment<WeaponContainer>("Main Hand", equipment.transform, StorageID.MainHand, Item.ItemType.SWORD);
        hud.mainHandSlot.weaponSlotEquipType = Weapon.WeaponEquipType.MainHand;
        hud.offHandSlot = Equipment<WeaponContainer>("Off Hand", equipment.transform, StorageID.OffHand, Item.ItemType.SHIELD);
        hud.offHandSlot.weaponSlotEquipType = Weapon.WeaponEquipType.OffHand;
        Equipment<ArmourContainer>("Helmet", equipment.transform, StorageID.Helmet, Item.ItemType.HELMET);
        Equipment<ArmourContainer>("Body", equipment.transform, StorageID.Body, Item.ItemType.BODY);
        Equipment<ArmourContainer>("Gloves", equipment.transform, StorageID.Gloves, Item.ItemType.GLOVES);
        Equipment<ArmourContainer>("Boots", equipment.transform, StorageID.Boots, Item.ItemType.BOOTS);
        Equipment<JewelleryContainer>("Belt", equipment.transform, StorageID.Belt, Item.ItemType.BELT);
        Equipment<JewelleryContainer>("Amulet", equipment.transform, StorageID.Amulet, Item.ItemType.AMULET);
        Equipment<JewelleryContainer>("Ring 1", equipment.transform, StorageID.Ring1, Item.ItemType.RING);
        Equipment<JewelleryContainer>("Ring 2", equipment.transform, StorageID.Ring2, Item.ItemType.RING);
        Equipment<PotionContainer>("Potion", equipment.transform, StorageID.Potion, Item.ItemType.POTION);
        // The player's own storage is 6 rows by 10 columns.
        StorageGrid userStorage = Storage<StorageGrid>("User Storage", characterWindow.transform, StorageID.UserStorage, 6, 10);
        MakeButton("Destroy Item Button", characterWindow.transform, "Destroy", () => Inventory.manager.OpenItemDestroyPrompt());
        hud.playerStatPanel = Ui("Player Stat Panel", characterWindow.transform).transform;
        Tab("Character Tab", right, HUDManager.PanelTabType.CHARACTER, characterWindow, userStorage);

        // The skill tree window gets only a CanvasGroup, not the Image that TabWindow would add.
        // Its tab is given null for both the window and the grid, so that TabController's canvas
        // group field stays null.
        GameObject skillTreeWindow = Ui("Skill Tree Canvas", right.tabWindowsParent.transform, typeof(CanvasGroup));
        SkillTreeCanvasController skillTreeCanvas = skillTreeWindow.AddComponent<SkillTreeCanvasController>();
        GameObject zoom = Ui("Skill Tree Viewport", skillTreeWindow.transform);
        ZoomRectScroll zoomRect = zoom.AddComponent<ZoomRectScroll>();
        GameObject container = Ui("Skill Tree Container", zoom.transform);
        zoomRect.content = (RectTransform)container.transform;
        SkillTreeController skillTreeController = container.AddComponent<SkillTreeController>();
        skillTreeController.transitionLinePrefab = Pick("Prefabs/UI/TransitionLine", "Transition Line");
        container.AddComponent<SkillTreeSlotManager>();
        // Four slots, numbered 1 to 4, each with a "Tree Location" child that receives a tree.
        for (int i = 1; i <= 4; i++)
        {
            GameObject slot = Ui("Skill Tree Slot " + i, container.transform, typeof(Image));
            slot.AddComponent<SkillTreeSlot>().treeLocation = Ui("Tree Location", slot.transform).transform;
        }
        skillTreeCanvas.skillTreeContainer = container;
        skillTreeCanvas.skillPointText = Label("Skill Point Text", skillTreeWindow.transform);
        skillTreeCanvas.skillPointText.gameObject.SetActive(false);
        // The lambda captures skillTreeController, so each click flips that controller's respec
        // flag.
        MakeButton("Respec Button", skillTreeWindow.transform, "Respec", () => skillTreeController.isRespecMode = !skillTreeController.isRespecMode);
        hud.skillTreeCanvasController = skillTreeCanvas;
        Tab("Skill Tree Tab", right, HUDManager.PanelTabType.SKILLTREE, null, null);

        GameObject journalWindow = TabWindow("Journal Window", right);
        JournalController journal = journalWindow.AddComponent<JournalController>();
        Set(journal, "questLineElementPrefab", Pick("Prefabs/UI/QuestLine", "Quest Line"));
        Set(journal, "questListTransform", Ui("Quest List", journalWindow.transform).transform);
        hud.journalController = journal;
        Tab("Journal Tab", right, HUDManager.PanelTabType.JOURNAL, journalWindow, null);
    }

    /// <summary>
    /// A side panel with separate parents for tab windows and tab buttons, plus an exit button. The
    /// panel's CanvasGroup lets it be faded as a whole.
    /// </summary>
    static SidePanelManager SidePanel(string name, Transform parent, HUDManager.PanelSide side)
    {
        GameObject panel = Ui(name, parent, typeof(Image), typeof(CanvasGroup));
        SidePanelManager manager = panel.AddComponent<SidePanelManager>();
        manager.panelSide = side;
        manager.tabWindowsParent = Ui("Tab Windows", panel.transform);
        manager.tabButtonsParent = Ui("Tab Buttons", panel.transform);
        manager.exitButton = MakeButton("Exit Button", panel.transform, "X");
        return manager;
    }

    static GameObject TabWindow(string name, SidePanelManager panel)
    {
        return Window(name, panel.tabWindowsParent.transform);
    }

    /// <summary>
    /// The button's label is the enum name, so Screen shows, for example, "Text: STASH  [click
    /// Stash Tab]". The fields are private and are set through Set. A null window gives a null
    /// canvas group.
    /// </summary>
    static TabController Tab(string name, SidePanelManager panel, HUDManager.PanelTabType type, GameObject window, StorageGrid grid)
    {
        Button button = MakeButton(name, panel.tabButtonsParent.transform, type.ToString());
        TabController tab = button.gameObject.AddComponent<TabController>();
        Set(tab, "tabWindowCanvasGroup", window != null ? window.GetComponent<CanvasGroup>() : null);
        Set(tab, "tabType", type);
        Set(tab, "sidePanelManager", panel);
        Set(tab, "_tabStorageGrid", grid);
        return tab;
    }

    /// <summary>
    /// inventorySize is {rows, columns}. Every grid uses a cell size of 45 and copies the same grid
    /// container template. Items are kept under a separate "Items" child, apart from the "Grid"
    /// child.
    /// </summary>
    static T Storage<T>(string name, Transform parent, StorageID id, int rows, int columns) where T : StorageGrid
    {
        GameObject go = Ui(name, parent);
        T storage = go.AddComponent<T>();
        storage.storageID = id;
        storage.inventorySize = new[] { rows, columns };
        storage.inventoryGrid = Ui("Grid", go.transform);
        storage.gridContainer = Pick("Prefabs/UI/GridContainer", "Grid Container");
        storage.gridContainerSize = 45;
        storage.inventoryItems = Ui("Items", go.transform);
        return storage;
    }

    /// <summary>
    /// An equipment slot is its own grid object with a size of 0 by 0. It holds items under an
    /// "Items" child and accepts only the given item type.
    /// </summary>
    static T Equipment<T>(string name, Transform parent, StorageID id, Item.ItemType type) where T : EquipmentContainerBase
    {
        GameObject go = Ui(name, parent, typeof(Image));
        T container = go.AddComponent<T>();
        container.storageID = id;
        container.inventorySize = new[] { 0, 0 };
        container.inventoryGrid = go;
        container.gridContainer = Pick("Prefabs/UI/GridContainer", "Grid Container");
        container.gridContainerSize = 45;
        container.inventoryItems = Ui("Items", go.transform);
        container.equipmentContainerItemType = type;
        return container;
    }

    static void BuildNpcStatDisplay(HUDManager hud, Transform root)
    {
        GameObject window = Window("NPC Stat Display", root);
        NPCStatDisplayController controller = window.AddComponent<NPCStatDisplayController>();
        controller.npcStatContentParent = Ui("NPC Stats", window.transform).transform;
        controller.npcSkillContentParent = Ui("NPC Skills", window.transform).transform;
        controller.xButton = MakeButton("X Button", window.transform, "X");
        hud.npcStatDisplayController = controller;
    }

    /// <summary>
    /// The movement count labels start at "0". All of the display's fields are private and are set
    /// through Set.
    /// </summary>
    static void BuildAIMoveDisplay(Transform parent)
    {
        GameObject go = Ui("AI Move Display", parent);
        AIMoveDisplayController display = go.AddComponent<AIMoveDisplayController>();
        Set(display, "current_ActionsDisplay", Ui("Current Actions", go.transform).transform);
        Set(display, "nextTurn_ActionsDisplay", Ui("Next Turn Actions", go.transform).transform);
        Set(display, "current_MovementCountText", Label("Current Movement Count", go.transform, "0"));
        Set(display, "next_MovementCountText", Label("Next Movement Count", go.transform, "0"));
        Set(display, "usedSkillNameText", Label("Used Skill Name", go.transform));
    }

    // A debug panel button that teleports to a scene, shown only in the scene it is allowed in.
    static void DebugTeleport(string name, Transform panel, DebugControl debugControl, int sceneIndex, int allowedScene)
    {
        Button button = MakeButton(name, panel, "Teleport " + sceneIndex, () => debugControl.Teleport(sceneIndex));
        button.gameObject.AddComponent<DebugPanelEnable>().allowedScene = allowedScene;
    }

    /// <summary>
    /// The resize corner is bounded by the full 1920 by 1080 log area. The window is 800 by 400,
    /// placed at local (-500, -300). Its corner sits at (400, -200), which is half the window's
    /// width and height from its centre: the lower-right corner when the pivot is centred.
    /// </summary>
    static void BuildBattleLog(Transform root)
    {
        GameObject go = Ui("Battle Log", root);
        ((RectTransform)go.transform).sizeDelta = new Vector2(1920f, 1080f);
        BattleLog battleLog = go.AddComponent<BattleLog>();
        GameObject window = Ui("Battle Log Window", go.transform, typeof(Image), typeof(CanvasGroup));
        RectTransform windowRect = (RectTransform)window.transform;
        windowRect.sizeDelta = new Vector2(800f, 400f);
        windowRect.localPosition = new Vector3(-500f, -300f, 0f);
        Set(battleLog, "battleLogObject", window);
        GameObject content = Ui("Battle Log Text", window.transform);
        Set(battleLog, "_battleLogTextTransform", (RectTransform)content.transform);
        Set(battleLog, "_scrollbar", Ui("Scrollbar", window.transform).AddComponent<Scrollbar>());
        MakeButton("Battle Log X Button", window.transform, "X", () => battleLog.XButtonTrigger());
        CornerDragHandler corner = Ui("ResizeCorner", window.transform, typeof(Image)).AddComponent<CornerDragHandler>();
        corner.transform.localPosition = new Vector3(400f, -200f, 0f);
        corner.boundRectTransform = (RectTransform)go.transform;
        corner.battleLogRect = windowRect;
        // The same RectTransform serves as both the log rect and the panel that the corner
        // resizes.
        corner.panelRectTransform = windowRect;
    }

    /// <summary>
    /// All console fields are private. The text's ContentSizeFitter is handed over so the console
    /// can size the text to its contents.
    /// </summary>
    static void BuildConsole(Transform root)
    {
        GameObject go = Ui("Console", root);
        ConsoleManager console = go.AddComponent<ConsoleManager>();
        GameObject panel = Ui("Console Panel", go.transform);
        Set(console, "consolePanelRect", (RectTransform)panel.transform);
        GameObject scroll = Ui("Console Scroll", panel.transform);
        Set(console, "consoleScrollRect", scroll.AddComponent<ScrollRect>());
        TextMeshProUGUI text = TmpLabel("Console Text", scroll.transform);
        Set(console, "consoleText", text);
        Set(console, "consoleTextContentSizeFitter", text.gameObject.AddComponent<ContentSizeFitter>());
        Set(console, "consoleInputField", Ui("Console Input", panel.transform).AddComponent<TMP_InputField>());
    }

    static void BuildEncyclopedia(Transform root)
    {
        GameObject window = Window("Encyclopedia", root);
        EncyclopediaManager encyclopedia = window.AddComponent<EncyclopediaManager>();
        encyclopedia.normalColor = Color.white;
        encyclopedia.highlightColor = Color.grey;
        encyclopedia.descriptionText = Label("Description", window.transform);
        encyclopedia.termButton = Pick("Prefabs/UI/TermButton", "Term Button");
        encyclopedia.termsTransform = Ui("Terms", window.transform).transform;
    }

    // The UI prefabs that the HUD's scripts instantiate, kept as templates below an inactive holder.
    static void BuildPrefabs()
    {
        GameObject skillButton = Prefab("Skill Button", typeof(Image), typeof(Button));
        SkillButtonHandler handler = skillButton.AddComponent<SkillButtonHandler>();
        handler.coolDownText = Label("Cooldown Text", skillButton.transform);
        handler.keyText = Label("Key Text", skillButton.transform);
        handler.useCountText = Label("Use Count Text", skillButton.transform);
        handler.objectLimitText = Label("Object Limit Text", skillButton.transform);

        GameObject icon = Prefab("Icon", typeof(Image));
        IconController iconController = icon.AddComponent<IconController>();
        Set(iconController, "durationText", Label("Duration Text", icon.transform));
        Set(iconController, "stackText", Label("Stack Text", icon.transform));

        GameObject hitSplash = Prefab("Hit Splash");
        HitSplashController splash = hitSplash.AddComponent<HitSplashController>();
        splash.icon = Ui("Icon", hitSplash.transform).AddComponent<Image>();
        splash.displayText = Label("Display Text", hitSplash.transform);

        GameObject textLine = Prefab("Text Line", typeof(Image));
        TextLineController line = textLine.AddComponent<TextLineController>();
        line.image = textLine.GetComponent<Image>();
        line.timeStampText = TmpLabel("Time Stamp", textLine.transform);
        line.lineText = TmpLabel("Line Text", textLine.transform);
        line.textContentSizeFitter = line.lineText.gameObject.AddComponent<ContentSizeFitter>();

        GameObject characterCanvas = Prefab("Character Canvas", typeof(Canvas));
        CharacterCanvasController canvasController = characterCanvas.AddComponent<CharacterCanvasController>();
        canvasController.HitSplashParent = Ui("Hit Splashes", characterCanvas.transform);
        canvasController.StatusEffectTextParent = Ui("Status Effect Texts", characterCanvas.transform);
        canvasController.hitChanceIndicator = Label("Hit Chance", characterCanvas.transform).gameObject;
        canvasController.hitChanceIndicator.SetActive(false);
        canvasController.costIndicator = Label("Cost", characterCanvas.transform).gameObject;
        canvasController.costIndicator.SetActive(false);
        canvasController.worldSpaceSliders = Ui("World Space Sliders", characterCanvas.transform, typeof(CanvasGroup));
        // The world-space slider group holds a single Life slider.
        StatusSlider(canvasController.worldSpaceSliders.transform, ResourceType.Life);

        Prefab("Adrenaline Element", typeof(Image));

        GameObject gridContainer = Prefab("Grid Container", typeof(Image));
        gridContainer.AddComponent<GridContainer>();
        gridContainer.AddComponent<GridCellName>();

        GameObject item = Prefab("Item", typeof(Image));
        // occupied starts as an empty list, so every item copy begins with a list of its own.
        item.AddComponent<GridElement>().occupied = new List<GridContainer>();

        GameObject shopElement = Prefab("Shop Element", typeof(Image));
        ShopElement element = shopElement.AddComponent<ShopElement>();
        Set(element, "icon", Ui("Icon", shopElement.transform).AddComponent<Image>());
        Set(element, "itemText", TmpLabel("Item Text", shopElement.transform));
        Set(element, "currencyDisplay", CurrencyDisplay("Cost", shopElement.transform));

        GameObject questLine = Prefab("Quest Line");
        TextDisplayController questText = questLine.AddComponent<TextDisplayController>();
        questText.titleText = TmpLabel("Title", questLine.transform);
        questText.secondaryText = TmpLabel("Secondary", questLine.transform);

        GameObject profileButton = Prefab("Profile Button", typeof(Image), typeof(Button));
        Label("Text", profileButton.transform);

        GameObject termButton = Prefab("Term Button", typeof(Image), typeof(Button));
        Label("Text", termButton.transform);

        GameObject transitionLine = Prefab("Transition Line");
        transitionLine.AddComponent<UILineRenderer>();

        GameObject toolTip = Prefab("ToolTip", typeof(Image));
        Label("Title", toolTip.transform);
        Prefab("ToolTip Line", typeof(Text));
        GameObject picker = Prefab("Picker ToolTip", typeof(Image), typeof(CanvasGroup));
        PickerToolTipController pickerController = picker.AddComponent<PickerToolTipController>();
        Label("Title", picker.transform);
        // The search field is stored as a GameObject. PickerListeners fetches its InputField
        // component when a copy wakes.
        pickerController.searchInputField = Ui("Search Field", picker.transform, typeof(InputField));
        pickerController.pickerGrid = Ui("Picker Grid", picker.transform);
        // Added after the controller and its search field are set. Because the template is
        // inactive, Awake runs only on active copies, which already carry both.
        picker.AddComponent<PickerListeners>();
        GameObject skillIcon = Prefab("Skill Icon", typeof(Image));
        skillIcon.AddComponent<SkillIconController>();
        GameObject skillTreeIcon = Prefab("Skill Tree Icon", typeof(Image));
        skillTreeIcon.AddComponent<SkillTreeIconController>();

        GameObject dialogueOption = Prefab("Dialogue Option", typeof(Image), typeof(Button));
        TmpLabel("Text", dialogueOption.transform);

        GameObject fightLine = Prefab("Quest Fight Line", typeof(Image), typeof(Button));
        QuestFightListElement fightElement = fightLine.AddComponent<QuestFightListElement>();
        Set(fightElement, "backgroundImage", fightLine.GetComponent<Image>());
        Set(fightElement, "titleText", TmpLabel("Title", fightLine.transform));
    }

    /// <summary>
    /// Transform.Find looks only at direct children of the holder, unless the name is a path
    /// containing "/". A missing template throws instead of returning null.
    /// </summary>
    public static GameObject Find(string prefabName)
    {
        Transform found = prefabs.Find(prefabName);
        if (found == null)
        {
            throw new ArgumentException("No prefab named " + prefabName);
        }
        return found.gameObject;
    }

    // A prefab of the asset data (a path below Assets/ without .json), or else the scene's own template.
    public static GameObject Pick(string assetPath, string templateName)
    {
        GameObject prefab = Resources.Load<GameObject>("../" + assetPath);
        return prefab != null ? prefab : Find(templateName);
    }

    // An asset by its path below Assets/, as a scene file refers to it.
    public static T AssetAt<T>(string assetPath) where T : UnityEngine.Object
    {
        T asset = Resources.Load<T>("../" + assetPath);
        if (asset == null)
        {
            Debug.LogWarning("No asset at Assets/" + assetPath);
        }
        return asset;
    }

    // A private [SerializeField] as the scene file sets it.
    public static void Set(object target, string field, object value)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            System.Reflection.FieldInfo info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (info != null)
            {
                info.SetValue(target, value);
                return;
            }
        }
        throw new ArgumentException(target.GetType().Name + " has no field " + field);
    }

    // The picker prefab's inspector listener (search field to OnTextValueChanged), set on each copy as the
    // serialized prefab would hold it.
    public class PickerListeners : MonoBehaviour
    {
        void Awake()
        {
            PickerToolTipController picker = GetComponent<PickerToolTipController>();
            picker.searchInputField.GetComponent<InputField>().onValueChanged.AddListener(picker.OnTextValueChanged);
        }
    }
}
