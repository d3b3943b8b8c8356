/*
 * Fires a skill object on an arc from the user's launch point. Once it climbs past a set world
 * height, it hangs over the target cell's x and rains arrow projectiles downward with random
 * spread and speed. InitializeSkillSecondary sets the launch velocity and marks the damage
 * controller as waiting. Update keeps the object facing along its velocity and starts
 * StartArrowBarrage once, guarded by isTriggered. The coroutine spawns one arrow per shootDelay,
 * waits a further second, re-enables the user's actions and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArrowBarrageInitializer : SkillSecondaryInitializerBase {
    
    [Header("Initial Projectile")]
        public float triggerWorldHeight;
        public float initialProjectileSpeed;
        public float initialProjectileAngle;

    [Header("Arrow Projectiles")]
        public GameObject arrowPrefab;
        [Space(10)]
        public float angleSpread;

        [Space(10)]
        public float lowerSpeed;
        public float upperSpeed;

        public float shootDelay = 0.1f;

    /// <summary>
    /// Set once the trigger height is crossed, so Update neither re-aims the frozen object nor
    /// starts a second barrage.
    /// </summary>
    private bool isTriggered;
    
    private Skill skill;
    private Rigidbody2D rigidbody;

    public override void InitializeSkillSecondary() {

        rigidbody = GetComponent<Rigidbody2D>();

        damageController.isWaitingForSkill = true;
        skill = damageController.sourceSkill;

        // calculate "arcing" initial shot
        transform.position = damageController.userController.projectileLaunchPosition.position;

        // Rotates the object's right axis by initialProjectileAngle degrees; for example, 45 gives
        // a shot up and to the right before any flip.
        Vector3 directionToFire = Quaternion.Euler(0f, 0f, initialProjectileAngle) * transform.right;

        rigidbody.velocity = directionToFire.normalized * initialProjectileSpeed;
        // For a RIGHT-facing user only the x part is negated, so a velocity of (7, 7) becomes (-7,
        // 7) and the shot still climbs.
        if(userController.charDirection == UserController.Direction.RIGHT) {
            rigidbody.velocity *= new Vector2(-1.0f, 1.0f);
        }
        transform.right = rigidbody.velocity.normalized;

        GetComponent<ParticleSystem>().Play();

    }

    private IEnumerator StartArrowBarrage() {  
        
        // undo physics
        rigidbody.simulated = false;

        // start the arrowbarrage, move up and over target
        if (damageController.userController.isPlayer) {
            // spawn over enemy
            transform.position = new Vector3(damageController.userController.targetCell.transform.position.x, transform.position.y, transform.position.z);
        } else {
            // spawn over player
            transform.position = new Vector3(damageController.userController.targetCell.transform.position.x, transform.position.y, transform.position.z);
        }

        // This changes the field itself, widening the spread by skill.radius times its own value;
        // for example, 10 with radius 2 becomes 30, so arrows fall within ±30 degrees of straight
        // down.
        angleSpread += skill.radius * angleSpread;

        // The number of arrows comes from the first custom data value of the source skill.
        for (int i = 0; i < skill.customSkillData[0].value; i++) {
            GameObject arrow = Instantiate(arrowPrefab, transform.position, Quaternion.identity);
            arrow.GetComponent<ArrowBarrageProjectileController>().Initialize(damageController);
            
            // Arrows spawn with identity rotation, so -up is straight down before the random tilt
            // is applied.
            Vector3 directionToFire = Quaternion.Euler(0f, 0f, Random.Range(-angleSpread, angleSpread)) * -arrow.transform.up;
            arrow.GetComponent<Rigidbody2D>().velocity = directionToFire.normalized * Random.Range(lowerSpeed, upperSpeed);

            yield return new WaitForSeconds(shootDelay);
        }

        // Gives the last arrows a second in flight before the user's actions are re-enabled and
        // this object is removed.
        yield return new WaitForSeconds(1.0f);

        // then destroy this controller
        damageController.userController.WaitAndEnableActions(false);
        Destroy(gameObject);
    }

    private void Update() {
        if (isTriggered || !transform) {
            return;
        }
        transform.right = rigidbody.velocity.normalized;

        // The barrage starts the first frame the object's world y is above triggerWorldHeight.
        if (transform.position.y > triggerWorldHeight) {
            isTriggered = true;
            StartCoroutine(StartArrowBarrage());
        }
    }
}
