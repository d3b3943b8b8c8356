/*
 * Summon AI that shoots the nearest entity outside its team, within the detect range of the summon
 * skill that created it, then releases the SummonController from waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "AI/DefenseCubeSummonAI")]
public class DefenseCubeSummonAI : AI
{
    [Header("Skill Refs (Instanced at Run time)")]
    [SerializeField] private Skill defenseCubeShoot;
    Summon summonSkill;

    public override void InitializeAI(UserController userController)
    {
        // Reads summonSkill before base initialization, so the owner must be a SummonController.
        summonSkill = (userController as SummonController).summonSkill;
        base.InitializeAI(userController);
    }

    protected override void CreateSkillInstances()
    {
        defenseCubeShoot = InitializeAISkill(defenseCubeShoot);
    }

    protected override IEnumerator StartAICoroutine()
    {
        // The origin cell is not scanned here, unlike the blood fountain's search.
        UserController enemyController = FindClosestEntity(CellIndex, summonSkill.detectRange, -1, userController.teamID);
        if(enemyController != null)
        {
            this.targetController = enemyController;
            userController.FaceOpponent();
            yield return TriggerSkill(defenseCubeShoot);
        }
        while (AIPause)
            yield return null;

        (userController as SummonController).isWaitingForAI = false;
    }
}
