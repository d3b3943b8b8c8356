/*
 * Ranged humanoid enemy behaviour kept as a ScriptableObject asset. The base AI calls
 * CreateSkillInstances to set up its skills, asks ChooseNextSkillInAILoop for one skill on each
 * loop pass, and then runs BonusActionAfterAILoop. Skill choice is a priority chain of room, range
 * and life-percent checks mixed with random rolls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "AI/HumanoidRangerAI")]
public class HumanoidRangerAI : AI {
    [SerializeField, Header("Skill Refs (Instanced at Run time)")]
    private Skill phase;

    [SerializeField]
    private Skill teleportStrike;

    [SerializeField]
    private Skill rest;

    [SerializeField]
    private Skill scatterShot;

    [SerializeField]
    private Skill trickshot;

    [SerializeField]
    private Skill marker;

    [SerializeField]
    private Skill arrowBarrage;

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



    /// <summary>
    /// Each field is overwritten with what InitializeAISkill returns, so all later code in this
    /// class uses the returned skill rather than the serialized reference; a field left out here
    /// would keep its serialized value.
    /// </summary>
    protected override void CreateSkillInstances() {
        phase = InitializeAISkill(phase);
        teleportStrike = InitializeAISkill(teleportStrike);
        rest = InitializeAISkill(rest);
        scatterShot = InitializeAISkill(scatterShot);
        trickshot = InitializeAISkill(trickshot);
        marker = InitializeAISkill(marker);
        arrowBarrage = InitializeAISkill(arrowBarrage);
        pocketSand = InitializeAISkill(pocketSand);
        invigorate = InitializeAISkill(invigorate);
        shove = InitializeAISkill(shove);
        dodgeBack = InitializeAISkill(dodgeBack);
        dodgeForward = InitializeAISkill(dodgeForward);
    }


    protected override AI.ChosenSkillData ChooseNextSkillInAILoop() {
        Skill chosenSkill = null;

        // The roll is evaluated first, so the room-behind check runs only when the 50 percent roll
        // passes. In the next branch the order is reversed, and the 90 percent roll is taken only
        // when the target is within range 1.
        if (RNG.PercentChanceRoll(50) && CheckIfMoreRoomBehindTarget()) {
            chosenSkill = teleportStrike;
        } else if (CheckIfTargetInRange(1) && RNG.PercentChanceRoll(90)) {
            chosenSkill = RandomSkill(pocketSand, shove);
        }
        else if (CurrentLifePercent_GreaterThan(60)) {

            if (RNG.PercentChanceRoll(80)) {
                chosenSkill = RandomSkill(scatterShot, trickshot, arrowBarrage);
            } else {
                chosenSkill = RandomSkill(rest, dodgeBack, dodgeForward, invigorate, marker);
            }
        } else if (TargetCurrentLifePercent_GreaterThan(80)) {
            chosenSkill = RandomSkill(rest, dodgeBack, dodgeForward, invigorate, marker);
        } else if (RNG.PercentChanceRoll(80)) {
            chosenSkill = RandomSkill(scatterShot, trickshot, arrowBarrage);
        } else {
            chosenSkill = RandomSkill(rest, dodgeBack, dodgeForward, invigorate, marker);
        }

        return new AI.ChosenSkillData(chosenSkill);
    }

    protected override IEnumerator BonusActionAfterAILoop() {
        // trickshot.range is read on every call, so trickshot must already be set by
        // CreateSkillInstances. The last argument is a fresh 50 percent roll each time.
        yield return TriggerBonusAction(trickshot, 5, phase, trickshot.range, RNG.PercentChanceRoll(50));
    }
}
