/*
 * Tracks a resource value and max with no display. ChangeValue adds without clamping to zero or
 * maxValue, and Refill and both preview calls do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusBarController : ResourceControllerBase
{
    private float value;

    public override float maxValue { get; set; }
    public override float currentValue { get { return value; } }

    public override void SetValueMax(float max)
    {
        maxValue = max;
    }

    public override void ChangeValue(float amount)
    {
        value += amount;
    }

    public override void SetValue(float amount)
    {
        value = amount;
    }

    public override void PreviewCost(float costValue)
    {
    }

    public override void ResetPreview()
    {
    }

    public override void Refill()
    {
    }
}
