/*
 * Exercises items end to end: buying from the town shop, placing, moving, destroying and stashing
 * items in storage grids, equipping gear and potions, and the item generator and item database.
 * Items get into place either through simulated clicks or by handing ItemData to the game's own
 * loader through Load. The tests then read back grid contents, occupied cells, stats and screen
 * text. Stats and Grid are shortcuts to player 1's stat controller and to the inventory grid for a
 * storage id.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class ItemsTests
{
    static CharacterStatController Stats { get { return GameManager.manager.playerController_1.characterStatController; } }

    static StorageGrid Grid(StorageID id) { return Inventory.storageGrids[id]; }

    // Items put into their storage by the game's own load path, each with the affix "Healthy" (+7 Life).
    static void Load(StorageID storage, params string[] idRowCol)
    {
        List<ItemData> items = new List<ItemData>();
        foreach (string entry in idRowCol)
        {
            string[] p = entry.Split(':');
            // Each entry is "id" or "id:row:col". With coordinates the item goes to that cell;
            // without them a null position is passed, as the equipment and potion loads below do.
            int[] at = p.Length > 1 ? new[] { int.Parse(p[1]), int.Parse(p[2]) } : null;
            // The same id serves as base item id and as name, so tests can find the created object
            // by that text through GamePlayer.Find and Cells.
            items.Add(new ItemData(p[0], p[0], ItemGenerator.Rarity.Salvaged, new List<AffixEntry> { new AffixEntry("Healthy", 0, 7) }, at, storage));
        }
        DataManager.manager.InstantiateLoadedItems(items);
    }

    static string Cells(string item)
    {
        // Lists each occupied cell as "x,y", joined by spaces, in the grid element's own order.
        // For example, the two-cell dagger placed at 0,3 reads "0,3 1,3".
        return string.Join(" ", GamePlayer.Find(item).GetComponent<GridElement>().occupied.Select(c => c.position[0] + "," + c.position[1]));
    }

    [Fact]
    public void ShopSellsARandomItemIntoTheInventory()
    {
        GameTest.Boot("Town");
        // Takes 100000 gold away, so the first purchase click is refused with "Not enough gold!"
        // and no shop element stays selected.
        Inventory.ModifyCurrentCurrency(new Currency(-100000, 0, 0));
        GameTest.Run("click Shop", "wait 300", "click Shop Element(Clone)");
        Assert.Contains("Text Prompt: Not enough gold!", GamePlayer.Screen());
        Assert.Null(ShopManager.manager.currentSelectedShopElement);

        // After 100 gold is added, hovering the row shows the item tooltip: the bold name and one
        // line per base stat plus one per affix.
        Inventory.ModifyCurrentCurrency(new Currency(100, 0, 0));
        GameTest.Run("click Shop", "wait 5", "hover Shop Element(Clone)");
        ShopElement row = GamePlayer.Find("Shop Element(Clone)").GetComponent<ShopElement>();
        GridElement item = row.generatedItem;
        Assert.Contains("<b>" + item.itemData.itemName + "</b>", GamePlayer.Screen());
        int lines = item.ItemRef.baseStats.Count + item.itemData.affixes.Count;
        Assert.Equal(lines, GamePlayer.Screen().Split('\n').Count(l => l.StartsWith("ToolTip Line(Clone): ")));

        // The bought item must end up as the only item in user storage, covering cell 0,0.
        GameTest.Run("click Shop Element(Clone)", "click Buy Button", "click Shop Container", "X", "click User Storage 0,0");
        GameTest.AssertNoErrors();
        Assert.Equal(new[] { item }, Grid(StorageID.UserStorage).itemList);
        Assert.Contains("0,0", Cells(item.gameObject.name));
        // The balance must be exactly 100 minus the row's cost: affordable as it stands, but not
        // with one more unit of the third currency.
        Currency left = new Currency(100, 0, 0) - row.itemCost;
        Assert.True(Inventory.CheckEnoughCurrentCurrency(left));
        Assert.False(Inventory.CheckEnoughCurrentCurrency(left + new Currency(0, 0, 1)));
        Assert.False(ShopManager.manager.isLocked);
    }

    [Fact]
    public void GridRefusesTakenCellsDestroysAndStashes()
    {
        GameTest.Boot("Town");
        Load(StorageID.UserStorage, "leather vest:0:0", "short sword:0:2", "dagger:0:3");
        // The vest is picked up, but dropping it on 0,3 fails because the dagger holds that cell,
        // so the vest stays on the cursor.
        GameTest.Run("X", "click leather vest", "click User Storage 0,3");
        Assert.Equal("leather vest", Inventory.manager.cursorItem.gameObject.name);
        Assert.Equal("0,3 1,3", Cells("dagger"));
        // Clicking Body equips the vest and empties the cursor. Clicking Body again takes it back,
        // and a click on the short sword with the vest in hand leaves the vest on the cursor.
        GameTest.Run("click Body");
        Assert.Null(Inventory.manager.cursorItem);
        GameTest.Run("click Body", "click short sword");
        Assert.Equal("leather vest", Inventory.manager.cursorItem.gameObject.name);
        GameTest.Run("click User Storage 1,5");
        // Dropped at 1,5, the vest fills the block 0..2 by 4..5, so the clicked cell need not be
        // the block's first cell.
        Assert.Equal("0,4 1,4 2,4 0,5 1,5 2,5", Cells("leather vest"));

        // Picking the vest up again and confirming the destroy dialog removes it from the scene,
        // leaving the sword and dagger in the grid.
        GameTest.Run("click User Storage 1,5", "click Destroy Item Button", "click Button 1", "wait 2");
        Assert.DoesNotContain(Engine.AllObjects, g => g.name == "leather vest");
        Assert.Equal(2, Grid(StorageID.UserStorage).itemList.Count);

        // After the 300-frame wait for the stash, the dagger moves there and covers 0,0 and 1,0.
        GameTest.Run("click Stash", "wait 300", "click dagger", "click Stash Grid 0,0");
        GameTest.AssertNoErrors();
        Assert.Equal("dagger", Grid(StorageID.Stash).itemList.Single().gameObject.name);
        Assert.Equal("0,0 1,0", Cells("dagger"));
    }

    [Fact]
    public void EquipmentChangesStatsPanelPartsAndHands()
    {
        GameTest.Boot("Town");
        Load(StorageID.Body, "leather vest");
        Load(StorageID.UserStorage, "dagger:0:3", "spear:0:4");
        var parts = GameManager.manager.playerController_1.GetComponent<CharacterPartController>().characterRendererDictionary;
        GameTest.Run("X");
        // Life is 100 with nothing equipped, as the unequip below shows, so the vest and its +7
        // Healthy affix add 17 together.
        Assert.Equal(117, Stats.GetCurrentAttributeStat("Life").attributeValue);
        Assert.Contains("Life max value: 117", GamePlayer.Screen());
        // Kept so the check after unequipping can show that the upper torso now shows a different
        // part.
        CharacterPartBase vestPart = parts[HumanoidBodyPart.UPPERTORSO].currentChildEquipmentPart;

        GameTest.Run("click leather vest", "click User Storage 1,0");
        Assert.Null(((EquipmentContainerBase)Grid(StorageID.Body)).equippedItem);
        Assert.Equal(100, Stats.GetCurrentAttributeStat("Life").attributeValue);
        Assert.NotSame(vestPart, parts[HumanoidBodyPart.UPPERTORSO].currentChildEquipmentPart);

        // Putting the spear in the main hand clears the off hand and returns the dagger to the
        // cursor. The spear is then the only child under WEAPON_INSIDE.
        GameTest.Run("click dagger", "click Off Hand", "click spear", "click Main Hand", "wait 3");
        GameTest.AssertNoErrors();
        Assert.Equal("spear", HUDManager.manager.mainHandSlot.equippedItem.gameObject.name);
        Assert.Null(HUDManager.manager.offHandSlot.equippedItem);
        Assert.Equal("dagger", Inventory.manager.cursorItem.gameObject.name);
        Assert.Equal(1, parts[HumanoidBodyPart.WEAPON_INSIDE].transform.childCount);
        Assert.Equal(3, Stats.GetCurrentDamageStat("Physical").GetCalculated_MinFlatDamage());
        // Multipliers show as the damage math takes them: +50% critical damage is 1.5x, a 100 multiplier 2x.
        Stats.ApplyPassive(Stats.GetCurrentStat("Life"), StatModifierType.multiplier, 100);
        Assert.Contains("All critical damage multiplier: 1.5x", GamePlayer.Screen());
        Assert.Contains("Life multiplier: 2x", GamePlayer.Screen());
    }

    [Fact]
    public void SavedEquipmentLifeStartsFullInTheArena()
    {
        GameTest.Boot("arenatest1");
        Load(StorageID.Body, "leather vest");
        // F5 saves with the vest on, and reloading from the pause menu rebuilds the arena. There
        // Life must both max out and start at 117.
        GameTest.Run("F5", "wait 2", "Escape", "click Reload Button", "wait 10");
        ResourceControllerBase life = GameManager.manager.playerController_1.resourceDictionary[ResourceType.Life];
        Assert.Equal(117, life.maxValue);
        Assert.Equal(117, life.currentValue);
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void PotionContainerDrinksItsPotion()
    {
        GameTest.Boot("arenatest1");
        Load(StorageID.Potion, "healing potion");
        ResourceControllerBase life = GameManager.manager.playerController_1.resourceDictionary[ResourceType.Life];
        // Life is lowered by 30 first. The healing draught then restores only 10 of it and costs
        // one action this turn.
        life.ChangeValue(-30);
        GameTest.Run("X", "click Potion");
        Assert.Equal("healing draught", GameManager.manager.playerController_1.currentSkill.skillID);
        GameTest.Run("wait 30");
        GameTest.AssertNoErrors();
        Assert.Equal(1, GameManager.manager.playerController_1.numberOfActionsThisTurn);
        Assert.Equal(life.maxValue - 10, life.currentValue);

        // A stamina potion loaded into the same container refills all 30 of the stamina taken
        // away.
        Load(StorageID.Potion, "stamina potion");
        ResourceControllerBase stamina = GameManager.manager.playerController_1.resourceDictionary[ResourceType.Stamina];
        stamina.ChangeValue(-30);
        GameTest.Run("click Potion", "wait 30");
        Assert.Equal(stamina.maxValue, stamina.currentValue);
    }

    [Fact]
    public void GeneratedItemsDrawAffixesFromEachGroup()
    {
        GameTest.Boot("Town", 1);
        for (int n = 0; n < 20; n++)
        {
            // Asks for 2 affixes from group 0, 2 from group 1 and 1 from group 2. Twenty runs
            // check that the groups come out in that order, that no affix id repeats, and that
            // each entry's group matches its affix.
            ItemData data = ItemGenerator.instance.GenerateItem(new[] { 2, 2, 1 }, StorageID.UserStorage).GetComponent<GridElement>().itemData;
            Assert.Equal(new[] { 0, 0, 1, 1, 2 }, data.affixes.Select(a => a.affixGroup));
            Assert.Equal(5, data.affixes.Select(a => a.affixID).Distinct().Count());
            Assert.All(data.affixes, a => Assert.Equal((Affix.AffixGroup)a.affixGroup, a.GetAffixRef().group));
        }
        // A later pool asked for more affixes than it holds gives all it has.
        System.Threading.Tasks.Task<GameObject> more = System.Threading.Tasks.Task.Run(() => ItemGenerator.instance.GenerateItem(new[] { 1, 3 }, StorageID.UserStorage));
        Assert.True(more.Wait(10000));
        Assert.Equal(new[] { 0, 1, 1 }, more.Result.GetComponent<GridElement>().itemData.affixes.Select(a => a.affixGroup));
    }

    [Fact]
    public void ItemDatabaseClearedByANewStartPicksOnlyReloadedItems()
    {
        // A second start, as the start program clears the databases for a new start.
        GameTest.Boot("Town", 1);
        // After a second boot and an explicit clear, random picks must come only from reloaded
        // items. Each random body item must be the same instance that the base item lookup
        // returns.
        GameTest.Boot("Town", 1);
        ItemDatabase.ClearDatabase();
        Assert.NotNull(ItemDatabase.GetRandomItemRef(ItemDatabase.ItemClass.ANY));
        for (int n = 0; n < 20; n++)
        {
            Item body = ItemDatabase.GetRandomItemRef(Item.ItemType.BODY);
            Assert.Same(ItemDatabase.GetBaseItemRef(body.baseItemID), body);
        }
    }

    [Fact]
    public void ShiftClickMovesAnItemToTheStashAfterABlockedItemWasDestroyed()
    {
        GameTest.Boot("Town");
        Load(StorageID.UserStorage, "dagger:0:0", "short sword:0:1", "leather vest:0:4");
        // With the stash open, the destroy dialog is confirmed while the vest is held over the
        // dagger at 0,0.
        GameTest.Run("X", "click Stash", "wait 300", "click leather vest", "hover User Storage 0,0", "hover dagger", "click Destroy Item Button", "click Button 1");
        // Holding left shift during the click sends the short sword to the stash, where it is the
        // only item and fills 0,0 to 2,0.
        Input.KeyDown(KeyCode.LeftShift);
        GameTest.Run("click short sword");
        Input.KeyUp(KeyCode.LeftShift);
        GameTest.AssertNoErrors();
        Assert.Equal("short sword", Grid(StorageID.Stash).itemList.Single().gameObject.name);
        Assert.Equal("0,0 1,0 2,0", Cells("short sword"));
    }

    [Fact]
    public void EquipThenUnequipGivesBackTheSameStats()
    {
        GameTest.Boot("Town");
        // Display text of every stat before any gear, compared after each equip and unequip pair.
        string before = string.Join("|", StatDatabase.statDictionary.Keys.Select(k => Stats.GetCurrentStat(k).GetCurrentDisplayStatText()));
        foreach (EquipmentContainerBase slot in Inventory.storageGrids.Values.OfType<EquipmentContainerBase>())
        {
            // Every item asset the slot accepts is loaded straight into it with four affixes from
            // groups 0 to 3 at value 9. After UnEquip every stat text must match the snapshot, so
            // any stat change left behind by unequipping shows up.
            foreach (Item item in Resources.LoadAll<Item>("Items").Where(i => slot.EquipmentSlotTypeCheck(i)))
            {
                List<AffixEntry> affixes = new List<AffixEntry> { new AffixEntry("Sharp", 0, 9), new AffixEntry("Burning", 1, 9), new AffixEntry("Sturdy", 2, 9), new AffixEntry("Wise", 3, 9) };
                DataManager.manager.InstantiateLoadedItems(new List<ItemData> { new ItemData(item.baseItemID, item.name, ItemGenerator.Rarity.God, affixes, null, slot.storageID) });
                Assert.Same(item, slot.equippedItem.ItemRef);
                slot.UnEquip();
                Assert.Equal(before, string.Join("|", StatDatabase.statDictionary.Keys.Select(k => Stats.GetCurrentStat(k).GetCurrentDisplayStatText())));
            }
        }
        GameTest.AssertNoErrors();
    }
}
