using System;
using System.Collections.Generic;
using UnityEngine;
using XNode;

/// <summary>
/// Nodes of a Quest graph. A quest state links to the states that may follow it through
/// outputQuestNodes.
/// </summary>
public static class QuestGraph
{
    public class QuestStateNode : Node
    {
        public int id;
        public List<TaskData> taskDataList = new List<TaskData>();
        public List<QuestStateNode> outputQuestNodes = new List<QuestStateNode>();

        [HideInInspector] public List<Task> instancedTasks = new List<Task>();

        /// <summary>
        /// The id of the quest this state belongs to.
        /// </summary>
        public string questID
        {
            get { return (graph as Quest).id; }
        }

        /// <summary>
        /// Readies a state of a quest copy: each task entry points at its working copy in
        /// instancedTasks (one per entry, in the same order), and each next state at the node of
        /// this graph that stands where it stands in its own graph, since a graph copy keeps the
        /// nodes' references to the original nodes.
        /// </summary>
        public void InitializeQuestState()
        {
            for (int i = 0; i < taskDataList.Count; i++)
            {
                taskDataList[i].task = instancedTasks[i];
            }

            for (int i = 0; i < outputQuestNodes.Count; i++)
            {
                outputQuestNodes[i] = graph.nodes[outputQuestNodes[i].graph.nodes.IndexOf(outputQuestNodes[i])] as QuestStateNode;
            }
        }
    }

    [Serializable]
    public class TaskData
    {
        public Task task;
        public int progressGoal;
    }
}
