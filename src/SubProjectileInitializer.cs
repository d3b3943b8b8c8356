/*
 * Once initialized, launches a sub-projectile every launchRate seconds for as long as this object
 * exists. Each sub-projectile is tied to the parent's origin cell and instance ID and flies in a
 * random direction. Skill data is computed once for the user before the loop starts.
 */
using System.Collections;
using UnityEngine;

public class SubProjectileInitializer : SkillSecondaryInitializerBase
{
    public GameObject subProjectilePrefab;
    public Skill subProjectileSkill;
    public float launchRate = 0.5f;
    public float projectileSpeed = 2f;
    [HideInInspector]
    public GameObject exitObject;
    [HideInInspector]
    public Cell skillOriginCell;
    public System.Guid skillInstanceID;

    public override void InitializeSkillSecondary()
    {
        this.skillOriginCell = this.damageController.skillOriginCell;
        this.skillInstanceID = this.damageController.skillInstanceID;
        this.subProjectileSkill.CalculateSkillData(userController);
        StartCoroutine(StartLaunchingProjectiles());
    }

    IEnumerator StartLaunchingProjectiles()
    {
        while (true)
        {
            yield return new WaitForSeconds(this.launchRate);
            var projectileGameObject = Instantiate(this.subProjectilePrefab, transform.position, Quaternion.identity);

            var projectileController = projectileGameObject.GetComponent<ProjectileDamageController>();
            // These are set before Initialize is called on the new projectile.
            projectileController.subProjectileDuration = 3;
            projectileController.isSubProjectile = true;
            projectileController.Initialize(this.userController, this.subProjectileSkill, this.skillOriginCell, this.skillInstanceID);

            // A random point in the unit circle, normalized, gives a direction with a uniform
            // angle, used for both facing and velocity.
            var screenRandomDirection = Random.insideUnitCircle.normalized;
            projectileGameObject.transform.right = screenRandomDirection;
            projectileGameObject.GetComponent<Rigidbody2D>().velocity = screenRandomDirection * this.projectileSpeed;
        }
    }
}
