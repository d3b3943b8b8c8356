/*
 * Turret summon behaviour. After base setup it waits for a grid cell, targets the closest entity
 * within turretShoot's range, and hands itself and that range to the SummonTurretController. Each
 * turn it retargets, shoots only if it found a target, waits out AIPause, and then clears the
 * controller's isWaitingForAI flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "AI/TurretSummonAI")]
public class TurretSummonAI : AI {
    [Header("Skill Refs (Instanced at Run time)"), SerializeField]
    private Skill turretShoot;

    public override void InitializeAI(UserController userController) {
        base.InitializeAI(userController);
        userController.StartCoroutine(DelayedInitializeCoroutine());
    }

    IEnumerator DelayedInitializeCoroutine() {
        // Targeting is deferred until CellIndex differs from -1; WaitUntil re-checks this once per
        // frame.
        yield return new WaitUntil(() => CellIndex != -1);

        targetController = FindClosestEntity(CellIndex, turretShoot.range, -1, teamID, true);

        userController.GetComponent<SummonTurretController>().Initialize(this, turretShoot.range);
    }

    protected override void CreateSkillInstances() {
        turretShoot = InitializeAISkill(turretShoot);
    }

    protected override IEnumerator StartAICoroutine() {
        targetController = FindClosestEntity(CellIndex, turretShoot.range, -1, teamID, true);

        // With no target in range, the shot and the pause wait are skipped, but isWaitingForAI is
        // still cleared. The as-cast gives null if userController is not a SummonController, which
        // would throw at that assignment.
        if (targetController) {
            yield return TriggerSkill(turretShoot);

            while (AIPause) {
                yield return null;
            }
        }

        (userController as SummonController).isWaitingForAI = false;
    }
}
