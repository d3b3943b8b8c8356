/*
 * Shows an adrenaline meter as a row of pip images under this object, with highlightIndex as the
 * number of lit pips and the list length as the maximum. SetMax and SetValueMax rebuild the pips
 * from the prefab, while ChangeValue, SetValue, Refill and Empty only re-sprite the existing ones
 * through ResetHighlights and SetHighlightState. UpdateAdrenaline turns damage dealt or taken into
 * pips through two counters and the user's gain stats. PreviewCost tints the pips a cost would
 * spend red, and ResetPreview turns them white again; while the pointer is over the meter, most
 * changes also reopen its tooltip.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class AdrenalineController : ResourceControllerBase, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Setting this rebuilds the pips through SetMax without refill, truncating the float to an
    /// int.
    /// </summary>
    public override float maxValue
    {
        get
        {
            return adrenalineList.Count;
        }
        set
        {
            SetMax((int)value);
        }
    }
    public override float currentValue
    {
        get
        {
            return highlightIndex;
        }
    }

    /// <summary>
    /// Pips in creation order, owned by SetMax and SetValueMax, which destroy the old children
    /// before refilling it.
    /// </summary>
    private List<GameObject> adrenalineList;
    public GameObject tooltipPosition;
    public GameObject adrenalineElementPrefab;
    public Sprite unavailableAdrenalineSprite;
    public Sprite availableAdrenalineSprite;

    [Header("Debug Only")]
    public int damageAdrenalineCount;
    /// <summary>
    /// Points of damage taken, gathered and reset the same way.
    /// </summary>
    public int damageTakenAdrenalineCount;
    /// <summary>
    /// Lit pip count; pips 0 to highlightIndex - 1 are the lit ones.
    /// </summary>
    public int highlightIndex;

    /// <summary>
    /// Set by the pointer handlers and checked before every tooltip refresh.
    /// </summary>
    private bool hovered = false;

    void Awake()
    {
        damageAdrenalineCount = 0;
        damageTakenAdrenalineCount = 0;
        adrenalineList = new List<GameObject>();
    }

    public override void ChangeValue(float value)
    {
        ResetHighlights();
        // (int)value truncates toward zero before the clamp; e.g. highlightIndex 3, value 4 and
        // max 5 give 5, and value -1.9 gives 3 - 1 = 2.
        int newIndex = (int)Mathf.Clamp(highlightIndex + (int)value, 0, maxValue);
        for (int i = 0; i < newIndex; i++)
        {
            SetHighlightState(adrenalineList[i], true, null);
        }

        highlightIndex = newIndex;
    }

    /// <summary>
    /// Unlike SetValue(float) this overload does not clamp, and an int argument binds to it rather
    /// than to the float one.
    /// </summary>
    public void SetValue(int value)
    {
        ResetHighlights();
        for (int i = 0; i < value; i++)
        {
            SetHighlightState(adrenalineList[i], true, null);
        }

        highlightIndex = value;

        if (hovered)
            RefreshToolTip();
    }

    /// <summary>
    /// Without refill the lit count keeps its value but is capped at the new size, e.g. 4 lit with
    /// a new max of 3 leaves 3.
    /// </summary>
    public override void SetMax(int value, bool refill = false)
    {
        // Refill stores value, so every pip lights; e.g. value 5 lights 5.
        if (refill)
            highlightIndex = value;
        else
            highlightIndex = Mathf.Clamp(highlightIndex, -1, value);

        // The old pips go before the list is refilled, so no old element stays in the list.
        foreach (Transform child in transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        adrenalineList.Clear();
        for (int i = 0; i < value; i++)
        {
            GameObject adrenalineGameobject = GameObject.Instantiate(adrenalineElementPrefab, transform);
            adrenalineList.Add(adrenalineGameobject);
            // The first highlightIndex pips are lit; the rest keep the prefab's sprite.
            if (i < highlightIndex)
                SetHighlightState(adrenalineGameobject, true);
        }

        if (hovered)
            RefreshToolTip();
    }

    /// <summary>
    /// Goes through SetValue(int), so the lit count becomes the current pip count.
    /// </summary>
    public override void Refill()
    {
        SetValue((int)maxValue);
        if (hovered)
            RefreshToolTip();
    }

    public override void Empty()
    {
        SetValue(0);
        if (hovered)
            RefreshToolTip();
    }

    /// <summary>
    /// Lit pips take colorOverride, or white, plus the available sprite; unlit pips only change
    /// sprite and keep their tint.
    /// </summary>
    public void SetHighlightState(GameObject adrenalineElement, bool state, Color? colorOverride = null)
    {
        Image image = adrenalineElement.GetComponent<Image>();
        if (state)
        {
            if (colorOverride != null)
                image.color = colorOverride.Value;
            else
                image.color = Color.white;
            image.sprite = availableAdrenalineSprite;
        }
        else
        {
            image.sprite = unavailableAdrenalineSprite;
        }
             
    }

    public void UpdateAdrenaline(CharacterStatController userStats, bool isDamageTaken, float value_)
    {
        // Damage is rounded to a whole number before it is added to a counter.
        int value = Mathf.RoundToInt(value_);
        float arenalineDamageTakenGain = userStats.GetCurrentStat("ArenalineDamageTakenGain").GetValueWithMultipliers();
        float arenalineDamageDealtGain = userStats.GetCurrentStat("ArenalineDamageDealtGain").GetValueWithMultipliers();

        if (isDamageTaken)
        {
            damageTakenAdrenalineCount += value;
            // The test is strictly greater: with a gain stat of 10, a counter of 8 plus 5 reaches
            // 13, earns one pip and drops to 0, so the 3 over the threshold is lost, and exactly
            // 10 earns nothing.
            if (damageTakenAdrenalineCount > arenalineDamageTakenGain)
            {
                damageTakenAdrenalineCount = 0;
                ChangeValue(1);
            }
        }
        else
        {
            damageAdrenalineCount += value;
            if (damageAdrenalineCount > arenalineDamageDealtGain)
            {
                damageAdrenalineCount = 0;
                ChangeValue(1);
            }
        }

        if (hovered)
            RefreshToolTip();
    }

    public void ResetHighlights()
    {
        // Darkens every pip without touching its color.
        for (int i = 0; i < adrenalineList.Count; i++)
        {
            SetHighlightState(adrenalineList[i], false);
        }
    }

    public override void SetValueMax(float max)
    {
        // Same rule as SetMax with refill: every pip counts as lit. Only pips after highlightIndex
        // are set dark, so the rest keep the prefab's sprite.
        highlightIndex = (int)max;
        foreach (Transform child in transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        adrenalineList.Clear();
        for (int i = 0; i < max; i++)
        {
            GameObject adrenalineGameobject = GameObject.Instantiate(adrenalineElementPrefab, transform);
            adrenalineList.Add(adrenalineGameobject);
            if (i > highlightIndex)
                SetHighlightState(adrenalineGameobject, false);
        }

        if (hovered)
            RefreshToolTip();
    }

    public override void SetValue(float amount)
    {
        // ChangeValue adds to the current count, so the difference lands on amount; e.g. 3 and
        // amount 1 gives -2, giving 1.
        ChangeValue(amount - currentValue);
    }

    /// <summary>
    /// Opens the tooltip at once; OnPointerExit closes it.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        hovered = true;
        RefreshToolTip();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        hovered = false;
        ToolTipManager.manager.CloseToolTip();
    }

    public void RefreshToolTip()
    {
        // Closing before assigning makes the tooltip rebuild from the current values.
        ToolTipManager.manager.CloseToolTip();
        ToolTipManager.manager.AssignAdrenalineToolTip(this);
    }

    public override void PreviewCost(float costValue)
    {
        ResetHighlights();
        // The cost is capped at what is lit; e.g. 5 lit and cost 2 give the test i > 2, so pips 3
        // and 4 turn red and 0 to 2 stay white.
        costValue = Mathf.Clamp(costValue, 0f, currentValue);
        for (int i = 0; i < currentValue; i++)
        {
            if (i > (currentValue - costValue - 1))
                SetHighlightState(adrenalineList[i], true, Color.red);
            else
                SetHighlightState(adrenalineList[i], true, null);
        }
    }

    public override void ResetPreview()
    {
        // Clears only the tint PreviewCost set; sprites are left as they are.
        for (int i = 0; i < maxValue; i++)
        {
            adrenalineList[i].GetComponent<Image>().color = Color.white;
        }
    }
}
