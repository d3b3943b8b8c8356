using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection("engine")]
public class ItemsTests
{
    ITestOutputHelper output;
    public ItemsTests(ITestOutputHelper output) { this.output = output; }

    void Dump(string tag)
    {
        CharacterStatController stats = GameManager.manager.playerController_1.characterStatController;
        output.WriteLine("--- " + tag + ": cursor " + (Inventory.manager.cursorItem ? Inventory.manager.cursorItem.gameObject.name : "-") + " life " + stats.GetCurrentAttributeStat("Life").attributeValue + " phys " + stats.GetCurrentDamageStat("Physical").GetCalculated_MinFlatDamage());
        output.WriteLine("user items " + Inventory.storageGrids[StorageID.UserStorage].itemList.Count + " body " + (Inventory.storageGrids[StorageID.Body] as EquipmentContainerBase).equippedItem + " main " + HUDManager.manager.mainHandSlot.equippedItem+ " off " + HUDManager.manager.offHandSlot.equippedItem);
        output.WriteLine("errors " + GameTest.errors + " hovered " + (Inventory.manager.cursorHoveredItem ? Inventory.manager.cursorHoveredItem.gameObject.name : "-") + " blocked " + typeof(Inventory).GetField("isBlockedByMultiple", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(Inventory.manager));
        GameTest.errors.GetStringBuilder().Clear();
    }

    static ItemData Data(string id, int row, int col)
    {
        return new ItemData(id, id, ItemGenerator.Rarity.Salvaged, new List<AffixEntry> { new AffixEntry("Healthy", 0, 7) }, new[] { row, col }, StorageID.UserStorage);
    }

    static IEnumerable<string> Path(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            CanvasGroup g = t.GetComponent<CanvasGroup>();
            yield return t.name + (g != null ? "[cg " + g.blocksRaycasts + " " + g.alpha + "]" : "") + (t.GetComponent<UnityEngine.UI.Graphic>() is UnityEngine.UI.Graphic gr ? "[g " + gr.raycastTarget + "]" : "");
        }
    }

    static string Cells(string name)
    {
        GridElement e = GamePlayer.Find(name).GetComponent<GridElement>();
        return name + "@" + e.storage.name + ":" + string.Join(" ", e.occupied.Select(c => c.position[0] + "," + c.position[1]));
    }

    [Fact]
    public void Explore()
    {
        GameTest.Boot("Town");
        DataManager.manager.InstantiateLoadedItems(new List<ItemData> { Data("leather vest", 0, 0), Data("short sword", 0, 2), Data("dagger", 0, 3), Data("spear", 0, 4), Data("copper ring", 5, 9) });
        GameTest.Run("X", "wait 2");
        GameTest.Run("click leather vest", "click User Storage 3,0", "click User Storage 3,0");
        Dump("pick vest");
        GameTest.Run("click User Storage 0,3");
        Dump("blocked");
        GameTest.Run("click User Storage 0,0");
        output.WriteLine(Cells("leather vest"));
        GameTest.Run("click dagger", "click Off Hand");
        Dump("dagger");
        GameTest.Run("click spear");
        Dump("spear picked");
        GameTest.Run("click Main Hand");
        Dump("spear equipped");
        GameTest.Run("wait 3");
        Dump("spear");
        var parts = GameManager.manager.playerController_1.GetComponent<CharacterPartController>().characterRendererDictionary;
        output.WriteLine("inside " + parts[HumanoidBodyPart.WEAPON_INSIDE].transform.childCount + " outside " + parts[HumanoidBodyPart.WEAPON_OUTSIDE].transform.childCount + " body " + parts[HumanoidBodyPart.UPPERTORSO].currentChildEquipmentPart);
        GameTest.Run("click copper ring", "click Destroy Item Button");
        output.WriteLine(GamePlayer.Screen().Split('\n').Where(l => !l.Contains("Key Text") && !l.StartsWith("Text:") && !l.StartsWith("Title: ") && !l.StartsWith("Line:")).Aggregate("", (a, b) => a + "\n" + b));
        GameTest.Run("click Button 1", "wait 2");
        Dump("destroyed");
        output.WriteLine("ring objects " + Engine.AllObjects.Count(g => g.name == "copper ring"));
        GameTest.Run("click Stash", "wait 300", "click User Storage 0,0");
        Dump("stash pick");
        GameTest.Run("click Stash 0,0");
        Dump("stash place");
        GameObject vest = Engine.AllObjects.First(g => g.name == "leather vest");
        output.WriteLine("vest path " + string.Join("/", Path(vest.transform)) + " active " + vest.activeSelf);
        GameObject cell = GamePlayer.Find("Stash 0,0");
        output.WriteLine("cell path " + string.Join("/", Path(cell.transform)));
        output.WriteLine("player " + GameManager.manager.playerController_1.transform.position);
        output.WriteLine("errors " + GameTest.errors);
        output.WriteLine("log " + GameTest.log);
    }
}
