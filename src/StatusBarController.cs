using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Status bars have no preview or refill behaviour.
/// </summary>
public class StatusBarController : ResourceControllerBase
{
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
