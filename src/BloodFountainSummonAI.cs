/*
 * Summon AI that targets the nearest entity outside its own team, its own cell included, with
 * detectionRange -1 meaning the whole grid. It fires its siphon skill, waits for it to finish,
 * then releases the SummonController from waiting, without using the action loop or EndTurn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "AI/BloodFountainSummonAI")]
public class BloodFountainSummonAI : AI
{
    [Header("Skill Refs (Instanced at Run time)")]
    [SerializeField] private Skill bloodFountainSiphon;

    protected override void CreateSkillInstances()
    {
        bloodFountainSiphon = InitializeAISkill(bloodFountainSiphon);
    }

    protected override IEnumerator StartAICoroutine()
    {
        targetController = FindClosestEntity(CellIndex, detectionRange == -1 ? GridSystem.manager.gridSize : detectionRange, -1, teamID, true);

        if (targetController)
        {
            // Wait for skill to actually activate before moving to default logic
            yield return TriggerSkill(bloodFountainSiphon);
            while (AIPause)
                yield return null;
        }

        // Cleared even when no target was found.
        userController.GetComponent<SummonController>().isWaitingForAI = false;
    }
}
