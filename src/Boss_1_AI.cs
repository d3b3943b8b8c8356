/*
 * Boss AI that instances its skill references and, for each action, picks a random skill from one
 * of four pools. The pool depends on whether the target is under 40% life and whether the boss
 * itself is under 60%. After the loop it has a 10% chance of a bonus enrage with no movement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "AI/Boss_1_AI")]
public class Boss_1_AI : AI
{
    [Header("Skill Refs (Instanced at Run time)")]
    [SerializeField] private Skill kick;
    [SerializeField] private Skill punch;
    [SerializeField] private Skill slash;
    [SerializeField] private Skill grapple;
    [SerializeField] private Skill grapple2;
    [SerializeField] private Skill discombobulate;
    [SerializeField] private Skill dodgeBack;
    [SerializeField] private Skill dodgeForward;
    [SerializeField] private Skill enrage;
    [SerializeField] private Skill rest;
    [SerializeField] private Skill frenzySlash;

    protected override void CreateSkillInstances()
    {
        kick = InitializeAISkill(kick);
        slash = InitializeAISkill(slash);
        grapple = InitializeAISkill(grapple);
        grapple2 = InitializeAISkill(grapple2);
        punch = InitializeAISkill(punch);
        rest = InitializeAISkill(rest);
        frenzySlash = InitializeAISkill(frenzySlash);
        enrage = InitializeAISkill(enrage);
        discombobulate = InitializeAISkill(discombobulate);
        dodgeBack = InitializeAISkill(dodgeBack);
        dodgeForward = InitializeAISkill(dodgeForward);
    }

    /// <summary>
    /// E.g. a target at 30% and the boss at 80% draws from frenzySlash, grapple, enrage and both
    /// dodges.
    /// </summary>
    protected override ChosenSkillData ChooseNextSkillInAILoop()
    {
        Skill next = null;
        if(TargetCurrentLifePercent_LessThan(40))
        {
            if(CurrentLifePercent_LessThan(60))
            {
                next = RandomSkill(rest, dodgeBack, dodgeForward);
            }
            else
            {
                next = RandomSkill(frenzySlash, grapple, enrage, dodgeBack, dodgeForward);
            }
        }
        else
        {
            if (CurrentLifePercent_LessThan(60))
            {
                next = RandomSkill(rest,dodgeBack);
            }
            else
            {
                next = RandomSkill(frenzySlash, grapple2, enrage, kick, discombobulate);
            }
        }

        return new ChosenSkillData(next);
    }

    protected override IEnumerator BonusActionAfterAILoop()
    {
        yield return TriggerBonusAction(enrage, 10);
    }
}
