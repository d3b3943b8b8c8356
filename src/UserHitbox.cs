using UnityEngine;
using System.Collections.Generic;
using TMPro;
﻿

public class UserHitbox : MonoBehaviour
{
    [HideInInspector]
    public UserController userController;

    public void OnTriggerEnter2D(Collider2D other)
    {
        Cell otherCell = other.GetComponent<Cell>();

        if (otherCell && userController.allowCellDetection)
        {
            otherCell.AddUserToCell(userController);
			userController.GetComponent<GridInterface>().currentCell = otherCell;

            if (userController.aiInstance)
            {
                userController.aiInstance.DecrementMovementCounter();
            }
        }

		if(userController.isSummon)
		{
			UserHitbox otherHitbox = other.GetComponent<UserHitbox>();

			if(otherHitbox)
			{
				(userController as SummonController).OnHitBoxCollide(otherHitbox);
			}
		}
    }

    public void OnTriggerExit2D(Collider2D other)
    {
        Cell otherCell = other.GetComponent<Cell>();

        if (otherCell && userController.allowCellDetection)
        {
            otherCell.cellObjectUserControllers.Remove(userController);
        }
    }
}
