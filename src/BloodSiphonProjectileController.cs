/*
 * Steers a projectile back toward the skill user's character center, bending its heading from the
 * launch direction toward the user over time. When it touches the user's own hitbox, it applies
 * the skill once and marks itself for destruction. If the user is a summon, the skill goes to the
 * summoner instead. The initializer is then told that one more projectile has finished. Update
 * does nothing until Initialize has run.
 */
using UnityEngine;

/// <summary>
/// Homes back to the skill user and applies the skill on collision with the user (or its summoner).
/// Destroys on collision with the user.
/// </summary>
public class BloodSiphonProjectileController : MonoBehaviour
{
    private Skill skill;
    private Transform targetFollowTransform;
    private UserController skillUserController;
    private BloodSiphonInitializer bloodSiphonInitializer;
    private float speedMultiplier;
    private Transform transform;
    private Rigidbody2D rigidbody;
    private float timeFraction;
    private bool isInitialized;
    private bool hasHit;

    /// <summary>
    /// Init targetFollowTransform with target's characterTransform to follow it, and init speedMultiplier for homing speed.
    /// </summary>
    public void Initialize(UserController _skillUserController, float _speedMultiplier, Skill _skill, BloodSiphonInitializer _bloodSiphonInitializer)
    {
        this.skillUserController = _skillUserController;
        this.targetFollowTransform = this.skillUserController.characterCenterTransform.transform;
        this.speedMultiplier = _speedMultiplier;
        this.skill = _skill;
        this.bloodSiphonInitializer = _bloodSiphonInitializer;
        this.transform = this.GetComponent<Transform>();
        this.rigidbody = this.GetComponent<Rigidbody2D>();

        // Faces the projectile along the velocity the rigidbody already has, and Update uses that
        // facing as the starting direction for its blend.
        this.transform.right = rigidbody.velocity;

        this.isInitialized = true;
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        // Stops a second contact during the half second before destruction from applying the skill
        // again.
        if (hasHit) return;

        var userHitbox = other.GetComponent<UserHitbox>();
        if (userHitbox && userHitbox.userController == this.skillUserController)
        {
            UserController targetController = userHitbox.userController;

            if (userHitbox.userController is SummonController summonController)
            {
                targetController = summonController.summonerUserController;
            }

            this.skill.ShotgunCheckAndApplySkill(null, targetController, targetController, false, true);
            this.hasHit = true;
            Destroy(this.gameObject, 0.5f);
            this.bloodSiphonInitializer.UpdateProjectileDestroyCount();
        }
    }

    void Update()
    {
        if (this.isInitialized)
        {
            var directionTowardsTarget = Vector3.Normalize(targetFollowTransform.position - this.transform.position);
            // The launch facing is never updated here. timeFraction grows by frame time, so the
            // blend is all launch direction at the start and all target direction after one
            // second, after which Lerp clamps. Speed dips while the two directions differ, because
            // a blend of two unit vectors is shorter than 1.
            this.rigidbody.velocity = Vector3.Lerp(this.transform.right, directionTowardsTarget, this.timeFraction) * this.speedMultiplier;

            this.timeFraction += Time.deltaTime;
        }
    }
}
