/*
 * Defines a status effect asset whose stat and resource modifiers scale linearly with the stack
 * count. ApplyStatus pushes stat passives into a CharacterStatController only on the Passive
 * timing, and resource modifiers only when their own timing matches the call. RemoveEffects takes
 * back the stat passives for a given stack count, and GetStatusText renders the same lists as
 * display lines. Subclasses override all three to add their own effects around these.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Status Effects/Default")]
public class StatusEffect : StatBase
{
    [Header("Optional Combat Text When Activated")]
    public string statusCombatText = "";



    public bool isDebuff = false;

    public List<Stat> tags;
    public Sprite UIIcon;
    [Space(10)]
    public bool canStack = true;
    public int maxStacks;
    [TextArea(0, 50)]
    public string description = "";
    public bool stackOnEachAction;

    [Space(10)]
    [Tooltip("Stacks to decrement when status effect is applied")]
    public int decrementOnApply;
    [Tooltip("Decrement this many stacks on status effect owner when skill user is hit")]
    public int decrementOnUserHit; 
    [Tooltip("Decrement this many stacks on status effect owner when skill target is hit")]
    public int decrementOnTargetHit;
    public int decrementOnTurnEnd;


    /// <summary>
    /// One stat modifier; baseValue is per stack and is multiplied by the stack count wherever it
    /// is applied, removed or shown.
    /// </summary>
    [System.Serializable]
    public struct EffectData
    {
        public Stat stat;
        public StatModifierType statModifierType;
        public float baseValue;
    }

    [Header("Stat Effects")]
    public List<EffectData> statEffects;

    /// <summary>
    /// A resource modifier that takes hold only on calls whose timing equals effectTiming.
    /// </summary>
    [System.Serializable]
    public struct ResourceEffectData
    {
        public ResourceType resource;
        public Skill.CostType statModifierType;
        public float baseValue;
        public TurnTiming effectTiming;
    }

    public List<ResourceEffectData> resourceEffects;

    [System.Serializable]
    public struct EffectMaterialData
    {
        public CharacterEffect characterEffect;
        public float maxValueStackCount;
    }

    [Header("Character Material Effect (Stack Effect)")]
    public EffectMaterialData effectMaterialData;
    [Header("Character Material Effect (When Status Gained)")]
    public CharacterEffect statusGainedCharacterEffect;

    //apply
    public virtual void ApplyStatus(CharacterStatController userStatController, int stacks, TurnTiming effectTiming)
    {
        //apply passives
        //if apply status is triggered at the beginning or end of turn, these will be skipped since the turn timing does not match after a turn

        if(effectTiming == TurnTiming.Passive)
        {
            // baseValue scales with stacks: a base of 2 at 3 stacks applies 6.
            foreach (EffectData effect in statEffects)
            {
                userStatController.ApplyPassive(effect.stat, effect.statModifierType, effect.baseValue * stacks);
            }
        }

        //do resource stuff
        foreach (ResourceEffectData resource in resourceEffects)
        {
            // Each resource entry fires only on its own timing, so calling once per timing applies
            // each entry once.
            if (resource.effectTiming == effectTiming)
            {
                userStatController.ApplyResourceModifier(resource.resource, resource.statModifierType, resource.baseValue * stacks, this);
            }
        }
    }

    /// <summary>
    /// Removes only stat passives and does not reverse resource modifiers. Callers must pass the
    /// stack count used when applying, so the amounts cancel.
    /// </summary>
    public virtual void RemoveEffects(GameObject user, int stacks = 1)
    {
        //clear all stat effects
        foreach (EffectData effect in statEffects)
        {
            user.GetComponent<CharacterStatController>().RemovePassive(effect.stat, effect.statModifierType, effect.baseValue * stacks);
        }

    }

    public virtual string GetStatusText(int stacks, bool toolTipMode = false)
    {
        string _statusText = "";
        for(int i = 0; i < statEffects.Count; i++)
        {
            EffectData e = statEffects[i];
            // Values are rounded for display: a base of 0.4 at 4 stacks gives 1.6, which shows as
            // 2.
            float _value = Mathf.Round(e.baseValue * stacks);
            _statusText += e.stat.GetStatModifierText(e.statModifierType, _value, toolTipMode);

            if(i != statEffects.Count - 1)
            {
                _statusText += "\n";
            }
        }
        
        // A separator is added only when both lists have entries, so neither block gets a stray
        // newline.
        if(resourceEffects.Count > 0 && statEffects.Count > 0)
        {
            _statusText += "\n";
        }
        
        for(int i = 0; i < resourceEffects.Count; i++)
        {
            ResourceEffectData r = resourceEffects[i];
            // Zero-valued resource entries are left out of the text.
            if (r.baseValue != 0)
            {
                float _rValue = Mathf.Round(r.baseValue * stacks);
                string _rText;

                _rText = GetResourceModifierText(r.resource, r.statModifierType, _rValue);
                if (r.effectTiming == TurnTiming.EndOfTurn)
                {
                    _statusText += _rText + " at end of turn";
                }
                if (r.effectTiming == TurnTiming.TurnBegin)
                {
                    _statusText += _rText + " at beginning of next turn";
                }
                if (r.effectTiming == TurnTiming.PerAction)
                {
                    _statusText += _rText + " each action";
                }
                // Passive resource effects get no timing suffix.
                if(r.effectTiming == TurnTiming.Passive)
                {
                    _statusText += _rText;
                }

                if (i != resourceEffects.Count - 1)
                {
                    _statusText += "\n";
                }

            }
        }

        return _statusText;
    }

}
