/*
 * Stretches the flame wave's box collider to the skill's range and turns the object and both
 * particle renderers to the user's facing. It then waits for a hit. If the hit target has Ignite,
 * that effect's stack is changed by passing its current stack count as the amount. On timeout
 * nothing further happens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FanTheFlamesInitializer : SkillSecondaryInitializerBase {

    public ParticleSystemRenderer flameWave; // used for pivot and flip
    public ParticleSystemRenderer distortion;

    public override void InitializeSkillSecondary() {

        // Each point of range adds 4 units forward. Range 1 gives offset 0 and width 4 (x -2 to
        // 2), while range 3 gives offset 4 and width 12 (x -2 to 10).
        GetComponent<BoxCollider2D>().offset = new Vector2((damageController.sourceSkill.range - 1) * 2, 4f);
        GetComponent<BoxCollider2D>().size = new Vector2(damageController.sourceSkill.range * 4, 1f);

        // flip flame wave path and particle flip/pivot

        int xSign = (damageController.userController.charDirection == UserController.Direction.RIGHT) ? 0 : 1; // 0 or 1 for rotation (0 for right)
        // xSign is 0 for RIGHT and 1 otherwise, and serves both as a 180° y turn and as the
        // renderer flip flag.
        transform.rotation = Quaternion.Euler(0, xSign * 180, 0);

        Vector3 xSignVector = new Vector3(xSign, 0, 0);
        // The pivot x is -0.4 when facing right and 0.4 otherwise.
        Vector3 particlePivotOffset = new Vector3((damageController.userController.charDirection == UserController.Direction.RIGHT) ? -0.4f : 0.4f, 0.5f);

        flameWave.flip = xSignVector;
        distortion.flip = xSignVector;

        flameWave.pivot = particlePivotOffset;
        distortion.pivot = particlePivotOffset;

        StartCoroutine(StartSkill());
    }

    public override void OnHitCallback(UserController targetController) {
        this.targetController = targetController;
    }

    private IEnumerator StartSkill() {
        yield return WaitForHitController();

        if (isTimeOut) {
            yield break;
        }

        UserController.ActiveEffect igniteEffect = targetController.CheckForStatusEffect("Ignite");
        if (igniteEffect != null) {
            targetController.ChangeExistingStatusEffectStack(igniteEffect.currentStackCount, "Ignite");
        }
    }
}
