/*
 * Reaction skill whose trigger plays its sound, then puts a player into target mode on its own
 * cell or fires the animation trigger for other users. The animation event only registers the
 * reaction and re-enables actions. ReactionTrigger applies the skill's damage and effects to the
 * user itself and may then move the user by movement cells in its facing direction.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Skills/Reaction")]
public class Reaction : Skill
{
    [Header("Reaction Data")]
    public float speed = 8.0f;
    public bool removeEffectsOnSameTurn = false;
    public int movement = 0;

    [Header("Use default walk animations if not set")]
    public AnimationClip forwardAnimation;
    public AnimationClip backwardAnimation;

    public override void TriggerSkill(UserController user)
    {
        if (triggerSound)
        {
            user.GetComponent<AudioSource>().PlayOneShot(triggerSound);
        }

        if (user.isPlayer)
        {
            user.GetComponent<UserController>().TargetModeTrigger(this, user.CurrentCell);
        }
        else
        {
            user.GetComponent<Animator>().SetTrigger("skillTrigger");
        }
    }

    //called in response to an animation event
    public void ReactionTrigger(UserController userController)
    {
        // The user is both source and target here, so the damage and effects land on itself.
        ApplyDamageAndEffects(userController, userController, true, true, true, true);

        if (movement != 0)
        {
            GridSystem gs = GridSystem.manager;

            if (userController)
            {
                Vector3? finalLoc = null;
                int targetIndex = 0;

                if (userController.charDirection == UserController.Direction.RIGHT)
                {
                    // e.g. from cell 4 with movement 2, facing right targets cell 6 and facing
                    // left targets cell 2; a negative movement reverses this.
                    targetIndex = userController.CellIndex + movement;
                }
                else
                {
                    targetIndex = userController.CellIndex - movement;
                }

                Cell targetCell = gs.GetCellFromIndex(targetIndex);

                //check if any obstructions exist
                if (GridSystem.IndexIsInGrid(targetIndex) && targetCell.CellTraversableCheck(userController.cellObjectType))
                {
                    finalLoc = targetCell.transform.position;
                    userController.MoveTrigger((Vector3)finalLoc, speed, new AnimationClip[] { forwardAnimation, backwardAnimation }, 0, true);
                }
                else
                {
                    TextDisplayManager.manager.DisplayErrorText(displayName + " location blocked.");
                }
            }
        }
    }

    //called in response to an animation event
    override public void AnimationTrigger(UserController userController)
    {
        // Registers the reaction with the user instead of applying it; its effects come from
        // ReactionTrigger.
        userController.AddReaction(this);
        userController.WaitAndEnableActions(false);
    }
}
