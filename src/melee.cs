/*
 * Melee skill that, when its animation event fires, spawns the skill object at the user's slash
 * point, mirrored when the user faces left, and initializes it with a fresh Guid. For grapple
 * skills it counts animation events per use. TriggerSkill clears that count before the base
 * trigger runs.
 */
using System;
using UnityEngine;
using XNode;

[CreateAssetMenu(menuName = "Skills/Melee")]
public class Melee : Skill
{
  [Header("Grapple")]
  public bool isGrapple;

  private int grappleAnimationEventCounter = 0;

  private bool hasGrappled = false;

  public override void TriggerSkill(UserController user)
  {
    // Reset on each use because these fields live on the shared asset, so counts would otherwise
    // carry over between triggers.
    grappleAnimationEventCounter = 0;
    hasGrappled = false;
    base.TriggerSkill( user );
  }

  //called in response to an animation event
  override public void AnimationTrigger(UserController userController)
  {
    userController.UpdateSkillUse(skillID, cooldown);

    if (triggerSound)
    {
      userController.GetComponent<AudioSource>().PlayOneShot(triggerSound);
    }

    //instantiate
    Vector3 spawnPos = userController.meleeSlashPosition.position;
    GameObject skillInstance = Instantiate(skillObject, spawnPos, Quaternion.identity);
    if (userController.charDirection == UserController.Direction.LEFT)
    {
      skillInstance.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
    }

    skillInstance.GetComponent<DamageController>().Initialize(userController, this, userController.CurrentCell, Guid.NewGuid());

    if (isGrapple) {
      grappleAnimationEventCounter += 1;
      // The first event keeps the spawned object as a spawner; later events switch that off and
      // pass the running count, e.g. the third event passes 3.
      if (hasGrappled) { // if we've grappled atleast once
        skillInstance.GetComponent<DamageController>().isSpawner = false;
        skillInstance.GetComponent<GrappleInitializer>().currentGrappleEventCount = grappleAnimationEventCounter;
      } 
      hasGrappled = true;
    }
  }
}
