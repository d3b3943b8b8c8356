/// <summary>
/// Clickable town object labelled Stash that shows the stash tab and opens the left HUD panel.
/// </summary>
public class TownStashController : TownClickableBase
{
    public override string tooltipString { get { return "Stash"; } }

    protected override void OnPlayerInteract()
    {
        HUDManager.manager.SetTabVisibilityState(true, HUDManager.PanelTabType.STASH);
        HUDManager.manager.OpenPanel(HUDManager.PanelSide.LEFT);
    }
}
