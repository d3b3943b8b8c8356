/*
 * Plays the game in the arenatest1 scene through GameTest, which boots it and feeds key and
 * console strings, and checks whole fights, damage and mitigation rules, status-effect timing, the
 * blood overlay, weapon trails and the opponent AI's turns. Life reads a fighter's current Life
 * resource, which the console's "d 1" and "d 2" commands lower for the player and the opponent.
 * Duelist swaps in an AI with fixed limits and refreshes the HUD's action display, and WaitForTurn
 * polls until a side has its turn. Every test ends with GameTest.AssertNoErrors.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// One xUnit collection keeps these tests from running in parallel with each other, since they
/// share static engine and GameManager state.
/// </summary>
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
        // The amount is fixed when the string is built: an opponent at 40 life gets "type d 2 39",
        // and the second BackQuote closes the console.
        GameTest.Run("BackQuote", "wait 30", "type d 2 " + (Life(GameManager.manager.playerController_2) - 1), "Return", "BackQuote");
    }

    // The opponent as a duelist with three actions and the given moves a turn, shown on the HUD.
    static AI Duelist(UserController npc, int moves)
    {
        AI ai = npc.InitializeUserAI(CreatureDatabase.GetHumanoidAIInstance("Duelist"));
        // Each pair holds the same number twice, so the limits are fixed values rather than
        // ranges.
        ai.SetTurnLimits(new Vector2Int(3, 3), new Vector2Int(moves, moves));
        // The display controller sits on the parent of the object named Next Turn Actions;
        // refreshing it from the new AI keeps the shown icons in step with these limits.
        GameObject.Find("Next Turn Actions").transform.parent.GetComponent<AIMoveDisplayController>().GenerateNextTurnLimits(ai);
        return ai;
    }

    static void WaitForTurn(UserController user)
    {
        // Gives up quietly after 60 rounds of "wait 50", so callers check the turn themselves.
        for (int i = 0; i < 60 && !user.myTurn; i++)
        {
            GameTest.Run("wait 50");
        }
    }

    [Fact]
    public void AiVsAiFightEndsInVictoryThroughTheTurnLoop()
    {
        GameTest.Boot("arenatest1", 30, true);
        UserController fighter = GameManager.manager.playerController_1;
        UserController opponent = GameManager.manager.playerController_2;
        // Player 1 must be AI-driven after this boot, so both sides act with no input.
        Assert.NotNull(fighter.aiInstance);
        // The experience bar half a point short of the next level, as a loaded profile sets it.
        AttributeStat level = fighter.characterStatController.GetCurrentAttributeStat("Level");
        float startLevel = level.attributeValue;
        UnityEngine.UI.Slider xpBar = HUDManager.manager.XPBar.GetComponent<UnityEngine.UI.Slider>();
        // If the next level needs 100 XP, the bar is set to 99.5, so any reward of 1 XP or more
        // levels up, as the level assert below expects.
        xpBar.maxValue = GameManager.manager.levelExperience.GetExperienceRequired(startLevel + 1);
        xpBar.value = xpBar.maxValue - 0.5f;
        float startXp = xpBar.value;
        WoundOpponent();
        for (int i = 0; i < 60 && !GameManager.isEndOfGame; i++)
        {
            GameTest.Run("wait 100");
        }
        // UnityEngine.Object's bool conversion reads a destroyed object as false.
        Assert.False(opponent);
        Assert.True(fighter);
        Assert.Contains("Title: Victory!", GamePlayer.Screen());
        GameTest.Run("wait 60");
        // Read after a further wait; with no such prompt on screen, the match is empty and
        // int.Parse throws.
        int xp = int.Parse(System.Text.RegularExpressions.Regex.Match(GamePlayer.Screen(), "Prompt: (\\d+) XP rewarded").Groups[1].Value);
        // Exact equality: a 12 XP reward on 99.5 must give 111.5.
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
            // Two rounds of one RANDOM opponent each, so beating the first should bring a second,
            // not end the game.
            task.rounds[i] = new FightTask.RoundData { opponentData = new[] { new FightTask.OpponentData { opponentType = FightTask.OpponentType.RANDOM } } };
        }
        QuestManager.nextFightTaskInstance = task;
        GameTest.Run("BackQuote", "wait 30", "type reset", "Return", "wait 60");
        UserController first = GameManager.manager.playerController_2;
        // The status icons of a beaten opponent go with it.
        Skill fireball = Resources.Load<Skill>("Skills/Fireball");
        first.AddActiveEffect(fireball.statusEffects[0], fireball);
        // CheckForStatusEffect must find Ignite or this line throws, so Fireball's first status
        // effect has to be Ignite.
        GameObject icon = first.CheckForStatusEffect("Ignite").UIEffectIcon.gameObject;
        GameTest.Run("BackQuote", "wait 30", "type d 2 9999", "Return", "BackQuote", "wait 150");
        UserController second = GameManager.manager.playerController_2;
        Assert.False(first);
        Assert.False(icon);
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
        // Fills the adjusted values from the player's stats; the lines after it overwrite single
        // fields so each roll has a known result.
        punch.CalculateSkillData(player);
        punch.adjustedSkillAccuracyPercent = 100;
        punch.adjustedPercentCritChance = 100;
        // No dodge: a sure critical hits for the top of the range times the multiplier.
        punch.targetDodgeEffectiveness = 0;
        float life = Life(npc);
        punch.ShotgunCheckAndApplySkill(null, player, npc, false);
        // A maximum of 10 and a multiplier of 1.5 must take exactly 15.
        Assert.Equal(punch.maxAdjustedDamage * punch.adjustedPercentCritDamage, life - Life(npc));
        // A missed accuracy roll glances for half a roll.
        punch.adjustedSkillAccuracyPercent = 0;
        life = Life(npc);
        punch.ShotgunCheckAndApplySkill(null, player, npc, false);
        // Half of each end, rounded: a range of 4 to 10 gives 2 to 5.
        Assert.InRange(life - Life(npc), Mathf.RoundToInt(punch.minAdjustedDamage * 0.5f), Mathf.RoundToInt(punch.maxAdjustedDamage * 0.5f));
        // A dodge takes nothing.
        punch.targetDodgeEffectiveness = 1000000;
        life = Life(npc);
        punch.ShotgunCheckAndApplySkill(null, player, npc, false);
        Assert.Equal(life, Life(npc));
        // Resistance of a tag: percent first, then flat.
        npc.characterStatController.ApplyPassive(punch.tags[0], StatModifierType.resistancePercent, 50);
        npc.characterStatController.ApplyPassive(punch.tags[0], StatModifierType.resistanceFlat, 3);
        // 20 less 50 percent is 10, less 3 is 7; taking the flat 3 first would give 8.5.
        Assert.Equal(7, npc.characterStatController.CalculateDamageMitigation(punch.tags, 20));
        // A melee self-hit heals its user once and deals no damage.
        GameTest.Run("BackQuote", "wait 30", "type d 1 20", "Return", "BackQuote", "wait 30");
        punch.minAdjustedHeal = punch.maxAdjustedHeal = 1;
        punch.adjustedSkillAccuracyPercent = 100;
        punch.targetDodgeEffectiveness = 0;
        life = Life(player);
        punch.ShotgunCheckAndApplySkill(null, player, player, false);
        Assert.Equal(life + 1, Life(player));

        // Stacks add up to the cap; a one-turn effect goes after a turn's begin and end.
        StatBase.StatusEffectEntry bleed = new StatBase.StatusEffectEntry { statusEffect = StatusEffectDatabase.GetStatusEffectRef("Bleed"), stacksPerApplication = 4, duration = 1 };
        npc.AddActiveEffect(bleed, punch);
        npc.AddActiveEffect(bleed, punch);
        // Two applications of 4 ask for 8 stacks; the 6 asserted is the cap.
        Assert.Equal(6, npc.CheckForStatusEffect("Bleed").currentStackCount);
        npc.ApplyEffectTimings(StatBase.TurnTiming.TurnBegin);
        GameTest.Run("wait 2");
        Assert.NotNull(npc.CheckForStatusEffect("Bleed"));
        npc.ApplyEffectTimings(StatBase.TurnTiming.EndOfTurn);
        GameTest.Run("wait 2");
        Assert.Null(npc.CheckForStatusEffect("Bleed"));
        // Chill that takes dodge below zero gives back the same dodge when it ends.
        AttributeStat dodge = player.characterStatController.GetCurrentAttributeStat("Dodge");
        float startDodge = dodge.attributeValue;
        StatBase.StatusEffectEntry chill = new StatBase.StatusEffectEntry { statusEffect = StatusEffectDatabase.GetStatusEffectRef("Chill"), stacksPerApplication = 2, duration = 1 };
        // An Instant application first, then the tracked Chill; between them dodge would go below
        // zero, and the assert shows it held at 0.
        chill.statusEffect.ApplyStatus(player.characterStatController, 2, StatBase.TurnTiming.Instant);
        player.AddActiveEffect(chill, punch);
        Assert.Equal(0, dodge.attributeValue);
        player.ApplyEffectTimings(StatBase.TurnTiming.TurnBegin);
        player.ApplyEffectTimings(StatBase.TurnTiming.EndOfTurn);
        GameTest.Run("wait 2");
        Assert.Null(player.CheckForStatusEffect("Chill"));
        // Ending the effect must restore all of the starting dodge, including the part cut off at
        // 0.
        Assert.Equal(startDodge, dodge.attributeValue);

        // Armour of 10 that takes double damage breaks on 8 and passes the 3 it could not hold to life.
        Stat armour = StatDatabase.GetStatRef("Armour");
        player.characterStatController.ApplyPassive(armour, StatModifierType.attributeValue, 10);
        player.characterStatController.ApplyPassive(armour, StatModifierType.percentDamageModifier, 100);
        player.characterStatController.UpdateAllStats(false);
        player.characterStatController.RefillAllResources();
        player.resourceDictionary[ResourceType.Life].ChangeValue(-20);
        life = Life(player);
        // 8 doubled is 16; armour holds 10 of it, which is 5 before doubling, so 3 of the 8 reach
        // life.
        GameTest.Run("BackQuote", "wait 30", "type d 1 8", "Return", "BackQuote");
        Assert.Equal(0, player.resourceDictionary[ResourceType.Armour].currentValue);
        Assert.Equal(life - 3, Life(player));
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void BloodOverlayEndsAtTheLastLifeChange()
    {
        GameTest.Boot("arenatest1");
        UserController npc = GameManager.manager.playerController_2;
        Renderer torso = npc.GetComponent<CharacterPartController>().characterRendererDictionary[HumanoidBodyPart.UPPERTORSO].GetRenderer();
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        torso.GetPropertyBlock(block, 0);
        Assert.Equal(0f, block.GetFloat("_EffectMagnitude"));
        // A hit, then a heal while the hit's fade is still running.
        npc.GetHit(60, null, null, null, HitType.DEFAULT);
        GameTest.Run("wait 5");
        npc.GetHit(-40, null, null, null, HitType.DEFAULT);
        GameTest.Run("wait 200");
        ResourceControllerBase life = npc.resourceDictionary[ResourceType.Life];
        torso.GetPropertyBlock(block, 0);
        // The magnitude ends as the missing share of life: max 100 and current 80 give 0.2,
        // compared to three decimal places.
        Assert.Equal((life.maxValue - life.currentValue) / life.maxValue, block.GetFloat("_EffectMagnitude"), 3);
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void SmoothedWeaponTrailShowsItsSmoothedLine()
    {
        GameTest.Boot("arenatest1");
        // The swing's animation event starts the main-hand trail.
        GameManager.manager.playerController_2.GetComponent<CharacterPartController>().EnableActiveWeaponEffects(0);
        // FindObjectOfType takes the first trail found, so this one must be the only trail in the
        // scene.
        CustomTrailRenderer trail = Object.FindObjectOfType<CustomTrailRenderer>();
        trail.lineSmoothing = true;
        for (int i = 0; i < 3; i++)
        {
            // Moves of (1, 0), (1, 0.5) and (1, 1), added in turn, bend the trail's path so
            // smoothing has a curve to fill in.
            trail.transform.parent.parent.position += new Vector3(1f, i * 0.5f, 0f);
            GameTest.Run("wait 1");
        }
        LineRenderer line = trail.GetComponent<LineRenderer>();
        Assert.True(line.positionCount > 4, line.positionCount.ToString());
        for (int i = 1; i < line.positionCount; i++)
        {
            Assert.True(Vector3.Distance(line.GetPosition(i - 1), line.GetPosition(i)) < trail.smootherVertexSpacing * 1.5f);
        }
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
        // The opponent starts its turn with as many actions as icons were shown.
        Assert.Equal(shown, ai.currentActionCount);
        WaitForTurn(ai.targetController);
        Assert.Equal(0, ai.currentActionCount);
        // Two spent in one frame take two icons.
        display.AddActionIcon(0);
        display.AddActionIcon(0);
        display.RemoveCurrentActionIcon();
        display.RemoveCurrentActionIcon();
        // Checked with no wait in between, so the two removals must take two separate icons.
        Assert.Equal(0, next.parent.GetChild(0).childCount);
        // Rolls give 1 to 3 actions, the limits.
        int rolled = 0;
        for (int i = 0; i < 40; i++)
        {
            display.GenerateNextTurnLimits(ai);
            GameTest.Run("wait 1");
            rolled |= 1 << next.childCount;
        }
        // Each roll set the bit of its icon count, so 0b1110 means 1, 2 and 3 all came up in 40
        // rolls and 0 or more than 3 never did.
        Assert.Equal(0b1110, rolled);
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void OpponentWithoutATargetStillRestsAndEndsItsTurns()
    {
        GameTest.Boot("arenatest1");
        UserController player = GameManager.manager.playerController_1;
        UserController npc = GameManager.manager.playerController_2;
        AI ai = Duelist(npc, 1);
        // Below 60 percent life and with no target, the duelist only rests or dodges back.
        GameTest.Run("BackQuote", "wait 30", "type d 2 " + Mathf.CeilToInt(Life(npc) / 2 + 1), "Return", "BackQuote");
        ai.SetDefaultTarget(null);
        for (int turn = 0; turn < 2; turn++)
        {
            // Each round passes the turn and needs it back at the player, which fails if the
            // opponent stalls.
            GameTest.Run("Space", "wait 30");
            WaitForTurn(player);
            Assert.True(player.myTurn);
        }
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void OpponentWalksToTheNextFreeCellPastItsOwnSummon()
    {
        GameTest.Boot("arenatest1");
        UserController npc = GameManager.manager.playerController_2;
        Duelist(npc, 2);
        // The opponent's own ice wall stands on cell 5, where its two moves would end.
        SkillDatabase.GetSkillInstance("Summon Icewall").SpawnSkillObject(npc, GridSystem.manager.GetCellFromIndex(5));
        GameTest.Run("wait 10", "Space");
        for (int i = 0; i < 300 && GameManager.currentTurnUser != npc; i++)
        {
            GameTest.Run("wait 1");
        }
        WaitForTurn(GameManager.manager.playerController_1);
        // Ends on 6, next to the wall's cell 5 rather than on it.
        Assert.Equal(6, npc.CellIndex);
        GameTest.AssertNoErrors();
    }
}
