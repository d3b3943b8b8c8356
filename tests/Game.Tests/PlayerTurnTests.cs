using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The player's turn in the arena, driven by hotkeys and clicks on the grid cells. The player starts on
// cell 3 and the opponent on cell 7; slot 0 holds Walk (key 1), the other slots are filled through the
// skill picker (slot 9 answers key 0).
[Collection("engine")]
public class PlayerTurnTests
{
    static UserController Start(params string[] skills)
    {
        GameTest.Boot("arenatest1");
        UserController player = GameManager.manager.playerController_1;
        for (int i = 0; i < skills.Length; i++)
        {
            GameTest.Run("hover Skill Button(Clone)#" + (i + 2), "Mouse1", "type " + skills[i], "Tab", "wait 2");
        }
        return player;
    }

    static float Value(UserController user, ResourceType type)
    {
        return user.resourceDictionary[type].currentValue;
    }

    static string Log()
    {
        string text = "";
        foreach (TMPro.TMP_Text line in GamePlayer.Find("Battle Log Text").GetComponentsInChildren<TMPro.TMP_Text>())
        {
            text += line.text + "\n";
        }
        return text;
    }

    [Fact]
    public void TurnMovesHitsBuffsSummonsAndHandsOver()
    {
        UserController player = Start("Fireball", "Summon Turret", "Meteor", "Fire Blast", "Summon Blood Fountain");
        GameTest.Run("hover Skill Button(Clone)#10", "Mouse1", "type invigorate", "Tab", "wait 2");
        UserController opponent = GameManager.manager.playerController_2;
        GameTest.Run("Alpha1", "click Cell 5", "wait 150");
        Assert.Equal(5, player.CellIndex);
        GameTest.Run("Alpha2", "click Cell 7", "wait 100");
        // A hit lowers the opponent's life, unless the battle log tells that it dodged.
        Assert.True(Value(opponent, ResourceType.Life) < opponent.resourceDictionary[ResourceType.Life].maxValue || Log().Contains("dodges</color> hit from Player's Fireball"));
        GameTest.Run("Alpha0", "wait 60");
        Assert.NotNull(player.CheckForStatusEffect("Invigorated"));
        GameTest.Run("Alpha3", "click Cell 4", "wait 60");
        Assert.Contains(GameManager.manager.characterList, x => x is SummonController summon && summon.summonerUserController == player);
        Assert.Equal(1, HUDManager.manager.leftSummonsDisplay.childCount);
        // A status effect on a summon puts its icon on the summon's own canvas.
        UserController turret = GameManager.manager.characterList.Find(x => x is SummonController);
        Skill fireball = Resources.Load<Skill>("Skills/Fireball");
        turret.AddActiveEffect(fireball.statusEffects[0], fireball);
        Assert.True(turret.CheckForStatusEffect("Ignite").UIEffectIcon.transform.IsChildOf(turret.characterCanvas.transform));
        // A stat effect on the summon adds no lines to the opponent's stat panel.
        Transform npcPanel = HUDManager.manager.npcStatDisplayController.npcStatContentParent;
        int panelLines = npcPanel.childCount;
        Resources.Load<Skill>("Skills/Iceball").statusEffects[0].statusEffect.ApplyStatus(turret.characterStatController, 1, StatBase.TurnTiming.Instant);
        Assert.Equal(panelLines, npcPanel.childCount);
        // The summon leaves the skill buttons to the player: Walk still shows its tooltip.
        GameTest.Run("hover Skill Button(Clone)#1", "wait 2");
        Assert.Contains("Title: <b>Walk</b>", GamePlayer.Screen());
        GameTest.Run("Alpha4", "click Cell 8", "wait 60");
        Assert.Single(GameManager.manager.timedEntities);
        // Fire Blast on an empty cell leaves Burning Ground, which fires on the opponent pushed onto it.
        GameTest.Run("Alpha5", "click Cell 8", "wait 80");
        Cell burning = GridSystem.manager.GetCellFromIndex(8);
        Assert.NotNull(burning.floorEffect);
        opponent.GetComponent<GridInterface>().KnockbackTrigger(1, 8, player.CellIndex);
        GameTest.Run("Alpha6", "click Cell 6", "wait 60");

        // At the turn's end the turret shoots, the Blood Fountain siphons, and Burning Ground fires as the player's turns count down.
        GameTest.Run("wait 60", "Space", "wait 1500");
        Assert.Contains("Turret Shoot", Log());
        Assert.Contains("Blood Fountain Siphon", Log());
        Assert.Contains("Burning Ground", Log());
        Assert.Null(burning.floorEffect);
        Assert.Contains("Meteor", Log());
        Assert.Contains("Begin Turn 2: " + opponent.CharacterName, Log());
        Assert.True(player.myTurn);
        Assert.Equal(3, GameManager.manager.turnCount);
        Assert.True(GameManager.manager.buttonInteractableState);
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void CostRangeEmptyCellAndLockRules()
    {
        UserController player = Start("Fire Blast", "Summon Icewall");
        GameTest.Run("BackQuote", "wait 30", "type free 1", "Return", "BackQuote", "wait 30");
        Assert.False(player.freeSkillCost);
        SkillButtonHandler fireBlast = HUDManager.LeftSkillBarList[1];
        Text error = TextDisplayManager.manager.errorText;

        // Escape and an out-of-range cell leave target mode with nothing spent and no cost preview left.
        GameTest.Run("Alpha2", "Escape", "Alpha1", "click Cell 7", "wait 5");
        Assert.False(GridSystem.manager.isTargetMode);
        Assert.False(HUDManager.manager.PausePanel.activeSelf);
        Assert.Equal(3, player.CellIndex);
        Assert.Equal(40f, Value(player, ResourceType.Stamina));
        Assert.Equal(50f, Value(player, ResourceType.Mana));

        GameTest.Run("Alpha3", "click Cell 3", "wait 5");
        Assert.Equal("Cell must be empty for this skill.", error.text);
        Assert.Equal(50f, Value(player, ResourceType.Mana));
        Assert.Equal(2, GameManager.manager.characterList.Count);

        // Walk costs 2 stamina a cell; Fire Blast 20 mana, a third one cannot be paid.
        GameTest.Run("Alpha1", "click Cell 5", "wait 150");
        Assert.Equal(36f, Value(player, ResourceType.Stamina));
        GameTest.Run("Alpha2", "click Cell 7", "wait 80", "Alpha2", "click Cell 7", "wait 80");
        Assert.Equal(10f, Value(player, ResourceType.Mana));
        Assert.True(fireBlast.resourceLocked);
        Assert.Equal(Color.gray, fireBlast.GetComponent<Image>().color);
        GameTest.Run("Alpha2", "wait 2");
        Assert.Equal("Not enough Mana.", error.text);
        Assert.False(GridSystem.manager.isTargetMode);
        Assert.Equal(10f, Value(player, ResourceType.Mana));

        // Mana refills at the end of the turn, which lifts the lock.
        GameTest.Run("Space", "wait 1500");
        Assert.True(player.myTurn);
        Assert.False(fireBlast.resourceLocked);
        Assert.Equal(Color.white, fireBlast.GetComponent<Image>().color);
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void SkillBarTooltipAndObjectLimitFollowTheSkill()
    {
        Start("Fire Blast", "Rest");
        SkillButtonHandler fireBlast = HUDManager.LeftSkillBarList[1];

        // A skill with no damage has no damage lines, though its spent-resource list is empty rather than null.
        HUDManager.LeftSkillBarList[2].skillInstance.damageData.spentResourceDamages = new Skill.SpentResourceDamage[0];
        GameTest.Run("hover Skill Button(Clone)#12", "hover Skill Button(Clone)#3", "wait 2");
        Assert.Contains("Rest", GamePlayer.Screen());
        Assert.DoesNotContain("Damage:", GamePlayer.Screen());

        // With an object limit of one, the button is free again once the skill's object is gone.
        fireBlast.skillInstance.skillObjectCountLimit = 1;
        GameTest.Run("hover Skill Button(Clone)#12", "Alpha2", "click Cell 7", "wait 80");
        Assert.False(fireBlast.objectLimitLocked);
        Assert.Equal("1", fireBlast.objectLimitText.text);
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void CooldownCountsDownAtEachTurnBegin()
    {
        UserController player = Start("Fire Blast");
        GameManager.manager.b_devMode = false;
        SkillButtonHandler fireBlast = HUDManager.LeftSkillBarList[1];
        // A walk that the opponent on its path stops puts no cooldown on the skill.
        GameTest.Run("Alpha1", "click Cell 5", "wait 150");
        player.skillManager.GetSkillInstanceFromSkillBarIndex(0).cooldown = 2;
        GameTest.Run("Alpha1", "click Cell 8", "wait 60");
        Assert.Equal(5, player.CellIndex);
        Assert.False(HUDManager.LeftSkillBarList[0].cooldownLocked);
        GameTest.Run("Alpha2", "click Cell 7", "wait 80");
        Assert.True(fireBlast.cooldownLocked);
        GameTest.Run("Space", "wait 1500");
        Assert.True(player.myTurn);
        Assert.Equal("1", fireBlast.coolDownText.text);
        GameTest.Run("Space", "wait 1500");
        Assert.True(player.myTurn);
        Assert.False(fireBlast.cooldownLocked);
        // The console's cooldown refresh gives a skill its uses for the turn back instead of spending one.
        fireBlast.skillInstance.usesPerTurn = 2;
        GameTest.Run("BackQuote", "wait 30", "type c", "Return", "BackQuote", "wait 30");
        Assert.Equal(2, fireBlast.currentUseCount);
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void KnockbackMovesThePlayerAfterATurnEndingSkill()
    {
        UserController player = Start("Frenzy Slash");
        UserController opponent = GameManager.manager.playerController_2;
        GameTest.Run("Alpha1", "click Cell 6", "wait 150", "Alpha2", "click Cell 7");
        for (int i = 0; i < 100 && player.myTurn; i++)
        {
            GameTest.Run("wait 1");
        }
        Assert.False(player.myTurn);
        player.GetComponent<GridInterface>().KnockbackTrigger(1, 8, opponent.CellIndex);
        GameTest.Run("wait 40");
        Assert.Equal(GridSystem.manager.GetCellFromIndex(5).transform.position.x, player.transform.position.x);
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void CascadeRepeatsAShortPatternAndKeepsToItsObjectCap()
    {
        UserController player = Start("Ground Spike");
        Skill groundSpike = HUDManager.LeftSkillBarList[1].skillInstance;
        groundSpike.skillPattern = new[] { Skill.PatternNode.Target };
        groundSpike.isCascadeBothSides = true;
        groundSpike.maxCascadeSkillObjectCount = 3;
        var spawned = new System.Collections.Generic.HashSet<DamageController>();
        GameTest.Run("Alpha2", "click Cell 6");
        for (int i = 0; i < 120; i++)
        {
            spawned.UnionWith(System.Array.FindAll(Object.FindObjectsOfType<DamageController>(), x => x.sourceSkill == groundSpike));
            GameTest.Run("wait 1");
        }
        Assert.Equal(3, spawned.Count);
        Assert.True(GameManager.manager.buttonInteractableState);
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void KnockbackStopsShortOfAnOccupiedTargetCell()
    {
        UserController player = Start();
        UserController opponent = GameManager.manager.playerController_2;
        GameTest.Run("Alpha1", "click Cell 5", "wait 150");
        // A push of two from the right would land on the player's cell, so it ends one cell short.
        opponent.GetComponent<GridInterface>().KnockbackTrigger(2, 8, 8);
        GameTest.Run("wait 60");
        Assert.Equal(6, opponent.CellIndex);
        GameTest.AssertNoErrors();
    }
}
