/*
 * Base for a resource gauge that the HUD asks to preview skill costs and reset the preview; the
 * virtual members do nothing unless a subclass overrides them.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class ResourceControllerBase : MonoBehaviour
{
    public ResourceType resourceType;
    [Header("Debug")]
    public UserController user;

    public abstract float maxValue { get; set; }
    public abstract float currentValue { get; }

    public abstract void SetValueMax(float max);
    public abstract void ChangeValue(float amount);
    public abstract void SetValue(float amount);
    public abstract void PreviewCost(float costValue);
    public abstract void ResetPreview();
    public abstract void Refill();

    public virtual void SetMax(int value, bool refill = false) { }
    public virtual void SetValueScaledMax(float newMax) { }
    public virtual void Empty() { }
}
