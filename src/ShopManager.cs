/*
 * Keeps the single shop manager that every town shop registers with, and switches the shared shop
 * panel and buy slot between those shops. Registering returns the shop's index in townShops, and
 * currentSelectedShopID picks the shop that the bought item and selected element properties read.
 * GenerateShopElement builds a hidden, half transparent item and a hidden panel row for it.
 * SwitchItemsByShopID shows one shop's rows and locks that shop if it already holds a bought item.
 * BuySelected charges the cost, makes the item owned and opaque in the buy slot, removes the row
 * and locks the shop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopManager : MonoBehaviour
{
    #region Singleton
    public static ShopManager manager;
    #endregion

    [Header("Shop UI Refs")]
    public GameObject shopPanel;
    public GameObject shopElement;
    public GameObject shopContainer;

    public GameObject buyButton;

    [Header("Debug Only")]
    public bool isLocked;
    public List<TownShopController> townShops = new List<TownShopController>();

    private int nextAvailableShopID;
    public int currentSelectedShopID;

    public int GenerateShopID(TownShopController shop)
    {
        townShops.Add(shop);

        // The returned ID equals the shop's list index only while every shop registers through
        // here: the first shop gets 0 at index 0, the second gets 1 at index 1.
        return nextAvailableShopID++;
    }

    void Awake()
    {
        /// keeping this due to shopmanager being delegated through display controller not on a persistant object
        if (manager == null)
        {
            manager = this;
        }
        else if (manager != null)
        {
            // A second manager destroys its whole GameObject, so the first one found stays the
            // static instance.
            Destroy(gameObject);
        }
    }

    public GridElement currentboughtShopItem
    {
        get
        {
            // Throws if no shop has registered or if the ID is out of range.
            return townShops[currentSelectedShopID].boughtItem;
        }
    }
    public ShopElement currentSelectedShopElement
    {
        get
        {
            return townShops[currentSelectedShopID].currentSelectedShopElement;
        }
    }

    public GameObject GenerateShopElement(int[] affixCounts)
    {
        // generate the item
        GridElement newItem = ItemGenerator.instance.GenerateItem(new int[] { 2, 2, 1 }, StorageID.ShopContainer).GetComponent<GridElement>();

        // create the shop element
        GameObject shopElementObject = Instantiate(shopElement, shopPanel.transform);

        // put the item inside the shop container box, hide the slot highlight so it doesnt glow at this time
        newItem.transform.SetParent(shopContainer.transform);

        newItem.shop = this;
        newItem.storage = shopContainer.GetComponent<ShopContainer>();
        newItem.transform.position = shopContainer.transform.position;
        newItem.isOwned = false;

        // make the object only half transparent
        Color color = newItem.GetComponent<Image>().color;
        color.a = 0.6f;
        newItem.GetComponent<Image>().color = color;

        newItem.gameObject.SetActive(false);

        // assign it the new elemnt
        shopElementObject.GetComponent<ShopElement>().Initialize(newItem, new Currency(0, 0, Random.Range(1, 1000000)));
        
        shopElementObject.SetActive(false);

        return shopElementObject;
    }

    public void RefreshShop(int shopID)
    {
        townShops[shopID].Refresh();
    }

    public void SwitchItemsByShopID(int shopID)
    {
        // clear out all shop elements
        foreach (Transform child in shopPanel.transform)
        {
            child.gameObject.SetActive(false);
        }

        if (currentboughtShopItem != null)
        {
            // This uses the shop that is still selected, so it must run before
            // currentSelectedShopID changes.
            currentboughtShopItem.gameObject.SetActive(false);
            currentSelectedShopElement.isSelected = false;
        }

        // reload shop elements by shop id
        for (int i = 0; i < townShops[shopID].shopElements.Count; i++)
        {
            townShops[shopID].shopElements[i].gameObject.SetActive(true);
        }

        currentSelectedShopID = shopID;

        // check if we already have bought an item from this shop
        if (townShops[shopID].boughtItem != null)
        {
            currentboughtShopItem.gameObject.SetActive(true);
            currentSelectedShopElement.isSelected = true;
            // A shop with a bought item reopens locked, which keeps the item interactive in the
            // buy slot and leaves the buy button disabled.
            LockShop();
        }
        else
        {
            UnlockShop();
        }

        CheckShopItemPriceRequirements();
    }

    public void BuySelected()
    {
        if (currentSelectedShopElement)
        {
            // pay for item
            Inventory.ModifyCurrentCurrency(-currentSelectedShopElement.itemCost);
            CheckShopItemPriceRequirements();

            // tag it as owned
            GridElement item = currentSelectedShopElement.generatedItem;
            item.isOwned = true;

            // update the storage grid
            shopContainer.GetComponent<ShopContainer>().buySlotOccupiedBy = item;

            // unghost it
            Color color = item.GetComponent<Image>().color;
            color.a = 1.0f;
            item.GetComponent<Image>().color = color;

            // update the shop controloler in current scene
            townShops[currentSelectedShopID].boughtItem = currentSelectedShopElement.generatedItem;
            townShops[currentSelectedShopID].shopElements.Remove(currentSelectedShopElement);
            // The row is destroyed, but its generated item stays in the buy slot as the shop's
            // bought item.
            Destroy(currentSelectedShopElement.gameObject);

            LockShop();
        }
    }

    public void ClearSelectedShopElement()
    {
        if (townShops.Count <= 0)
        {
            return;
        }
        if (currentSelectedShopElement)
        {
            currentSelectedShopElement.SetSelectedState(false);
        }
    }

    public void LockShop()
    {
        isLocked = true;
        buyButton.GetComponent<Button>().interactable = false;
    }

    public void UnlockShop()
    {
        isLocked = false;
        buyButton.GetComponent<Button>().interactable = true;
    }

    public void CheckShopItemPriceRequirements()
    {
        foreach (ShopElement elem in townShops[currentSelectedShopID].shopElements)
        {
            elem.UpdateCostAvailability();
        }
    }

    public void RemoveBoughtItem()
    {
        townShops[currentSelectedShopID].currentSelectedShopElement = null;
        townShops[currentSelectedShopID].boughtItem = null;
    }

    public void AlertContainer()
    {
        // StopCoroutine with a string only stops coroutines started with that string, so both
        // calls use the name to restart the flash instead of stacking it.
        StopCoroutine("GlowRed");
        StartCoroutine("GlowRed", shopContainer.GetComponent<Image>());
    }

    public IEnumerator GlowRed(Image item)
    {
        float ElapsedTime = 0.0f;
        float FadeTime = 0.10f;

        while (ElapsedTime < FadeTime)
        {
            ElapsedTime += Time.deltaTime;
            // Color.Lerp clamps t to 1, so the last frame lands on pure red even when ElapsedTime
            // passes FadeTime; at 60 frames per second each 0.1 second half takes about six
            // frames.
            item.color = Color.Lerp(Color.white, Color.red, ElapsedTime / FadeTime);
            yield return null;
        }

        ElapsedTime = 0.0f;

        while (ElapsedTime < FadeTime)
        {
            ElapsedTime += Time.deltaTime;
            item.color = Color.Lerp(Color.red, Color.white, ElapsedTime / FadeTime);
            yield return null;
        }
    }
}
