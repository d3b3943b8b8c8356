/*
 * Equipment slot for potions that passes events to its base class, except that a click on a slot
 * holding a potion uses that potion.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PotionContainer : EquipmentContainerBase, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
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
        // While the slot holds a Potion, a click applies it to the player and stops there, so a
        // click never picks it up. An empty slot, or one holding another item, uses the base click
        // logic.
        if (equippedItem)
        {
            if (equippedItem.ItemRef is Potion potion)
            {
                potion.ApplyPotion(GameManager.manager.playerController_1);
                return;
            }
        }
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

    public override void EquipUserSpritesAndUpdateItemData(Item item)
    {

    }
}
