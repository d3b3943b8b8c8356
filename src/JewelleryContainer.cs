/*
 * Equipment slot for jewellery that passes pointer and drag events to its base class. It changes
 * no sprites, so equipping only applies the item's passives and affixes.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class JewelleryContainer : EquipmentContainerBase, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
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

    /// <summary>
    /// Adds nothing to the base unequip, which removes the item's stats and clears the slot.
    /// </summary>
    public override void UnEquip()
    {
        base.UnEquip();
    }

    public override void EquipUserSpritesAndUpdateItemData(Item item)
    {
        
    }
}
