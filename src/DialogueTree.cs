using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using XNode;

[CreateAssetMenu(fileName = "New Dialogue Tree", menuName = "Dialogue Tree")]
public class DialogueTree : NodeGraph
{
    [Header("Debug Only")]
    [SerializeField] DialogueGraph.DialogueNode currentNode;
    
    public DialogueGraph.DialogueNode startNode;
    [SerializeField] TownNPCController npcSpeaker;

    public void StartDialogue(string newName)
    {
        DialogueManager.manager.ShowDialogueWindow(newName, this);
        ChangeCurrentNodeFromPrompt(startNode);
    }

    public void ChangeCurrentNodeFromPrompt(DialogueGraph.DialogueNode nextNode)
    {
        if (nextNode.taskToCompleteData.questState)
        {
            //if the requirements fail, return to sender
            if (!QuestManager.UpdateQuestTaskFromDialogue(nextNode.taskToCompleteData, 1))
            {
                DialogueManager.manager.SetTerminalDialogueNode(nextNode.taskToCompleteData.task.failureDialogueText);
                // Returns before currentNode changes, so the previous node stays current.
                return;
            }
        }
        //Add quests if the given quest array is set
        if (nextNode.giveQuests != null)
        {
            foreach (Quest q in nextNode.giveQuests)
            {
                QuestManager.AddQuest(q.id);
            }
        }
        //If the current dialogue node has no output dialogue nodes, we're done so end the conversation
        if (nextNode.CheckIsTerminal())
        {
            // A terminal node only shows its text. currentNode is left on the node that offered
            // it.
            DialogueManager.manager.SetTerminalDialogueNode(nextNode.dialogueText);
        }
        else
        {
            List<string> firstList = new List<string>();
            List<string> lastList = new List<string>();

            // Only available options are listed. Options that end the conversation are placed
            // after those that continue it.
            foreach (DialogueGraph.DialogueNode n in nextNode.outputDialogueNodes)
            {
                if (n.CheckDialogueNodeAvailability())
                {
                    if (n.CheckIsTerminal())
                    {
                        lastList.Add(n.promptText);
                    }
                    else
                    {
                        firstList.Add(n.promptText);
                    }
                }
            }
            DialogueManager.manager.SetNewDialogueNode(Enumerable.Concat(firstList, lastList).ToList(), nextNode.dialogueText);

            //Then change the current node to the new node
            currentNode = nextNode;
        }
    }

    /// <summary>
    /// Picks the marker an NPC shows by searching the graph depth-first from startNode.
    /// </summary>
    public NPCStatusIcon UpdateNPCIcon()
    {
        //reset the visited flag (done differently each time because the graph needs to be able to be traversed on enable as well as on next dialogue)
        foreach (DialogueGraph.DialogueNode n in nodes)
        {
            // isVisited stops the search from looping on cycles, so it must be cleared before
            // every search.
            n.isVisited = false;
        }

        return NPCRecursiveQuestIconCheck(startNode);
    }
    
    NPCStatusIcon NPCRecursiveQuestIconCheck(DialogueGraph.DialogueNode node)
    {
        node.isVisited = true;
        //if it's a task with valid quest state in it, return it
        if (node.taskToCompleteData != null && node.taskToCompleteData.task != null && node.taskToCompleteData.task.RequirementsCheck())
        {
            return NPCStatusIcon.QUESTION;
        }
        //Give quest check
        if (node.giveQuests != null && node.giveQuests.Count > 0)
        {
            return NPCStatusIcon.EXCLAMATION;
        }
        //terminal node check
        if (node.CheckIsTerminal())
        {
            return NPCStatusIcon.NONE;
        }
        //if neither, start recursively checking
        foreach (DialogueGraph.DialogueNode n in node.outputDialogueNodes)
        {
            if (!n.isVisited && n.CheckDialogueNodeAvailability())
            {
                NPCStatusIcon returnedVal = NPCRecursiveQuestIconCheck(n);
                //return the value if there is anything in the tree
                if (returnedVal!= NPCStatusIcon.NONE)
                {
                    return returnedVal;
                }
            }
        }
        //If no values are found return none
        return NPCStatusIcon.NONE;
    }

    public void GiveUserPrompt(string prompt)
    {
        // Prompts go to the node last set by ChangeCurrentNodeFromPrompt.
        currentNode.GivePrompt(prompt);
    }
}
