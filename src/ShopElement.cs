/*
 * Drives one row of the shop panel, which offers a generated item at a cost. Initialize fills in
 * the icon, the bold item name and the price. UpdateCostAvailability caches whether the player can
 * afford the item and tints the row to match. Clicks are refused while the shop is locked or the
 * item is unaffordable; otherwise they toggle selection. Selecting shows the row's item in the
 * shop container and makes this row the current shop's selected element.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShopElement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    /// <summary>
    /// Serialized fields
    /// </summary>
    [SerializeField]
    Image icon;

    [SerializeField]
    TextMeshProUGUI itemText;

    [SerializeField]
    CurrencyDisplayController currencyDisplay;


    [Space(10f)]

    [SerializeField]
    Color defaultColor;

    [SerializeField]
    Color highlightedColor;

    [SerializeField]
    Color selectedColor;

    /// <summary>
    /// References
    /// </summary>
    ShopManager shop;
    int shopID;

    Image panelImage;
    [Header("DEBUG ONLY")]
    public GridElement generatedItem;
    public bool isSelected;

    public Currency itemCost;
    /// <summary>
    /// Stays false until UpdateCostAvailability runs, so clicks and hover highlights are refused
    /// before the first price check.
    /// </summary>
    bool b_EnoughCurrency;

    void Awake()
    {
        panelImage = GetComponent<Image>();
        shop = ShopManager.manager;
        // Replaces any serialized default color with the panel's starting color, which UnHighlight
        // later restores.
        defaultColor = panelImage.color;
    }

    public void Initialize(GridElement newItem, Currency _itemCost)
    {
        itemCost = _itemCost;
        generatedItem = newItem;

        icon.sprite = newItem.ItemRef.icon;
        itemText.SetText("<b>" + newItem.itemData.itemName + "</b>" + '\n');

        currencyDisplay.UpdateCurrencyDisplay(_itemCost);
    }

    public void SetSelectedState(bool state)
    {
        if (state == true)
        {
            // Only one row per shop stays selected: the previous row is reset to this row's
            // default color and its item is hidden.
            if (shop.currentSelectedShopElement != null)
            {
                shop.currentSelectedShopElement.panelImage.color = defaultColor;
                shop.currentSelectedShopElement.isSelected = false;
                shop.currentSelectedShopElement.generatedItem.gameObject.SetActive(false);
            }
            shop.townShops[ShopManager.manager.currentSelectedShopID].currentSelectedShopElement = this;
            panelImage.color = selectedColor;
        }
        else
        {
            UnHighlight();
        }

        isSelected = state;
        // Selecting shows the generated item in the shop container, and deselecting hides it.
        generatedItem.gameObject.SetActive(state);
    }

    public void UpdateCostAvailability()
    {
        b_EnoughCurrency = Inventory.CheckEnoughCurrentCurrency(itemCost);
        currencyDisplay.SetTextColor(b_EnoughCurrency ? Color.white : ColorSelector.colors.UIAlert);
        panelImage.color = b_EnoughCurrency ? defaultColor : ColorSelector.colors.armourColor;
    }

    #region Event Subscribers
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Selected or unaffordable rows keep the color they already have instead of taking the
        // hover color.
        if ((!isSelected && b_EnoughCurrency))
        {
            Highlight();
        }
        ToolTipManager.manager.AssignItemToolTip(generatedItem, false, gameObject);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if ((!isSelected && b_EnoughCurrency))
        {
            UnHighlight();
        }
        ToolTipManager.manager.CloseToolTip();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (shop.isLocked)
        {
            // alert
            shop.AlertContainer();

            return;
        }

        if (!b_EnoughCurrency)
        {
            HUDManager.manager.DisplayTextPrompt("Not enough gold!", Color.red, 1.0f);
            return;
        }

        ToggleSelectedState();
    }

    #endregion

    public void Highlight()
    {
            panelImage.color = highlightedColor;
    }

    public void UnHighlight()
    {
        panelImage.color = defaultColor;
    }

    void ToggleSelectedState()
    {
        SetSelectedState(!isSelected);
    }
}
