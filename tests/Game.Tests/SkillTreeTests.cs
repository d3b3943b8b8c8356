/*
 * Tests the skill bar picker and the skill trees in town through clicks on the HUD. Skills, Stat
 * and Allocated read player 1's skill manager, a stat with its multipliers, and whether a tree
 * node's GUI is highlighted. ChooseTrees boots the town, slots two trees and grants the given
 * skill points, so every tree test starts from the same layout.
 */
using UnityEngine;
using Xunit;

[Collection("engine")]
public class SkillTreeTests
{
    static SkillManager Skills => GameManager.manager.playerController_1.skillManager;
    static float Stat(string id) => GameManager.manager.playerController_1.characterStatController.GetCurrentStat(id).GetValueWithMultipliers();
    static bool Allocated(string node) => GamePlayer.Find(node).GetComponent<GUINodeController>().highlighted;

    // Opens the skill tree tab and puts Warrior in slot 1 and Mage in slot 2 through the picker.
    static void ChooseTrees(int points)
    {
        GameTest.Boot("Town");
        GameTest.Run("X", "click Skill Tree Tab", "click Skill Tree Slot 1", "click Skill Tree Icon(Clone)#3", "click Skill Tree Slot 2", "click Skill Tree Icon(Clone)#2");
        GameManager.manager.ModifySkillPointCount(points);
    }

    [Fact]
    public void SkillBarPickerSearchesPutsAndClears()
    {
        GameTest.Boot("Town");
        // Mouse1 on the third skill button opens the picker. Typing "fire" and pressing Tab puts
        // fire blast into bar index 2 and into its HUD button.
        GameTest.Run("hover Skill Button(Clone)#3", "Mouse1", "type fire", "Tab", "wait 2");
        Assert.Equal("fire blast", Skills.skillBar[2]);
        Assert.Equal("fire blast", HUDManager.LeftSkillBarList[2].skillInstance.skillID);

        // The clear entry empties the slot, and the picker offers no "empty" skill besides it.
        GameTest.Run("hover Skill Button(Clone)#3", "Mouse1", "wait 2");
        foreach (SkillIconController icon in GamePlayer.Find("Picker Grid").GetComponentsInChildren<SkillIconController>())
        {
            Assert.True(icon.skill == null || icon.skill.skillID != "empty");
        }
        // Picking the clear entry leaves "empty" in the slot, and hovering that empty button then
        // shows no tooltip.
        GameTest.Run("click Skill Icon(Clone)", "hover Skill Button(Clone)#3");
        Assert.Equal("empty", Skills.skillBar[2]);
        Assert.Null(ToolTipManager.currentTooltipData);
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void SkillBarRefusesSlotZeroAndCooldown()
    {
        GameTest.Boot("Town");
        // The first button can never be changed. Button 5, given a cooldown of 2, refuses to open
        // the picker too.
        GameTest.Run("hover Skill Button(Clone)", "Mouse1");
        Assert.Contains("Error Text: This button can not be changed.", GamePlayer.Screen());
        HUDManager.LeftSkillBarList[4].UpdateCooldownLockedState(2);
        GameTest.Run("hover Skill Button(Clone)#5", "Mouse1");
        Assert.Contains("Error Text: Skill in Cooldown", GamePlayer.Screen());
        Assert.False(GameObject.Find("Picker ToolTip(Clone)"));
    }

    [Fact]
    public void TreesAllocateLinkAndComeBackFromSave()
    {
        ChooseTrees(3);
        Assert.True(HUDManager.manager.skillTreeCanvasController.isActive);
        Assert.Empty(Skills.availableSkillTrees);
        // With 3 points, Warrior2 and Warrior4 are allocated, but the first drag makes no link
        // because Mage4 is not allocated yet. Once Mage4 takes the last point, the same drag links
        // node 4 of slot 1 to node 4 of slot 2.
        GameTest.Run("click Warrior2", "click Warrior4", "drag Warrior4 Mage4");
        Assert.Equal(0, SkillTreeController.controller.treeLinks.Count);
        GameTest.Run("click Mage4", "drag Warrior4 Mage4");
        TreeLink link = Assert.Single(SkillTreeController.controller.treeLinks);
        Assert.Equal((1, 2, 4, 4), (link.slotNumber1, link.slotNumber2, link.nodeID1, link.nodeID2));
        Assert.Equal(50, Stat("Stamina"));
        Assert.Equal(0, Stat("Skill Point"));

        // The save and load must bring back the same highlights, the single link and Stamina at
        // 50.
        GameTest.Run("F5", "wait 5", "F6", "wait 60");
        Assert.True(Allocated("Warrior4") && Allocated("Mage4") && !Allocated("Warrior3"));
        Assert.Single(SkillTreeController.controller.treeLinks);
        Assert.Equal(50, Stat("Stamina"));
        GameTest.Run("X", "click Skill Tree Tab", "click Skill Tree Tab");
        Assert.False(HUDManager.manager.skillTreeCanvasController.isActive);
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void NodesNeedAPathAndAPointAndRespecKeepsThePath()
    {
        ChooseTrees(2);
        // Warrior4 cannot be taken before Warrior2. Once Warrior2 and Warrior4 have spent both
        // points, Warrior3 is refused for lack of points.
        GameTest.Run("click Warrior4");
        Assert.False(Allocated("Warrior4"));
        GameTest.Run("click Warrior2", "click Warrior4", "click Warrior3");
        Assert.False(Allocated("Warrior3"));
        Assert.Contains("Error Text: Not enough skill points.", GamePlayer.Screen());

        // After a respec, Warrior2 can be taken again. Clicking Warrior2 once Warrior4 hangs after
        // it leaves neither allocated, and Stamina falls back to 40.
        GameTest.Run("click Respec Button", "click Warrior2");
        Assert.True(Allocated("Warrior2"));
        GameTest.Run("click Warrior4", "click Warrior2");
        Assert.False(Allocated("Warrior2") || Allocated("Warrior4"));
        Assert.Equal(40, Stat("Stamina"));
    }
}
