using UnityEngine;
using Xunit;

[Collection("engine")]
public class ArenaFightTests
{
    static float Life(UserController user)
    {
        return user.resourceDictionary[ResourceType.Life].currentValue;
    }

    // Leaves the opponent one life point through the console, as the developer would.
    static void WoundOpponent()
    {
        GameTest.Run("BackQuote", "wait 30", "type d 2 " + (Life(GameManager.manager.playerController_2) - 1), "Return", "BackQuote");
    }

    [Fact]
    public void AiVsAiFightEndsInVictoryThroughTheTurnLoop()
    {
        GameTest.Boot("arenatest1", 30, true);
        UserController fighter = GameManager.manager.playerController_1;
        UserController opponent = GameManager.manager.playerController_2;
        Assert.NotNull(fighter.aiInstance);
        // The experience bar half a point short of the next level, as a loaded profile sets it.
        AttributeStat level = fighter.characterStatController.GetCurrentAttributeStat("Level");
        float startLevel = level.attributeValue;
        UnityEngine.UI.Slider xpBar = HUDManager.manager.XPBar.GetComponent<UnityEngine.UI.Slider>();
        xpBar.maxValue = GameManager.manager.levelExperience.GetExperienceRequired(startLevel + 1);
        xpBar.value = xpBar.maxValue - 0.5f;
        float startXp = xpBar.value;
        WoundOpponent();
        for (int i = 0; i < 60 && !GameManager.isEndOfGame; i++)
        {
            GameTest.Run("wait 100");
        }
        Assert.False(opponent);
        Assert.True(fighter);
        Assert.Contains("Title: Victory!", GamePlayer.Screen());
        GameTest.Run("wait 60");
        int xp = int.Parse(System.Text.RegularExpressions.Regex.Match(GamePlayer.Screen(), "Prompt: (\\d+) XP rewarded").Groups[1].Value);
        Assert.Equal(startXp + xp, fighter.characterStatController.GetCurrentAttributeStat("Experience").attributeValue);
        Assert.Equal(startLevel + (xp > 0 ? 1 : 0), level.attributeValue);
        string battleLog = "";
        foreach (TextLineController line in Object.FindObjectsOfType<TextLineController>())
        {
            battleLog += line.lineText.text;
        }
        Assert.Contains("Begin Turn 1: ", battleLog);
        Assert.Matches(" deals [^\\n]* using \\w", battleLog);
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void FightTaskOfTwoRoundsBringsInTheSecondOpponent()
    {
        GameTest.Boot("arenatest1");
        FightTask task = ScriptableObject.CreateInstance<FightTask>();
        task.rounds = new FightTask.RoundData[2];
        for (int i = 0; i < 2; i++)
        {
            task.rounds[i] = new FightTask.RoundData { opponentData = new[] { new FightTask.OpponentData { opponentType = FightTask.OpponentType.RANDOM } } };
        }
        QuestManager.nextFightTaskInstance = task;
        GameTest.Run("BackQuote", "wait 30", "type reset", "Return", "wait 60");
        UserController first = GameManager.manager.playerController_2;
        GameTest.Run("BackQuote", "wait 30", "type d 2 9999", "Return", "BackQuote", "wait 150");
        UserController second = GameManager.manager.playerController_2;
        Assert.False(first);
        Assert.True(second && second.gameObject.activeInHierarchy);
        Assert.Equal(GameManager.manager.playerController_1, second.aiInstance.targetController);
        Assert.False(GameManager.isEndOfGame);
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void HitTypesMitigationAndStatusEffectsFollowTheRules()
    {
        GameTest.Boot("arenatest1");
        UserController player = GameManager.manager.playerController_1;
        UserController npc = GameManager.manager.playerController_2;
        Skill punch = SkillDatabase.GetSkillInstance("Punch");
        punch.CalculateSkillData(player);
        punch.adjustedSkillAccuracyPercent = 100;
        punch.adjustedPercentCritChance = 100;
        // No dodge: a sure critical hits for the top of the range times the multiplier.
        punch.targetDodgeEffectiveness = 0;
        float life = Life(npc);
        punch.ShotgunCheckAndApplySkill(null, player, npc, false);
        Assert.Equal(punch.maxAdjustedDamage * punch.adjustedPercentCritDamage, life - Life(npc));
        // A missed accuracy roll glances for half a roll.
        punch.adjustedSkillAccuracyPercent = 0;
        life = Life(npc);
        punch.ShotgunCheckAndApplySkill(null, player, npc, false);
        Assert.InRange(life - Life(npc), Mathf.RoundToInt(punch.minAdjustedDamage * 0.5f), Mathf.RoundToInt(punch.maxAdjustedDamage * 0.5f));
        // A dodge takes nothing.
        punch.targetDodgeEffectiveness = 1000000;
        life = Life(npc);
        punch.ShotgunCheckAndApplySkill(null, player, npc, false);
        Assert.Equal(life, Life(npc));
        // Resistance of a tag: percent first, then flat.
        npc.characterStatController.ApplyPassive(punch.tags[0], StatModifierType.resistancePercent, 50);
        npc.characterStatController.ApplyPassive(punch.tags[0], StatModifierType.resistanceFlat, 3);
        Assert.Equal(7, npc.characterStatController.CalculateDamageMitigation(punch.tags, 20));

        // Stacks add up to the cap; a one-turn effect goes after a turn's begin and end.
        StatBase.StatusEffectEntry bleed = new StatBase.StatusEffectEntry { statusEffect = StatusEffectDatabase.GetStatusEffectRef("Bleed"), stacksPerApplication = 4, duration = 1 };
        npc.AddActiveEffect(bleed, punch);
        npc.AddActiveEffect(bleed, punch);
        Assert.Equal(6, npc.CheckForStatusEffect("Bleed").currentStackCount);
        npc.ApplyEffectTimings(StatBase.TurnTiming.TurnBegin);
        GameTest.Run("wait 2");
        Assert.NotNull(npc.CheckForStatusEffect("Bleed"));
        npc.ApplyEffectTimings(StatBase.TurnTiming.EndOfTurn);
        GameTest.Run("wait 2");
        Assert.Null(npc.CheckForStatusEffect("Bleed"));
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void OpponentTakesShownActionsThenEndsTurn()
    {
        GameTest.Boot("arenatest1");
        UserController npc = GameManager.manager.playerController_2;
        AI ai = npc.InitializeUserAI(CreatureDatabase.GetHumanoidAIInstance("Duelist"));
        Transform next = GameObject.Find("Next Turn Actions").transform;
        AIMoveDisplayController display = next.parent.GetComponent<AIMoveDisplayController>();
        GameTest.Run("wait 1");
        int shown = next.childCount;
        GameTest.Run("Space");
        for (int i = 0; i < 300 && GameManager.currentTurnUser != npc; i++)
        {
            GameTest.Run("wait 1");
        }
        Assert.Equal(shown, ai.currentActionCount);
        for (int i = 0; i < 60 && !ai.targetController.myTurn; i++)
        {
            GameTest.Run("wait 50");
        }
        Assert.Equal(0, ai.currentActionCount);
        // Two spent in one frame take two icons.
        display.AddActionIcon(0);
        display.AddActionIcon(0);
        display.RemoveCurrentActionIcon();
        display.RemoveCurrentActionIcon();
        Assert.Equal(0, next.parent.GetChild(0).childCount);
        // Rolls give 1 to 3 actions, the limits.
        int rolled = 0;
        for (int i = 0; i < 40; i++)
        {
            display.GenerateNextTurnLimits(ai);
            GameTest.Run("wait 1");
            rolled |= 1 << next.childCount;
        }
        Assert.Equal(0b1110, rolled);
        GameTest.AssertNoErrors();
    }
    [Fact]
    public void OpponentWithoutATargetStillRestsAndEndsItsTurns()
    {
        GameTest.Boot("arenatest1");
        UserController player = GameManager.manager.playerController_1;
        UserController npc = GameManager.manager.playerController_2;
        AI ai = npc.InitializeUserAI(CreatureDatabase.GetHumanoidAIInstance("Duelist"));
        ai.SetTurnLimits(new Vector2Int(3, 3), new Vector2Int(1, 1));
        GameObject.Find("Next Turn Actions").transform.parent.GetComponent<AIMoveDisplayController>().GenerateNextTurnLimits(ai);
        // Below 60 percent life and with no target, the duelist only rests or dodges back.
        GameTest.Run("BackQuote", "wait 30", "type d 2 " + Mathf.CeilToInt(Life(npc) / 2 + 1), "Return", "BackQuote");
        ai.SetDefaultTarget(null);
        for (int turn = 0; turn < 2; turn++)
        {
            GameTest.Run("Space", "wait 30");
            for (int i = 0; i < 60 && !player.myTurn; i++)
            {
                GameTest.Run("wait 50");
            }
            Assert.True(player.myTurn);
        }
        GameTest.AssertNoErrors();
    }
    [Fact]
    public void OpponentWalksToTheNextFreeCellPastItsOwnSummon()
    {
        GameTest.Boot("arenatest1");
        UserController npc = GameManager.manager.playerController_2;
        AI ai = npc.InitializeUserAI(CreatureDatabase.GetHumanoidAIInstance("Duelist"));
        ai.SetTurnLimits(new Vector2Int(3, 3), new Vector2Int(2, 2));
        GameObject.Find("Next Turn Actions").transform.parent.GetComponent<AIMoveDisplayController>().GenerateNextTurnLimits(ai);
        // The opponent's own ice wall stands on cell 5, where its two moves would end.
        SkillDatabase.GetSkillInstance("Summon Icewall").SpawnSkillObject(npc, GridSystem.manager.GetCellFromIndex(5));
        GameTest.Run("wait 10", "Space");
        for (int i = 0; i < 300 && GameManager.currentTurnUser != npc; i++)
        {
            GameTest.Run("wait 1");
        }
        for (int i = 0; i < 60 && !GameManager.manager.playerController_1.myTurn; i++)
        {
            GameTest.Run("wait 50");
        }
        Assert.Equal(6, npc.CellIndex);
        GameTest.AssertNoErrors();
    }
}
