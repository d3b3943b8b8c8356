using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class ScenesTests
{
    static string Boot(string scene, int frames)
    {
        string data = Path.Combine(Path.GetTempPath(), "scenes-tests-" + Guid.NewGuid().ToString("N"));
        TextWriter error = Console.Error;
        StringWriter captured = new StringWriter();
        Console.SetError(captured);
        try
        {
            ClearDatabases();
            GamePlayer.Boot(GamePlayer.FindAssets(), data, scene);
            GamePlayer.Frames(frames);
        }
        finally
        {
            Console.SetError(error);
            if (Directory.Exists(data))
            {
                Directory.Delete(data, true);
            }
        }
        return captured.ToString();
    }

    // The static databases outlive an engine reset: clear them so that DataManager loads the new assets.
    static void ClearDatabases()
    {
        Application.dataPath = GamePlayer.FindAssets();
        SkillDatabase.LoadDatabase();
        SkillDatabase.ClearDatabase();
        SkillTreeDatabase.LoadDatabase();
        SkillTreeDatabase.ClearDatabase();
        StatDatabase.LoadDatabase();
        StatDatabase.ClearDatabase();
        StatusEffectDatabase.LoadDatabase();
        StatusEffectDatabase.ClearDatabase();
        ItemDatabase.LoadDatabase();
        ItemDatabase.ClearDatabase();
        ItemAffixDatabase.LoadDatabase();
        for (int group = 0; group < (int)Affix.AffixGroup.NUM_AFFIXGROUP; group++)
        {
            ItemAffixDatabase.ClearDatabase((Affix.AffixGroup)group);
        }
        CreatureDatabase.LoadDatabase();
        CreatureDatabase.ClearDatabase();
        QuestDatabase.LoadDatabase();
        QuestDatabase.ClearDatabase();
    }

    [Fact]
    public void ArenaBuildsWithItsManagers()
    {
        string errors = Boot("arenatest1", 30);
        Assert.False(errors.Contains("Exception"), errors);
        Assert.True(GameManager.manager);
        Assert.True(GridSystem.manager);
        Assert.True(HUDManager.manager);
        Assert.True(GameManager.manager.playerController_1);
        Assert.True(GameManager.manager.playerController_2);
        Assert.Equal(GridSystem.manager.gridSize, GridSystem.manager.transform.childCount - 1);
    }

    [Fact]
    public void TownBuildsWithItsManagers()
    {
        string errors = Boot("Town", 30);
        Assert.False(errors.Contains("Exception"), errors);
        Assert.True(GameManager.IsInTown);
        Assert.True(TownManager.manager);
        Assert.True(DialogueManager.manager);
        Assert.True(ShopManager.manager);
        Assert.True(GameManager.manager.playerController_1);
    }
}
