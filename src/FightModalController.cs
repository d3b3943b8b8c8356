/*
 * Runs the fight selection modal: its open button fills a list with one line per active quest
 * fight task, each line reports a pick back through SwitchFightDisplay to update the highlight and
 * description, the close button empties the list, and the start button loads the arena scene. The
 * canvas group's state is switched on when the modal opens and off when it closes.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using HUDExtensionMethods;

public class FightModalController : MonoBehaviour
{
    [SerializeField]
    private GameObject questFightLinePrefab;
    [SerializeField]
    private Transform questFightListTransform;

    [SpaceAttribute(10f)]
    [SerializeField]
    private TextMeshProUGUI descriptionText;
    [SerializeField]
    private TextMeshProUGUI rewardText;

    [Header("Buttons")]
    [SerializeField]
    private Button fightModalButton;
    [SerializeField]
    private Button startButton;
    [SerializeField]
    private Button xButton;

    private Image selectedFightLineImage = null;
    private CanvasGroup canvasGroup;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();

        // Loads the arena scene by name.
        startButton.onClick.AddListener(() =>
        {
            SceneManager.LoadScene("arenatest1");
        });

        xButton.onClick.AddListener(() =>
        {
            canvasGroup.SetState(false);
            // Lines are destroyed on close so the next open does not stack a second set.
            foreach (Transform child in questFightListTransform) //clear out old buttons
            {
                GameObject.Destroy(child.gameObject);
            }
        });
        fightModalButton.onClick.AddListener(() =>
        {
            // Clears any previously chosen fight before the list is rebuilt.
            QuestManager.nextFightTaskInstance = null;
            canvasGroup.SetState(true);
            List<FightTask> tasks = QuestManager.GetActiveFightTaskInstances();

            foreach (FightTask t in tasks)
            {
                GameObject fightLine = GameObject.Instantiate(questFightLinePrefab, questFightListTransform);
                QuestFightListElement fightLineElement = fightLine.GetComponent<QuestFightListElement>();
                // Passing this lets the line call SwitchFightDisplay when it is picked.
                fightLineElement.Initialize(t, this);
            }
        });
    }

    public void SwitchFightDisplay(FightTask t, Image fightLineImage)
    {
        // Null on the first pick; after that the previous line goes back to white, so only one
        // line is grey at a time.
        if (selectedFightLineImage != null)
        {
            selectedFightLineImage.color = Color.white;
        }
        fightLineImage.color = Color.grey;
        selectedFightLineImage = fightLineImage;
        
        descriptionText.SetText(t.fightTaskDescription);
        rewardText.SetText("PLACEHOLDER");
    }
}
