/*
 * Widens this object's box collider each frame toward the final width, then disables the collider.
 */
using UnityEngine;

public class VolitileIceExplosionIntitializer : SkillSecondaryInitializerBase
{
    public float finalColliderWidth = 4f;
    public float sizeIncrementSpeed = 0.6f;

    public override void InitializeSkillSecondary()
    {
        StartCoroutine(ExpandCollider(this.GetComponent<BoxCollider2D>(), this.finalColliderWidth, this.sizeIncrementSpeed, true));
    }
}
