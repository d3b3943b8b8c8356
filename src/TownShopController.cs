/*
 * Town NPC that runs a shop: Awake registers it with ShopManager for an ID, and Start and Refresh
 * fill the shop with itemCount generated elements. Interacting hands that ID to ShopManager to
 * switch the displayed items, shows the shop tab and opens the left panel.
 */
using UnityEngine;

public class TownShopController : TownNPCController
{
    [SerializeField]
    private int itemCount = default;

    [Header("Debug Only")]
    public GridElement boughtItem = default;
    public ShopElement currentSelectedShopElement = default;
    public System.Collections.Generic.List<ShopElement> shopElements = default;

    public override string tooltipString { get { return "Shop"; } }

    private int shopID = default;

    protected override void Awake() {
        base.Awake();
        shopID = ShopManager.manager.GenerateShopID(this);
    }

    protected override void Start()
    {
        base.Start();

        for (int i = 0; i < itemCount; i++)
        {
            shopElements.Add(ShopManager.manager.GenerateShopElement(new int[3] { 2, 2, 1 }).GetComponent<ShopElement>());
        }
    }

    protected override void OnPlayerInteract()
    {
        ShopManager.manager.SwitchItemsByShopID(shopID);
        HUDManager.manager.SetTabVisibilityState(true, HUDManager.PanelTabType.SHOP);
        HUDManager.manager.OpenPanel(HUDManager.PanelSide.LEFT);
    }

    public void Refresh()
    {
        // Old elements' objects are destroyed before the list is emptied and refilled, so the
        // count stays at itemCount.
        shopElements.ForEach(x => Destroy(x.gameObject));
        shopElements.Clear();

        for (int i = 0; i < itemCount; i++)
        {
            shopElements.Add(ShopManager.manager.GenerateShopElement(new int[3] {2, 2, 1}).GetComponent<ShopElement>());
        }
    }
}
