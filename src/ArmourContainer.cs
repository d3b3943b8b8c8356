/*
 * Equipment slot for armour that passes Unity pointer and drag events to the shared slot logic in
 * its base class, and leaves begin-drag and drag empty. Equipping and unequipping also swap the
 * armour on the player's CharacterPartController.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ArmourContainer : EquipmentContainerBase, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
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

    public override void UnEquip()
    {
        // This runs before base.UnEquip because that call sets equippedItem to null, and the
        // armour reference must still be readable here.
        playerController.GetComponent<CharacterPartController>().Unequip(equippedItem.ItemRef as Armour);
        base.UnEquip();
    }

    public override void EquipUserSpritesAndUpdateItemData(Item item)
    {
        playerController.GetComponent<CharacterPartController>().EquipArmour(item as Armour);
    }
}
