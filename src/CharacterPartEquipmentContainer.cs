/*
 * Holds whichever part currently fills one body-part slot and applies the slot's sorting order to
 * it. Its renderer is the one effect fades target.
 */
using UnityEngine;

public class CharacterPartEquipmentContainer : MonoBehaviour
{
    public int armourSpriteSortingOrder;
    public HumanoidBodyPart bodyPart;

    [Header("Debug Only")]
    public CharacterPartBase currentChildEquipmentPart; // * serialized for debug

    /// <summary>
    /// Only drops the reference; the caller destroys the part's object.
    /// </summary>
    public void ClearEquipment()
    {
        currentChildEquipmentPart = null;
    }

    public void InitializeNewBodyPartFromEquipmentPrefab(CharacterPartBase newCharacterPartFromEquipmentPrefab, int? weaponSpriteLayerOverride = null)
    {
        currentChildEquipmentPart = newCharacterPartFromEquipmentPrefab;
        // A weapon's layer override takes precedence over armourSpriteSortingOrder.
        currentChildEquipmentPart.SetSpriteLayer(weaponSpriteLayerOverride ?? armourSpriteSortingOrder);
    }

    public Renderer GetRenderer()
    {
        return (currentChildEquipmentPart != null) ? currentChildEquipmentPart.GetRenderer() : null;
    }
}
