/*
 * Pulls each live thrown blade of the user sideways toward the user, then re-enables the user's
 * actions and destroys itself. The distance in grid cells comes from the source skill's first
 * custom value. Blades are found among the user's active skill objects under the blade-throw
 * skill's ID; if there are none, actions are re-enabled at once. Each blade's move runs as a
 * coroutine on that blade's own initializer, while this object waits out the travel time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RecallBladeInitializer : SkillSecondaryInitializerBase
{
    public float speed = 5f;
    public Skill bladeThrow;

    public override void InitializeSkillSecondary()
    {
        this.damageController.isWaitingForSkill = true;
        if (this.userController.userActiveSkillObjectDictionary.TryGetValue(this.bladeThrow.skillID, out var value))
        {
            // Copied so the loop is unaffected if the dictionary's list changes during the recall.
            var bladeList = new List<GameObject>(value);
            StartCoroutine(RecallBlades(bladeList));
        }
        else
        {
            this.userController.WaitAndEnableActions(false, true);
        }
    }

    private IEnumerator RecallBlades(List<GameObject> bladeList)
    {
        foreach (var blade in bladeList)
        {
            var bladeThrowInitializer = blade.GetComponent<BladeThrowInitializer>();
            if (!bladeThrowInitializer.isDestroyed)
            {
                bladeThrowInitializer.StartCoroutine(MoveBlade(blade));
            }
        }
        // Waits distance over speed, so 3 cells of size 1 at speed 5 take 0.6 seconds.
        yield return new WaitForSeconds(this.sourceSkill.customSkillData[0].value * GridSystem.cellSize/this.speed);
        this.userController.WaitAndEnableActions(false, true);
        Destroy(this.gameObject);
    }

    private IEnumerator MoveBlade(GameObject blade)
    {
        var bladeTransform = blade.transform;
        // Gives +1 or -1 toward the user. Mathf.Sign returns 1 for 0, so a blade level with the
        // user moves right.
        var direction = Mathf.Sign(this.userController.transform.position.x - bladeTransform.position.x);
        var currentPosition = bladeTransform.position;
        var target = bladeTransform.position + new Vector3(direction * this.sourceSkill.customSkillData[0].value * GridSystem.cellSize, 0, 0);
        var TOL = new Vector3(0.01f, 0, 0);
        while (currentPosition.x != target.x)
        {
            bladeTransform.position = Vector3.MoveTowards(bladeTransform.position, target, Time.deltaTime * this.speed);
            currentPosition = bladeTransform.position;
            if (currentPosition.x >= (target - TOL).x &&
                currentPosition.x <= (target + TOL).x)
            {
                bladeTransform.position = target;
                currentPosition = target;
            }
            yield return null;
        }
    }
}
