/*
 * Main-hand or off-hand weapon slot, chosen by weaponSlotEquipType, that passes events to its base
 * class. It accepts weapons by equip type, swaps the player's weapon sprites and refreshes the
 * skillbar weapon requirements. It also keeps the HUD's off-hand slot locked while a two-handed
 * weapon is equipped.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class WeaponContainer : EquipmentContainerBase, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Weapon.WeaponEquipType weaponSlotEquipType;

    void Start()
    {
        InitializeEquipmentContainer();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnPointerEnterBase();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnPointerExitBase();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        OnPointerDownBase();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    public void OnDrag(PointerEventData data)
    {
    }

    public void OnEndDrag(PointerEventData data)
    {
        OnDragEndBase();
    }

    public override void UnEquip()
    {
        // A two-handed weapon frees the off-hand slot. This reads equippedItem, so it must run
        // before base.UnEquip clears it.
        if ((equippedItem.ItemRef as Weapon).weaponEquipType == Weapon.WeaponEquipType.TwoHanded)
        {
            //unlock offhand slot
            HUDManager.manager.offHandSlot.SetEquipmentSlotLock(false);
        }

        playerController.GetComponent<CharacterPartController>().Unequip(weaponSlotEquipType);
        base.UnEquip();
        HUDManager.manager.UpdateSkillbarWeaponRequirments();
    }

    public override bool EquipmentSlotTypeCheck(Item item)
    {
        Weapon itemRefWeapon = item as Weapon;
        // Accepts a weapon whose type matches the slot, any weapon of type Either, and a
        // two-handed weapon only in a main-hand slot.
        return (itemRefWeapon != null && (itemRefWeapon.weaponEquipType == this.weaponSlotEquipType
            || itemRefWeapon.weaponEquipType == Weapon.WeaponEquipType.Either
            || (itemRefWeapon.weaponEquipType == Weapon.WeaponEquipType.TwoHanded && weaponSlotEquipType == Weapon.WeaponEquipType.MainHand)));
    }

    public override void EquipUserSpritesAndUpdateItemData(Item item)
    {
        playerController.GetComponent<CharacterPartController>().EquipWeapon(item as Weapon, weaponSlotEquipType);
        HUDManager.manager.UpdateSkillbarWeaponRequirments();

        // Equipping a two-hander moves any off-hand item to the cursor and unequips it, removing
        // its stats, then locks the off-hand slot.
        if ((item as Weapon).weaponEquipType == Weapon.WeaponEquipType.TwoHanded)
        {
            WeaponContainer _offHandSlot = HUDManager.manager.offHandSlot;
            if (_offHandSlot.equippedItem)
            {
                ToolTipManager.manager.CloseToolTip();
                inventory.SetCursorItem(_offHandSlot.equippedItem);
                _offHandSlot.UnEquip();
            }
            _offHandSlot.SetEquipmentSlotLock(true);
        }
    }
}
