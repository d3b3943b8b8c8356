/*
 * Boots each main scene and checks that it starts without errors. The main menu must show the game
 * version and copy every bundled .dat profile from the Saves folder into the data folder. The
 * arena and the town must each create their managers and players.
 */
using System.IO;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class ScenesTests
{
    [Fact]
    public void MainMenuShowsVersionAndCopiesBundledProfiles()
    {
        GameTest.Boot("Main Menu", 5);
        GameTest.AssertNoErrors();
        Assert.Contains("Version Text: Version " + DataManager.GameVersion, GamePlayer.Screen());
        int bundled = Directory.GetFiles(Path.Combine(Application.dataPath, "Saves"), "*.dat").Length;
        Assert.Equal(bundled, Directory.GetFiles(GameTest.dataFolder, "*.dat").Length);
    }

    [Fact]
    public void ArenaBuildsWithItsManagers()
    {
        GameTest.Boot("arenatest1");
        GameTest.AssertNoErrors();
        Assert.True(GridSystem.manager);
        Assert.True(HUDManager.manager);
        Assert.True(GameManager.manager.playerController_1);
        Assert.True(GameManager.manager.playerController_2);
        // The grid object must have exactly one child more than its gridSize.
        Assert.Equal(GridSystem.manager.gridSize, GridSystem.manager.transform.childCount - 1);
    }

    [Fact]
    public void TownBuildsWithItsManagers()
    {
        GameTest.Boot("Town");
        GameTest.AssertNoErrors();
        Assert.True(GameManager.IsInTown);
        Assert.True(TownManager.manager);
        Assert.True(DialogueManager.manager);
        Assert.True(ShopManager.manager);
        Assert.True(GameManager.manager.playerController_1);
    }
}
