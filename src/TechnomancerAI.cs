/*
 * Summoner enemy that, on each AI loop pass, picks evenly between summoning defense cubes and
 * summoning a turret. The turret is returned with a decay of -1 and the cubes with 0.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "AI/TechnomancerAI")]
public class TechnomancerAI : AI {
    [Header("Skill Refs (Instanced at Run time)"), SerializeField]
    private Skill summonDefenseCubes;

    [SerializeField]
    private Skill summonTurret;

    protected override void CreateSkillInstances() {
        summonDefenseCubes = InitializeAISkill(summonDefenseCubes);
        summonTurret = InitializeAISkill(summonTurret);
    }

    protected override AI.ChosenSkillData ChooseNextSkillInAILoop() {
        // Both branches assign chosenSkill, so it needs no initial value.
        int decay = 0;
        Skill chosenSkill;

        if (RNG.PercentChanceRoll(50)) {
            chosenSkill = summonDefenseCubes;
        } else {
            chosenSkill = summonTurret;
            decay = -1;
        }

        return new AI.ChosenSkillData(chosenSkill, decay);

    }
}
