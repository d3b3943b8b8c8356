using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A button for one skill tree slot. Clicking it opens the skill tree picker; the chosen tree is
/// built at treeLocation, inside the SkillTreeController's container.
/// </summary>
public class SkillTreeSlot : MonoBehaviour, IPointerClickHandler
{
    public Transform treeLocation;

    [Header("Debug")]
    public GameObject chosenTree;

    public void OnPointerClick(PointerEventData eventData)
    {
        ToolTipManager.manager.AssignPickerToolTip(gameObject, SkillTreeSlotManager.SlotList.IndexOf(gameObject), "SkillTree");
    }

    /// <summary>
    /// Replaces the slot's tree with a fresh copy of the named tree and returns it. A replaced tree
    /// goes back to the player's available trees, as the picker's clear button does.
    /// </summary>
    public GameObject SetTree(string treeName)
    {
        if (chosenTree)
        {
            GameManager.manager.playerController_1.skillManager.availableSkillTrees.Add(chosenTree.GetComponent<LocalSkillTreeReference>().tree.id);
            Destroy(chosenTree);
        }

        SkillTree tree = SkillTreeDatabase.GetSkillTreeRef(treeName, true);
        chosenTree = Instantiate(tree.treeParent, treeLocation);

        LocalSkillTreeReference treeRef = chosenTree.GetComponent<LocalSkillTreeReference>();
        treeRef.tree = tree;
        treeRef.slotID = SkillTreeSlotManager.SlotList.IndexOf(gameObject) + 1;

        return chosenTree;
    }
}
