/*
 * Writes quest text into two text fields. The title shows the quest name, its current state id and
 * a green Complete once QuestManager no longer lists the quest as active. The secondary text gets
 * one line for each task.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TextDisplayController : MonoBehaviour
{
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI secondaryText;

    public void SetTitleTextActive(bool state)
    {
        titleText.gameObject.SetActive(state);
    }

    public void SetSecondaryTextActive(bool state)
    {
        secondaryText.gameObject.SetActive(state);
    }

    public void UpdateQuestText(Quest questInstance)
    {
        //Update title text
        titleText.SetText(questInstance.questDisplayName + " - Current State ID: " + questInstance.currentQuestState.id + (QuestManager.CheckForActiveQuest(questInstance.id) ? "" : HUDManager.GetTextWithColor(" Complete", Color.green)));

        //Update each node's text
        string tempString = "";
        // Tasks from every node are listed, not only the current state. A visible unfinished task
        // shows, for example, "State ID: 2 Gather 1 / 3".
        foreach (QuestGraph.QuestStateNode node in questInstance.nodes)
        {
            //Update each task's text for this node
            foreach (Task task in node.instancedTasks)
            {
                //Show completeness or progress if necessary
                string suffixString = task.isComplete ? HUDManager.GetTextWithColor(" Complete", Color.green) : (task.isProgressVisible ? (" " + task.currentProgress + " / " + task.instanceProgressGoal) : "");
                tempString += "State ID: " + node.id + " " + task.taskDisplayName + suffixString + "\n";
            }
        }
        // The old list is replaced. A quest whose nodes have no tasks leaves the field empty.
        secondaryText.SetText(tempString);
    }
}
