/*
 * Links a grid object to the cell it occupies and moves its UserController along the
 * one-dimensional row of cells when it is knocked back. The push goes away from the attacker's
 * cell index, stops short at the first blocking occupant, and is dropped if the landing cell
 * cannot be entered. On success currentCell is set before the movement starts.
 */
using UnityEngine;
public class GridInterface : MonoBehaviour
{
    public bool canBePassed = false;

    [Header("Debug Only")]
    public Cell currentCell;

    public int cellIndex
    {
        // -1 means the object is not on any cell.
        get { return currentCell != null ? currentCell.cellIndex : -1; }
    }

    public void KnockbackTrigger(int knockbackValue, float knockbackSpeed, int knockBackUserCellIndex)
    {
        UserController user = GetComponent<UserController>();
        // Immovable zeroes the distance instead of returning, so the rest of the method still runs
        // with the user's own cell as the target.
        if (user.CheckForStatusEffect("Immovable") != null)
        {
            knockbackValue = 0;
        }

        // An attacker at a higher index pushes toward lower indices, and equal indices push
        // upward. A user at 5 hit from 7 with value 2 gets direction -1 and target 3, clamped into
        // the grid.
        int direction = knockBackUserCellIndex > GetComponent<GridInterface>().cellIndex ? -1 : 1;

        int displacement = Mathf.Clamp(user.CellIndex + knockbackValue * direction, 0, GridSystem.manager.gridSize - 1);
        bool collision = false;
        // Walks cell by cell from the current cell up to and including the target. On a blocking
        // occupant the target becomes the cell just before it, on the user's side.
        for (int i = user.CellIndex; i != displacement + direction;)
        {
            foreach (var tile in GridSystem.manager.GetCellFromIndex(i).cellObjectUserControllers)
            {
                if(!tile.canBePassed && tile != user)
                {
                    displacement = i - direction;
                    collision = true;
                    break;
                }
            }
            
            if(collision)
            {
                break;
            }
            else if (direction > 0)
            {
                ++i;
            }
            else
            {
                --i;
            }
        }

        displacement = Mathf.Clamp(displacement, 0, GridSystem.manager.gridSize);

        Cell knockbackCell = GridSystem.manager.GetCellFromIndex(displacement);

        // The move is skipped when the landing cell is not traversable for this object type,
        // unless the user is already in that cell.
        if (knockbackCell.CellTraversableCheck(user.cellObjectType) == false && knockbackCell.cellObjectUserControllers.Contains(user) == false)
        {
            return;
        }

        // The log is written before the move, so user.CellIndex still gives the starting cell.
        BattleLog.AddKnockBackLine(user, user.CellIndex, displacement);
        currentCell = knockbackCell;
        user.MoveTrigger(knockbackCell.transform.position, knockbackSpeed, null);
    }
}
