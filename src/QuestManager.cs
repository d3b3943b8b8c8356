/*
 * Tracks quest instances in two static collections that survive scene loads: active quests keyed
 * by ID and a list of completed ones. Awake creates them only when missing and rebuilds the
 * journal from both each time. Dialogue and fight progress both go through the quest's current
 * state: a task is found, its progress updated, and when the state check reports completion the
 * quest moves from the active dictionary to the completed list and the journal text is refreshed.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestManager : MonoBehaviour
{
	[Header("DEBUG ONLY")]
	public static FightTask nextFightTaskInstance;

	[SerializeField] private static IDictionary<string, Quest> activeQuestInstancesDict;
	[SerializeField] private static List<Quest> completedQuestInstances;

	void Awake()
	{
		if (activeQuestInstancesDict == null || completedQuestInstances == null)
		{
			activeQuestInstancesDict = new Dictionary<string, Quest>();
			completedQuestInstances = new List<Quest>();
		}
		HUDManager.manager.journalController.BuildExistingQuestList(activeQuestInstancesDict.Values);
		HUDManager.manager.journalController.BuildExistingQuestList(completedQuestInstances);
	}

	public static bool CheckForActiveQuest(string questID)
	{
		return activeQuestInstancesDict.ContainsKey(questID);
	}

	public static bool CheckForCompletedQuest(string questID)
	{
		return completedQuestInstances.Exists((q) => q.id == questID);
	}

	public static bool CheckForActiveTasks(DialogueGraph.DialogueNodeTaskData taskData, bool b_CheckIsComplete)
	{
		if (activeQuestInstancesDict.TryGetValue(taskData.questState.questID, out Quest quest))
		{
			// A task counts only if it is in the quest's current state; b_CheckIsComplete then
			// chooses between existence and completion.
			if (quest.TryGetTaskFromCurrentQuestState(taskData.questState.id, taskData.task.id) is Task t)
			{
				if (!b_CheckIsComplete)
					return true;
				else 
					return t.isComplete;
			}
		}
		return false;
	}

	public static void AddQuest(string questID)
	{
		Quest q = QuestDatabase.GetQuestInstance(questID);
		Debug.Log(q.id + " added");
		q.StartQuest();
		// Dictionary.Add throws if a quest with this ID is already active.
		activeQuestInstancesDict.Add(q.id, q);
		HUDManager.manager.journalController.AddQuest(q);
	}

	public static bool UpdateQuestTaskFromDialogue(DialogueGraph.DialogueNodeTaskData taskDialogueNodeData, int progressAmount)
	{
		if (activeQuestInstancesDict.TryGetValue(taskDialogueNodeData.questState.questID, out Quest q))
		{
			Task t;
			if ((t = q.TryGetTaskFromCurrentQuestState(taskDialogueNodeData.questState.id, taskDialogueNodeData.task.id)) != null)
			{
				if (t.UpdateProgress(progressAmount)) //instancedTask is immediately updated, however the quest manager will not be able to register it as complete instantaneously
				{
					// The quest is checked and the journal refreshed only when UpdateProgress
					// returns true, and only then does this method return true.
					if (q.CheckQuestStateCompletion())
					{
						activeQuestInstancesDict.Remove(q.id);
						completedQuestInstances.Add(q);
					}
					HUDManager.manager.journalController.Debug_UpdateQuestText(q);
					return true;
				}
			}
		}
		else
		{
			Debug.LogError("ERROR: Task \"" + taskDialogueNodeData.task.id + "\" does not exist in active quests");
		}
		return false;
	}

	public static void UpdateFightTask(int progressAmount)
	{
		// Iterates a copy of the values because completed quests are removed from the dictionary
		// inside the loop.
		foreach (Quest q in new List<Quest>(activeQuestInstancesDict.Values))
		{
			Task t;
			// Matches by nextFightTaskInstance's ID, so it must be set first; every active quest
			// whose current state holds that task advances.
			if ((t = q.currentQuestState.instancedTasks.Find((x) => x.id == nextFightTaskInstance.id)) != null)
			{
				t.UpdateProgress(progressAmount);
				if (q.CheckQuestStateCompletion())
				{
					activeQuestInstancesDict.Remove(q.id);
					completedQuestInstances.Add(q);
				}
				HUDManager.manager.journalController.Debug_UpdateQuestText(q);
			}
		}
	}

	public static List<FightTask> GetActiveFightTaskInstances()
	{
		List<FightTask> fightTasks = new List<FightTask>();
		foreach (Quest q in activeQuestInstancesDict.Values)
		{
			foreach (Task instancedTask in q.currentQuestState.instancedTasks)
			{
				if (instancedTask is FightTask fightTask)
				{
					fightTasks.Add(fightTask);
				}
			}
		}
		return fightTasks;
	}
}
