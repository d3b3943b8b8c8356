/*
 * Holds the shared logic for single-item equipment slots, built on StorageGrid so a held item can
 * use a slot as its storage. Pointer enter points the held item at the slot and colours it.
 * Pointer down or drag end then either equips the held item, swapping out any current one, or
 * picks up the equipped item. Equipping calls the subclass sprite hook and applies passives and
 * affixes, and UnEquip removes them. InitializeEquipmentContainer must run before any event
 * arrives, because it caches the player, the image and the default colour.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class EquipmentContainerBase : StorageGrid
{
    public Item.ItemType equipmentContainerItemType;

    [Header("Equipment Container")]
    public Color highlightColor = Color.red;
    public Color invalidHighlightColor = Color.red;

    [Header("Debug Only")]
    public GridElement equippedItem;

    protected Inventory inventory { get => Inventory.manager; }
    protected Image image;
    protected Color defaultColor;
    protected bool isLocked;

    protected UserController playerController;

    public virtual bool EquipmentSlotTypeCheck(Item item) => item.itemType == equipmentContainerItemType;
    public abstract void EquipUserSpritesAndUpdateItemData(Item item);

    /// <summary>
    /// True when the held item is a two-handed weapon and both HUD hand slots already hold items.
    /// Such a drop is refused, or shown with the invalid colour. It reads the held item directly,
    /// so callers check inventory.cursorItem first.
    /// </summary>
    private bool isTwoHanderAndWeaponSlotsAreFilled {
        get {
            Weapon chosenItemRef = inventory.cursorItem.ItemRef as Weapon;
            if (chosenItemRef != null && chosenItemRef.weaponEquipType == Weapon.WeaponEquipType.TwoHanded && HUDManager.manager.mainHandSlot.equippedItem && HUDManager.manager.offHandSlot.equippedItem)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    protected void InitializeEquipmentContainer()
    {
        playerController = GameManager.manager.playerController_1;
        image = GetComponent<Image>();
        defaultColor = image.color;
    }

    /// <summary>
    /// A locked slot ignores pointer enter, exit and down. Unlocking sets the colour to white
    /// rather than to defaultColor.
    /// </summary>
    protected void SetEquipmentSlotLock(bool state)
    {
        isLocked = state;
        if (state)
        {
            GetComponent<Image>().color = Color.grey;
        }
        else
        {
            GetComponent<Image>().color = Color.white;
        }
    }

    public void HighlightCell(Color color)
    {
        image.color = color;
    }

    public void RevertHighlight()
    {
        image.color = defaultColor;
    }

    /// <summary>
    /// Needs equippedItem to be set. It removes what ApplyStats added and only then clears the
    /// slot, so an override must read the item before calling this.
    /// </summary>
    public virtual void UnEquip()
    {
        if (equippedItem.ItemRef.baseStats != null)
        {
            foreach (PassiveEntry item in equippedItem.ItemRef.baseStats)
            {
                if (item.stat)
                {
                    playerController.characterStatController.RemovePassive(item.stat, item.statModifierType, item.value);
                }
            }
        }

        foreach (AffixEntry affix in equippedItem.itemData.affixes)
        {
            affix.GetAffixRef().RemoveAffix(playerController, affix.value);
        }

        equippedItem = null;
    }
    public void EquipItemToContainer(GridElement chosenItem, bool ignoreItemPlacement = false)
    {
        // A held item drops its grid coordinates because it is leaving the grid for this slot.
        if (inventory.cursorItem)
        {
            inventory.cursorItem.itemData.coordinates = null;
        }

        if (chosenItem == null)
        {
            return;
        }

        Item chosenItemRef = chosenItem.ItemRef;

        if (chosenItemRef == null)
        {
            return;
        }
        // An item of the wrong type is left alone, apart from the coordinate reset above.
        if (EquipmentSlotTypeCheck(chosenItemRef))
        {
            // The old item is marked as hovered and its stats are removed before the new item is
            // stored, so the stats of both are never applied at once.
            if (equippedItem)
            {
                inventory.cursorHoveredItem = equippedItem;
                UnEquip();
            }
            chosenItem.equippedAt = this.gameObject;
            this.equippedItem = chosenItem;
            if (!ignoreItemPlacement)
            {
                inventory.PlaceItem(this, Inventory.manager.cursorItem);
            }
            EquipUserSpritesAndUpdateItemData(chosenItemRef);
            ApplyStats(equippedItem);
        }
    }

    public virtual void OnPointerDownBase()
    {
        // Clicks are ignored on a locked slot, or when the slot and the cursor are both empty.
        if ((!equippedItem && !inventory.cursorItem) || isLocked)
        {
            return;
        }

        if (inventory.cursorItem)
        {
            if (isTwoHanderAndWeaponSlotsAreFilled)
            {
                return;
            }
            EquipItemToContainer(inventory.cursorItem);
            if (equippedItem)
            {
                ToolTipManager.manager.CloseToolTip();
                ToolTipManager.manager.AssignItemToolTip(equippedItem);
            }
        }
        else
        {
            // The cursor takes the item first, because UnEquip clears equippedItem.
            ToolTipManager.manager.CloseToolTip();
            inventory.SetCursorItem(equippedItem);
            UnEquip();
        }
    }

    public virtual void OnPointerEnterBase()
    {
        if (isLocked)
        {
            return;
        }

        if (inventory.cursorItem)
        {
            // Pointing the held item at this slot lets its drag end route back into
            // OnPointerDownBase.
            inventory.cursorItem.storage = this;

            if (EquipmentSlotTypeCheck(inventory.cursorItem.ItemRef))
            {
                if (isTwoHanderAndWeaponSlotsAreFilled)
                {
                    HighlightCell(invalidHighlightColor);
                }
                else
                {
                    HighlightCell(highlightColor);
                }
            }
            else
            {
                HighlightCell(invalidHighlightColor);
            }
        }

        inventory.isMouseInEquipment = true;
        inventory.itemPlaceLocation = transform.position;

        inventory.hoveredEquipmentContainer = this.gameObject;

        if (equippedItem)
        {
            ToolTipManager.manager.AssignItemToolTip(equippedItem);
        }
    }

    public virtual void OnPointerExitBase()
    {
        if (isLocked)
        {
            return;
        }

        // This unhooks the held item so that a drop elsewhere does not land in this slot.
        if (inventory.cursorItem)
        {
            inventory.cursorItem.storage = null;
        }

        if (equippedItem)
        {
            ToolTipManager.manager.CloseToolTip();
        }
        inventory.hoveredEquipmentContainer = null;
        inventory.isMouseInEquipment = false;
        RevertHighlight();
    }


    /// <summary>
    /// The held item's OnEndDrag drops it into whatever storage it points at, which is this slot
    /// after pointer enter. If an item is still held afterwards, such as a swapped-out one, the
    /// hovered grid cell is marked as under the pointer and given that item's size so highlighting
    /// resumes.
    /// </summary>
    public virtual void OnDragEndBase()
    {
        if (inventory.cursorItem)
        {
            if (isTwoHanderAndWeaponSlotsAreFilled)
            {
                return;
            }

            inventory.cursorItem.OnEndDrag(null);

            if (Inventory.hoveredGridContainer)
            {
                Inventory.hoveredGridContainer.isPointerInContainer = true;
                if (inventory.cursorItem)
                {
                    Inventory.hoveredGridContainer.itemSize = inventory.cursorItem.ItemRef.size;
                }
            }
        }
    }
    /// <summary>
    /// Applies each base passive that has a stat and each affix to the player. UnEquip removes the
    /// same entries.
    /// </summary>
    public void ApplyStats(GridElement itemElement)
    {
        foreach (PassiveEntry item in itemElement.ItemRef.baseStats)
        {
            if(item.stat)
            {
                playerController.characterStatController.ApplyPassive(item.stat, item.statModifierType, item.value);
            }
        }

        foreach (AffixEntry affix in itemElement.itemData.affixes)
        {
            affix.GetAffixRef().ApplyAffix(playerController, affix.value);
        }
    }
}
