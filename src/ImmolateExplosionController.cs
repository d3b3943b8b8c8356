/*
 * Applies the stored skill to the owner of any hitbox that enters the trigger, passing that user
 * in both user slots, then removes the object half a second later.
 */
using UnityEngine;

public class ImmolateExplosionController : MonoBehaviour
{
    private Skill immolateExplosionSkill;

    public void Initialize(Skill skill)
    {
        this.immolateExplosionSkill = skill;
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        var userHitbox = other.GetComponent<UserHitbox>();
        if (userHitbox)
        {
            this.immolateExplosionSkill.ShotgunCheckAndApplySkill(null, userHitbox.userController, userHitbox.userController, false, true);
            Destroy(this.gameObject, 0.5f);
        }
    }
}
