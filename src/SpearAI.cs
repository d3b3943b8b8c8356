/*
 * Spear-wielding melee enemy that picks one skill on each AI loop pass and then may take a random
 * bonus action. The order of checks is teleportStrike when there is room behind the target, a
 * close-range pick when the target is adjacent, then skill pools chosen by its own life and the
 * target's life.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "AI/SpearAI")]
public class SpearAI : AI {
    [SerializeField, Header("Skill Refs (Instanced at Run time)")]
    private Skill phase;

    [SerializeField]
    private Skill teleportStrike;

    [SerializeField]
    private Skill rest;

    [SerializeField]
    private Skill spearStab;

    [SerializeField]
    private Skill kick;

    [SerializeField]
    private Skill groundSpike;

    [SerializeField]
    private Skill grapple;

    [SerializeField]
    private Skill pocketSand;

    [SerializeField]
    private Skill invigorate;

    [SerializeField]
    private Skill shove;

    [SerializeField]
    private Skill dodgeBack;

    [SerializeField]
    private Skill dodgeForward;



    protected override void CreateSkillInstances() {
        phase = InitializeAISkill(phase);
        teleportStrike = InitializeAISkill(teleportStrike);
        rest = InitializeAISkill(rest);
        spearStab = InitializeAISkill(spearStab);
        kick = InitializeAISkill(kick);
        groundSpike = InitializeAISkill(groundSpike);
        grapple = InitializeAISkill(grapple);
        pocketSand = InitializeAISkill(pocketSand);
        invigorate = InitializeAISkill(invigorate);
        shove = InitializeAISkill(shove);
        dodgeBack = InitializeAISkill(dodgeBack);
        dodgeForward = InitializeAISkill(dodgeForward);
    }


    protected override AI.ChosenSkillData ChooseNextSkillInAILoop() {
        Skill chosenSkill = null;

        // The 65 percent roll is made first, and the room check runs only when it passes. Whenever
        // room exists, teleportStrike wins about 65 percent of passes, before any range or life
        // check.
        if (RNG.PercentChanceRoll(65) && CheckIfMoreRoomBehindTarget()) {
            chosenSkill = teleportStrike;
        } else if (CheckIfTargetInRange(1) && RNG.PercentChanceRoll(50)) {
            chosenSkill = RandomSkill(pocketSand, spearStab);
        } else if (CurrentLifePercent_GreaterThan(60)) {
            if (RNG.PercentChanceRoll(80)) {
                chosenSkill = RandomSkill(spearStab, kick, grapple, groundSpike);
            }
            else {
                chosenSkill = RandomSkill(rest, dodgeBack, dodgeForward, invigorate);
            }
        } else if (TargetCurrentLifePercent_GreaterThan(80)) {
            chosenSkill = RandomSkill(spearStab, rest, dodgeBack, dodgeForward, invigorate, groundSpike);
        } else if (RNG.PercentChanceRoll(80)) {
            chosenSkill = RandomSkill(spearStab, kick, grapple);
        } else {
            chosenSkill = RandomSkill(rest, dodgeBack, dodgeForward, invigorate);
        }

        return new AI.ChosenSkillData(chosenSkill);
    }

    protected override IEnumerator BonusActionAfterAILoop() {
        // RandomSkill is evaluated each time this runs, so the bonus skill is redrawn from
        // dodgeBack, dodgeForward and invigorate every time.
        yield return TriggerBonusAction(RandomSkill(dodgeBack, dodgeForward, invigorate), 5);
    }
}
