/*
 * Template summon behaviour. Each turn it targets the closest entity within detectionRange, or
 * within the grid size when detectionRange is -1. If a target is found it waits while AIPause is
 * set. In every case it then clears the SummonController's isWaitingForAI flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class _SUMMONAITEMPLATE_ : AI {
    int range;

    protected override void CreateSkillInstances() {

    }

    protected override IEnumerator StartAICoroutine() {
        targetController = FindClosestEntity(CellIndex, detectionRange == -1 ? GridSystem.manager.gridSize : detectionRange, -1, teamID, true);

        if (targetController) {
            while (AIPause) {
                yield return null;
            }
        }

        userController.GetComponent<SummonController>().isWaitingForAI = false;
    }
}
