/*
 * An item on a storage grid or in an equipment slot; each ItemRef read resolves its stored data to
 * the base item through the database. Clicks pick it up, quick-move it, or hand it to its
 * equipment slot. While held it follows the mouse, and a drag end drops it into whatever storage
 * it is pointed at. Hovering lights every cell it covers and shows its tooltip.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class GridElement : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    private Inventory inventory;
    [Header("Debug")]
    public StorageGrid storage;

    /// <summary>
    /// The grid cells this item covers; hovering highlights exactly these.
    /// </summary>
    public List<GridContainer> occupied;

    [HideInInspector] public GameObject equippedAt;
    public ItemData itemData;
    public ShopManager shop;

    public Item ItemRef { get => ItemDatabase.GetBaseItemRef(itemData.baseItemID); }

    //highlight item
    private Stack<GridContainer> highlightedStack;
    public bool isOwned = true;
    [HideInInspector] public bool onDrag;

    private void Start()
    {
        highlightedStack = new Stack<GridContainer>();
        inventory = Inventory.manager;
    }
    public void OnBeginDrag(PointerEventData data)
    {
    }

    public void OnDrag(PointerEventData data)
    {

    }
    /// <summary>
    /// Routes the drop by the storage the pointer last set. With no storage nothing happens; a shop
    /// whose buy slot is taken alerts and stops; an equipment slot runs its click logic; any other
    /// grid places the held item.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if(!storage)
        {
            return;
        }
        ShopContainer shopContainer = storage as ShopContainer;
        if (shopContainer != null && shopContainer.buySlotOccupiedBy)
        {
            shop.AlertContainer();
            return;
        }
        if (storage as EquipmentContainerBase)
        {
            (storage as EquipmentContainerBase).OnPointerDownBase();
            return;
        }
        inventory.PlaceItem(storage, Inventory.manager.cursorItem);
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        // Unowned shop items cannot be picked up or moved here, nor any item while another is held.
        if (!isOwned || Inventory.manager.cursorItem)
        {
            return;
        }
        // An equipped item is taken through its slot, which also takes off its stats.
        if (equippedAt)
        {
            equippedAt.GetComponent<EquipmentContainerBase>().OnPointerDownBase();
            return;
        }

        // A failed quick move leaves the item and any shop purchase as they were.
        if (KeyBinder.GetKey(KeyCode.LeftShift))
        {
            if (!Inventory.manager.QuickMoveOccupanceSearchAndMove(this, HUDManager.FindOppositeStorageGrid(storage)))
            {
                return;
            }
        }
        else
        {
            Inventory.manager.SetCursorItem(this);
        }

        // Taking the shop's just-bought item unlocks the shop and clears the pending purchase.
        if(shop && shop.currentboughtShopItem == this)
        {
            shop.UnlockShop();
            shop.RemoveBoughtItem();
        }
    }


    public void HighlightItem()
    {
        if (occupied.Count > 0)
        {
            foreach (GridContainer slot in occupied)
            {
                slot.HighlightCell();
                // Cells are stacked so that ResetHighlighted reverts exactly the ones that were
                // lit.
                highlightedStack.Push(slot);
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnPointerEnter_();
    }
    public void OnPointerEnter_()
    {
        inventory.isMouseInInventory = true;

        if (!inventory.cursorItem)
        {
            HighlightItem();
        }
        ToolTipManager.manager.AssignItemToolTip(this);

        // Moving it to the last sibling draws the item above the other UI elements under the same
        // parent.
        transform.SetAsLastSibling();
    }


    public void OnPointerExit(PointerEventData eventData)
    {
        OnPointerExit_();
    }

    public void OnPointerExit_()
    {
        if (occupied.Count > 0)
        {
            ResetHighlighted();
        }
        ToolTipManager.manager.CloseToolTip();
    }

    public void ResetHighlighted()
    {
        while (highlightedStack.Count != 0)
        {
            highlightedStack.Peek().RevertHighlight();
            highlightedStack.Pop();
        }
    }

    private void Update()
    {
        // A held item tracks the mouse every frame.
        if (inventory.cursorItem == this)
        {
            transform.position = Input.mousePosition;
        }
    }

}
