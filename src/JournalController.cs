/*
 * Lists one text line per quest in the journal, keyed by quest id so a line can be found and
 * rewritten later.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class JournalController : MonoBehaviour
{
    [SerializeField] private GameObject questLineElementPrefab;
    [SerializeField] private Transform questListTransform;

    private IDictionary<string, TextDisplayController> questListDict = new Dictionary<string, TextDisplayController>();

    public void BuildExistingQuestList(ICollection<Quest> questInstances)
    {
        foreach (var instance in questInstances)
        {
            AddQuest(instance);
        }
    }

    public void AddQuest(Quest questInstance)
    {
        TextDisplayController newQuest = Instantiate(questLineElementPrefab, questListTransform).GetComponent<TextDisplayController>();
        newQuest.UpdateQuestText(questInstance);

        // A duplicate id makes Add throw after the line is already created in the list.
        questListDict.Add(questInstance.id, newQuest);
    }

    public void Debug_UpdateQuestText(Quest questInstance)
    {
        // Ids with no line are ignored.
        if (questListDict.TryGetValue(questInstance.id, out TextDisplayController textDisplayController))
        {
            textDisplayController.UpdateQuestText(questInstance);
        }
    }
}
