/*
 * Summon AI that walks one cell toward the nearest entity outside its team when one lies within
 * detectionRange (the whole grid at -1), then releases the SummonController from waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "AI/FireBombSummonAI")]
public class FireBombSummonAI : AI
{
    public override void InitializeAI(UserController userController)
    {
        base.InitializeAI(userController);
    }

    protected override void CreateSkillInstances()
    {
    }

    protected override IEnumerator StartAICoroutine()
    {
        UserController enemyController = FindClosestEntity(CellIndex, detectionRange == -1 ? GridSystem.manager.gridSize : detectionRange, -1, teamID);
        if (enemyController != null)
        {
            // Targeting itself with range ±1 and moveIntoEntities true makes MoveInRange step one
            // cell toward the enemy without occupancy checks: at 4, an enemy at 7 gives dir 1 and
            // cell 5, and an enemy at 1 gives -1 and cell 3.
            this.targetController = userController;
            int dir = (int)Mathf.Sign(enemyController.GetComponent<GridInterface>().cellIndex - CellIndex);
            yield return MoveInRange(dir, defaultWalk, false, 0, true);
        }
        while (AIPause)
            yield return null;

        userController.GetComponent<SummonController>().isWaitingForAI = false;
    }
}
