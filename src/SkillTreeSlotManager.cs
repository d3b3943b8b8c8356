using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the skill tree slots, the children of this object that have a SkillTreeSlot, in order;
/// slot number n is SlotList[n - 1].
/// </summary>
public class SkillTreeSlotManager : MonoBehaviour
{
    public static List<GameObject> SlotList;

    void Awake()
    {
        SlotList = new List<GameObject>();
        foreach (Transform child in transform)
        {
            if (child.GetComponent<SkillTreeSlot>())
            {
                SlotList.Add(child.gameObject);
            }
        }
    }
}
