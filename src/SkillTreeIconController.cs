/*
 * Shows one skill tree in the tree picker for a chosen slot. Hovering puts a preview of the tree
 * into the slot. Leaving removes that preview unless a left press has claimed it first, which
 * keeps the tree in the slot and takes its id out of the available list. A clear button instead
 * gives the slot's current tree back to the available list and destroys it, so the expected order
 * for a normal icon is enter, press, then exit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SkillTreeIconController : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IIconController
{
    private GameObject treePreviewInstance = null;

    private UserController playerController;

    [HideInInspector]
    public int index;
    [HideInInspector]
    public SkillTree skillTree;
    [HideInInspector]
    public GameObject selectedSlot;

    [HideInInspector]
    public bool isClearButton;

    private void Start()
    {
        playerController = GameManager.manager.playerController_1;
    }

    public void Initialize(SkillTree _skillTree, int _index, GameObject _selectedSlot)
    {
        index = _index;
        skillTree = _skillTree;

        if (!isClearButton)
        {
            GetComponent<Image>().sprite = skillTree.nodeIcon;
        }

        selectedSlot = _selectedSlot;

        // Missing icons or an empty id are only logged, and setup still finishes.
        if(skillTree)
        {
            if (!skillTree.nodeIcon || !skillTree.transitionNodeIcon)
            {
                Debug.LogError("ERROR: \"" + name + "\" skill tree missing icon sprite(s).");
            }

            if(skillTree.id == "")
            {
                Debug.LogError("ERROR: \"" + name + "\" skill tree missing ID.");
            }
        }         
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if(eventData.button == PointerEventData.InputButton.Left)
        {
            PointerPress();
        }
    }

    public void PointerPress()
    {
        if(isClearButton)
        {
            // Clearing an empty slot gives nothing back and only closes the picker.
            if(selectedSlot.GetComponent<SkillTreeSlot>().chosenTree)
            {
                string replacedID = selectedSlot.GetComponent<SkillTreeSlot>().chosenTree.GetComponent<LocalSkillTreeReference>().tree.id;

                // Returning the id to availableSkillTrees is the counterpart of the removal in the
                // other branch.
                playerController.skillManager.availableSkillTrees.Add(replacedID);
                Destroy(selectedSlot.GetComponent<SkillTreeSlot>().chosenTree);
            }           

            ToolTipManager.manager.CloseSkillPickerToolTip();
            ToolTipManager.manager.CloseToolTip();
        }
        else
        {
            // No preview means the pointer never entered this icon, so the press is ignored.
            if(!treePreviewInstance)
            {
                return;
            }

            playerController.skillManager.availableSkillTrees.Remove(treePreviewInstance.GetComponent<LocalSkillTreeReference>().tree.id);

            // Dropping the reference keeps OnPointerExit from destroying the tree that now stays
            // in the slot.
            treePreviewInstance = null;

            ToolTipManager.manager.CloseSkillPickerToolTip();
            ToolTipManager.manager.CloseToolTip();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if(!isClearButton)
        treePreviewInstance = selectedSlot.GetComponent<SkillTreeSlot>().SetTree(skillTree.name);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // A preview that is still held was never claimed by a press, so it is taken out of the
        // slot.
        if(treePreviewInstance)
        {
            Destroy(treePreviewInstance);
        }
    }
}
