using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class WalkableArea : MonoBehaviour
{
    private bool applicationFocus = true;
    private Vector3 target;

    public float minY = 4.5f;
    public float maxY = 6f;

    public void UpdateWalkTarget()
    {
        // Clamp screen coordinates to bounds of a frame without bg
        target = GameManager.mainCam.ScreenToWorldPoint(new Vector3(
            Mathf.Clamp(Input.mousePosition.x, 0, Screen.width - 1),
            Mathf.Clamp(Input.mousePosition.y, 0, Screen.height - 1),
            Input.mousePosition.z));

        // Walking is limited to the vertical band between minY and maxY, e.g. a click at y 8 walks
        // to y 6.
        float y = Mathf.Clamp(target.y, minY, maxY);

        GameManager.manager.playerController_1.townWalktarget = new Vector3(target.x, y, 0f);
    }

    public void OnMouseDown()
    {
        // Clicks on UI or while the window is unfocused must not move the player.
        if (EventSystem.current.IsPointerOverGameObject() || !applicationFocus) return;
        //Inventory.manager.cursorItem can keep from clicking and closing inventory while item is on cursor
        if (Inventory.manager.cursorItem) return;

        // A click on the ground closes every panel, hides the stash and shop tabs and ends
        // dialogue before walking.
        HUDManager.manager.CloseAllPanels();
        HUDManager.manager.SetTabVisibilityState(false, HUDManager.PanelTabType.STASH);
        HUDManager.manager.SetTabVisibilityState(false, HUDManager.PanelTabType.SHOP);
        DialogueManager.CloseDialogueWindow();

        UpdateWalkTarget();
    }

    public void OnMouseDrag()
    {
        if (EventSystem.current.IsPointerOverGameObject() || !applicationFocus) return;
        //Inventory.manager.cursorItem can keep from clicking and closing inventory while item is on cursor
        if (Inventory.manager.cursorItem) return;

        UpdateWalkTarget();
    }

    /// <summary>
    /// Focus is applied at end of frame so the click that refocuses the window is still ignored.
    /// </summary>
    private IEnumerator OnApplicationFocus(bool focusState)
    {
        yield return new WaitForEndOfFrame();
        applicationFocus = focusState;
    }
}
