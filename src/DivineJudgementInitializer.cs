/*
 * Drops an object onto the skill's origin cell, then acts as a timed entity. It fires a beam skill
 * there at the start of each of the user's turns until its turn count runs out. Setup reads the
 * duration, prepares the beam instance, registers with GameManager's timedEntities, starts the
 * fall and creates a cell icon showing the turns left. UpdateCountdown spawns the beam and applies
 * delta, then either destroys the object or updates the icon. OnDestroy removes the icon and
 * unregisters the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DivineJudgementInitializer : SkillSecondaryInitializerBase, IDurationEntity {
    public Skill beamSkill;
    public float startXOffset;
    public float lerpIncrement = 0.01f;

    private Transform targetCellTransform;
    private Skill beamSkillInstance;

    private int remainingTurnDuration;
    private IconController cellIcon;

    public override void InitializeSkillSecondary() {

        remainingTurnDuration = damageController.sourceSkill.customSkillData[0].value;

        beamSkillInstance = SkillDatabase.GetSkillInstance(beamSkill.skillID);
        beamSkillInstance.CalculateSkillData(userController);

        GameManager.manager.timedEntities.Add(gameObject);
        targetCellTransform = damageController.skillOriginCell.transform;

        StartCoroutine(SpawnIn());

        cellIcon = damageController.skillOriginCell.CreateCellIcon(GetInstanceID().ToString(), 
            sourceSkill, 0, remainingTurnDuration, false, gameObject).GetComponent<IconController>();
    }

    /// <summary>
    /// Reacts only at the start of this user's turn. With a duration of 3 and a delta of -1, beams
    /// fire on three turns and the object is destroyed on the third, as the count goes 2, 1, 0.
    /// </summary>
    public IEnumerator UpdateCountdown(int delta, UserController userThatEndedTurn, StatBase.TurnTiming timing) {
        if (userThatEndedTurn == userController && timing == StatBase.TurnTiming.TurnBegin) {
            
            beamSkillInstance.SpawnSkillObject(userController, damageController.skillOriginCell, Skill.PatternNode.Target, false, null);

            remainingTurnDuration += delta;
            if (remainingTurnDuration <= 0) {
                Destroy(gameObject);
            } else {
                cellIcon.SetStackText(remainingTurnDuration);
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator SpawnIn() {

        // The start offset is startXOffset plus up to ±5, mirrored by the user's forward sign.
        float angleOffset = (startXOffset + Random.Range(-5f, 5f)) * userController.GetForwardSign();

        Vector3 targetPosition = new Vector3(targetCellTransform.position.x + Random.Range(-0.5f, 0.5f), GridSystem.groundHeight, 0f);
        // Starts at target x minus the offset. Its height above ground is TrajectoryFunction
        // there, which works out to the offset times a random 1 to 3. For example, offset 10 with
        // sign 1 gives x = target - 10 and a height of 10 to 30.
        transform.position = new Vector3(targetCellTransform.position.x - angleOffset, 
                                                     TrajectoryFunction(targetCellTransform.position.x - angleOffset) + GridSystem.groundHeight,
                                                     0f);
        // Angles the object along the line between it and the landing point, converting radians to
        // degrees and adding 90.
        transform.rotation = Quaternion.Euler(0f, 0f, 
            Mathf.Atan2(transform.position.y - targetPosition.y, transform.position.x - targetPosition.x) * 57.29578f + 90f);

        // The lerp fraction grows by lerpIncrement each frame, so the fall speeds up. Once the
        // fraction reaches 1 (100 frames at 0.01), the object lands exactly on ground height and
        // the loop ends.
        float increment = 0f;
        while (transform.position.y > GridSystem.groundHeight) {
            transform.position = Vector3.Lerp(transform.position, targetPosition, increment);
            increment += lerpIncrement;
            yield return null;
        }

        // The collider is disabled once the object has landed.
        GetComponent<BoxCollider2D>().enabled = false;
    }

    /// <summary>
    /// Returns a height that grows with horizontal distance from the target cell, scaled by a fresh
    /// random factor of 1 to 3.
    /// </summary>
    private float TrajectoryFunction(float x) {
        return (-userController.GetForwardSign()) * (x - targetCellTransform.position.x) * Random.Range(1.0f, 3.0f);
    }

    // GAMEMANAGER TIMEDENTITY WILL BE REMOVED BEFORE ON DESTROY IS CALLED. OUR MANAGER INSTANCE IS DESTROYED BEFORE.
    private void OnDestroy() {
        if (cellIcon) {
            Destroy(cellIcon.gameObject);
        }
        GameManager.manager.timedEntities.Remove(gameObject);
    }
}
