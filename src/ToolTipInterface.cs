using UnityEngine;

/// <summary>
/// Marks a world object whose tooltip is placed at customTooltipPosition rather than at the object
/// itself.
/// </summary>
public class ToolTipInterface : MonoBehaviour
{
    public GameObject customTooltipPosition;
}
