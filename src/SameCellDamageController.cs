using UnityEngine;

public class SameCellDamageController : DamageController {

    // simply provides a check for target cell when hit
    protected override void HitBoxCollision(UserHitbox other) {
        // Only the user standing on the attacker's target cell takes the hit.
        if (other.userController && other.userController.CellIndex == userController.targetCell.cellIndex) {
            base.HitBoxCollision(other);
        }
    }
}
