/*
 * Waits for the skill to hit a target, then spawns one explosion as a child for each Ignite stack
 * on it, 0.1 s apart, removing one stack per explosion. EndSkill dissolves every child particle
 * material, re-enables the user's actions and triggers the damage controller's exit. A timeout, or
 * the target vanishing mid-loop, jumps straight to that ending. The debris particles are
 * unparented in Start so they are not moved with this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ImmolateInitializer : SkillSecondaryInitializerBase {
    public Skill immolateExplosionSkill;
    public GameObject debrisParticles; // debris particles are not children of parent. destroyed with parent.

    public StatusEffect igniteStatusEffect;

    private Skill immolateExplosionSkillInstance;

    private void Start() {
        debrisParticles.transform.SetParent(null);
    }

    public override void InitializeSkillSecondary() {
        // This skill gets its own explosion skill instance, with data computed for the user.
        immolateExplosionSkillInstance = SkillDatabase.GetSkillInstance(immolateExplosionSkill.skillID);
        immolateExplosionSkillInstance.CalculateSkillData(damageController.userController);
        damageController.isWaitingForSkill = true;
        StartCoroutine(StartImmolate());
    }

    public override void OnHitCallback(UserController targetController) {
        this.targetController = targetController;
    }

    private IEnumerator StartImmolate() {
        yield return WaitForHitController();

        if (isTimeOut) {
            EndSkill();
            damageController.TriggerObjectExitAndDestroy();
            yield break;
        }

        UserController.ActiveEffect igniteActiveEffect = targetController.CheckForStatusEffect(igniteStatusEffect.name);

        if (igniteActiveEffect != null) {

            // The stack count is read once. Three stacks give three explosions even though the
            // loop lowers the stack each time, from 3 down to 0.
            int numberOfIgniteStacks = igniteActiveEffect.currentStackCount;

            for (int i = 0; i < numberOfIgniteStacks; i++) {

                Instantiate(immolateExplosionSkillInstance.skillObject, this.transform)
                    .GetComponent<ImmolateExplosionController>()
                    .Initialize(immolateExplosionSkillInstance);

                // If the target is destroyed mid-loop, the skill ends without further explosions.
                if (targetController) {
                    targetController.ChangeExistingStatusEffectStack(-1, igniteStatusEffect.name);
                } else {
                    EndSkill();
                    yield break;
                }
                yield return new WaitForSeconds(0.1f);
            }
        }

        EndSkill();
    }

    private void EndSkill() {
        // dissolve all particle systems (1s and 2s VFX)
        foreach (ParticleSystemRenderer particleSystem in GetComponentsInChildren<ParticleSystemRenderer>()) {
            StartCoroutine(DissolveFire(particleSystem.material));
        }

        damageController.userController.WaitAndEnableActions(false);
        damageController.TriggerObjectExitAndDestroy(); // includes setting is waiting false
        damageController.isWaitingForSkill = false;
    }

    private IEnumerator DissolveFire(Material material) {
        

        // The fade runs 0 to 1 in 0.01 steps, about 100 frames, then sets exactly 1, since the
        // float steps can stop just short of it.
        for (float i = 0; i < 1f; i += 0.01f) {
            material.SetFloat("_DissolveMagnitude", i);
            yield return null;
        }
        material.SetFloat("_DissolveMagnitude", 1f);
    }
}
