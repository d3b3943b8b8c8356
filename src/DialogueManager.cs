/*
 * Drives the dialogue window. ShowDialogueWindow attaches a DialogueTree. Nodes are then shown by
 * SetNewDialogueNode, which builds numbered reply buttons that pass the chosen prompt to the
 * tree's GiveUserPrompt. SetTerminalDialogueNode instead builds a single leave button that closes
 * the window and refreshes the town NPC quest icons. Update lets number and keypad keys press the
 * matching button while a tree is attached. The canvas group and the current tree are static and
 * shared by every instance, while manager holds the first instance that woke.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using HUDExtensionMethods;

public class DialogueManager : MonoBehaviour
{
    public static DialogueManager manager;
    static CanvasGroup canvasGroup;

    [Header("Refs")]
    public TextMeshProUGUI NPCNameText;
    public TextMeshProUGUI NPCTextDisplay;
    public RectTransform dialogueOptionsContainer;
    [Header("Prefabs")]
    public GameObject dialogueOptionPrefab;

    static DialogueTree currentDialogueTree;
    const string leaveText = "(leave)";


    private void Awake()
    {
        // Only the first instance to wake becomes manager, but any later instance still overwrites
        // the shared canvasGroup.
        if (manager == null)
        {
            manager = this;
        }
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void ShowDialogueWindow(string NPCName, DialogueTree newDialogue)
    {
        currentDialogueTree = newDialogue;
        NPCNameText.SetText(NPCName);

        canvasGroup.SetState(true);
    }
    public static void CloseDialogueWindow()
    {
        canvasGroup.SetState(false);
        currentDialogueTree = null;
    }

    public void SetNewDialogueNode(List<string> dialogueStringOptions, string newNPCText)
    {
        NPCTextDisplay.SetText(newNPCText);

        // Remove old prompt options
        foreach (Transform child in dialogueOptionsContainer)
        {
            // Unity defers Destroy to the end of the frame, so the old buttons still count as
            // children of the container during the rest of this frame.
            Destroy(child.gameObject);
        }

        // Add new user prompt options
        for (int i = 0; i < dialogueStringOptions.Count; ++i)
        {
            string prompt = dialogueStringOptions[i];

            GameObject dialogueOption = Instantiate(dialogueOptionPrefab, dialogueOptionsContainer);
            // Labels are 1-based to line up with the number keys read in Update; the first prompt
            // shows as "1. " followed by its text.
            dialogueOption.GetComponentInChildren<TextMeshProUGUI>().SetText($"{i+1}. {prompt}");
            dialogueOption.GetComponent<Button>().onClick.RemoveAllListeners();
            // The lambda captures this iteration's prompt. It reads currentDialogueTree when the
            // button is clicked, not when the button is created.
            dialogueOption.GetComponent<Button>().onClick.AddListener(() => currentDialogueTree.GiveUserPrompt(prompt));
        }
    }
    public void SetTerminalDialogueNode(string newNPCText)
    {
        NPCTextDisplay.SetText(newNPCText);

        // Remove old prompt options
        foreach (Transform child in dialogueOptionsContainer)
        {
            Destroy(child.gameObject);
        }

        GameObject dialogueOption = Instantiate(dialogueOptionPrefab, dialogueOptionsContainer);
        dialogueOption.GetComponentInChildren<TextMeshProUGUI>().SetText($"1. {leaveText}");
        dialogueOption.GetComponent<Button>().onClick.RemoveAllListeners();
        // The window is closed first, so currentDialogueTree is already null when the quest icons
        // are refreshed.
        dialogueOption.GetComponent<Button>().onClick.AddListener(() =>
        {
            CloseDialogueWindow();
            TownManager.UpdateAllNPCQuestIcons();
        });
    }

    private void Update()
    {
        // Keys are read only while a tree is attached and at least one option exists.
        if (currentDialogueTree != null && dialogueOptionsContainer.childCount > 0)
        {
            for (int i = 0; i < dialogueOptionsContainer.childCount; ++i)
            {
                // Button i is paired with entry i of both KeyBinder tables, so those tables need
                // at least as many entries as there are buttons.
                if (Input.GetKeyDown(KeyBinder.numericKeyCodes[i]) || Input.GetKeyDown(KeyBinder.keypadNumericKeyCodes[i]))
                {
                    // Invoking onClick runs the same listener that a mouse click would.
                    dialogueOptionsContainer.GetChild(i).GetComponent<Button>().onClick.Invoke();
                }
            }
        }
    }
}
