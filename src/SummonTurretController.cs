/*
 * Aims a summoned turret at its AI's current target. Each frame it drops the target if it is out
 * of range. Otherwise it draws a laser from the sprite to the target's centre and rotates the
 * projectile launch point toward it. With no target, the laser collapses to a single point.
 * Initialize supplies the AI, range and launch point; until then Update does nothing.
 */
using UnityEngine;

public class SummonTurretController : MonoBehaviour {

    [SerializeField] private LineRenderer laserLineRenderer;
    [SerializeField] private Transform spriteTransform;

    private TurretSummonAI aiInstance;

    private int range;

    private Transform laserEndPosition;
    private Transform projectileLaunchPosition;

    /// <summary>
    /// This field hides the inherited transform property and is set only in Initialize.
    /// </summary>
    private Transform transform;

    private bool isIntialized;
    
    public void Initialize(TurretSummonAI ai, int _range) {
        aiInstance = ai;
        transform = GetComponent<Transform>();
        range = _range;
        projectileLaunchPosition = GetComponent<UserController>().projectileLaunchPosition;
    }

    private void Update() {
        
        if (!aiInstance) {
            return;
        }

        if (aiInstance.targetController) { // there is a target
            
            // if target is no longer in range, nullify target
            if (Mathf.Abs(aiInstance.targetController.transform.position.x - transform.position.x) > GridSystem.cellSize * range + 2.0f) {
                aiInstance.targetController = null;
                return;
            }

            // point at target

            if (laserEndPosition == null) { // highest priority -> lowest priority positions
                laserEndPosition = aiInstance.targetController.characterCenterTransform;
            }

            laserLineRenderer.SetPosition(0, spriteTransform.position);
            laserLineRenderer.SetPosition(1, laserEndPosition.position);

            // The launch point is rotated to the angle in degrees from the sprite to the laser
            // end.
            projectileLaunchPosition.rotation = Quaternion.Euler(0f,
                0f,
                Mathf.Atan2(laserEndPosition.position.y - spriteTransform.position.y, 
                            laserEndPosition.position.x - spriteTransform.position.x) * 57.29578f);

        } else { // no target

            // Cleared so the next target's centre is cached afresh.
            laserEndPosition = null;

            // Both ends at the sprite give a zero-length, invisible line.
            laserLineRenderer.SetPosition(0, spriteTransform.position);
            laserLineRenderer.SetPosition(1, spriteTransform.position);
        }
    }
}
