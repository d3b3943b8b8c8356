/*
 * A countdown placed on a cell that shows an icon with its remaining turns. Each update from a
 * user other than the owner adds delta to the count. On reaching exactly zero, it spawns the
 * source skill's object at the target cell for the owner and destroys itself. Destruction removes
 * the icon and this object's entry in the game manager's timed entity list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

public interface IDurationEntity
{
    System.Collections.IEnumerator UpdateCountdown(int delta, UserController _userController, StatBase.TurnTiming timing);  // Trigger when other users action turn is beginning
}

public class TimedEntityController : MonoBehaviour, IDurationEntity
{
    [Header("Debug")]
    public UserController userController;
    public Skill sourceSkill;
    public Cell targetCell;
    public int remainingDuration;
    public Guid guid;

    private GameObject cellIcon;

    public void Initialize(UserController _userController, Skill _sourceSkill, int _countdown, Cell _targetCell, Guid _guid)
    {
        this.sourceSkill = _sourceSkill;
        this.remainingDuration = _countdown;
        this.userController = _userController;
        this.targetCell = _targetCell;
        this.guid = _guid;

        cellIcon = targetCell.CreateCellIcon(this.GetInstanceID().ToString(), this.sourceSkill, _countdown, 0, false, this.gameObject);
    }

    public IEnumerator UpdateCountdown(int delta, UserController _userController, StatBase.TurnTiming timing)
    {
        // Do not update for the owning user
        if (_userController == this.userController)
        {
            yield break;
        }

        // Only an exact zero triggers the spawn. With 2 remaining, two calls with delta -1 spawn
        // on the second, while a positive delta or a jump past zero never does.
        this.remainingDuration += delta;

        if (this.remainingDuration == 0)
        {
            this.sourceSkill.SpawnSkillObject(this.userController, this.targetCell, Skill.PatternNode.Target, true, guid);
            Destroy(this.gameObject);
        }
        else
        {
            cellIcon.GetComponent<IconController>().SetDurationText(this.remainingDuration);
        }

        yield break;
    }

    // Cleanup
    private void OnDestroy()
    {
        Destroy(this.cellIcon);

        GameManager.manager.timedEntities.Remove(this.gameObject);
    }
}
