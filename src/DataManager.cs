/*
 * Saves and restores a player profile as two binary files under Application.persistentDataPath: a
 * data file and a settings file. The data file holds items, skill-tree choices, allocated nodes,
 * tree links, the skill bar and level, experience and skill points; the settings file holds key
 * bindings. Save gathers this from inventory grids, skill-tree slots and the player's stat
 * controller into PlayerData. Load reads it back through SaveBinder and rebuilds items, trees,
 * links, the skill bar, stats and the XP bar, then loads settings. One instance survives scene
 * loads, and the reload coroutine loads a scene before applying the profile. The serializable
 * classes below are the types these files contain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using Cinemachine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DataManager : MonoBehaviour
{
    //for save and load

    //state building stuff
    static string currentProfile_ = "None"; //name of current profile
    /// <summary>
    /// The setter updates the menu's profile label only when HUDManager.manager is set; the stored
    /// name always changes.
    /// </summary>
    public static string currentProfile {

        get {

            return currentProfile_;

        } set {

            if (HUDManager.manager) { //hud manager is disabled in menu logic on start. Checks for profile text.
                MenuManager.manager.profileText.text = "Current Profile: " + value;
            }

            currentProfile_ = value;

        }
    }
    /// <summary>
    /// Written into every save; Load only logs a warning on a mismatch and goes on loading.
    /// </summary>
    public static string GameVersion = "Alpha 0.2.2a";

    /// <summary>
    /// Points at the first instance; any later one is destroyed in Awake.
    /// </summary>
    public static DataManager manager;

    [Header("Alpha Only")]
    public bool showWelcomeText = true;
    /// <summary>
    /// Both prefabs are replaced by LoadArenaWithCharacterSelection.
    /// </summary>
    public GameObject preBuiltPlayer;
    public GameObject preBuiltNPC;

    /// <summary>
    /// The first instance is kept across scene loads; any later copy destroys its own GameObject.
    /// </summary>
    private void Awake(){
        if (manager == null){
            DontDestroyOnLoad(this.gameObject);
            manager = this;
        } else if (manager != this){
            Destroy(this.gameObject);
        }

        // Static databases are filled in Awake, so they are ready before Start methods run in the
        // same scene load.
        SkillDatabase.LoadDatabase();
        SkillTreeDatabase.LoadDatabase();
        StatDatabase.LoadDatabase();
        ItemDatabase.LoadDatabase();
        ItemAffixDatabase.LoadDatabase();
        CreatureDatabase.LoadDatabase();
        QuestDatabase.LoadDatabase();
    }

    void Start() {
    }

    /// <summary>
    /// For a profile named Knight this gives "/Knight.dat"; the leading slash is needed because
    /// callers append it directly to persistentDataPath.
    /// </summary>
    public string GetCurrentDataFileName(string profileName) {

        return "/" + profileName + ".dat";

    }

    public string GetCurrentSettingsFileName(string profileName) {

        return "/" + profileName + ".prefs";

    }
    //saves user data, skill trees, skill bar and level information.
    public void Save() {

        // Nothing is written when there is no game manager or no live player.
        BinaryFormatter bf = new BinaryFormatter();
        PlayerData data = new PlayerData();

        var gameManager = GameManager.manager;

        if (!gameManager) {
            Debug.LogError("ERROR: DataManager could not find game manager, ABORTING SAVE");
            return;
        }

        if (!gameManager.playerController_1 || !gameManager.playerController_1.isAlive) {
            Debug.LogError("ERROR: Player not found or not alive, ABORTING SAVE");
            return;
        }

        //save items in loot collection
        data.savedGlobalItemList = new List<ItemData>();
        // Equipment containers add only their equipped item, while other grids add every item.
        // Each ItemData carries its storageID, so Load can return it to the same grid.
        foreach(StorageGrid storageGridRef in Inventory.storageGrids.Values) {

            if (storageGridRef as EquipmentContainerBase != null) {

                //save items in equip slots
                if ((storageGridRef as EquipmentContainerBase).equippedItem) {
                     data.savedGlobalItemList.Add((storageGridRef as EquipmentContainerBase).equippedItem.itemData);
                }



            } else {

                var storageItemList = storageGridRef.itemList;

                if (storageItemList.Count > 0) {
                    foreach (var element in storageItemList) {

                            data.savedGlobalItemList.Add(element.itemData);

                    }
                }

            }

        }

        // One entry per slot, with null for an empty slot, so each index matches its position in
        // SlotList.
        List<string> chosenTrees = new List<string>();
        foreach (GameObject slots in SkillTreeSlotManager.SlotList){
            if (slots.GetComponent<SkillTreeSlot>().chosenTree){
                chosenTrees.Add(slots.GetComponent<SkillTreeSlot>().chosenTree.GetComponent<LocalSkillTreeReference>().tree.name);
                continue;
            }
            else {
                chosenTrees.Add(null);
            }
        }
        data.savedChosenTrees = new List<string>(chosenTrees);

        List<List<int>> chosenTreeAllocatedNodes = new List<List<int>>();

        // Reads the first four slots, so SlotList needs at least four entries. Null trees get a
        // null node list, keeping this list parallel to chosenTrees.
        for(int i = 0; i < 4; i++){

            if (chosenTrees[i] == null) {

                chosenTreeAllocatedNodes.Add(null);
                continue;

            }

            List<int> allocatedNodeIDs = new List<int>();

            foreach (var node in SkillTreeSlotManager.SlotList[i].GetComponent<SkillTreeSlot>().chosenTree.GetComponent<LocalSkillTreeReference>().allocatedNodes){
                allocatedNodeIDs.Add(node.GetComponent<GUINodeController>().nodeRef.ID);
            }

            chosenTreeAllocatedNodes.Add(allocatedNodeIDs);
        }

        data.savedTreeAllocatedNodes = new List<List<int>>(chosenTreeAllocatedNodes);

        data.savedTreeLinks = SkillTreeController.controller.treeLinks;
        data.savedUnlockedSkillTrees = new List<string>(gameManager.playerController_1.skillManager.availableSkillTrees);
        data.savedSkillBar = new List<string>( gameManager.playerController_1.GetComponent<SkillManager>().skillBar);

        //save game version - checks for mismatch in save version
        data.gameVersion = DataManager.GameVersion;

        //save skill points count
        data.skillPointCount = (int)gameManager.playerController_1.characterStatController.GetCurrentStat("Skill Point").GetValueWithMultipliers();

        //level and xp
        data.playerLevel = (int)gameManager.playerController_1.characterStatController.GetCurrentStat("Level").GetValueWithMultipliers();
        // Stats are cast to int, so a value of 12.7 is stored as 12.
        data.experience = (int)gameManager.playerController_1.characterStatController.GetCurrentStat("Experience").GetValueWithMultipliers();

        // File.Create replaces any existing file of that name.
        FileStream file = File.Create(Application.persistentDataPath + GetCurrentDataFileName(currentProfile));

         // The settings file is written before the data file is serialized.
         SaveSettings();

        // A SerializationException is logged and rethrown; finally still closes the file and shows
        // the saved prompt.
        try {
            bf.Serialize(file, data);
        }
        catch(SerializationException exception){
            UnityEngine.Debug.Log("Failed to save data. Error: " + exception.Message);
            throw;
        }
        finally{
            file.Close();
            UnityEngine.Debug.Log(GetCurrentDataFileName(currentProfile) + " Saved.");
            HUDManager.manager.DisplayTextPrompt("Profile: " + currentProfile + " Saved." ,color: ColorSelector.colors.UIAlert);
        }
    }

    public void SaveSettings() {

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + GetCurrentSettingsFileName(currentProfile));

        PlayerSettings data= new PlayerSettings();

        data.defaultKeys = new List<KeyCode>(KeyBinder.Keybinds.Keys);
        data.userKeybinds = new List<KeyCode>(KeyBinder.Keybinds.Values);

        try {
            bf.Serialize(file, data);
        }
        catch(SerializationException exception){
            UnityEngine.Debug.Log("Failed to save settings. Error: " + exception.Message);
            throw;
        }
        finally{
            file.Close();
            UnityEngine.Debug.Log(currentProfile + " settings Saved.");
            MenuManager.manager.saveManager.UpdateExistingProfileText();
        }
    }

    //load user data, skill trees, skill bar and level information
    public bool Load() {

        // Fails without reading when playerController_1 is not a player.
        Debug.Log("User Profile: " + currentProfile);

        if (!GameManager.manager.playerController_1.isPlayer) {
            UnityEngine.Debug.Log("Player not found.");
            return false;
        }

        if (File.Exists(Application.persistentDataPath + GetCurrentDataFileName(currentProfile))) {
            UnityEngine.Debug.Log("Player Save Detected.");

            PlayerData data = null;

            BinaryFormatter bf = new BinaryFormatter();
            // SaveBinder limits deserialization to the types listed in saveTypes.
            bf.Binder = new SaveBinder();
            FileStream file = File.Open(Application.persistentDataPath + GetCurrentDataFileName(currentProfile), FileMode.Open);

            try {
                // A failed read is logged and rethrown after the file is closed.
                data = (PlayerData)bf.Deserialize(file);
            }
            catch(SerializationException exception){
                UnityEngine.Debug.Log("Failed to load " + GetCurrentDataFileName(currentProfile) + " Error: " + exception.Message);
                throw;
            }
            finally{
                file.Close();
            }

            var gm = GameManager.manager;

            if (!gm) {
                Debug.LogError("ERROR: DataManager could not find game manager");
            }

            //instantiate items from storage
            InstantiateLoadedItems(data.savedGlobalItemList);

            //for loading them if i want to use them
            List<string> chosenTrees = new List<string>(data.savedChosenTrees);
            List<List<int>> treeAllocatedNodes = new List<List<int>>(data.savedTreeAllocatedNodes);

            //load skill trees from save
            for (int i = 0; i < 4; i++) {
                 // Each saved tree is put back into its original slot, dropped from the available
                 // set, and its saved node IDs are set allocated. Trees must exist before the
                 // links below can find nodes in them.
                 if (chosenTrees[i] != null) {
                    SkillTreeSlotManager.SlotList[i].GetComponent<SkillTreeSlot>().SetTree(chosenTrees[i]);
                    GameManager.manager.playerController_1.skillManager.availableSkillTrees.Remove(chosenTrees[i]); //remove it from the list in available sill trees;
                    foreach (var node in treeAllocatedNodes[i]) {
                        SkillTreeSlotManager.SlotList[i].GetComponent<SkillTreeSlot>().chosenTree.GetComponent<LocalSkillTreeReference>().TreeSetNodeState(node, true);
                    }
                }
            }

            //load skill connections from save
            foreach(var link in data.savedTreeLinks) {
                // Link slot numbers start at 1: slotNumber1 of 2 reads SlotList[1].
                var fromNodeObject = SkillTreeSlotManager.SlotList[link.slotNumber1 - 1].GetComponent<SkillTreeSlot>().chosenTree.GetComponent<LocalSkillTreeReference>().FindNodeByID(link.nodeID1);
                var toNodeObject = SkillTreeSlotManager.SlotList[link.slotNumber2 - 1].GetComponent<SkillTreeSlot>().chosenTree.GetComponent<LocalSkillTreeReference>().FindNodeByID(link.nodeID2);

                //save, change states, and check;
                SkillTreeController.controller.CreateTransitionLine(fromNodeObject);
                // Each link is rebuilt the way a drag makes it: start a line at the source, mark
                // the target as hovered, then end the drag.
                SkillTreeController.hoveredTransitionNode = toNodeObject;
                SkillTreeController.controller.TransitionModeOnEndDrag();
                // Cleared so the static hover field does not keep the last loaded node.
                SkillTreeController.hoveredTransitionNode = null;

            }

            //load skill bar skills
            gm.playerController_1.skillManager.LoadSkillBar(data.savedSkillBar);

            // load unlocked skill trees
            gm.playerController_1.skillManager.availableSkillTrees = new HashSet<string>(data.savedUnlockedSkillTrees);

            if (data.gameVersion != DataManager.GameVersion) {
                Debug.Log("WARNING: " + GetCurrentDataFileName(currentProfile) + " was saved by version " + data.gameVersion + ".");
            }

            // Skill points go through the game manager instead of being set as a stat directly.
            gm.ModifySkillPointCount(data.skillPointCount);

            gm.playerController_1.characterStatController.GetCurrentAttributeStat("Level").attributeValue = data.playerLevel;
            gm.playerController_1.characterStatController.GetCurrentAttributeStat("Experience").attributeValue = data.experience;

            var XPSlider = HUDManager.manager.XPBar.GetComponent<Slider>();

            // The bar spans the current level's threshold to the next. At level 3 the minimum is
            // GetExperienceRequired(3), the maximum GetExperienceRequired(4), and the value is the
            // saved experience.
            XPSlider.minValue = gm.levelExperience.GetExperienceRequired(data.playerLevel);
            XPSlider.maxValue = gm.levelExperience.GetExperienceRequired(data.playerLevel + 1);
            XPSlider.value = data.experience;

            // Stats are recalculated after Level and Experience are written so derived values use
            // them.
            gm.playerController_1.characterStatController.UpdateAllStats(true);

            Debug.Log(GetCurrentDataFileName(currentProfile) + " Loaded.");
            HUDManager.manager.DisplayTextPrompt("Profile: " + currentProfile + " Loaded." ,color: ColorSelector.colors.UIAlert);

            // Returns the settings result, so Load is true only when both files exist and read.
            return LoadSettings();

        }
        else {
            Debug.Log("WARNING: " + GetCurrentDataFileName(currentProfile) + " Does Not Exist.");
            return false;
        }
    }

    public bool LoadSettings() {

        if (File.Exists(Application.persistentDataPath + GetCurrentSettingsFileName(currentProfile))) {

            PlayerSettings data = null;

            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveBinder();
            FileStream file = File.Open(Application.persistentDataPath + GetCurrentSettingsFileName(currentProfile), FileMode.Open);

            try {
                data = (PlayerSettings)bf.Deserialize(file);
            }
            catch(SerializationException exception){
                UnityEngine.Debug.Log("Failed to load player save. Error: " + exception.Message);
                throw;
            }
            finally{
                file.Close();
            }

            // The bindings are rebuilt from two parallel lists that Save took from the same
            // dictionary's Keys and Values; index i pairs a default key with its bound key.
            KeyBinder.Keybinds = new Dictionary<KeyCode, KeyCode>();

            for (int i = 0; i < data.defaultKeys.Count; i++ ) {

                // A repeated default key makes Dictionary.Add throw.
                KeyBinder.Keybinds.Add(data.defaultKeys[i], data.userKeybinds[i]);

            }

            // The on-screen key labels are refreshed after the dictionary is replaced.
            KeyBinder.UpdateKeyBindTexts();

            Debug.Log(GetCurrentSettingsFileName(currentProfile) + " Loaded.");

            return true;

        }
        else {
            Debug.Log("WARNING: " + GetCurrentSettingsFileName(currentProfile) + " Do Not Exist.");
            return false;
        }

    }

    public void DeleteSave(string profileName) {

        // File.Delete does not throw when a file is absent, so deleting a profile with only one
        // file works.
        File.Delete(Application.persistentDataPath + "/" + profileName + ".dat");
        File.Delete(Application.persistentDataPath + "/" + profileName + ".prefs");
        UnityEngine.Debug.Log(profileName + " Deleted.");

        //update save text and available profiles
        MenuManager.manager.saveManager.UpdateExistingProfileText();

    }

    public bool SaveExists(string saveName) {

         // Only the data file is checked; a settings file alone does not count as a save.
         return File.Exists(Application.persistentDataPath + GetCurrentDataFileName(saveName));

     }

    //Instantiates loaded items into their storage grids or equipment slots
    public void InstantiateLoadedItems(List<ItemData> itemList) {
       foreach(var element in itemList) {

           // Each item goes back to the grid named by its stored storageID.
           var storage = Inventory.storageGrids[element.storageID];

           var baseItem = ItemDatabase.GetBaseItemRef(element.baseItemID);

           var newItem = Instantiate(ItemGenerator.instance.baseItemPrefab, storage.inventoryItems.transform);
           GridElement gridElement = newItem.GetComponent<GridElement>();

           // Each grid cell is 45 units. A base size of {2, 1} gives a width of 45 and a height of
           // 90, since size[1] sets the width.
           newItem.GetComponent<RectTransform>().sizeDelta = new Vector2(baseItem.size[1] * 45, baseItem.size[0]*45);
           newItem.name = element.itemName;
           newItem.GetComponent<Image>().sprite = baseItem.icon;

           gridElement.itemData = element;
           // Every item joins its grid's itemList before being equipped or placed.
           storage.itemList.Add(gridElement);

           //fill equipment slots
           if (storage as EquipmentContainerBase != null) {
               //place
               newItem.transform.position = storage.transform.position;
               (storage as EquipmentContainerBase).EquipItemToContainer(gridElement, ignoreItemPlacement: true);

           } else {

                // Only non-equipment grids set the element's storage here before placing it at its
                // saved coordinates.
                gridElement.storage = storage;
                Inventory.manager.PlaceInCoordinates(gridElement, element.coordinates[1], element.coordinates[0], storage);

           }

       }
    }


    /// <summary>
    /// Waits each frame until the async load finishes, so Load runs against the new scene's
    /// objects.
    /// </summary>
    IEnumerator ReloadSceneWithSavedProfile(int sceneIndex){

        AsyncOperation asyncLoadLevel = SceneManager.LoadSceneAsync(sceneIndex);
        while (!asyncLoadLevel.isDone){
            yield return null;
        }

        print("Scene Loaded.");
        // Canvas layout is forced up to date before Load sets item positions from storage
        // transforms.
        Canvas.ForceUpdateCanvases();

        if (SaveExists(currentProfile)) {
          Load();
        }

        // Clears the end-of-game flag so input handlers that check it run again in the new scene.
        GameManager.isEndOfGame = false;
    }

    public void LoadSceneWithCurrentUserData(int sceneIndex) {
        StartCoroutine(ReloadSceneWithSavedProfile(sceneIndex));
    }

    public void ReloadScene() {
        StartCoroutine(ReloadSceneWithSavedProfile(SceneManager.GetActiveScene().buildIndex));
    }

    /// <summary>
    /// With no player prefab, the profile name is cleared; otherwise the prefab's character sheet
    /// names the profile to load.
    /// </summary>
    public void LoadArenaWithCharacterSelection(GameObject prebuiltNPCPrefab, GameObject prebuiltPlayerPrefab) {

        preBuiltNPC = prebuiltNPCPrefab;
        preBuiltPlayer = prebuiltPlayerPrefab;

        if (prebuiltPlayerPrefab == null) {

            DataManager.currentProfile = "";

        } else {

            DataManager.currentProfile = preBuiltPlayer.GetComponent<CharacterStatController>().characterSheet.playerProfile;

        }


        // Always loads build index 1 and restores the chosen profile if its data file exists.
        LoadSceneWithCurrentUserData(1);

    }

    public void Update() {

        // Debug hotkeys: F5 saves, F6 reloads the scene with the profile, F9 deletes the current
        // profile's files. They are off in the main menu and in demo mode.
        if (SceneManager.GetActiveScene().name != "Main Menu" && !GameManager.manager.b_demoMode) {

            if (Input.GetKeyDown(KeyCode.F5)) {
                Save();
            }

            if (Input.GetKeyDown(KeyCode.F6)) {
                ReloadScene();
                UnityEngine.Debug.Log("Reloaded Save.");
            }

            if (Input.GetKeyDown(KeyCode.F9)){
                DeleteSave(currentProfile);
            }

        }

    }

}

/// <summary>
/// Joins a node in one tree slot to a node in another; slot numbers start at 1, and Load subtracts
/// 1 to index SlotList.
/// </summary>
[Serializable]
public class TreeLink {

    public int slotNumber1;
    public int slotNumber2;
    public int nodeID1;
    public int nodeID2;

    public TreeLink(int slotNumber1, int slotNumber2, int nodeID1, int nodeID2){
        this.slotNumber1 = slotNumber1;
        this.slotNumber2 = slotNumber2;
        this.nodeID1 = nodeID1;
        this.nodeID2 = nodeID2;
    }
}

/// <summary>
/// The affix group is stored as an int and cast back to Affix.AffixGroup when the affix is looked
/// up.
/// </summary>
[Serializable]
public class AffixEntry {

    public string affixID;
    public int affixGroup;
    public float value;

    public Affix GetAffixRef() {



        return ItemAffixDatabase.GetAffixRef(affixID, (Affix.AffixGroup)affixGroup);
    }

    public AffixEntry(string affixID, int affixGroup, float value) {
        this.affixID = affixID;
        this.affixGroup = affixGroup;
        this.value = value;
    }
}

/// <summary>
/// One saved item: base ID, affixes, name, rarity, grid coordinates and the grid it belongs to.
/// </summary>
[Serializable]
public class ItemData {

    public string baseItemID;
    public List<AffixEntry> affixes = new List<AffixEntry>();
    public string itemName;
    public ItemGenerator.Rarity rarity;
    public int[] coordinates; //x, y
    public StorageID storageID; //the storage id (updated on drop), used when loading (instead of trying to snap to loot block)



    public ItemData(
        string itemID,
        string itemName,
        ItemGenerator.Rarity rarity,
        List<AffixEntry> affixes,
        int[] coordinates,
        StorageID storageID
        ) {

            this.baseItemID = itemID;
            this.itemName = itemName;
            this.rarity = rarity;
            this.affixes = affixes;
            this.coordinates = coordinates;
            this.storageID = storageID;
    }
}

/// <summary>
/// savedChosenTrees and savedTreeAllocatedNodes are parallel by slot index, with null entries for
/// empty slots.
/// </summary>
[Serializable]
class PlayerData{

    public string gameVersion;

    public int playerLevel;
    public int experience;
    public int skillPointCount;

    public List<string> savedSkillBar;
    public List<string> savedUnlockedSkillTrees;
    public List<string> savedChosenTrees;
    public List<List<int>> savedTreeAllocatedNodes;
    public List<TreeLink> savedTreeLinks;
    public List<ItemData> savedGlobalItemList;

}

//admits only the types that save and settings files hold; any other type in a file fails the load
class SaveBinder : SerializationBinder {

    /// <summary>
    /// Every type inside a save or settings file, generic lists included, must be listed here, or
    /// the load throws.
    /// </summary>
    static readonly Type[] saveTypes = {
        typeof(PlayerData), typeof(PlayerSettings), typeof(ItemData), typeof(AffixEntry), typeof(TreeLink),
        typeof(ItemGenerator.Rarity), typeof(StorageID), typeof(KeyCode),
        typeof(List<string>), typeof(List<int>), typeof(List<List<int>>), typeof(List<TreeLink>),
        typeof(List<ItemData>), typeof(List<AffixEntry>), typeof(List<KeyCode>)
    };

    public override Type BindToType(string assemblyName, string typeName) {

        //names compared without assembly parts, as generic arguments name mscorlib in files
        string name = Regex.Replace(typeName, @", [^\[\]]*", "");
        foreach (var type in saveTypes) {
            if (Regex.Replace(type.FullName, @", [^\[\]]*", "") == name) {
                return type;
            }
        }
        // Load and LoadSettings rethrow this after logging.
        throw new SerializationException("Type " + typeName + " is not allowed in a save.");
    }
}
