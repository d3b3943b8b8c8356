/*
 * Flies an arrow along its physics velocity and turns it to face its motion each frame. On
 * touching a collider tagged Ground, it stops, disables physics, plays its hit particles, shrinks
 * and is destroyed two seconds later. Every trigger contact, whether ground or not, is passed to
 * the damage controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArrowBarrageProjectileController : MonoBehaviour
{
    [HideInInspector]
    public DamageController damageController;
    public ParticleSystem[] onHitParticleSystems;
    Transform transform;

    Rigidbody2D rigidbody;

    bool lockVelocityRotation;

    public void Initialize(DamageController damageController)
    {
        this.damageController = damageController;
        this.transform = this.GetComponent<Transform>();
        this.rigidbody = this.GetComponent<Rigidbody2D>();
    }

    public virtual void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Ground"))
        {
            this.lockVelocityRotation = true;
            rigidbody.velocity = Vector2.zero;
            rigidbody.simulated = false;

            StartCoroutine(Shrink());
            foreach (var ps in this.onHitParticleSystems)
            {
                ps.Play();
            }
            Destroy(this.gameObject, 2f);
        }
        this.damageController.SkillObjectCollision(other.gameObject);
    }

    // Shrink coroutine
    IEnumerator Shrink()
    {
        yield return new WaitForSeconds(1f);

        // Height drops by 0.1 per frame after the one-second wait, so a scale of 1 reaches zero in
        // about ten frames.
        for (var i = this.transform.localScale.y; i > 0; i -= 0.1f)
        {
            this.transform.localScale = new Vector3(this.transform.localScale.x, i, this.transform.localScale.z);
            yield return null;
        }
        this.transform.localScale = Vector3.zero;
    }

    void Update()
    {
        // The transform is null until Initialize runs. After landing, rotation stays frozen so
        // that a zero velocity never sets the facing.
        if (!this.transform || this.lockVelocityRotation) return;
        transform.right = this.rigidbody.velocity.normalized;
    }
}
