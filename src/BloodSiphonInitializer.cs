/*
 * Waits for the skill to hit a target, then launches blood projectiles from the target's centre
 * along the user's forward axis, each given a random tilt and speed. A separate instance of the
 * blood projectile skill is passed to every projectile, along with this initializer. On timeout
 * the skill ends at once and the damage controller exits. Otherwise, after launching, the
 * coroutine waits until UpdateProjectileDestroyCount has been called once per launched projectile.
 * Only then does it re-enable the user's actions and clear the waiting flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BloodSiphonInitializer : SkillSecondaryInitializerBase {
    
    public Skill bloodProjectileSkill;
    public GameObject bloodSiphonProjectilePrefab;

    public float projectileLaunchSpeedMultiplier = 2.0f;
    public float upperAngle = 20;
    public float lowerAngle = -20;

    private Skill bloodProjectileSkillInstance;
    private int projectileCount;
    private int projectileDestroyCount;

    public override void InitializeSkillSecondary() {
        
        // A skill instance is fetched and its data computed for this user, then shared by every
        // projectile in this burst.
        bloodProjectileSkillInstance = SkillDatabase.GetSkillInstance(bloodProjectileSkill.skillID);
        bloodProjectileSkillInstance.CalculateSkillData(damageController.userController);

        damageController.isWaitingForSkill = true;
        // The number of projectiles comes from the source skill's first custom data value.
        projectileCount = damageController.sourceSkill.customSkillData[0].value;

        StartCoroutine(StartProjectiles());

    }

    public override void OnHitCallback(UserController targetController) {
        // Records the hit target; StartProjectiles reads targetController once the wait returns.
        this.targetController = targetController;
    }

    public void UpdateProjectileDestroyCount() {
        // Each call counts one finished projectile; the final WaitUntil compares this against
        // projectileCount.
        projectileDestroyCount++;
    }

    // wait until hit controller or timeout,
    // if hit controller, launch projectiles from the target
    // if timeout, just end skill
    private IEnumerator StartProjectiles() {

        yield return WaitForHitController(); // same idea as base springboarding controller

        if (isTimeOut) {
            damageController.userController.WaitAndEnableActions(false);
            damageController.isWaitingForSkill = false;
            damageController.TriggerObjectExitAndDestroy();
            yield break;
        }

        Transform targetFollowTransform = targetController.characterCenterTransform.transform;
        Transform userTransform = damageController.userController.characterCenterTransform.transform;

        for (int i = 0; i < projectileCount; i++) {

            // If the target is destroyed mid-launch no more projectiles start, and the wait below
            // counts only those already launched.
            if (!targetController) {
                // Lowering the count to the number already launched keeps the final wait
                // reachable; for example, if the target is gone at i = 3, only three reports are
                // awaited.
                projectileCount = i;
                break;
            }

            GameObject projectile = Instantiate(bloodSiphonProjectilePrefab);
            projectile.transform.position = targetFollowTransform.position;
            projectile.GetComponent<TrailRenderer>().widthMultiplier = Random.Range(0.5f, 1.0f);

            Quaternion projectileRotation = Quaternion.identity;

            // The default angle range is -20 to 20 degrees, applied as a tilt of the user's
            // forward direction.
            float randomProjectileAngle = Random.Range(upperAngle, lowerAngle);
            Vector3 projectileDirection = Quaternion.Euler(0f, 0f, randomProjectileAngle) * new Vector3(userController.GetForwardSign(), 0f, 0f); ;
            // With the default multiplier of 2.0 the speed falls between 1.6 and 2.6; the same
            // value is handed to the projectile controller.
            float randomProjectileLaunchSpeed = Random.Range(0.8f, 1.3f) * projectileLaunchSpeedMultiplier;
            projectile.GetComponent<Rigidbody2D>().velocity = projectileDirection * randomProjectileLaunchSpeed;

            projectile.GetComponent<BloodSiphonProjectileController>().Initialize(damageController.userController, 
                                                                                  randomProjectileLaunchSpeed, 
                                                                                  bloodProjectileSkillInstance, 
                                                                                  this);

            // Launches are staggered by 0.1 s.
            yield return new WaitForSeconds(0.1f);
        }

        // wait for all projectiles to finish
        yield return new WaitUntil((() => { return projectileDestroyCount == projectileCount; }));

        // Reached only after every launched projectile has reported back.
        damageController.userController.WaitAndEnableActions(false);
        damageController.isWaitingForSkill = false;
    }

}
