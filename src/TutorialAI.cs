/*
 * Tutorial enemy with scripted turns. StartAICoroutine picks one routine from the target's health
 * and its own health, then ends the turn. Routines chain MoveInRange and TriggerSkill calls,
 * usually a walk to range 1 before each melee hit or to range 3 before rock throws, and 50 percent
 * rolls add or swap steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "AI/TutorialAI")]
public class TutorialAI : AI {
    [SerializeField, Header("Skill Refs (Instanced at Run time)")]
    private Skill kick;

    [SerializeField]
    private Skill punch;

    [SerializeField]
    private Skill discombobulate;

    [SerializeField]
    private Skill dodgeBack;

    [SerializeField]
    private Skill dodgeForward;

    [SerializeField]
    private Skill enrage;

    [SerializeField]
    private Skill rest;

    [SerializeField]
    private Skill rockThrow;

    [SerializeField]
    private Skill iceGale;

    protected override void CreateSkillInstances() {
        kick = InitializeAISkill(kick);
        punch = InitializeAISkill(punch);
        rest = InitializeAISkill(rest);
        rockThrow = InitializeAISkill(rockThrow);
        enrage = InitializeAISkill(enrage);
        discombobulate = InitializeAISkill(discombobulate);
        dodgeBack = InitializeAISkill(dodgeBack);
        dodgeForward = InitializeAISkill(dodgeForward);
        iceGale = InitializeAISkill(iceGale);
    }


    protected override IEnumerator StartAICoroutine() {
        // The target is reset to defaultTarget at the start of every turn.
        targetController = defaultTarget;

        // The target check comes first, so a target below 40 percent of its max overrides the AI's
        // own health branch. At 40 percent own life it is a coin flip between lowHealthRoutine and
        // TargetLowHealth; above 60 percent it always presses the attack.
        if(currentTargetHealth < currentTargetMaxHealth * .4f) {
            if (!CurrentLifePercent_GreaterThan(60)) {
                if(RNG.PercentChanceRoll(50)) {
                    yield return lowHealthRoutine();
                } else {
                    // Do combo
                    yield return TargetLowHealth();
                }
            } else {
                // Do combo
                yield return TargetLowHealth();
            }
        }
        else if (!CurrentLifePercent_GreaterThan(50)) {
            // The roll chance is 100 minus own life percent. At 20 percent life the roll is 80, so
            // the AI usually falls back to lowHealthRoutine.
            if (RNG.PercentChanceRoll(100 - GetCurrentStatPercent(ResourceType.Life))) {
                yield return lowHealthRoutine();
            } else {
                yield return TargetHealthy();
            }
        } else {
            yield return TargetHealthy();
        }

        yield return EndTurn();
    }

    public IEnumerator RandomCombo() {
        if (RNG.PercentChanceRoll(50)) {
            yield return TriggerSkill(enrage);
        }

        // Every hit is preceded by a walk to range 1, so distance is closed again before each of
        // the three attacks.
        yield return MoveInRange(1, defaultWalk, true);
        yield return TriggerSkill(punch);
        yield return MoveInRange(1, defaultWalk, true);
        yield return TriggerSkill(RandomSkill(punch, kick));
        yield return MoveInRange(1, defaultWalk, true);
        yield return TriggerSkill(RandomSkill(punch, discombobulate, dodgeBack, dodgeForward));
    }

    public IEnumerator lowHealthRoutine() {
        // Half the time the AI retreats: an optional extra rest, a walk to range 4, a rest and a
        // dodge. Otherwise one or two enrage triggers lead into a punch and a kick.
        if (RNG.PercentChanceRoll(50)) {
            if (RNG.PercentChanceRoll(50)) {
                yield return TriggerSkill(rest);
            }
            yield return MoveInRange(4, defaultWalk);
            yield return TriggerSkill(rest);
            yield return TriggerSkill(RandomSkill(dodgeBack, dodgeForward));
        } else {
            if (RNG.PercentChanceRoll(50)) {
                yield return TriggerSkill(enrage);
            }
            yield return TriggerSkill(enrage);
            yield return MoveInRange(1, defaultWalk, true);
            yield return TriggerSkill(punch);
            yield return MoveInRange(1, defaultWalk, true);
            yield return TriggerSkill(kick);
        }
    }

    public IEnumerator TargetLowHealth() {
        // The choice is either two rock throws, moving to range 3 before each, or a punch followed
        // by all of RandomCombo, which gives up to four melee hits in the turn.
        if (RNG.PercentChanceRoll(50)) {
            yield return MoveInRange(3, defaultWalk);
            yield return TriggerSkill(rockThrow);
            yield return MoveInRange(3, defaultWalk);
            yield return TriggerSkill(rockThrow);
        } else {
            // combo after opening with punch
            yield return MoveInRange(1, defaultWalk, true);
            yield return TriggerSkill(punch);
            yield return RandomCombo();
        }
    }

    public IEnumerator TargetHealthy() {
        // The discombobulate opener has a 33 percent chance. RandomCombo and the rock throws each
        // take half of the remaining 67 percent, about 33.5 percent each.
        if (RNG.PercentChanceRoll(33)) {
            // discombolbe
            yield return MoveInRange(1, defaultWalk, true);
            if (RNG.PercentChanceRoll(50)) {
                yield return TriggerSkill(discombobulate);
            }
            yield return MoveInRange(1, defaultWalk, true);
            yield return TriggerSkill(punch);
            yield return MoveInRange(1, defaultWalk, true);
            yield return TriggerSkill(kick);
        } else if (RNG.PercentChanceRoll(50)) {
            yield return RandomCombo();
        } else {
            // Both rocks are thrown after a single walk to range 3, unlike TargetLowHealth, which
            // moves before each throw.
            yield return MoveInRange(3, defaultWalk);
            yield return TriggerSkill(rockThrow);
            yield return TriggerSkill(rockThrow);
        }
    }
}
