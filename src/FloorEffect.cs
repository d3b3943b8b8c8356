/*
 * Component on a ground object in a grid cell that fires a skill from that cell. Initialize reads
 * the duration and activation count from the skill's custom data, and registers with the game
 * manager's timed entities when the duration is non-zero. Each UpdateCountdown for the placing
 * user adds to the duration and activates once. The effect removes itself when activations or
 * duration run out, clearing the cell and letting particles stop over half a second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class FloorEffect : MonoBehaviour, IDurationEntity
{
    [HideInInspector] public Cell cell;
    public int cellIndex { get { return cell.cellIndex; } }




    public bool isPersistant;

    public Skill groundSkill;
    [HideInInspector] public Skill groundSkillInstance;

    [Header("Debug Only")]
    [Tooltip("-1 for unlimited activations")]
    public int activations = -1;
    public int activationStacksPerApplication; //number of activations added per application
  
    public int remainingDuration;
  
    public UserController userController;
    bool isInfiniteDuration = false;

    public void Initialize(UserController userController_, Cell _cell)
    {
        cell = _cell;
        groundSkillInstance = SkillDatabase.GetSkillInstance(groundSkill.skillID);

        groundSkillInstance.CalculateSkillData( userController_);
        userController = userController_;
        // Index 0 is read as duration and index 1 as activations, so the skill's custom data needs
        // at least two entries.
        if (groundSkill.customSkillData.Length == 0)
        {
            Debug.LogError("ERROR: Custom skill Data Duration not set on " + this.name);
        }
        remainingDuration = groundSkill.customSkillData[0].value;
        activations = groundSkill.customSkillData[1].value;

        // A duration of zero means the effect never expires by time and is not added to the timed
        // list.
        if(remainingDuration != 0)
        {
            GameManager.manager.timedEntities.Add(this.gameObject);
        }
        else
        {
            isInfiniteDuration = true;
        }
    }
    public void IncreaseStack()
    {
        activations += activationStacksPerApplication;
        
    }
    /// <summary>
    /// Persistent effects never use up activations. Others count down and start removal on reaching
    /// zero.
    /// </summary>
    public void ActivateFloorEffect()
    {
        if(activations == 0) { return; }
       
        GameObject skillObj = Instantiate(groundSkillInstance.skillObject, cell.transform.position, Quaternion.identity);
       
        DamageController skillDamageController = skillObj.GetComponent<DamageController>();
        skillDamageController.Initialize(userController, groundSkillInstance, cell, Guid.NewGuid());
 
        if (!isPersistant)
        {
            activations--;
            if (activations == 0)
            {
                StartCoroutine(WaitAndDestroy());
            }
        }
    }
    IEnumerator WaitAndDestroy()
    {
        // The cell's reference is cleared before the half-second wait.
        cell.floorEffect = null;
        
        ParticleSystem[] particleEffects = this.GetComponentsInChildren<ParticleSystem>();
        foreach(ParticleSystem system in particleEffects)
        {
            system.Stop();
        }

        
      
        yield return new WaitForSeconds(.5f);
        Destroy(this.gameObject);
    }
    /// <summary>
    /// For each status effect of the base skill, takes back the stacks one application adds.
    /// </summary>
    public void RemoveFloorStatusEffects(UserController target)
    {
        for (int i = 0; i < groundSkill.statusEffects.Count; i++)
        {
            target.ChangeExistingStatusEffectStack(-groundSkill.statusEffects[i].stacksPerApplication, groundSkill.statusEffects[i].statusEffect.name);
        }
    }
   
    public IEnumerator UpdateCountdown(int value, UserController _userController, StatBase.TurnTiming timing)
    {
        // Only the placing user's timing counts. The value is added, so it must be negative for
        // the duration to run down.
        if (_userController != userController) { yield break; }
        remainingDuration += value;
        ActivateFloorEffect();
        if(remainingDuration <= 0 && !isInfiniteDuration)
        {
            StartCoroutine(WaitAndDestroy());
        }
       
    }
    /// <summary>
    /// Closes the tooltip if the pointer is over this cell when the effect is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (cell.isMouseHovered)
        {
            ToolTipManager.manager.CloseToolTip();
        }
       
    }
}
