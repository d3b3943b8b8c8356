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
        ShopManager shop = ShopManager.manager;
        output.WriteLine("--- " + tag + ": elements " + shop.townShops[0].shopElements.Count + " locked " + shop.isLocked + " cursor " + (Inventory.manager.cursorItem ? Inventory.manager.cursorItem.name : "-") + " sel " + (shop.currentSelectedShopElement ? "y" : "n"));
        output.WriteLine("user items " + Inventory.storageGrids[StorageID.UserStorage].itemList.Count + " inInv " + Inventory.manager.isMouseInInventory);
        output.WriteLine("errors " + GameTest.errors);
        GameTest.errors.GetStringBuilder().Clear();
    }

    [Fact]
    public void Explore()
    {
        GameTest.Boot("Town");
        GameTest.Run("click Shop", "wait 300", "X");
        Dump("open");
        GameTest.Run("click Shop Element(Clone)");
        Dump("select");
        GameTest.Run("click Buy Button");
        Dump("buy");
        GameTest.Run("click Shop Container");
        Dump("pick");
        GameTest.Run("click User Storage 0,0");
        Dump("place");
        output.WriteLine("screen " + GamePlayer.Screen());
        output.WriteLine("log " + GameTest.log);
    }
}
