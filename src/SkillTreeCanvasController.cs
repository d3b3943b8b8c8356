/*
 * Shows or hides the skill tree canvas. It also closes the skill picker tooltip, records the state
 * and switches zoom scrolling on the container's parent to match.
 */
using HUDExtensionMethods;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class SkillTreeCanvasController : MonoBehaviour
{
    public GameObject skillTreeContainer;
    CanvasGroup canvasGroup;
    public UnityEngine.UI.Text skillPointText;

    [HideInInspector]
    public bool isActive;
    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();    
    }

    public void ToggleCanvas()
    {
        if (isActive == true)
        {
            SetCanvasState(false);
            return;
        }
        SetCanvasState(true);
    }

    public void SetCanvasState(bool state)
    {
        ToolTipManager.manager.CloseSkillPickerToolTip();
        isActive = state;

        skillTreeContainer.transform.parent.GetComponent<ZoomRectScroll>().isInteractable = state;

        canvasGroup.SetState(state);
    }

    /// <summary>
    /// Disabling this object also cancels the skill tree's active transition line.
    /// </summary>
    private void OnDisable()
    {
        skillTreeContainer.GetComponent<SkillTreeController>().CancelActiveTransitionLine();
    }
}
