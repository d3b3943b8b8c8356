/*
 * Acts as the shop's buy slot grid and hands drag, press and hover events to the current shop's
 * bought item once that item has been bought. IsShopItemInteractable allows this only while
 * ShopManager holds a bought item and the shop is locked; BuySelected sets both of these. While
 * the slot is occupied and the cursor already holds an item, presses and drag ends are refused and
 * the container flashes red. Hovering also points the cursor item's storage at this grid, and
 * leaving clears it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShopContainer : StorageGrid, IPointerDownHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Shpp Debug")]
    public GridElement buySlotOccupiedBy;

    public ShopManager shop;
    Inventory inventory;

    void Start()
    {
        shop = ShopManager.manager;
        inventory = Inventory.manager;
    }

    public bool IsShopItemInteractable()
    {
        // currentboughtShopItem indexes townShops by the selected shop ID, so at least one shop
        // must be registered before any pointer event arrives here.
        if (shop.currentboughtShopItem && shop.isLocked)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    #region Event Subscribers

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (IsShopItemInteractable())
        {
            shop.currentboughtShopItem.OnBeginDrag(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (IsShopItemInteractable())
        {
            shop.currentboughtShopItem.OnDrag(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // dont pick up the item if theyre already holding one
        if (buySlotOccupiedBy && inventory.cursorItem)
        {
            // alert
            shop.AlertContainer();
            return;
        }

        if (IsShopItemInteractable())
        {
            shop.currentboughtShopItem.OnEndDrag(eventData);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (IsShopItemInteractable())
        {
            // dont pick up the item if theyre already holding one
            if (buySlotOccupiedBy && inventory.cursorItem)
            {
                // alert
                shop.AlertContainer();
                return;
            }
            SetHighlight(false);
            ToolTipManager.manager.CloseToolTip();
            shop.currentboughtShopItem.OnPointerDown(eventData);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (inventory.cursorItem)
        {
            // A held item that is dropped now targets this grid as its storage.
            inventory.cursorItem.storage = this;
        }

        if (IsShopItemInteractable())
        {
            SetHighlight(true);
            shop.currentboughtShopItem.OnPointerEnter(eventData);
        }
        else if (shop.currentboughtShopItem)
        {
            shop.currentboughtShopItem.OnPointerEnter(eventData);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (inventory.cursorItem)
        {
            inventory.cursorItem.storage = null;
            inventory.isMouseInInventory = false;
        }

        if (IsShopItemInteractable())
        {
            SetHighlight(false);
            shop.currentboughtShopItem.OnPointerExit(eventData);
        }
        else if (shop.currentboughtShopItem)
        {
            shop.currentboughtShopItem.OnPointerExit(eventData);
        }
    }

    #endregion

    public Color highlightColor = Color.blue;
    public void SetHighlight(bool state)
    {
        if (state == true)
        {
            GetComponent<Image>().color = highlightColor;
        }
        else
        {
            GetComponent<Image>().color = Color.white;
        }
    }
}
