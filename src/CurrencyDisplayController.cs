/*
 * Writes a Currency's gold, silver and bronze amounts into three text displays and rebuilds the
 * layout, optionally hiding the higher denominations while they are zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyDisplayController : MonoBehaviour
{
    [SerializeField]
    private bool b_HideIfZero;

    [SerializeField]
    private TextDisplayController goldDisplay;
    [SerializeField]
    private TextDisplayController silverDisplay;
    [SerializeField]
    private TextDisplayController bronzeDisplay;

    /// <summary>
    /// Hides the inherited transform with the RectTransform fetched in Awake, which the layout
    /// rebuild needs.
    /// </summary>
    private new RectTransform transform;

    void Awake()
    {
        transform = GetComponent<RectTransform>();
    }

    public void UpdateCurrencyDisplay(Currency c)
    {
        StartCoroutine(UpdateCurrencyDisplayCoroutine(c));
    }

    public void SetTextColor(Color c)
    {
        goldDisplay.titleText.color = c;
        silverDisplay.titleText.color = c;
        bronzeDisplay.titleText.color = c;
    }

    private IEnumerator UpdateCurrencyDisplayCoroutine(Currency c)
    {

        // Gold shows only when gold is above 0, silver when gold or silver is, and bronze always;
        // e.g. 0 gold and 3 silver hide gold only. With the flag off, visibility is left as it
        // was.
        if (b_HideIfZero)
        {
            goldDisplay.gameObject.SetActive(c.gold > 0);
            goldDisplay.SetTitleTextActive(c.gold > 0);

            silverDisplay.gameObject.SetActive(c.gold > 0 || c.silver > 0);
            silverDisplay.SetTitleTextActive(c.gold > 0 || c.silver > 0);
        }
        goldDisplay.titleText.SetText(c.gold.ToString());
        silverDisplay.titleText.SetText(c.silver.ToString());
        bronzeDisplay.titleText.SetText(c.bronze.ToString());

        // Rebuilds at once so the texts' new widths take effect in the same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform);
        yield return new WaitForEndOfFrame();
    }
}
