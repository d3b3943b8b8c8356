using UnityEngine;

public class GrappleInitializer : SkillSecondaryInitializerBase {
    private const float hitDetectionTimeOutDuration = 0.2f;
    
    [HideInInspector]
        // should always be at mid-most animation clip event to make sure there is floating when object still exists
    public int currentGrappleEventCount;

    private float timer;
    private bool hasHit;

    private int animTriggerCountInSkillAnimClip;
    
    public override void InitializeSkillSecondary() {
        
        // count anim events to enfore stop grapple at last event
        foreach (AnimationEvent animEvent in sourceSkill.animClip.events) {
            if (animEvent.functionName == "AnimationTrigger") {
                animTriggerCountInSkillAnimClip++;
            }
        }
    }

    // called in grapple skill anim triggers
    public bool CheckIfLastGrappleAnimationEvent() {
        return currentGrappleEventCount == animTriggerCountInSkillAnimClip;
    }

    // OVERRIDDEN
    public override void OnHitCallback(UserController targetController) {
        // spawner object destroyed with parent, no need to repeat
        if (damageController.isSpawner) {
            targetController.StartObjectFollow(userController.meleeSlashPosition);
        } else if (CheckIfLastGrappleAnimationEvent()) {
            targetController.EndObjectFollow();
        }
        hasHit = true;
    }

    private void Update() {
        timer += Time.deltaTime;
        // If nothing is hit within 0.2 seconds, the user returns to idle and regains actions.
        if (timer > hitDetectionTimeOutDuration && !hasHit) { // too quick, not hitting enemy, cancel grapple
            userController.animator.SetTrigger("ReturnToIdle");
            userController.WaitAndEnableActions(false);
            Destroy(gameObject);
        }
    }
}
