/*
 * Shows or hides one side panel through its canvas group, starting hidden, with interactable used
 * as the visibility flag.
 */
using UnityEngine;
using UnityEngine.UI;
using HUDExtensionMethods;

public class SidePanelManager : MonoBehaviour
{
    public HUDManager.PanelSide panelSide;

    public GameObject tabWindowsParent;
    public GameObject tabButtonsParent;

    public Button exitButton;

    private CanvasGroup canvasGroup;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.SetState(false);
        // The exit button closes through HUDManager so tooltips and side-specific state are
        // cleared too; on the right, ClosePanel already hides the skill tree.
        exitButton.onClick.AddListener(() => 
        {
            HUDManager.manager.ClosePanel(panelSide);

            if (panelSide == HUDManager.PanelSide.RIGHT)
            {
                HUDManager.manager.skillTreeCanvasController.SetCanvasState(false);
            }
        });
    }

    public bool GetPanelVisibilityState()
    {
        return canvasGroup.interactable;
    }

    public void SetPanelVisibility(bool state)
    {
        canvasGroup.SetState(state);
    }
}
