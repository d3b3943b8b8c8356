/*
 * Drives a spawned skill object from initialization to destruction. Initialize receives the user,
 * skill, origin cell and instance ID, and trigger contacts then become hits or floor effects. A
 * hitbox contact starts AtomicHitRoutine, which applies the skill once per hit; single-hit objects
 * then disable their particles and go through TriggerObjectExitAndDestroy, while multi-hit objects
 * are ended by the timer started in Initialize. Teardown waits for isWaitingForSkill to clear, may
 * spawn an exit object, and destroys after destroyDelay, optionally shrinking first. OnDestroy
 * drops the user's active object record for this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageController : MonoBehaviour
{
    [Header("Spawner skill objects don't deal damage")]
    public bool isSpawner;
    [Space(10)]
    public bool useDestroyTimer = true;
    public float destroyDelay;
    public bool stopParticleSystemsOnHit = true;

    [Header("Shrink On Timer Destroy")]
    float shrinkSpeed = 0.05f;
    public bool isShrinkOnDestroy_X;
    public bool isShrinkOnDestroy_Y;


    [Header("Skill specific settings")]
    public bool colliderAlign;

    [HideInInspector]
    public UserController userController;
    [HideInInspector]
    public Skill sourceSkill;
    [HideInInspector]
    public GameObject exitObject;

    [Header("Debug Only")]
    public bool objectHit;
    [HideInInspector]
    public Cell skillOriginCell;
    [HideInInspector]
    public Vector3 skillOrigin;
    /// <summary>
    /// While true, teardown is held in TriggerObjectExitAndDestroyCoroutine and the last atomic hit
    /// is not flagged as final; TargetCast's wait coroutine also returns early for this object
    /// without re-enabling actions.
    /// </summary>
    public bool isWaitingForSkill;
    public System.Guid skillInstanceID;

    /// <summary>
    /// Must run right after instantiation and before any trigger contact, since collisions read
    /// userController and sourceSkill; skillOriginCell must be non-null because its position is
    /// read at once.
    /// </summary>
    public virtual void Initialize(UserController _userController, Skill _sourceSkill, Cell _skillOriginCell, System.Guid _skillInstanceID)
    {
        //seperate initialize function because spawners dont inherit from damage controller right now
        userController = _userController;
        sourceSkill = _sourceSkill;
        skillOriginCell = _skillOriginCell;
        skillOrigin = skillOriginCell.transform.position;
        skillInstanceID = _skillInstanceID;

        // Multi-hit objects get a fixed lifetime of hitCount × hitDelay (3 hits at 0.5 s end after
        // 1.5 s) whether or not anything was hit; single-hit objects end from AtomicHitRoutine or
        // OnParticleSystemStopped instead.
        if(sourceSkill.hitCount > 1)
        {
            StartCoroutine(MultiHitDelayAndDestroy(sourceSkill.hitCount * sourceSkill.hitDelay));
        }

        // The secondary initializer runs last so it sees every field set above.
        if (GetComponent<SkillSecondaryInitializerBase>() is var _skillSecondary and not null)
        {
            _skillSecondary.InitializeSkillSecondary();
        }

    }

    IEnumerator MultiHitDelayAndDestroy(float delay)
    {
        yield return new WaitForSeconds(delay);

        DisableParticleSystem();

        TriggerObjectExitAndDestroy();
    }

    public virtual void OnTriggerEnter2D(Collider2D other)
    {
        SkillObjectCollision(other.gameObject);
    }

    public virtual void SkillObjectCollision(GameObject other)
    {
        UserHitbox _userHitbox = other.GetComponent<UserHitbox>();
        if (_userHitbox)
        {
            // A melee skill never hits its own user; other skill types go on to the ally/self
            // check.
            if(_userHitbox.userController == userController && sourceSkill is Melee)
            {
                return;
            }

            //if skill hit box target is not friendly hit or hostile hit type
            if(sourceSkill.SkillAllyAndSelfHitCheck(userController, _userHitbox.userController) == false)
            {
                return; //don't damage or collide with the target
            }

            HitBoxCollision(_userHitbox);
        }

        // The early returns above leave the whole method, so a rejected hitbox contact also skips
        // this floor effect step.
        Cell _cell = other.GetComponent<Cell>(); 

        //creates a floor effect on a traversable cell in the path of the particle when a skill hits the ground with the floor effect else everything else with a created floor effect
        if (_cell && sourceSkill.floorEffect)
        {
            FloorEffect _floorEffect = sourceSkill.floorEffect.GetComponent<FloorEffect>();
            // A floor effect is only placed on a cell that has no users on it.
            if (_floorEffect && _cell.cellObjectUserControllers.Count <= 0)
            {
                // Non-projectiles always qualify; a projectile qualifies only when
                // bCreateFloorEffectOnGroundHit is false.
                if ((sourceSkill as Projectile)?.bCreateFloorEffectOnGroundHit == false || sourceSkill as Projectile == null)
                {
                    if (_cell.floorEffect)
                    {
                        // A matching ground skill gains a stack; a cell that already holds a
                        // different floor effect is left unchanged.
                        if (_cell.floorEffect.groundSkill == _floorEffect.groundSkill)
                        {
                            _cell.floorEffect.IncreaseStack();
                        }
                    }
                    else
                    {
                        GridSystem.manager.AddFloorEffect(sourceSkill, _cell.cellIndex, userController);
                    }
                }
            }


        }

    }

    //since the lifetime of a particle system can be longer than it's visible lifespan
    //the particle system is responsible for disabling user input when it's visible lifespan expires
    //after that the destroyDelay timer can be extended to life the object while particle emmision is already disabled.
    protected virtual void HitBoxCollision(UserHitbox other)
    {
        // Targets flagged isIgnoreHits get no callback and no damage, and they do not end the
        // object.
        if (other.userController.isIgnoreHits == false)
        {
            if (GetComponent<SkillSecondaryInitializerBase>() is var _secondaryStatusEffectInitializer and not null)
            {
                _secondaryStatusEffectInitializer.OnHitCallback(other.userController);
            }

            if (isSpawner == false)
            {
                StartCoroutine(AtomicHitRoutine(sourceSkill.hitCount, sourceSkill.hitDelay, other.userController));
            }
            else
            {
                // Spawner objects deal no damage; touching a hitbox just ends them.
                TriggerObjectExitAndDestroy();
            }
        }

    }

    IEnumerator AtomicHitRoutine(int hitCount, float delay, UserController targetController)
    {
        // Marks the object as hit, so OnParticleSystemStopped leaves teardown to this routine when
        // stopParticleSystemsOnHit is set.
        objectHit = true;

        if (sourceSkill.isChanneled) sourceSkill.SetChannelingState(userController, true);

        bool enableKnockback = true;
        // With a grapple attached, knockback is applied only when the grapple reports its last
        // animation event.
        if(GetComponent<GrappleInitializer>() is var _grapple and not null)
        {
            enableKnockback = _grapple.CheckIfLastGrappleAnimationEvent();
        }

        //apply atomic hits
        for (int i = 0; i < hitCount; i++)
        {
            // Only the last hit passes true, and only when no skill is pending: for hitCount 3,
            // iterations 0 and 1 pass false and iteration 2 passes true.
            sourceSkill.ShotgunCheckAndApplySkill(gameObject, userController, targetController, ((i == hitCount - 1) && isWaitingForSkill == false) ? true : false, enableKnockback);

            //wait until next hit
            if (hitCount > 1)
            {
                // The delay also follows the last hit, so a channel is held for hitCount × delay
                // in total.
                yield return new WaitForSeconds(delay);
            }
        }

        //on all hit complete
        if (sourceSkill.isChanneled) sourceSkill.SetChannelingState(userController, false);


        if (sourceSkill as Projectile is var _potentialProjectile and not null)
        {
            // Piercing projectiles and non-sticking marker projectiles keep going after a hit, so
            // the object is not torn down here.
            if ((_potentialProjectile.isMarkerProjectile && !_potentialProjectile.isProjectileStick) || (_potentialProjectile.isPiercing))
            {
                yield break;
            }
        }

        // Multi-hit objects are left to the timer started in Initialize.
        if (hitCount <= 1)
        {
            if (stopParticleSystemsOnHit)
            {
                DisableParticleSystem();
            }

            TriggerObjectExitAndDestroy();
        }

        yield break;
    }

    IEnumerator TriggerObjectExitAndDestroyCoroutine()
    {
        //wait until "isWaitingForSkill" is false
        yield return new WaitUntil(() => isWaitingForSkill == false);

        // The exit object stands in for the lingering one, so destroyDelay is zeroed and the
        // object is destroyed as soon as it spawns.
        if (exitObject)
        {
            Vector3 _exitObjectPos = transform.position;
            if (colliderAlign)
            {
                // colliderAlign lifts the spawn point by the first live particle's y position, as
                // returned by GetOneShotVerticalOffset.
                _exitObjectPos = new Vector3(transform.position.x, transform.position.y + GetOneShotVerticalOffset(), transform.position.z);
            }
            Instantiate(exitObject, _exitObjectPos, Quaternion.identity);
            destroyDelay = 0;
        }
        // With useDestroyTimer off, this coroutine ends without destroying the object.
        if (useDestroyTimer)
        {
            yield return new WaitForSeconds(destroyDelay);
            if (isShrinkOnDestroy_X || isShrinkOnDestroy_Y)
            {
                yield return Shrink();
            }
            Destroy(gameObject);
        }
    }

    IEnumerator Shrink()
    {
        Transform _transform = GetComponent<Transform>();
        float startingScale_X = _transform.localScale.x;
        float startingScale_Y = _transform.localScale.y;
        float _multiplier = shrinkSpeed;

        // Each frame subtracts a growing amount from the starting scale on the chosen axes; the
        // loop stops once either axis reaches zero or below, and the scale is then set to exactly
        // zero.
        while (_transform.localScale.x > 0 && _transform.localScale.y > 0)
        {
            _transform.localScale = new Vector3(isShrinkOnDestroy_X ? startingScale_X - _multiplier : _transform.localScale.x, isShrinkOnDestroy_Y ? startingScale_Y - _multiplier : _transform.localScale.y, _transform.localScale.z);
            _multiplier += shrinkSpeed;
            yield return null;

        }
        _transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Unity sends this message when the particle system stops and its stop action is set to
    /// callback. After a hit with stopParticleSystemsOnHit set, AtomicHitRoutine owns teardown, so
    /// this returns; otherwise the user's actions are re-enabled, the audio fades and the object is
    /// torn down.
    /// </summary>
    public void OnParticleSystemStopped()
    {
        if (objectHit)
        {
            if(stopParticleSystemsOnHit)
            {
                return;
            }
        }
        
        userController.WaitAndEnableActions(sourceSkill.endsTurn, true);
        AudioController.FadeOut(GetComponent<AudioSource>());
        TriggerObjectExitAndDestroy();
    }

    public void TriggerObjectExitAndDestroy()
    {
        StartCoroutine(TriggerObjectExitAndDestroyCoroutine());
    }

    public void DisableParticleSystem()
    {
        // Includes this object's own system as well as its children. Emission and collision are
        // cut, so no new particles or contacts occur while live particles fade; noise is turned
        // off only when a single particle remains.
        ParticleSystem[] _psArray = GetComponentsInChildren<ParticleSystem>();
        if (_psArray.Length != 0)
        {
            foreach (ParticleSystem particles in _psArray)
            {
                ParticleSystem.EmissionModule ps_emission = particles.emission;
                ParticleSystem.NoiseModule ps_noise = particles.noise;
                ParticleSystem.CollisionModule ps_Collision = particles.collision;
                ParticleSystem.MainModule ps_main = particles.main;
                ps_emission.enabled = false;
                ps_Collision.enabled = false;
                if (particles.particleCount == 1)
                {
                    ps_noise.enabled = false;
                }
            }
        }
    }

    public float GetOneShotVerticalOffset()
    {
        ParticleSystem _particleSystem = GetComponent<ParticleSystem>();
        // The array is sized to the live count, so GetParticles fills it exactly.
        var AllParticle = new ParticleSystem.Particle[_particleSystem.particleCount];
        _particleSystem.GetParticles(AllParticle);

        // Reads the first live particle; with none left there is no offset.
        return AllParticle.Length > 0 ? AllParticle[0].position.y : 0;
    }


    void OnDestroy()
    {
        // Removes the record that AddActiveObjectRecord added at spawn time, as
        // TargetCast.SpawnSkillObject does.
        if (this.gameObject != null && userController != null)
        {
            userController.RemoveActiveObjectRecord(sourceSkill.skillID, this.gameObject);
        }
    }
}
