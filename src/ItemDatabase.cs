using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ItemDatabase : MonoBehaviour
{
    public enum ItemClass
    {
        ANY,
        ARMOUR,
        JEWELLERY,
        WEAPON,
        /// <summary>
        /// Serves as a count of the classes and is not an item class itself.
        /// </summary>
        ITEMCLASS_NUM
    }

    static IDictionary<string, Item> itemDictionary;
    private static List<string> fullItemKeyList;
    private static IDictionary<Item.ItemType, List<Item>> itemTypeDictionary;

    private static bool isDatabaseLoaded = false;  // Whether or not the database has been loaded yet
    private static void ValidateDatabase()         // Load the database if needed
    {
        // Static fields outlive scenes, so they are created only on first use.
        if (itemDictionary == null)                       // Because it is a static dictionary, when a new scene is entered we will need to re-initialize it.
        {
            itemDictionary = new Dictionary<string, Item>();
            itemTypeDictionary = new Dictionary<Item.ItemType, List<Item>>();
            fullItemKeyList = new List<string>();
        } 

        if (!isDatabaseLoaded) { LoadDatabase(); }
    }
    public static void LoadDatabase()  // If database is loaded, does nothing, else load the database
    {
        if (isDatabaseLoaded) { return; }
        isDatabaseLoaded = true;
        ForceLoadDatabase();
    }
    public static void ForceLoadDatabase()  // Loads the database
    {
        ValidateDatabase();
        
        foreach (var item in Resources.LoadAll<Item>("Items"))
        {
            // Set BaseItemID names to lowercase
            item.baseItemID = item.name.ToLower();
            string id = item.baseItemID;

            if (!itemDictionary.ContainsKey(id))
            {
                itemDictionary.Add(id, item);
            }

            // Every loaded asset is added to its type list, including duplicates the name
            // dictionary skipped, so a forced reload appends the same items again.
            if (!itemTypeDictionary.ContainsKey(item.itemType))
            {
                itemTypeDictionary.Add(item.itemType, new List<Item> { item });
            }
            else
            {
                itemTypeDictionary[item.itemType].Add(item);
            }
        }

        // A snapshot of the keys makes it possible to pick a random key by index.
        fullItemKeyList = itemDictionary.Keys.ToList();
    }
    public static void ClearDatabase()  // Remove and reset our database of items
    {
        isDatabaseLoaded = false;
        itemDictionary.Clear();
        itemTypeDictionary.Clear();
        fullItemKeyList.Clear();
    }

    public static Item GetBaseItemRef(string id) // This returns the reference to an item in the database, this is used to create a build code for loadouts
    {
        ValidateDatabase();

        if (itemDictionary.TryGetValue(id, out Item item))
        {
            return item;
        }

        Debug.LogError("ERROR: Item " + id + " Not Found.");
        return null;
    }

    /// <summary>
    /// Returns an empty list when no requested type has items.
    /// </summary>
    private static List<Item> GetRandomItemList(params Item.ItemType[] requestedItemTypes) // returns a list of items consisting of all the items that have a type that matches those specified in the requestedItemTypes
    {
        List<Item> itemList = new List<Item>();

        foreach (var itemType in requestedItemTypes)
        {
            if (itemTypeDictionary.TryGetValue(itemType, out List<Item> items))
            {
                itemList.AddRange(items);
            }
        }

        return itemList;
    }
    /// <summary>
    /// Throws when no items match, because index 0 of an empty list is read.
    /// </summary>
    public static Item GetRandomItemRef(params Item.ItemType[] requestedItemTypes) // This returns the reference to an item in from the database that is of a requested type
    {
        ValidateDatabase();

        List<Item> requestedItemsList = GetRandomItemList(requestedItemTypes);
        return requestedItemsList[Random.Range(0, requestedItemsList.Count)];
    }
    /// <summary>
    /// ITEMCLASS_NUM leaves the list empty and throws.
    /// </summary>
    public static Item GetRandomItemRef(ItemClass requestedItemClass) // This returns the reference to a random item from the database
    {
        ValidateDatabase();

        List<Item> requestedItemsList = new List<Item>();
        switch (requestedItemClass)
        {
            case ItemClass.ANY:
                return itemDictionary[fullItemKeyList[Random.Range(0, fullItemKeyList.Count)]];
            case ItemClass.ARMOUR:
                requestedItemsList = GetRandomItemList(Item.ItemType.ACCESORY, Item.ItemType.BODY, Item.ItemType.BOOTS, Item.ItemType.GLOVES, Item.ItemType.HELMET, Item.ItemType.SHIELD);
                break;
            case ItemClass.JEWELLERY:
                requestedItemsList = GetRandomItemList(Item.ItemType.RING, Item.ItemType.AMULET, Item.ItemType.BELT);
                break;
            case ItemClass.WEAPON:
                requestedItemsList = GetRandomItemList(Item.ItemType.AXE, Item.ItemType.BOW, Item.ItemType.DAGGER, Item.ItemType.STAFF, Item.ItemType.SWORD, Item.ItemType.WAND, Item.ItemType.SPEAR);
                break;
        }

        return requestedItemsList[Random.Range(0, requestedItemsList.Count)];
    }
}
