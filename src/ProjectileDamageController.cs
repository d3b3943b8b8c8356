using UnityEngine;

public class ProjectileDamageController : DamageController {
    private bool outOfRange;
    private bool lockVelocityRotation; // no need to change rotation if object hit and stuck to sometime
    private Projectile sourceProjectileSkill;

    new private Collider2D collider;
    new private Rigidbody2D rigidbody;

    private Cell currentCell;

    private void Awake() {
        collider = GetComponent<Collider2D>();
        rigidbody = GetComponent<Rigidbody2D>();
    }

    [HideInInspector] public bool isSubProjectile;
    [HideInInspector] public float subProjectileDuration;
    private float subProjectileTimer;

    /// <summary>
    /// subProjectileDuration must be set before Initialize, because the timer is copied from it
    /// here.
    /// </summary>
    public override void Initialize(UserController _userController, Skill _sourceSkill, Cell _skillOriginCell, System.Guid _skillInstanceID) {

        subProjectileTimer = subProjectileDuration;
        sourceProjectileSkill = _sourceSkill as Projectile;
        exitObject = sourceProjectileSkill.destroyedObject;

        base.Initialize(_userController, _sourceSkill, _skillOriginCell, _skillInstanceID);
    }

    // must be overriden because default implementation has a check for the userController that cancels the outcome of this
    public override void SkillObjectCollision(GameObject other) {
       
        // The last cell touched is remembered so a ground hit knows where to place a floor effect;
        // a ground hit before any cell places none.
        Cell otherCell = other.GetComponent<Cell>();
        if (otherCell) {
            // if hit cell, set current cell to it
            currentCell = otherCell;
        }
        

        // if projectile hits ground instead of an enemy
        if (other.CompareTag("Ground")) {
            objectHit = true;
            lockVelocityRotation = true;
            rigidbody.velocity = Vector2.zero;

            if (sourceProjectileSkill.bCreateFloorEffectOnGroundHit && currentCell) {
                // spawn additional skill object over current cell here
                GridSystem.manager.AddFloorEffect(sourceSkill, currentCell.cellIndex, userController);
            }
            ProjectileObjectCleanUp();
        } else {
            // if projectile still shouldn't check for other hit & destroy
            if (objectHit && !sourceProjectileSkill.isMarkerProjectile && !sourceProjectileSkill.isPiercing) {
                return;
            }
            base.SkillObjectCollision(other);
        }
    }

    // OVERRIDDEN
    protected override void HitBoxCollision(UserHitbox other) {
        // if this is a t2 or t3 marker projectile AND the pullback/marker queue has not been spent up, return. 
        // else, run regular logic
        if (!(sourceSkill as Projectile).isMarkerProjectile || userController.markerQueue.Count == 0) {

            if (!other.userController.isIgnoreHits) {
                if (!sourceProjectileSkill.isPiercing) {
                    lockVelocityRotation = true;
                    rigidbody.velocity = Vector2.zero;
                }
                // Sticking parents the projectile to the hit user and turns off physics, so it
                // moves with that user.
                if (sourceProjectileSkill.isProjectileStick) {
                    rigidbody.velocity = Vector2.zero;
                    transform.SetParent(other.gameObject.transform);
                    rigidbody.simulated = false;
                }
            }

        }

        base.HitBoxCollision(other);
    }

    public bool ProjectileRangeCheck() {
        // Range is horizontal distance from skillOrigin; e.g. cellSize 2 and range 3 ends the
        // flight at 6 units.
        if (Mathf.Abs(transform.position.x - skillOrigin.x) >= GridSystem.cellSize * sourceSkill.range) {
            objectHit = true;
            DisableParticleSystem();
            lockVelocityRotation = true;
            rigidbody.velocity = Vector2.zero;
            // Physics stays simulated here, unlike a ground hit.
            ProjectileObjectCleanUp(false);
            // enable end turn after skill ends

            if (userController) {
                userController.WaitAndEnableActions(sourceSkill.endsTurn);
            }
            return false;
        }
        return true;
    }

    // CALLED BY FIRST PROCESSING COLLISION TO HIT ENEMY. Plays exit animation, adds a bit of delay, removes controller.
    //   Also plays destroy particles and destroys object after a duration.
    protected void ProjectileObjectCleanUp(bool stopPhysics = true) {
        if (stopPhysics) {
            rigidbody.simulated = false;
        }
        AudioController.FadeOut(GetComponent<AudioSource>());
        TriggerObjectExitAndDestroy();
    }

    // for when particle systems are doing the work (for narrow hitbox/hit detection stuff)
    public void OnParticleCollision(GameObject other) {
    }

    public void OnParticleTrigger() {
        // must exist in order for OnParticleCollision to be called
    }

    /// <summary>
    /// Range checks run each frame until the first failure, after which outOfRange stops further
    /// end-of-skill calls.
    /// </summary>
    public void Update() {
        // if this prefab ends up being used without a skill using it (oneshot testing, etc)
        if (!sourceSkill) {
            return;
        }

        if (isSubProjectile) {
            // Sub projectiles destroy themselves once their duration elapses, whether or not they
            // hit.
            subProjectileTimer -= Time.deltaTime;
            if (subProjectileTimer <= 0f) {
                Destroy(gameObject);
            }
        }
        
        if (!lockVelocityRotation) {
            transform.right = rigidbody.velocity.normalized;
        }

        // DON'T DO RANGE CHECK IF T2 MARKERSHOT PROJECTILE WAITING TO BE PULLED BACK
        if (sourceProjectileSkill.isMarkerProjectile && userController && userController.markerQueue.Count > 0) {
            return;
        }

        if (!outOfRange && sourceProjectileSkill.bRangeCheck) {
            if (!ProjectileRangeCheck()) {
                outOfRange = true;
            }
        }

    }

    public void LateUpdate() {
        if (colliderAlign && !objectHit) { // if was already hit at least once, stop colliderAlign
            collider.offset = new Vector2(collider.offset.x, GetOneShotVerticalOffset());
        }
    }
}
