using System;
using System.Collections.Generic;
using UnityEngine;
using XNode;

/// <summary>
/// Nodes of a DialogueTree graph. A node's options are the nodes in outputDialogueNodes, each shown
/// by its promptText.
/// </summary>
public static class DialogueGraph
{
    public class DialogueNode : Node
    {
        [TextArea(1, 5)]
        public string promptText;
        [TextArea(5, 40)]
        public string dialogueText;

        public List<Quest> giveQuests = new List<Quest>();
        public DialogueNodeTaskData taskToCompleteData = new DialogueNodeTaskData();
        public List<DialogueNode> outputDialogueNodes = new List<DialogueNode>();

        [HideInInspector] public bool isVisited;

        public bool CheckIsTerminal()
        {
            return outputDialogueNodes.Count == 0;
        }

        /// <summary>
        /// A node is offered when none of its quests is active or completed yet and, if it
        /// completes a task, that task is in the current state of an active quest and not done.
        /// </summary>
        public bool CheckDialogueNodeAvailability()
        {
            foreach (Quest q in giveQuests)
            {
                if (QuestManager.CheckForActiveQuest(q.id) || QuestManager.CheckForCompletedQuest(q.id))
                {
                    return false;
                }
            }

            if (taskToCompleteData.questState)
            {
                return QuestManager.CheckForActiveTasks(taskToCompleteData, false) && !QuestManager.CheckForActiveTasks(taskToCompleteData, true);
            }

            return true;
        }

        /// <summary>
        /// Moves the tree on to the first available option with the chosen prompt.
        /// </summary>
        public void GivePrompt(string prompt)
        {
            foreach (DialogueNode node in outputDialogueNodes)
            {
                if (node.promptText == prompt && node.CheckDialogueNodeAvailability())
                {
                    (graph as DialogueTree).ChangeCurrentNodeFromPrompt(node);
                    return;
                }
            }
        }
    }

    [Serializable]
    public class DialogueNodeTaskData
    {
        public QuestGraph.QuestStateNode questState;
        public Task task;
    }
}
