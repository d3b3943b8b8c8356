/*
 * Declares a component with one method that takes the body-part-to-container map.
 */
using System.Collections.Generic;
using UnityEngine;

public class RagdollController : MonoBehaviour
{
    public void InstantiateRagdollAndDestroyUser(IDictionary<HumanoidBodyPart, CharacterPartEquipmentContainer> characterRendererDictionary)
    {
    }
}
