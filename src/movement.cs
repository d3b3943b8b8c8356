/*
 * Movement skill that moves the user along the grid's cell indices. TriggerMovement checks the
 * target cell and charges the player resources scaled by the number of cells crossed. It then
 * walks every cell between start and target, noting blocking cells and users that pass the hit
 * check. A blocked path is refused unless the skill moves through entities or teleports. A
 * teleport also switches the user's cell membership and spawns hits on the collected users before
 * MoveTrigger starts the animation. MovementEndTrigger runs at the end of the move, and
 * GetMovementCost formats costs for a distance.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Skills/Movement")]
public class Movement : TargetCast
{
    [Header("Movement")]
    public bool b_canMoveThroughEntities = false;
    public bool b_willHitEntitiesInPath = false;
    public bool b_willHitAtEnd = false;

    [Space(10)]
    public GameObject endUserMovementEffectObject;

    [Space(10)]
    public bool isTeleport;

    [Space(10)]
    public float jumpSpeed = 0;

    [Space(10)] //custom movement animations
    public AnimationClip forwardAnimationOverride;
    public AnimationClip backwardAnimationOverride;
    public float speed = 1.0f; // for now speed of each movement is the same

    public override void TriggerSkill(UserController user)
    {
        // Set on the asset before calling the base trigger, so that trigger already sees it for
        // this use.
        ignoreReactions = true;
        base.TriggerSkill( user );
    }

    /// <summary>
    /// Empty override, so the generic animation event does nothing for this skill; the work is in
    /// TriggerMovement and MovementEndTrigger.
    /// </summary>
    public override void AnimationTrigger(UserController user) {}

    //called in response to an animation event
    public void MovementEndTrigger(UserController userController, int direction)
    {
        //instantiate skill object at new location on move end
        if (b_willHitAtEnd)
        {
            // direction is an index offset from the user's cell, e.g. cell 4 with direction 1
            // spawns the skill object on cell 5.
            SpawnSkillObject(userController, GridSystem.manager.GetCellFromIndex(userController.GetComponent<GridInterface>().cellIndex + direction));
        }

        if (endUserMovementEffectObject != null )
        {
            userController.InstantiateOnCharacterCenter(endUserMovementEffectObject);
        }
    }

    //called to start the movement
    public void TriggerMovement(UserController userController)
    {
        Cell finalCell = userController.targetCell;

        if (cellMustBeEmpty)
        {
            if (!finalCell.CellTraversableCheck(userController.cellObjectType))
            {
                TextDisplayManager.manager.DisplayErrorText("Location is blocked.");
                userController.WaitAndEnableActions( false );
                return;
            }
        }

        HUDManager.manager.ResetSkillCostPreviews();

        //resource checks
        int numMoves = Mathf.Abs(userController.GetComponent<GridInterface>().cellIndex - finalCell.cellIndex);
        // numMoves is the absolute index distance, e.g. 4 from cell 2 to cell 6. Only players
        // build resource data, so for other users resourceData stays null all the way to
        // SpendResources.
        List<ResourceDataEntry> resourceData = null;
        if (userController.isPlayer)
        {
            resourceData = GenerateSkillResourceData(userController, numMoves);
            if (!userController.SkillResourceCheck(resourceData))
            {
                userController.SetInteractableButtons( 1 );
                userController.ShowNotEnoughResourceMessage(resourceData);
                return;
            }
        }
        
        //determine hitting state
        bool willHitTargetAtEnd = false;
        List<GameObject> enemyUsersToHit = new List<GameObject>();
        int index = userController.GetComponent<GridInterface>().cellIndex;

        // Steps one index at a time toward the target and checks every cell after the start,
        // including the final one, e.g. from 5 to 2 it checks 4, 3 and 2.
        while (index != finalCell.cellIndex)
        {
            if (index < finalCell.cellIndex)
            {
                index++;
            }
            else
            {
                index--;
            }

            Cell _cell = GridSystem.manager.GetCellFromIndex(index);
            if (!_cell.CellTraversableCheck(userController.cellObjectType))
            {
                // Any non-traversable cell on the path sets this, not just the last one.
                willHitTargetAtEnd = true;
            }

            foreach (UserController user in _cell.cellObjectUserControllers)
            {
                if (SkillAllyAndSelfHitCheck(userController, user))
                {
                    enemyUsersToHit.Add(user.gameObject);
                }
            }
        }

        // A blocked path is refused only when the skill can neither pass through entities nor
        // teleport; no resources have been spent yet.
        if (!b_canMoveThroughEntities && !isTeleport && willHitTargetAtEnd)
        {
            TextDisplayManager.manager.DisplayErrorText("Can not move past objects.");
            userController.WaitAndEnableActions( false );
            return;
        }

        //update skill use for cooldown before windup starts in case of action breaking disturbance
        if (cooldown != 0)
        {
            userController.UpdateSkillUse(skillID, cooldown);
        }

        //teleport
        if (isTeleport)
        {
            // Cell membership moves to the final cell before the animation plays, so the user
            // already counts as standing in the destination cell.
            userController.myHitBox.enabled = false;

            //move user into cell before animation trigger
            userController.CurrentCell.cellObjectUserControllers.Remove(userController);
            userController.CurrentCell = finalCell;
            finalCell.AddUserToCell(userController);

            //hit enemies in path
            if (b_willHitEntitiesInPath)
            {
                if (enemyUsersToHit.Count > 0)
                {
                    for (int i = 0; i < enemyUsersToHit.Count; i++)
                    {
                        // One skill object is spawned at the cell of each user collected along the
                        // path.
                        SpawnSkillObject(userController, enemyUsersToHit[i].GetComponent<UserController>().CurrentCell);
                    }
                }
            }
        }

        // Reached only after every check has passed, so a refused move costs nothing.
        userController.SpendResources(resourceData);

        //trigger movement
        userController.MoveTrigger(finalCell.transform.position, speed, new AnimationClip[] { forwardAnimationOverride, backwardAnimationOverride } , jumpSpeed, true, false, false, isTeleport);
    }

    /// <summary>
    /// Builds one line per resource cost, labelled with the status effect name when one is set. The
    /// rounded per-cell cost is multiplied by distance, e.g. 3 per cell over 4 cells shows 12. A
    /// missing stat logs an error and shows 0. Lines are separated by newlines, with none after the
    /// last.
    /// </summary>
    public string GetMovementCost(UserController user, int distance)
    {
        string resourceDescription = "";

        for (int i = 0; i < resourceCosts.Length; i++)
        {
            Skill.CostType costType = resourceCosts[i].costType;
            float computedCost = 0;

            //find stat on target
            Stat targetStat = user.characterStatController.GetCurrentStat(resourceCosts[i].resourceType.ToString());

            if (targetStat != null)
            {
                computedCost = Mathf.Round(((AttributeStat)targetStat).GetResourceCostValueWithBase(resourceCosts[i].value));
            }
            else
            {
                Debug.LogError("ERROR: resource stats not found in stat instance");
            }

            string resourceName = "";
            if (resourceCosts[i].statusEffectCost != null)
            {
                resourceName = resourceCosts[i].statusEffectCost.name + " (Status Effect)";
            }
            else
            {
                resourceName = resourceCosts[i].resourceType.ToString();
            }

            resourceDescription += resourceName + " Cost: " + (computedCost * distance);

            //add line break if not last
            if (i != resourceCosts.Length - 1)
            {
                resourceDescription += "\n";
            }
        }

        return resourceDescription;
    }
}
