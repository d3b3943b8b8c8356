using System.Collections.Generic;
using UnityEngine;

//A task within a quest

[CreateAssetMenu(menuName = "Questing/Task")]
public class Task : ScriptableObject
{
    /// <summary>
    /// Task is a ScriptableObject, so these fields live on the asset; runtime state set by
    /// Initialize persists on that shared instance.
    /// </summary>
    public string taskDisplayName;

    public string taskDescription;

    [Header("Requirements")]

    public bool b_takeItems;

    public Item[] requiredItems;

    public Currency requiredCurrency;

    [TextArea(5, 40)]
    public string failureDialogueText;

    [Space(10)]
    public bool isProgressVisible;

    [Header("Debug Only")]
    public string id;

    //reference to the quest this task is part of
    public string questID;

    //completion status
    [Space(10)] public bool isComplete;

    public int instanceProgressGoal; //how much progress is needed to complete this task

    public int currentProgress;

    /// <summary>
    /// Resets completion and progress so the same asset can be reused for a new quest run.
    /// </summary>
    public void Initialize(string _questID, int progressGoal)
    {
        isComplete = false;
        instanceProgressGoal = progressGoal;
        currentProgress = 0;
        questID = _questID;
    }


    //called every time an action that may increment a task's progress is completed
    public bool UpdateProgress(int amount)
    {
        // A completed task never re-checks requirements or takes items again.
        if (isComplete) return true;

        //check item and currency requirements
        List<GridElement> takenItems = new List<GridElement>();
        for (int i = 0; i < requiredItems.Length; i++)
        {
            bool itemFound = false;
            // Only the first storage item with a matching base ID counts; duplicates in
            // requiredItems need duplicates in storage, since items already taken are skipped.
            foreach (GridElement item in Inventory.storageGrids[StorageID.UserStorage].itemList)
            {
                if (item.itemData.baseItemID == requiredItems[i].baseItemID && !takenItems.Contains(item))
                {
                    itemFound = true;
                    if (!b_takeItems) break;

                    // Taken items are removed only once every requirement is met.
                    takenItems.Add(item);
                    break;
                }
            }

            if (!itemFound)
            {
                HUDManager.manager.DisplayTextPrompt("Item: " + requiredItems[i].baseItemID + " not found for quest task.", Color.red, 2.0f);
                return false;
            }
        }

        // A zero currency requirement skips the gold check entirely.
        if (requiredCurrency > new Currency(0, 0, 0))
        {
            if (!Inventory.CheckEnoughCurrentCurrency(requiredCurrency))
            {
                HUDManager.manager.DisplayTextPrompt("Not enough gold.", Color.red, 2.0f);
                return false;
            }

            // Gold is only deducted when b_takeItems is set, the same flag that controls item
            // removal.
            if (b_takeItems) Inventory.ModifyCurrentCurrency(-requiredCurrency);
        }
        foreach (GridElement item in takenItems)
        {
            Inventory.manager.RemoveItemFromUserStorage(item);
        }

        currentProgress += amount;

        // Uses >= so overshooting the goal, for example 3 + 2 against a goal of 4, still
        // completes.
        if (currentProgress >= instanceProgressGoal)
        {
            Debug.Log("Task Complete: " + id);
            isComplete = true;
        }

        return true;
    }

    /// <summary>
    /// Same checks as UpdateProgress but with no side effects: no prompts, no removal, no progress
    /// change.
    /// </summary>
    public bool RequirementsCheck()
    {
        //check item and currency requirements
        for (int i = 0; i < requiredItems.Length; i++)
        {
            bool itemFound = false;
            foreach (GridElement item in Inventory.storageGrids[StorageID.UserStorage].itemList)
            {
                if (item.itemData.baseItemID == requiredItems[i].baseItemID)
                {
                    itemFound = true;
                    break;
                }
            }

            if (!itemFound)
            {
                return false;
            }
        }

        if (requiredCurrency > new Currency(0, 0, 0))
        {
            if (!Inventory.CheckEnoughCurrentCurrency(requiredCurrency))
            {
                return false;
            }
        }

        return true;
    }
}
