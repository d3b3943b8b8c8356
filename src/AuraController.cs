using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Follows its user, marks cells in range with a hit icon and applies the aura skill to users
/// entering its trigger.
/// </summary>
public class AuraController : MonoBehaviour
{
    UserController userController;
    Skill auraSkill;
    Transform followTransform, transform;
    void Awake()
    {
        transform = GetComponent<Transform>();
    }
    public void Initialize(GameObject _user, Skill skill, int radius)
    {
        auraSkill = skill;
        followTransform = _user.transform;
        userController = _user.GetComponent<UserController>();

        // Width grows 8 units per radius step from 12, less 0.5, e.g. radius 2 gives 19.5.
        float _width = 12 + (radius - 1) * 8 - 0.5f;
        GetComponent<BoxCollider2D>().size = new Vector2(_width, 1);
        ParticleSystem ps = GetComponent<ParticleSystem>();
        ParticleSystem.ShapeModule ps_shape = ps.shape;        
        ParticleSystem.EmissionModule ps_emission = ps.emission;
        ps_shape.scale = new Vector3(_width, 1f, 1f);
        // Emission scales with radius, e.g. radius 3 emits 60 per second.
        ps_emission.rateOverTime = radius * 20;

    }

    /// <summary>
    /// Stores the index of each cell the aura has marked, so the icons can be cleared on destroy.
    /// </summary>
    List<int> cellIcons = new List<int>(); 

    public void OnTriggerEnter2D(Collider2D other)
    {
        //since our aura is being destroyed on death, the isAlive check is redundant, but we're leaving it here in case we ever decide to change how auras are destroyed
        if(!userController.isAlive)
        {
            return;
        }

        Cell _cell;
        if ((_cell = other.GetComponent<Cell>()) != null)
        {
            // The first aura on a cell creates its icon; later entries only raise its count by
            // one.
            if (_cell.cellIconDictionary.ContainsKey(auraSkill.skillID) == false)
            {
                cellIcons.Add(_cell.cellIndex);
                _cell.CreateCellIcon(auraSkill.skillID, auraSkill, (int)GridSystem.iconCategories.Hit, 1, true);
            }
            else
            {
                cellIcons.Add(_cell.cellIndex);
                _cell.UpdateCellIcon(auraSkill.skillID, (int)GridSystem.iconCategories.Hit, 1);
            }
        }

        UserHitbox _hitbox;
        if ((_hitbox = other.GetComponent<UserHitbox>()) != null)
        {
            //if the aura skill is a debuff, it will apply it's statuseffects when when the user controller's turn starts (this check prevents double application of the aura statuseffects)
            auraSkill.ShotgunCheckAndApplySkill(null, userController, _hitbox.userController, false);

            //only track non-enemies
            if (auraSkill.SkillAllyAndSelfHitCheck(userController, _hitbox.userController))
            {
                // Only users passing the ally and self check are tracked, though the skill is
                // applied to every user entering.
                userController.usersInAura.Add(_hitbox.userController);
            }
        }
    }

    public void OnTriggerExit2D(Collider2D other)
    {
        //since our aura is being destroyed on death, the isAlive check is redundant, but we're leaving it here in case we ever decide to change how auras are destroyed
        if (!userController.isAlive)
        {
            return;
        }

        Cell _cell = other.GetComponent<Cell>();
        if (_cell)
        {
            if (_cell.cellIconDictionary.ContainsKey(auraSkill.skillID))
            {
                _cell.UpdateCellIcon(auraSkill.skillID, (int)GridSystem.iconCategories.Hit, -1);
            }
            // Removes one matching index, keeping the list in step with the icon count decrement.
            cellIcons.Remove(_cell.cellIndex);
        }

        UserHitbox _hitbox;
        if ((_hitbox = other.GetComponent<UserHitbox>()) != null)
        {
            // Removes the aura's stacks from every exiting user, whether or not it was tracked as
            // an ally.
            RemoveAuraEffects(_hitbox.userController);

            if (auraSkill.SkillAllyAndSelfHitCheck(userController, _hitbox.userController))
            {
                userController.usersInAura.Remove(_hitbox.userController);
            }

        }
    }

    public void RemoveAuraEffects(UserController targetController)
    {
        foreach (StatBase.StatusEffectEntry applyStatus in auraSkill.statusEffects)
        {
            targetController.ChangeExistingStatusEffectStack(-applyStatus.stacksPerApplication, applyStatus.statusEffect.name);
        }
    }

    //system is configured to have the aura as a separate top level gameobject that is parented here, then re-parented to the user on death.
    //this causes it to only have two possible situations while running: still following the user or game over. 
    void LateUpdate()
    {
        if (transform && followTransform)
        {
            // Keeps a fixed height and depth and follows the user only along x.
            transform.position = new Vector3(followTransform.position.x, 2f, 1f);
        }
    }

    void OnDestroy()
    {
        // Lowers the icon count on every cell still marked, so no aura icon is left after the
        // object goes.
        if (cellIcons.Count > 0)
        {
            for(int i = 0; i < cellIcons.Count; i ++)
            {
                Cell _cell = GridSystem.manager.GetCellFromIndex(cellIcons[i]);
                if(_cell != null) _cell.UpdateCellIcon(auraSkill.skillID, (int)GridSystem.iconCategories.Hit, -1);
            }
        }
    }
}
