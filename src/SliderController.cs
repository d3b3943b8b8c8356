using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Resource bar with an optional decay slider that trails losses and an optional preview slider for
/// skill costs.
/// </summary>
public class SliderController : ResourceControllerBase
{
    [Header("Refs")]
    public Slider slider;
    public Text sliderText;
    [Header("Secondary Sliders Ref")]
    public Slider decaySlider;
    private string valueStringPrefix = "";


    public Slider previewSlider;
    private float cachedValueFromPreview = 0;

    public override float maxValue
    {
        get
        {
            return slider.maxValue;
        }

        // The decay slider's max follows the main slider so both fill at the same scale.
        set
        {
            if(decaySlider)
            {
                decaySlider.maxValue = value;
            }

            slider.maxValue = value;           
        }
    }

    public override float currentValue
    {
        get
        {
            return slider.value;
        }
    }

    private void Awake()
    {
        if(decaySlider)
        {
            decaySlider.gameObject.SetActive(false);
        }

        if(previewSlider)
        {
            previewSlider.gameObject.SetActive(false);
        }

        if(sliderText)
        {
            sliderText.text = valueStringPrefix + slider.value + "/" + maxValue;
        }       
    }

    void Start()
    {
        //Some display types override the controller text from the slider inspector such as "armour" and "block", but all others are overridden by a standardized prefix. 
        if (resourceType != ResourceType.NULL && resourceType != ResourceType.Block)
        {
            valueStringPrefix = StatDatabase.GetStatRef(resourceType.ToString()).displayName + ": ";
        }   
    }

    /// <summary>
    /// Adds to the max and scales the value by the same ratio, e.g. 50/100 plus 20 gives 60/120; an
    /// old or new max of zero or less empties the bar.
    /// </summary>
    public void ModifyScaledValueMax(float value)
    {
        //Modify value, test condition, no negatives allowed
        float newMax = maxValue + value;
        if (newMax > 0.0f && maxValue > 0.0f)
        {
            // Uses the old max, so this must run before the slider max is changed.
            float valueRatio = newMax / maxValue;
            float newValue = slider.value * valueRatio;

            //round new value
            newValue = Mathf.Round(newValue);

            //set values, the max first so the new value is not clamped to the old max
            slider.maxValue = newMax;
            slider.value = newValue;
        }
        else
        {
            slider.value = 0;
        }
        
        slider.maxValue = newMax;

        if (sliderText)
        {
            sliderText.text = valueStringPrefix + slider.value + "/" + maxValue;
        }

        VisibilityCheck();
    }

    public override void SetValueScaledMax(float newMax)
    {
        //Set new maximum value for this sliders value, scale current value while maintaining the same relative amount of canHold/max ratio.
        float valueRatio;
        // Guards against dividing by a zero max; an empty max leaves the value at 0.
        if(maxValue > 0.0f)
        {
            valueRatio = newMax / maxValue;
            float newValue = slider.value * valueRatio;

            //round new value
            newValue = Mathf.Round(newValue);

            //set values, the max first so the new value is not clamped to the old max
            maxValue = newMax;
            slider.value = newValue;
        }
        else
        {
            slider.value = 0;
        }

        maxValue = newMax;

        if (sliderText)
        {
            sliderText.text = valueStringPrefix + slider.value + "/" + maxValue;
        }

        VisibilityCheck();
    }

    public override void SetValueMax(float max)
    {
        maxValue = max;
        slider.value = maxValue;
        if (sliderText)
        {
            sliderText.text = valueStringPrefix + slider.value + "/" + max;
        }

        VisibilityCheck();
    }

    public override void ChangeValue(float amount)
    {
        //Round to prevent floating point precision errors
        float newValue = Mathf.Clamp(slider.value + Mathf.Round(amount), 0, maxValue);

        //Call coroutine after setting new value for the slider itself.
        StopAllCoroutines();
        // Starts from the old value, so it must come before the slider is set.
        StartCoroutine(MoveDecaySlider(slider.value, newValue));

        slider.value = newValue;
        
        if (sliderText)
        {
            sliderText.text = valueStringPrefix + newValue + "/" + maxValue;
        }
        VisibilityCheck();
    }

    public void ChangePercentValue(float amount)
    {
        // Amount is a fraction of the current value, e.g. -0.25 on 80 gives 60, unrounded.
        float newValue = Mathf.Clamp(slider.value + slider.value * amount, 0, maxValue);

        //Call coroutine after setting new value for the slider itself.
        StopAllCoroutines();
        StartCoroutine(MoveDecaySlider(slider.value, newValue));

        slider.value = newValue;

        if (sliderText)
        {
            sliderText.text = valueStringPrefix + newValue + "/" + maxValue;
        }
        VisibilityCheck();
    }

    // Reduce resource to zero without changing max value.
    public override void Empty()
    {
        ChangeValue(-maxValue);

        VisibilityCheck();
    }

    //Set resource value to max value.
    public override void Refill()
    {
        slider.value = maxValue;
        if (sliderText)
        {
            sliderText.text = valueStringPrefix + maxValue + "/" + maxValue;
        }

        VisibilityCheck();
    }

    public override void SetMax(int value, bool refill = false)
    {
        Debug.Log("SetMax() not implemented in SliderController.");
    }

    //Visually move secondery (decay) slider up before seting and waiting to decay its value down to match the new value for the primary slider.
    IEnumerator MoveDecaySlider(float currentValue, float newValue)
    {
        // Only losses animate; gains and bars without a decay slider skip the trail.
        if (decaySlider == null || newValue > currentValue)
        {
            yield break;
        } 

        decaySlider.value = currentValue;
        decaySlider.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        
        // Falls by 0.4 per frame, e.g. 10 to 6 takes ten frames after a 0.1 second hold.
        for (float i = currentValue; i > newValue; i -= 0.4f)
        {
            decaySlider.value = i;
            yield return null;
        }

        decaySlider.gameObject.SetActive(false);
        yield break;
    }

    public override void SetValue(float amount)
    {
        //Round to prevent floating point precision errors
        amount = Mathf.Round(amount);
        float newValue = Mathf.Clamp(amount, 0, maxValue);
        slider.value= newValue;

        if (sliderText)
        {
            sliderText.text = valueStringPrefix + newValue + "/" + maxValue;
        }

        VisibilityCheck();
    }

    //Predict outcome of using a skill to player and give feedback.
    public override void PreviewCost(float costValue)
    {
        //Don't preview if preview is disabled, or 0 cost.
        if(previewSlider == null || costValue == 0)
        {
            // The cache is still written so a later reset restores the right value.
            cachedValueFromPreview = currentValue;
            return;
        }

        //Set preview slider to the current value;
        previewSlider.maxValue = maxValue;
        previewSlider.value = currentValue;

        cachedValueFromPreview = currentValue;

        //Make preview slider visible and set to proper value;
        previewSlider.gameObject.SetActive(true);
        // The preview slider keeps the full value while the main bar drops to show what would
        // remain.
        SetValue(currentValue - costValue);
    }

    public override void ResetPreview()
    {
        // Restores only while a preview is shown, so the cached value is not applied twice.
        if (previewSlider == null || previewSlider.IsActive() == false)
        {
            return;
        }

        //Hide preview slider and return main slider to its proper value
        previewSlider.gameObject.SetActive(false);
        SetValue(cachedValueFromPreview);
    }

    private void VisibilityCheck()
    {
        //Only allow action to proceed if preview slider is either active or unassigned.
        if (previewSlider != null && previewSlider.IsActive() == false)
        {
            return;
        }

        if (resourceType == ResourceType.Armour)
        {
            if (currentValue <= 0)
            {
                sliderText.gameObject.SetActive(false);
            }
            else
            {
                sliderText.gameObject.SetActive(true);
            }
        }
    }
}
