using UnityEngine;
using Xunit;

[Collection("engine")]
public class SkillTreeTests
{
    static void P(string s) { System.Console.Error.WriteLine(s); }
    [Fact]
    public void Probe()
    {
        GameTest.Boot("Town");
        CharacterStatController stats = GameManager.manager.playerController_1.characterStatController;
        P("SP " + stats.GetCurrentAttributeStat("Skill Point").attributeValue);
        GameTest.Run("click Skill Tree Tab");
        P("ACTIVE " + HUDManager.manager.skillTreeCanvasController.isActive);
        GameTest.Run("click Skill Tree Slot 1", "wait 2");
        P("ICONS " + GamePlayer.Find("Picker Grid").transform.childCount);
        GameTest.Run("click Skill Tree Icon(Clone)#3", "wait 2");
        P("SLOT1 " + SkillTreeSlotManager.SlotList[0].GetComponent<SkillTreeSlot>().chosenTree + " avail " + string.Join(",", GameManager.manager.playerController_1.skillManager.availableSkillTrees));
        GameTest.Run("BackQuote", "wait 40", "type sp 2", "Return", "BackQuote", "wait 40");
        P("SP " + stats.GetCurrentAttributeStat("Skill Point").attributeValue);
        GameTest.Run("click Warrior2", "click Warrior4", "click Warrior3");
        P("SP " + stats.GetCurrentAttributeStat("Skill Point").attributeValue);
        GameTest.AssertNoErrors();
    }
}
