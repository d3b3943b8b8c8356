/*
 * A marker that bobs in place until the same user's marker projectile touches it while it is at
 * the front of the user's marker queue. Then it dequeues itself and moves the projectile's
 * skillOrigin to its marker position. It then sends the projectile horizontally toward the next
 * queued marker, if any, and destroys itself. Start reads the marker position from the first child
 * and re-enables the user's actions according to endsTurn.
 */
using UnityEngine;

public class MarkerDamageController : DamageController {

    [HideInInspector] public Vector3 markerPosition;
    Vector3 startPosition;

    public override void OnTriggerEnter2D(Collider2D collision) {
        var collidedDC = collision.GetComponent<DamageController>();

        // Null when the other collider has no DamageController or its skill is not a Projectile.
        var markerProjectile = collidedDC?.sourceSkill as Projectile;
        if (markerProjectile != null && markerProjectile.isMarkerProjectile && 
            userController == collidedDC.userController && userController.markerQueue.Peek() == this) {
            
            // The Peek check above means this dequeues this marker; range checks measure from
            // skillOrigin, so range counts again from here.
            collidedDC.skillOrigin = userController.markerQueue.Dequeue().markerPosition;

            if (userController.markerQueue.Count > 0) {
                var rb = collision.GetComponent<Rigidbody2D>();

                // The sign of the x distance to the next marker sets the direction; for example,
                // next at x 2 and this at x 6 gives -1, sending the projectile left at
                // upperProjectileSpeed.
                var targetDirectionSign = Mathf.Sign(userController.markerQueue.Peek().transform.position.x - 
                    transform.position.x);
                rb.velocity = new Vector3(targetDirectionSign * markerProjectile.upperProjectileSpeed, 0f, 0f);

            }

            Destroy(gameObject);
        }
    }

    private void Start() {
        if (transform.childCount == 0) {
            Debug.LogError("ERROR: marker controller needs child for marker position.");
        }
        // The marker position is the first child's world position, taken once.
        markerPosition = transform.GetChild(0).position;
        startPosition = transform.position;

        userController.WaitAndEnableActions(sourceSkill.endsTurn);
    }

    /// <summary>
    /// y moves between startY and startY + 0.4 following sin(time), one cycle per 2π seconds.
    /// </summary>
    public void Update() {
        // small bobbing effect
        transform.position = new Vector3(startPosition.x, 
            startPosition.y + Mathf.Sin(Time.time) * 0.2f + 0.2f, 
            startPosition.z);
    }
}
