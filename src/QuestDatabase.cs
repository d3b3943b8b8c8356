/*
 * Loads quest and task assets from "QuestData/Quests" and "QuestData/Tasks" into static
 * dictionaries keyed by lowercased asset name. Each key is written back into the asset's id, and
 * repeated ids are logged as errors. Lookups call ValidateDatabase, which loads once until
 * ClearDatabase resets the flag. GetQuestInstance copies a quest and, for each state node of the
 * copy, builds fresh task instances through GetTaskInstance, initializes each with the quest id
 * and its progress goal, then initializes the state. GetQuestDisplayNameFromID never triggers
 * loading, so a load must happen before it is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestDatabase : MonoBehaviour
{
    public static IDictionary<string, Quest> questDictionary;
    public static IDictionary<string, Task> taskDictionary;

    static bool isDatabaseLoaded = false;  // Whether or not the database has been loaded yet
    private static void ValidateDatabase() // Load the database if needed
    {
        if (!isDatabaseLoaded) { LoadDatabase(); }
    }
    public static void LoadDatabase()  // If database is loaded, does nothing, else load the database
    {
        if (isDatabaseLoaded) { return; }
        // Set before loading because ForceLoadDatabase calls ValidateDatabase, which would
        // otherwise re-enter LoadDatabase.
        isDatabaseLoaded = true;
        ForceLoadDatabase();
    }
    public static void ForceLoadDatabase()  // Loads the database
    {
        ValidateDatabase();
        // Fresh dictionaries replace any previous ones, so a direct call to ForceLoadDatabase
        // discards earlier entries instead of merging with them.
        questDictionary = new Dictionary<string, Quest>();
        taskDictionary = new Dictionary<string, Task>();
        
        foreach (var questData in Resources.LoadAll<Quest>("QuestData/Quests"))
        {
            // Set id names to lowercase
            questData.id = questData.name.ToLower();

            // Because ids are lowercased, assets whose names differ only in case, such as Intro
            // and intro, collide; the one read later is reported and skipped.
            if (!questDictionary.ContainsKey(questData.id))
            {
                questDictionary.Add(questData.id, questData);
            }
            else
            {
                Debug.LogError($"ERROR: repeat quest ID \"{questData.id}\"");
            }
        }

        foreach (var taskData in Resources.LoadAll<Task>("QuestData/Tasks"))
        {
            // Set id names to lowercase
            taskData.id = taskData.name.ToLower();

            if (!taskDictionary.ContainsKey(taskData.id))
            {
                taskDictionary.Add(taskData.id, taskData);
            }
            else
            {
                Debug.LogError($"ERROR: repeat task ID \"{taskData.id}\"");
            }
        }
    }
    public static void ClearDatabase()  // Remove and reset our database of items
    {
        isDatabaseLoaded = false;
        questDictionary.Clear();
        taskDictionary.Clear();
    }

    public static string GetQuestDisplayNameFromID(string questID)
    {
        // Looks up the id exactly as given, unlike GetQuestInstance, which lowercases it, so a
        // mixed-case id misses here.
        if (questDictionary.TryGetValue(questID, out Quest quest))
        {
            return quest.questDisplayName;
        }

        Debug.LogError($"ERROR: quest with id \"{questID}\" not found.");
        return "QUEST NOT FOUND";
    }

    public static Quest GetQuestInstance(string questID) // returns a quest instance from the database
    {
        ValidateDatabase();

        if (questDictionary.TryGetValue(questID.ToLower(), out Quest quest))
        {
            // The copy, not the stored asset, receives the instanced tasks and initialized states
            // below, and its id is taken from the original.
            Quest questInstance = quest.Copy() as Quest;
            questInstance.id = quest.id;
            foreach (QuestGraph.QuestStateNode state in questInstance.nodes)
            {
                List<Task> instancedTasksList = new List<Task>();
                foreach (QuestGraph.TaskData taskData in state.taskDataList)
                {
                    // GetTaskInstance lowercases this id before looking it up.
                    Task taskInstance = GetTaskInstance(taskData.task.id);
                    // Each task receives its owning quest's id and the goal set on this state
                    // node, so two nodes that use the same task get separate instances and goals.
                    taskInstance.Initialize(quest.id, taskData.progressGoal);
                    instancedTasksList.Add(taskInstance);
                }
                state.instancedTasks = instancedTasksList;
                // Called only after instancedTasks is filled, so it sees this state's new tasks.
                state.InitializeQuestState();
            }

            return questInstance;
        }

        Debug.Log("ERROR: Quest " + questID + " not found in database.");
        return null;
    }
    private static Task GetTaskInstance(string id) // Returns an instantiated copy of the corresponding task from the dictionary.
    {
        ValidateDatabase();

        if (taskDictionary.TryGetValue(id.ToLower(), out Task task))
        {
            // Instantiate makes a copy, and the id is then set on that copy from the asset.
            Task taskInst = Instantiate(task);
            taskInst.id = task.id;
            return taskInst;
        }

        Debug.Log("ERROR: Task " + id + " not found in database.");
        return null;
    }
}
