/*
 * Extends a stacking status effect with tiers that add extra modifiers once the stack count passes
 * each tier's threshold. ApplyStatus works out an effective count from the user's existing entry
 * for this effect, applies every tier it exceeds, then runs the base stat and resource effects.
 * RemoveEffects does the same for tier stat modifiers before calling the base. GetStatusText lists
 * the passed tiers, or every tier in tooltip mode, ahead of the base text.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Status Effects/Threshold")]
public class ThresholdStatusEffect : StatusEffect
{
    /// <summary>
    /// One tier; stackThreshold is an exclusive lower bound, so a threshold of 3 takes effect from
    /// 4 stacks.
    /// </summary>
    [System.Serializable]
    public class ThesholdData
    {
        public int stackThreshold;
        public EffectData[] thresholdEffects;
        public ResourceEffectData[] thresholdResourceEffects;
    }

    [Header("Threshold Data")]
    public ThesholdData[] thresholdData;

    //apply
    public override void ApplyStatus(CharacterStatController userStatController, int stacks, TurnTiming effectTiming)
    {
        //apply passives
        //if apply status is triggered at the beginning or end of turn, these will be skipped since the turn timing does not match after a turn

        int _stacks = 0;

        // The count used for tier checks is the existing stack count, found by this asset's name,
        // plus one on a Passive call.
        if(effectTiming == TurnTiming.Passive)
        {
            _stacks ++;
        }

        UserController.ActiveEffect _existingEffect = userStatController.GetComponent<UserController>().CheckForStatusEffect(name);

        if(_existingEffect != null)
        {
            _stacks += _existingEffect.currentStackCount;
        }

        // With 3 existing stacks and a threshold of 3, a Passive call counts 4 and passes the
        // tier, while a TurnBegin call counts 3 and does not.
        for(int i = 0; i < thresholdData.Length; i++)
        {
            if (_stacks > thresholdData[i].stackThreshold)
            {
                for (int j = 0; j < thresholdData[i].thresholdEffects.Length; j++)
                {
                    if (effectTiming == TurnTiming.Passive)
                    {
                        EffectData effect = thresholdData[i].thresholdEffects[j];
                        // Tier stat modifiers scale by the stacks argument, not by the excess over
                        // the threshold.
                        userStatController.GetComponent<CharacterStatController>().ApplyPassive(effect.stat, effect.statModifierType, effect.baseValue * stacks);
                    }
                }

                for(int j = 0; j < thresholdData[i].thresholdResourceEffects.Length; j ++)
                {
                    ResourceEffectData effect = thresholdData[i].thresholdResourceEffects[j];
                    if(effectTiming == effect.effectTiming)
                    {
                        // Tier resource modifiers scale by the excess: 5 stacks over a threshold
                        // of 3 applies baseValue × 2.
                        userStatController.GetComponent<CharacterStatController>().ApplyResourceModifier(effect.resource, effect.statModifierType, effect.baseValue * (stacks - thresholdData[i].stackThreshold), this);
                    }

                }
            }
        }

        
        //do resource stuff
        base.ApplyStatus(userStatController, stacks, effectTiming);
    }

    /// <summary>
    /// Tiers are chosen from the stacks argument directly, and each passed tier's stat modifiers
    /// are removed at baseValue × (stacks − stackThreshold) before the base stat passives are
    /// removed.
    /// </summary>
    public override void RemoveEffects(GameObject user, int stacks = 1)
    {
        for(int i = 0; i < thresholdData.Length; i ++)
        {
            if (stacks > thresholdData[i].stackThreshold)
            {
                for (int j = 0; j < thresholdData[i].thresholdEffects.Length; j++)
                {
                    EffectData effect = thresholdData[i].thresholdEffects[j];
                    user.GetComponent<CharacterStatController>().RemovePassive(effect.stat, effect.statModifierType, effect.baseValue * (stacks - thresholdData[i].stackThreshold));
                }
            }            
        }

        //clear all stat effects
        base.RemoveEffects(user, stacks);
    }

    /// <summary>
    /// Tooltip mode lists every tier, with an [N+] prefix on each line, at one stack's value.
    /// Otherwise only the tiers that stacks passes appear, scaled by the excess: a base of 10 with
    /// 5 stacks over a threshold of 3 shows 20.
    /// </summary>
    public override string GetStatusText(int stacks, bool toolTipMode = false)
    {
        string _statusText = "";

        for (int i = 0; i < thresholdData.Length; i ++)
        {
            if (stacks > thresholdData[i].stackThreshold || toolTipMode == true)
            {
                if(i != 0)
                {
                    _statusText += "\n";
                }

                int _stacksToCheck = toolTipMode ? 1 : stacks - thresholdData[i].stackThreshold;
                for (int t = 0; t < thresholdData[i].thresholdEffects.Length; t++)
                {
                    if (toolTipMode)
                    {
                        _statusText += "[" + thresholdData[i].stackThreshold + "+]: ";
                    }

                    EffectData e = thresholdData[i].thresholdEffects[t];
                    _statusText +=  e.stat.GetStatModifierText(e.statModifierType, (e.baseValue * _stacksToCheck), false);
                    if (t != thresholdData[i].thresholdEffects.Length - 1)
                    {
                        _statusText += "\n";
                    }
                }

                if (thresholdData[i].thresholdEffects.Length != 0 && thresholdData[i].thresholdResourceEffects.Length != 0)
                {
                    _statusText += "\n";
                }

                for (int j = 0; j < thresholdData[i].thresholdResourceEffects.Length; j ++)
                {
                    if (toolTipMode)
                    {
                        _statusText += "[" + thresholdData[i].stackThreshold + "+]: ";
                    }

                    ResourceEffectData r = thresholdData[i].thresholdResourceEffects[j];
                    _statusText += GetResourceModifierText(r.resource, r.statModifierType, (r.baseValue * _stacksToCheck));
                    // Passive resource entries get no timing suffix.
                    if (r.effectTiming == TurnTiming.EndOfTurn)
                    {
                        _statusText += " at end of turn";
                    }
                    if (r.effectTiming == TurnTiming.TurnBegin)
                    {
                        _statusText += " at beginning of turn";
                    }
                    if (r.effectTiming == TurnTiming.PerAction)
                    {
                        _statusText += " each action";
                    }
                    if (j != thresholdData[i].thresholdResourceEffects.Length - 1)
                    {
                        _statusText += "\n";
                    }
                }
            }
        }

        // The base text is appended only when non-empty, so no trailing separator appears.
        if(base.GetStatusText(stacks, toolTipMode) != "")
        {
            _statusText += "\n" + base.GetStatusText(stacks, toolTipMode);
        }

        return _statusText;
    }

}
