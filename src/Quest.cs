using System;
using UnityEngine;
using XNode;

[CreateAssetMenu(fileName = "New Quest Tree", menuName = "Questing/Quest Tree")]
public class Quest: NodeGraph
{
    [Header("Debug Only, should be empty string when not in play mode")]
    public string id;

    [Header ("Quest Data")]
    public string questDisplayName;
    public string questDescription;

    [Header("Quest Rewards")]
    public int randomItemRewardCount;
    public int xpReward;
    public Item[] itemReward;
    public int goldReward;

    public QuestGraph.QuestStateNode currentQuestState;

    //assign the current quest state. Should be 0 if there's a 0
    public void StartQuest()
    {
        // If no state has id 0, currentQuestState is left unchanged.
        foreach (QuestGraph.QuestStateNode q in nodes)
        {
            if (q.id == 0)
            {
                currentQuestState = q;
                break;
            }
        }
        HUDManager.manager.DisplayTextPrompt("New Quest: " + questDisplayName, Color.red, 1f);
    }

    public override Node AddNode(Type type, Vector2? position = null)
    {
        //Setting the node's id
        int idToSet = 0;
        // The smallest id not yet used is chosen. The loop runs to Count inclusive, so a free id
        // always exists: ids 0,1,3 give 2, ids 0,1,2 give 3.
        for (int i = 0; i <= nodes.Count;i++)
        {
            // Assumes every node in this graph is a QuestStateNode.
            if (!nodes.Exists(n => (n as QuestGraph.QuestStateNode).id == i))
            {
                idToSet = i;
                break;
            }
        }

        QuestGraph.QuestStateNode newQuestState = base.AddNode(type, position) as QuestGraph.QuestStateNode;
        newQuestState.id = idToSet;
        newQuestState.name = id + ": " + newQuestState.id;

        return newQuestState;
    }

    public Task TryGetTaskFromCurrentQuestState (int questState, string taskID)
    {
        //Return null if wrong state, probably haven't gotten TO this quest state yet
        if (questState != currentQuestState.id)
        {
            return null;
        }

        foreach(Task t in currentQuestState.instancedTasks)
        {
            if (t.id == taskID)
            {
                return t;
            }
        }

        //shouldn't be reachable by players, so log an error if it did happen
        Debug.LogError("Task " + taskID + " in quest " + id + " not found to update");
        return null;
    }

    //Called by quest manager, returns true when we've reached the end of the tree
    public bool CheckQuestStateCompletion()
    {
        // Every task must be complete. A state with no tasks passes at once.
        foreach(Task t in currentQuestState.instancedTasks)
        {
            if (!t.isComplete)
            {
                return false;
            }
        }

        if (currentQuestState.outputQuestNodes.Count == 0)
        {
            HUDManager.manager.DisplayTextPrompt("QUEST COMPLETE: " + questDisplayName, Color.red, 1f);
            Debug.Log(questDisplayName + ": Quest Complete");
            return true;
        }

        //Otherwise, set the questState to the first variation on the ouput
        currentQuestState = currentQuestState.outputQuestNodes[0];

        return false;
    }
}
