using System;
using UnityEngine;
using static Skill;

/// <summary>
/// Base class for stats and status effects
/// Handles resource and status effect modifiers
/// </summary>
public class StatBase : ScriptableObject
{
    [Serializable]
    public class StatusEffectEntry
    {
        public StatusEffect statusEffect;
        public int stacksPerApplication;
        public int duration;
    }

    [Serializable]
    public class ResourceEntry
    {
        public ResourceType resourceType;
        public CostType costType;
        public StatusEffect statusEffectCost;
        public float value;
    }

    // These timings will be the standard time that all status effects will be have
    // for the specific status effects.
    public enum TurnTiming
    {
        Instant,    // will occur after effect, before cast
        EndOfTurn,
        TurnBegin,
        PerAction,
        Passive = Instant // stat effects are applied with the instant timing, when the status is gained
    }

    /// <summary>
    /// Builds player-facing text. For example, Numeric -5 gives "Lose 5 &lt;resource&gt;", and
    /// Percentage 20 gives "Gain 20% of &lt;resource&gt;".
    /// </summary>
    public string GetResourceModifierText(ResourceType resource, CostType costType, float value)
    {
        var cost = "";
        // Never assigned, so the sign is expressed only by the words Gain and Lose.
        var minus = "";

        var resourceString = resource.ToString();
        // float.ToString follows the current culture's decimal separator.
        var valueString = value.ToString();

        // Checked before the switch, so Refill and All also return an empty string when the value
        // is 0.
        if (value == 0)
        {
            return "";
        }

        switch (costType)
        {
            case CostType.Numeric:
                {
                    if (value > 0) cost = "Gain " + valueString + " " + resourceString;
                    else
                    {
                        valueString = Mathf.Abs(value).ToString();
                        cost = "Lose " + minus + valueString + " " + resourceString;
                    }
                    break;
                }
            case CostType.Percentage:
                {
                    if (value > 0) cost = "Gain " + valueString + "% of " + resourceString;
                    else
                    {
                        valueString = Mathf.Abs(value).ToString();
                        cost = "Lose " + minus + valueString + "% of " + resourceString;
                    }
                    break;
                }
            case CostType.Refill:
                {
                    cost += "Refill " + resourceString;
                    break;
                }
            case CostType.All:
                {
                    cost += "Drain all " + resourceString;
                    break;
                }
            // Unhandled cost types log an error and return an empty string.
            default:
                Debug.LogError(costType + " not handled for resource modifier text");
                break;
        }
        return cost;
    }
}
