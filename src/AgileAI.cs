/*
 * Agile fighter AI that instances its own skills, turns the focus strike chain into a cycling
 * multi-stage sequence, and picks each action at random from a pool. The pool is chosen by
 * comparing the target's life with 40% and its own life with 60%. After the action loop it has a
 * 20% chance of a bonus focus-strike stage, walking in first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "AI/AgileAI")]
public class AgileAI : AI
{
    [Header("Skill Refs (Instanced at Run time)")]
    [SerializeField] private Skill phase;
    [SerializeField] private Skill focusStrike_1;
    private AIMultiSkill focusStrike;
    [SerializeField] private Skill kick;
    [SerializeField] private Skill slash;
    [SerializeField] private Skill dimensionalImpale;
    [SerializeField] private Skill daggerTwirl;
    [SerializeField] private Skill dodgeBack;
    [SerializeField] private Skill dodgeForward;
    [SerializeField] private Skill rest;
    /// <summary>
    /// Each serialized reference is swapped for its runtime instance; focusStrike_1 is the first
    /// link of the chain that becomes the multi-skill.
    /// </summary>
    protected override void CreateSkillInstances()
    {
        phase = InitializeAISkill(phase);
        focusStrike = InitializeAIMultiSkill(focusStrike_1);
        kick = InitializeAISkill(kick);
        slash = InitializeAISkill(slash);
        dimensionalImpale = InitializeAISkill(dimensionalImpale);
        daggerTwirl = InitializeAISkill(daggerTwirl);
        dodgeBack = InitializeAISkill(dodgeBack);
        dodgeForward = InitializeAISkill(dodgeForward);
        rest = InitializeAISkill(rest);
    }
    /// <summary>
    /// GetNextStage is evaluated whenever its branch builds the argument list, so the focus-strike
    /// sequence advances even when another skill is drawn.
    /// </summary>
    protected override ChosenSkillData ChooseNextSkillInAILoop()
    {
        Skill next = null;
        if (TargetCurrentLifePercent_LessThan(40))
        {
            if (CurrentLifePercent_LessThan(60))
            {
                next = RandomSkill(rest, dodgeBack, dodgeForward);
            }
            else
            {
                next = RandomSkill(slash, phase, dimensionalImpale, dodgeBack, dodgeForward, daggerTwirl, focusStrike.GetNextStage());
            }
        }
        else
        {
            if (CurrentLifePercent_LessThan(60))
            {
                next = RandomSkill(rest, dodgeBack);
            }
            else
            {
                next = RandomSkill(slash, dimensionalImpale, kick, daggerTwirl, focusStrike.GetNextStage());
            }
        }

        return new ChosenSkillData(next);
    }

    protected override IEnumerator BonusActionAfterAILoop()
    {
        // bonus actions:
        yield return TriggerBonusAction(focusStrike, 20, defaultWalk);
    }
}
