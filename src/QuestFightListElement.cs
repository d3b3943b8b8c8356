/*
 * One row in a fight list. Initialize labels it with its quest's display name, and a click stores
 * the task as QuestManager's next fight task and shows that task in the fight modal.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

public class QuestFightListElement : MonoBehaviour
{
    #region Variables
    [SerializeField] private Image backgroundImage;
    [SerializeField] private TextMeshProUGUI titleText;
    #endregion

    #region Functions
    public void Initialize(FightTask t, FightModalController fightModalController)
    {
        GetComponent<Button>().onClick.AddListener(delegate {
            QuestManager.nextFightTaskInstance = t;
            fightModalController.SwitchFightDisplay(t, backgroundImage);
        });
        titleText.SetText(QuestDatabase.GetQuestDisplayNameFromID(t.questID));
    }
    #endregion Functions
}
