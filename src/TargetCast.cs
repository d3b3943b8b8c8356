/*
 * Spawns a skill's objects at the target cell, or in a cascade stepping out from the user, and
 * decides when the user regains control. AnimationTrigger records the cooldown, then either runs
 * CascadeSpawn or spawns one object and picks a wait: summons wait for Idle, timed casts re-enable
 * at once, and casts with nobody hittable wait out the object. SpawnSkillObject defers through a
 * Timed Entity when timedCountdown is set, or instantiates, initializes, widens and registers the
 * object. As an asset it hosts its coroutines on the user or GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(menuName = "Skills/TargetCast")]
public class TargetCast : Skill
{
    [Header("Cascade Shotgunning")]
    public bool bCascadeShotgunning = true;
    [Header("Marker")]
    public bool isMarker; //true if skill uses marker spawn mechanics instead of normal spawn
    [Header("Timed InstantCast")]
    public int timedCountdown;

    /// <summary>
    /// Only checks configuration after the base trigger: a pattern without cascade logs an error,
    /// and a cascade pattern whose length differs from range logs a warning.
    /// </summary>
    public override void TriggerSkill(UserController user)
    {
        base.TriggerSkill(user);

        //show error if not cascade and skill object array size is not 0
        if (skillPattern.Length != 0 && isCascade == false)
        {
            Debug.LogError("ERROR: " + skillID + " has skill pattern but not set to cascade mode.");
        }
        if (skillPattern.Length != 0 && skillPattern.Length != range && isCascade == true)
        {
            Debug.Log("WARNING: (" + skillID + ") skill pattern is not equal to skill range");
        }
    }

    public override void AnimationTrigger(UserController userController)
    {
        //spawns object on target cell
        userController.UpdateSkillUse(skillID, cooldown);

        // CascadeSpawn re-enables actions itself once it finishes.
        if (isCascade)
        {
            userController.StartCoroutine(CascadeSpawn(userController));
            return;
        }

        //if cascade is disabled
        Cell _targetCell = userController.targetCell;
        GameObject _summonedObject = SpawnSkillObject(userController, _targetCell);


        // The summon check comes before the timed check, so a timed summon still waits for Idle.
        if (this is Summon)
        {
            GameManager.manager.StartCoroutine(WaitForSummonIdle(userController, _summonedObject));
            return;
        }
        else if (timedCountdown > 0)
        {
            // A timed cast spawned only a Timed Entity, so the user regains control right away.
            userController.WaitAndEnableActions(false, true);
            return;
        }


        //check for players in skill range
        int _targetCellIndex = _targetCell.cellIndex;
        bool _playerInCell = false;

        // Scans radius cells on each side of the target (a target of 7 with radius 2 checks 5 to
        // 9) and stops at the first hittable user.
        for (int i = _targetCellIndex - radius; i <= _targetCellIndex + radius; i++)
        {
            _playerInCell = GridSystem.manager.GetCellFromIndex(i).CellHasHittableUserCheck(this, userController);
            if (_playerInCell == true)
            {
                break;
            }
        }
        
        // With no hittable user in range the wait below re-enables actions; when a user is found,
        // this method starts no wait.
        if (!_playerInCell)
        {
            //Now we wait until the skill has completed (if it's a timed skill). The particle system or whatever mechanism we use to check for its destruction
            //is responsible for enabling the actions on the user
            GameManager.manager.StartCoroutine(WaitForSkillAnimationAndEnableActions(userController, _summonedObject.GetComponent<DamageController>()));
        }
    }

    /// <summary>
    /// Runs on GameManager, so it keeps going after the skill object is destroyed. It returns
    /// without re-enabling when the object is waiting for a skill. A multi-hit cast waits hitCount
    /// × hitDelay plus destroyDelay (3 × 0.5 + 1 = 2.5 s) and holds the channel state for that
    /// span; otherwise it waits only destroyDelay.
    /// </summary>
    IEnumerator WaitForSkillAnimationAndEnableActions(UserController userController, DamageController damageController)
    {
        if (damageController && damageController.isWaitingForSkill) 
        {
            yield break; 
        }


        if (hitCount > 1)
        {
            if (isChanneled) 
            {
                SetChannelingState(userController, true);
            }
                
            yield return new WaitForSeconds(hitCount * hitDelay);

            if (damageController)
            {
                yield return new WaitForSeconds(damageController.destroyDelay);
            }
                
            if (isChanneled)
            {
                SetChannelingState(userController, false);
            }
        }
        else if(damageController)
        {
            yield return new WaitForSeconds(damageController.destroyDelay);
        }

        userController.WaitAndEnableActions(endsTurn, true);

    }

    /// <summary>
    /// Returns null when nothing was instantiated: a missing skill object or user, a deferred timed
    /// spawn, or a pattern node that spawns nothing.
    /// </summary>
    public override GameObject SpawnSkillObject(UserController userController, Cell targetCell, PatternNode patternType = PatternNode.Target, bool timedEntityOverride = false, System.Guid? guid = null)
    {
        if(!skillObject)
        {
            Debug.LogError("ERROR: Attempted to instantiate null skill object");
            return null;
        }

        if (!userController)
        {
            return null;
        }

        // Passing timedEntityOverride as true skips this deferral and instantiates directly.
        if (timedCountdown > 0 && timedEntityOverride == false)
        {
            //spawn timed enttiy that will spawn skill object with this skill from this targetCell position
            if (isMarker)
            {
                Debug.Log("WARNING: timed entity can not be a marker");
            }

            // Target nodes always spawn, Random nodes spawn only when the percent roll succeeds,
            // and other node types spawn nothing.
            if (patternType == PatternNode.Target || (patternType == PatternNode.Random && RNG.PercentChanceRoll(patternRandomPercentChance) == true))
            {
                GameObject _timedEntity = new GameObject("Timed Entity", typeof(TimedEntityController));
                // A caller's guid is kept so cascade objects can share one instance ID; otherwise
                // each spawn gets a fresh one.
                _timedEntity.GetComponent<TimedEntityController>().Initialize(userController, this, timedCountdown, targetCell, guid ?? System.Guid.NewGuid());

                //this needs to be disabled when particle system messages are broadcast
                GameManager.manager.timedEntities.Add(_timedEntity);
            }

            return null;
        }
        else if (patternType == PatternNode.Target || (patternType == PatternNode.Random && RNG.PercentChanceRoll(patternRandomPercentChance) == true))
        {
            //instantiate skill object at targetCell position


            GameObject _skillObject = Instantiate(skillObject, targetCell.transform.position, Quaternion.identity);
            Transform _skillObjectTransform = _skillObject.transform;

            if (_skillObject.GetComponent<DamageController>())
            {
                _skillObject.GetComponent<DamageController>().Initialize(userController, this, targetCell, guid ??System.Guid.NewGuid());
            }


            //setup range
            BoxCollider2D _skillObjectcollider = _skillObject.GetComponent<BoxCollider2D>();
            if (_skillObjectcollider && radius > 0)
            {
                // Widens the collider to cover radius cells on each side: a base width of 1 with
                // radius 2 becomes 1 × 2 × 2 + 1 = 5.
                _skillObjectcollider.size = new Vector2(_skillObjectcollider.size.x * radius * 2 + 1, _skillObjectcollider.size.y);
            }

                    

            if (isMarker == true)
            {
                // Marker objects are queued on the user in spawn order.
                userController.markerQueue.Enqueue(_skillObject.GetComponent<MarkerDamageController>());
            }
            
            // Registered so the object's DamageController can remove the record in OnDestroy.
            userController.AddActiveObjectRecord(skillID, _skillObject);
            return _skillObject;
        }

        //if no object was spawned
        return null;


    }

    /// <summary>
    /// Walks outward from the user toward the target's side, one step per cascadeDelay. It spawns
    /// on the forward cell and, with isCascadeBothSides, on the mirrored backward cell. For a user
    /// at 5, a target at 8 and range 3, the forward cells are 6, 7 and 8 and the backward cells are
    /// 4, 3 and 2; the walk stops when the forward index reaches 9.
    /// </summary>
    public IEnumerator CascadeSpawn(UserController userController)
    {
        PatternNode _patternNode = PatternNode.Target;
        int _iterationSign = -1;
        // Targets at or below the user's index cascade toward lower indices.
        if (userController.targetCell.cellIndex > userController.GetComponent<GridInterface>().cellIndex)
        {
            _iterationSign = 1;
        }
        int _userCellIndex = userController.GetComponent<GridInterface>().cellIndex;

        int _forwardIterator = _userCellIndex + _iterationSign;
        int _backwardIterator = _userCellIndex - _iterationSign;        

        int _skillPatternIndex = 0;
        int _objectCount = 0;

        Cell _forwardCell;
        Cell _backwardCell;

        System.Guid? _guid = null;
        // With shotgunning off, every object of this cast shares one guid; otherwise each spawn
        // gets its own.
        if (bCascadeShotgunning == false)
        {
            _guid = System.Guid.NewGuid();
        }

        while (_forwardIterator != _userCellIndex + (_iterationSign * (range + 1)))
        {
            _forwardCell = GridSystem.manager.GetCellFromIndex(_forwardIterator);
            _backwardCell = GridSystem.manager.GetCellFromIndex(_backwardIterator);

            //check for skill object(a default object or a special pattern)
            if (skillPattern.Length != 0)
            {
                // Indexed by step; a pattern shorter than the range repeats from its start.
                _patternNode = skillPattern[_skillPatternIndex % skillPattern.Length];               
            }


            //wait to either spawn or not spawn
            if (cellMustBeEmpty)
            {
                // A blocked forward cell spawns nothing and skips the delay, but the walk and the
                // pattern index still advance; a blocked backward cell only skips the backward
                // spawn.
                if (_forwardCell.CellTraversableCheck(this) == true)
                {
                    SpawnSkillObject(userController, _forwardCell, _patternNode, false, _guid);
                    _objectCount++;
                    // The count check keeps the backward spawn from passing the cap, so the
                    // equality test below stops exactly at it; with a cap of 0 the check never
                    // blocks.
                    if (isCascadeBothSides && _objectCount != maxCascadeSkillObjectCount && _backwardCell.CellTraversableCheck(this))
                    {
                        SpawnSkillObject(userController, _backwardCell, _patternNode, false, _guid);
                        _objectCount++;
                    }

                   
                    yield return new WaitForSeconds(cascadeDelay);
                }
            }
            else
            {
                SpawnSkillObject(userController, _forwardCell, _patternNode, false, _guid);
                _objectCount++;
                if (isCascadeBothSides && _objectCount != maxCascadeSkillObjectCount)
                {
                    SpawnSkillObject(userController, _backwardCell, _patternNode, false, _guid);
                    _objectCount++;
                }
                yield return new WaitForSeconds(cascadeDelay);
            }

            //if maxCascadeSkillObjectCount has been set and the object count has reached the maxCascadeSkillObjectCount - stop spawning skill objects
            if (maxCascadeSkillObjectCount != 0 && _objectCount == maxCascadeSkillObjectCount)
            {
                break;
            }

            _skillPatternIndex++;
            _forwardIterator = _forwardIterator + _iterationSign;
            _backwardIterator = _backwardIterator - _iterationSign;
        }

        // Passes false where the other paths pass endsTurn, and runs as soon as spawning ends
        // rather than after the objects expire.
        userController.WaitAndEnableActions(false, true);
    }

    /// <summary>
    /// Without an Animator, actions are re-enabled at once; with one, it polls each frame until
    /// layer 0 is in a state named Idle.
    /// </summary>
    public IEnumerator WaitForSummonIdle(UserController user, GameObject summonedObject)
    {
        if (summonedObject && summonedObject.GetComponent<Animator>())
        {
            //wait for intro animation to finish
            yield return new WaitUntil(() => summonedObject.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Idle"));


        }
        user.WaitAndEnableActions(false, true);
    }

}
