/*
 * Throws a spinning blade that stops at the target cell's x, then stays until the thrower's own
 * hitbox touches it. At that point its active-object record is removed and it is destroyed.
 * LateUpdate ends the first flight once the blade reaches or passes targetX in its direction of
 * travel. Ending the flight zeroes velocity and re-enables the user's actions, while Update spins
 * the blade sprite every frame.
 */
using UnityEngine;

public class BladeThrowInitializer : SkillSecondaryInitializerBase {
    public Transform bladeTransform;
    public float rotationSpeed;
    [Header("Debug Only")]
        public bool isDestroyed;
    private Rigidbody2D rigidbody;
    private bool isInitialized;
    private float targetX;

    public bool isInitialFlight;

    public override void InitializeSkillSecondary() {
        targetX = damageController.userController.targetCell.transform.position.x;
        rigidbody = GetComponent<Rigidbody2D>();
        
        isInitialFlight = true;
        isInitialized = true;
    }
    public void OnTriggerEnter2D(Collider2D collision) {
        // Pickup is ignored during the first flight, so a blade overlapping its thrower at launch
        // is not removed at once.
        if (!isInitialFlight) {
            UserHitbox hitbox = collision.GetComponent<UserHitbox>();
            if (hitbox && hitbox.userController == userController) {
                userController.RemoveActiveObjectRecord(sourceSkill.skillID, gameObject);
                isDestroyed = true;
                this.StopCoroutine("MoveBlade");
                Destroy(gameObject);
            }
        }
    }

    private void StopInitialFlight() {
        rigidbody.velocity = Vector2.zero;
        isInitialFlight = false;
        damageController.userController.WaitAndEnableActions(false);
    }

    private void Update() {
        if (isInitialized) {
            // rotationSpeed is applied in degrees per frame, not per second.
            bladeTransform.localRotation *= Quaternion.Euler(0f, 0f, rotationSpeed);
        }
    }

    // so the in inspector "is destroyed value" is updated properly
    // the object with this controller stays after the first initial onTrigger
    private void LateUpdate() {
        // Direction of travel decides which comparison applies; for example, moving in +x with
        // targetX 6 stops once the blade's x is 6 or more. Zero x velocity, as after stopping,
        // skips the check.
        if (isInitialized && isInitialFlight && rigidbody.velocity.x != 0) { 
            if (rigidbody.velocity.x > 0) {
                if (targetX <= bladeTransform.position.x) {
                    StopInitialFlight();
                }
            } else {
                if (targetX >= bladeTransform.position.x) {
                    StopInitialFlight();
                }
            }
        }
    }
}
