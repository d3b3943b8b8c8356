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
    public void ExplorePotion()
    {
        GameTest.Boot("arenatest1");
        ItemData potion = new ItemData("healing potion", "healing potion", ItemGenerator.Rarity.Salvaged, new List<AffixEntry>(), null, StorageID.Potion);
        DataManager.manager.InstantiateLoadedItems(new List<ItemData> { potion });
        UserController player = GameManager.manager.playerController_1;
        player.resourceDictionary[ResourceType.Life].ChangeValue(-50);
        GameTest.Run("wait 5");
        output.WriteLine("life " + player.resourceDictionary[ResourceType.Life].currentValue);
        GameTest.Run("X", "click Potion", "wait 300");
        output.WriteLine("life " + player.resourceDictionary[ResourceType.Life].currentValue);
        output.WriteLine("errors " + GameTest.errors);
        output.WriteLine("log " + GameTest.log);
    }
}
