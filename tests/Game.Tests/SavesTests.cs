/*
 * Checks saving and loading of profiles and settings. It covers the bundled profile picked in the
 * pause menu, key rebinds stored with the profile, a save with empty skill tree slots, refused
 * saves, and the pause menu's volume, reload, return-to-town and quit buttons. The file checks
 * show that F5 writes the current profile's save, F6 loads it and F9 removes it. Saved gives a
 * profile's .dat path inside the data folder, and Player is player 1's controller in the current
 * scene.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

[Collection("engine")]
public class SavesTests
{
    static UserController Player { get { return GameManager.manager.playerController_1; } }

    static string Saved(string profile)
    {
        return Path.Combine(GameTest.dataFolder, profile + ".dat");
    }

    [Fact]
    public void BundledProfileChosenInPauseMenuIsRestoredInTown()
    {
        GameTest.Boot("Main Menu", 5);
        Assert.Contains("Profile Button Text: Player.dat", GamePlayer.Screen());
        Assert.DoesNotContain("none", GamePlayer.Screen());
        // Switching to the bundled Player profile and returning to town restores its skill bar,
        // weapon, storage, slotted tree, level, experience and skill points.
        GameTest.Run("click Teleport Button", "wait 5", "Escape", "click Profile Button(Clone)", "click Switch Profile Button", "click Return To Town Button", "wait 10");
        GameTest.AssertNoErrors();
        Assert.Equal("Player", DataManager.currentProfile);
        Assert.Equal(new[] { "walk", "slash", "kick", "dodge back" }, Player.skillManager.skillBar.GetRange(0, 4));
        Assert.Equal("Short Sword", ((EquipmentContainerBase)Inventory.storageGrids[StorageID.MainHand]).equippedItem.gameObject.name);
        Assert.Equal(2, Inventory.storageGrids[StorageID.UserStorage].itemList.Count);
        LocalSkillTreeReference tree = SkillTreeSlotManager.SlotList[0].GetComponent<SkillTreeSlot>().chosenTree.GetComponent<LocalSkillTreeReference>();
        Assert.Equal("Warrior", tree.tree.name);
        // Node 3 of the Warrior tree comes back allocated, and the slotted tree is no longer
        // offered among the available trees.
        Assert.Contains(tree.FindNodeByID(3), tree.allocatedNodes);
        Assert.DoesNotContain("Warrior", Player.skillManager.availableSkillTrees);
        Assert.Equal(2, Player.characterStatController.GetCurrentAttributeStat("Level").attributeValue);
        Assert.Equal(600, Player.characterStatController.GetCurrentAttributeStat("Experience").attributeValue);
        Assert.Equal(600, HUDManager.manager.XPBar.GetComponent<UnityEngine.UI.Slider>().value);
        Assert.Equal(1, Player.characterStatController.GetCurrentAttributeStat("Skill Point").attributeValue);
    }

    [Fact]
    public void ReboundKeyIsUsedSavedAndLoadedWithTheProfile()
    {
        GameTest.Boot("arenatest1");
        GameTest.Run("Escape", "click Keybinds Button", "click Key Button", "Escape", "click Key Button", "click Profile Text");
        // Leaving the key button without pressing a key binds nothing.
        Assert.Empty(KeyBinder.Keybinds);
        // The N pressed after the key button becomes the binding for Space. From then on Space
        // leaves the turn at 1, and N moves it to 2.
        GameTest.Run("click Key Button", "N", "click Keybinds Button", "Escape", "Space", "wait 5");
        Assert.Contains("Turn Text: Turn: 1", GamePlayer.Screen());
        GameTest.Run("N", "wait 5");
        Assert.Contains("Turn Text: Turn: 2", GamePlayer.Screen());
        GameTest.Run("F5");
        // Clearing the bindings before F6 shows that they come back from the saved settings,
        // written as None.prefs.
        KeyBinder.Keybinds.Clear();
        GameTest.Run("F6", "wait 10");
        GameTest.AssertNoErrors();
        Assert.Equal(KeyCode.N, KeyBinder.Keybinds[KeyCode.Space]);
        Assert.True(File.Exists(Path.Combine(GameTest.dataFolder, "None.prefs")));
    }

    [Fact]
    public void SaveWithEmptyTreeSlotsLoadsAndMissingFilesAreRefused()
    {
        GameTest.Boot("Town");
        // A fresh town has no profile, so the HUD shows "none", and Load and LoadSettings both
        // return false when no file exists.
        Assert.Contains("Text: none", GamePlayer.Screen());
        Assert.False(DataManager.manager.Load());
        Assert.False(DataManager.manager.LoadSettings());
        Player.skillManager.ReplaceSkill(0, "Kick");
        GameTest.Run("F5", "wait 2");
        // Saving replaces "none" on the HUD. Loading it back keeps the Kick put in slot 0 and
        // leaves every tree slot empty.
        Assert.DoesNotContain("Text: none", GamePlayer.Screen());
        GameTest.Run("F6", "wait 10");
        GameTest.AssertNoErrors();
        Assert.Equal("kick", Player.skillManager.skillBar[0]);
        Assert.All(SkillTreeSlotManager.SlotList, slot => Assert.False(slot.GetComponent<SkillTreeSlot>().chosenTree));
        // F9 removes the None save, and the HUD shows "none" again.
        GameTest.Run("F9", "wait 2");
        Assert.False(File.Exists(Saved("None")));
        Assert.Contains("Text: none", GamePlayer.Screen());
    }

    [Fact]
    public void SaveIsRefusedInDemoModeAndForADeadPlayer()
    {
        GameTest.Boot("Town");
        // In demo mode, F5 writes nothing and switching profiles shows the demo notice. With the
        // player dead, F5 also writes nothing and logs the abort to the error stream, which is why
        // this test skips AssertNoErrors.
        GameManager.manager.b_demoMode = true;
        GameTest.Run("F5", "click Switch Profile Button");
        Assert.False(File.Exists(Saved("None")));
        Assert.Contains("Not available in demo.", GamePlayer.Screen());
        GameManager.manager.b_demoMode = false;
        Player.isAlive = false;
        GameTest.Run("F5");
        Assert.False(File.Exists(Saved("None")));
        Assert.Contains("not alive, ABORTING SAVE", GameTest.errors.ToString());
    }

    [Fact]
    public void PauseMenuSetsVolumeReloadsReturnsToTownAndQuits()
    {
        GameTest.Boot("arenatest1");
        GameManager first = GameManager.manager;
        GameTest.Run("Escape", "click Volume Slider");
        Dictionary<string, float> mixer = (Dictionary<string, float>)typeof(AudioMixer).GetField("parameters", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(first.mixer);
        // -6.02 is 20·log10(0.5) to two decimals, the decibel value of half volume.
        Assert.Equal(-6.02f, mixer["ScoreMasterVolume"], 2);
        GameTest.Run("click Reload Button", "wait 10");
        // Reload builds a new GameManager, so the old reference must differ, and the reloaded
        // scene is not the town.
        Assert.NotSame(first, GameManager.manager);
        Assert.False(GameManager.IsInTown);
        GameTest.Run("Escape", "click Return To Town Button", "wait 10");
        Assert.True(GameManager.IsInTown);
        GameTest.Run("Escape", "click Quit Button");
        GameTest.AssertNoErrors();
        Assert.True(Application.quitRequested);
    }
}
