/*
 * Caster enemy that picks one skill on each AI loop pass and returns it with a decay value, then
 * may add invigorate as a bonus action. The choice is a priority chain: a punch when the target is
 * adjacent, then a life-dependent mix of summons, spells, phase and utility skills.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "AI/RangeSpellAI")]
public class RangeSpellAI : AI {
    [SerializeField, Header("Skill Refs (Instanced at Run time)")]
    private Skill phase;

    [SerializeField]
    private Skill punch;

    [SerializeField]
    private Skill shove;

    [SerializeField]
    private Skill lightningStrike;

    [SerializeField]
    private Skill summonIcewall;

    [SerializeField]
    private Skill summonFirebomb;

    [SerializeField]
    private Skill invigorate;

    [SerializeField]
    private Skill dodgeBack;

    [SerializeField]
    private Skill dodgeForward;

    [SerializeField]
    private Skill fireball;

    [SerializeField]
    private Skill iceball;

    [SerializeField]
    private Skill bloodSiphon;



    protected override void CreateSkillInstances() {
        phase = InitializeAISkill(phase);
        punch = InitializeAISkill(punch);
        shove = InitializeAISkill(shove);
        lightningStrike = InitializeAISkill(lightningStrike);
        summonIcewall = InitializeAISkill(summonIcewall);
        summonFirebomb = InitializeAISkill(summonFirebomb);
        invigorate = InitializeAISkill(invigorate);
        dodgeBack = InitializeAISkill(dodgeBack);
        dodgeForward = InitializeAISkill(dodgeForward);
        fireball = InitializeAISkill(fireball);
        iceball = InitializeAISkill(iceball);
        bloodSiphon = InitializeAISkill(bloodSiphon);
    }

    protected override AI.ChosenSkillData ChooseNextSkillInAILoop() {
        Skill chosenSkill = null;

        // The 50 percent roll is taken only when the target is within range 1. Otherwise the chain
        // falls through to the life checks.
        if (CheckIfTargetInRange(1) && RNG.PercentChanceRoll(50)) {
            chosenSkill = punch;
        } else if (CurrentLifePercent_GreaterThan(60)) {

            // Phase can be chosen in two ways here: directly when there is more room behind the
            // target, or as one of five options in the 80 percent pool.
            if (RNG.PercentChanceRoll(50) && CheckIfMoreRoomBehindTarget()) {
                chosenSkill = phase;
            } else if (RNG.PercentChanceRoll(80)) {
                chosenSkill = RandomSkill(summonIcewall, summonFirebomb, fireball, iceball, phase);
            } else {
                chosenSkill = RandomSkill(dodgeBack, dodgeForward, invigorate, bloodSiphon);
            }
        } else if (TargetCurrentLifePercent_GreaterThan(80)) {
            chosenSkill = RandomSkill(dodgeBack, dodgeForward, invigorate, bloodSiphon);
        } else if (RNG.PercentChanceRoll(80)) {
            chosenSkill = RandomSkill(lightningStrike, fireball, iceball);
        } else {
            chosenSkill = RandomSkill(dodgeBack, dodgeForward, invigorate, bloodSiphon);
        }

        // Every skill except summonIcewall is returned with decay 0, and the icewall gets -1.
        // TechnomancerAI passes the same value for its turret.
        int decay = 0;
        if(chosenSkill == summonIcewall) {
            decay = -1;
        }

        return new AI.ChosenSkillData(chosenSkill, decay);
    }

    protected override IEnumerator BonusActionAfterAILoop() {
        // Invigorate is passed with 10 here, while the other bonus actions in these classes pass
        // 5.
        yield return TriggerBonusAction(invigorate, 10);
    }
}
