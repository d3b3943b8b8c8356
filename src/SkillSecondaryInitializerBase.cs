/*
 * Base for secondary skill behaviours on an object that also carries a DamageController, from
 * which the user and source skill are read. Subclasses implement InitializeSkillSecondary and may
 * override OnHitCallback. Coroutine helpers wait for a hit target or widen a box collider.
 */
using System.Collections;
using UnityEngine;

public abstract class SkillSecondaryInitializerBase : MonoBehaviour
{
    protected DamageController damageController;
    protected UserController targetController;
    protected Transform transform;

    protected UserController userController => this.damageController.userController;
    protected Skill sourceSkill => this.damageController.sourceSkill;
    public float waitForTargetTimeOutDuration = 0.5f;
    protected bool isTimeOut = true;

    private void Awake()
    {
        this.transform = this.GetComponent<Transform>();
        this.damageController = this.GetComponent<DamageController>();
    }

    protected IEnumerator WaitForHitController()
    {
        var timeOutTimer = 0f;
        // Polls each frame until targetController is set or the timeout passes. isTimeOut starts
        // true and is cleared only when a target appears in time.
        while (timeOutTimer < this.waitForTargetTimeOutDuration)
        {
            if (this.targetController != null)
            {
                this.isTimeOut = false;
                break;
            }
            timeOutTimer += Time.deltaTime;
            yield return null;
        }
    }

    public abstract void InitializeSkillSecondary();

    public virtual void OnHitCallback(UserController targetController)
    {
    }

    protected IEnumerator ExpandCollider(BoxCollider2D collider, float finalColliderWidth, float sizeIncrementSpeed, bool bDisableColliderWhenDone)
    {
        if (collider)
        {
            var colliderHeight = collider.size.y;
            // Width grows by sizeIncrementSpeed per frame and stops at the last step below the
            // final width, so 4 and 0.6 end at 3.6.
            for (var i = 0f; i < finalColliderWidth; i += sizeIncrementSpeed)
            {
                collider.size = new Vector2(i, colliderHeight);
                yield return null;
            }

            if (bDisableColliderWhenDone)
            {
                collider.enabled = false;
            }
        }
    }
}
