/// <summary>
/// The storage grid an item lies in; every StorageGrid registers in Inventory.storageGrids under
/// its own id, one for each grid and each equipment slot. Saved in ItemData.
/// </summary>
public enum StorageID
{
    None,
    UserStorage,
    Stash,
    ShopContainer,
    Helmet,
    Body,
    Gloves,
    Boots,
    Belt,
    Amulet,
    Ring1,
    Ring2,
    MainHand,
    OffHand,
    Potion
}
