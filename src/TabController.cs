using UnityEngine;
using UnityEngine.UI;
using HUDExtensionMethods;

/// <summary>
/// Side-panel tab button that registers with the HUD and switches its window through the HUD
/// manager.
/// </summary>
[RequireComponent(typeof(Button))]
public class TabController : MonoBehaviour
{
    [SerializeField] CanvasGroup tabWindowCanvasGroup = null;

    [SerializeField] HUDManager.PanelTabType tabType = default;

    [SerializeField] SidePanelManager sidePanelManager = null;

    [Space(20)]
    [SerializeField] StorageGrid _tabStorageGrid = null;
    
    private Button tabButton;

    public StorageGrid tabStorageGrid
    {
        get { return _tabStorageGrid;  }
    }

    void Awake()
    {
        tabButton = GetComponent<Button>();
        // Registered in Awake so the HUD has every tab before any Start sets visibility.
        tabButton.onClick.AddListener(() => { HUDManager.manager.SwitchTabWindow(tabType); });

        //Register instance of this tab with the HUD manager.
        HUDManager.manager.RegisterSidePanelTabEntry(tabType, this, sidePanelManager.panelSide);
    }

    void Start()
    {
        //Initialize tabs for sub inventories
        switch (sidePanelManager.panelSide)    
        {
            //Left sidebar (stash and shop): its tabs start hidden until a town building shows them
            case HUDManager.PanelSide.LEFT:
                HUDManager.manager.SetTabVisibilityState(false, tabType);
                break;

            //Shift down sidebar, should only have the CHARACTER tab set to open by default at initialization.
            default:
                // Windows on other sides start hidden except CHARACTER.
                SetWindowVisibilityState(tabType == HUDManager.PanelTabType.CHARACTER);
                break;
        }   
    }


    public void SetTabButtonState(bool state)
    {
        gameObject.SetActive(state);
    }

    public void SetWindowVisibilityState(bool state)
    {
        //Skilltree canvas has its own management class.
        if(tabType == HUDManager.PanelTabType.SKILLTREE)
        {
            // Opening toggles the skill-tree canvas while closing always forces it off, so a
            // second open can close it.
            if(state)
            {
                HUDManager.manager.skillTreeCanvasController.ToggleCanvas();
            }
            else
            {
                HUDManager.manager.skillTreeCanvasController.SetCanvasState(false);
            }
           
            return;
        }

        //Tell shop manager to clear info when sell tab is closed.
        if(tabType == HUDManager.PanelTabType.SHOP && (state == false))
        {
            ShopManager.manager.ClearSelectedShopElement();
        }

        tabWindowCanvasGroup.SetState(state);
    }
}
