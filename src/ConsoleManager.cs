/*
 * Runs an in-game developer console toggled by the backquote key: a coroutine slides the panel's
 * bottom edge between two heights and only then flips isConsoleShown and the hotkey lock. While it
 * is shown, Enter starts SubmitAndUpdateTextCoroutine, which echoes the line, matches its first
 * space-separated word to a command acting on the two players, the game or the scene, logs the
 * result and records the line in commandHistory. Up and Down walk that history through an index
 * that Enter and Escape move just past the newest entry. The GameManager is cached in Start, and
 * every command reads it from there.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConsoleManager : MonoBehaviour
{
    /// <summary>
    /// Seconds for one slide, measured in unscaled time.
    /// </summary>
    private const float consoleMoveDuration = 0.5f;

    [SerializeField]
    private RectTransform consolePanelRect;

    [SerializeField]
    private TextMeshProUGUI consoleText;

    [SerializeField]
    private TMP_InputField consoleInputField;

    [SerializeField]
    private ScrollRect consoleScrollRect;

    [SerializeField]
    private ContentSizeFitter consoleTextContentSizeFitter;

    /// <summary>
    /// Flips only when a slide finishes, so during the animation it still holds the old state.
    /// </summary>
    private bool isConsoleShown;
    private GameManager gameManager;

    [SerializeField]
    private List<string> commandHistory;

    /// <summary>
    /// Ranges from 0 to the history count, where the count means just past the newest entry.
    /// </summary>
    [SerializeField]
    private int currentCommandHistoryIndex;

    void Awake()
    {
        // The panel object stays active; showing and hiding are done by moving it, not by toggling
        // it.
        consolePanelRect.gameObject.SetActive(true);
        commandHistory = new List<string>();
    }

    // Start is called before the first frame update
    void Start()
    {
        gameManager = GameManager.manager;
    }

    //Toggle console in and out with a tilde press (console key)
    private void ToggleConsole()
    {
        // A press during a slide restarts it from the current height; since isConsoleShown has not
        // flipped yet, the new slide heads for the same end point.
        StopAllCoroutines();
        StartCoroutine(ToggleConsoleCoroutine());
    }

    private IEnumerator ToggleConsoleCoroutine()
    {
        float startPosition = consolePanelRect.offsetMin.y;

        // When shown, the slide goes to the full screen height divided by this object's vertical
        // scale; when hidden, to the given fraction of that height.
        float endPosition = isConsoleShown ? (Screen.height / this.transform.localScale.y) : (0.46296296f * (Screen.height / this.transform.localScale.y));
        float time = 0f;

        while (time < consoleMoveDuration)
        {
            float t = time / consoleMoveDuration; //t from 0 to 1
            // Smoothstep easing: t 0.25 becomes 0.15625 and t 0.5 stays 0.5.
            t = t * t * (3f - 2f * t); //Interpolated t for speeding up start and slowing down finish

            consolePanelRect.offsetMin = new Vector2(consolePanelRect.offsetMin.x, Mathf.Lerp(startPosition, endPosition, t));

            // Unscaled time keeps the slide moving when the game's time scale is 0.
            time += Time.unscaledDeltaTime;
            yield return null;
        }
        // The loop stops before t reaches 1, so the end value is set exactly here.
        consolePanelRect.offsetMin = new Vector2(consolePanelRect.offsetMin.x, endPosition);

        isConsoleShown = !isConsoleShown;

        if (isConsoleShown)
        {
            consoleInputField.text = ""; //Clear typebox on open
            consoleInputField.ActivateInputField();
        }
        else
        {
            consoleInputField.DeactivateInputField();
        }

        // Hotkeys are locked exactly while the console is shown.
        HUDManager.isHotKeyLock = isConsoleShown;
    }

    //Add a line to console text
    private void AddConsoleLine(string s, bool b_appendNewline = true)
    {
        var character = b_appendNewline ? '\n' : ' ';
        // Every line starts on a new row; with b_appendNewline the text ends in a newline,
        // otherwise in a space, e.g. "ok" becomes "\nok\n".
        consoleText.text += "\n" + s + character;
    }

    //Perform action and update text accordingly
    private void SubmitText()
    {
        StartCoroutine(SubmitAndUpdateTextCoroutine());
    }

    //Handles text submission and updates console accordingly
    private IEnumerator SubmitAndUpdateTextCoroutine()
    {
        //print line regardless of any changes
        AddConsoleLine(">> " + consoleInputField.text, false);

        // An empty line splits into one empty string, which reaches the blank-command branch and
        // prints nothing.
        string[] inputs = consoleInputField.text.Split(' ');
        if (inputs.Length > 0)
        {
            if (inputs[0] == "h" || inputs[0] == "help")
            {
                AddConsoleLine("(k)ill\n(r)efresh\n(res)et\n(c)ooldown\n(f)ree\n(d)amage\n(reb)uild\nend\n(s)kill(p)oint]\n(t)ele(p)ort\nenable_arena_(shop)");
            }
            //kill current player
            else if (inputs[0] == "k" || inputs[0] == "kill")
            {
                // With no argument both players are affected; an argument other than 1 or 2 does
                // nothing and prints nothing, and refresh, free and end follow the same pattern.
                if (inputs.Length == 1)
                {
                    gameManager.playerController_1.KillMe();
                    gameManager.playerController_2.KillMe();
                    AddConsoleLine("Killed player1 and player2");
                }
                else if (inputs[1] == "1")
                {
                     gameManager.playerController_1.KillMe();
                    AddConsoleLine("Killed player1");
                }
                else if (inputs[1] == "2")
                {
                    gameManager.playerController_2.KillMe();
                    AddConsoleLine("Killed player2");
                }
            }
            //refresh stats
            else if (inputs[0] == "r" || inputs[0] == "refresh")
            {
                if (inputs.Length == 1)
                {
                    gameManager.playerController_1.GetComponent<CharacterStatController>().RefillAllResources(false);
                    gameManager.playerController_2.GetComponent<CharacterStatController>().RefillAllResources(false);
                    AddConsoleLine("Refreshed resources for player1 and player2");
                }
                else if (inputs[1] == "1")
                {
                    gameManager.playerController_1.GetComponent<CharacterStatController>().RefillAllResources(false);
                    AddConsoleLine("Refreshed resources player1");
                }
                else if (inputs[1] == "2")
                {
                    gameManager.playerController_2.GetComponent<CharacterStatController>().RefillAllResources(false);
                    AddConsoleLine("Refreshed resources for player2");
                }
            }
            //restart room
            else if (inputs[0] == "reset" || inputs[0] == "res")
            {
                // The hotkey lock is static, so it is cleared here before the scene reloads with
                // the console still shown.
                HUDManager.isHotKeyLock = false;
                DataManager.manager.ReloadScene();
            }
            else if (inputs[0] == "c" || inputs[0] == "cooldown")
            {
                //Sorry enemies! Player only for now.
                gameManager.playerController_1.UpdateAllCooldowns(0);
                AddConsoleLine("Refreshed cooldowns for player");
            }
            else if (inputs[0] == "f" || inputs[0] == "free")
            {
                if (inputs.Length == 1)
                {
                    // Each call toggles that player's setting and its return value is printed;
                    // this first line ends in a space instead of a newline.
                    AddConsoleLine("Player 1 free skill costs: " + gameManager.playerController_1.DebugToggleFreeSkillCosts().ToString(), false);
                    AddConsoleLine("Player 2 free skill costs: " + gameManager.playerController_2.DebugToggleFreeSkillCosts().ToString());
                }
                else if (inputs[1] == "1")
                {
                    AddConsoleLine("Player 1 free skill costs: " + gameManager.playerController_1.DebugToggleFreeSkillCosts().ToString());
                }
                else if (inputs[1] == "2")
                {
                    AddConsoleLine("Player 2 free skill costs: " + gameManager.playerController_2.DebugToggleFreeSkillCosts().ToString());
                }
            }
            else if (inputs[0] == "d" || inputs[0] == "damage")
            {
                float damage = 0;
                // Needs exactly three words with a float third word, e.g. "d 2 15.5"; a valid
                // amount for an ID other than 1 or 2 does nothing.
                if (inputs.Length != 3 || !float.TryParse(inputs[2], out damage))
                {
                    AddConsoleLine("Invalid damage command. Expecting: (d)amage [userID] [<float>damage]");
                }
                else if (inputs[1] == "1")
                {
                    // Damage is applied with no source objects and the default hit type.
                    gameManager.playerController_1.GetHit(damage, null, null, null, HitType.DEFAULT);
                    AddConsoleLine(damage + " damage applied to player 1");
                }
                else if (inputs[1] == "2")
                {
                    gameManager.playerController_2.GetHit(damage, null, null, null, HitType.DEFAULT);
                    AddConsoleLine(damage + " damage applied to player 2");
                }
            }
            else if (inputs[0] == "reb" || inputs[0] == "rebuild")
            {
                gameManager.playerController_1.DebugRebuildSkills();
                gameManager.playerController_2.DebugRebuildSkills();

                AddConsoleLine("Rebuilt all player skill data.");
            }
            else if (inputs[0] == "end")
            {
                if (inputs.Length == 1)
                {
                    // With no argument player 1 is treated as the winner.
                    gameManager.EndGame(true);
                    AddConsoleLine("Ending game, player 1 won.");
                }
                else if (inputs[1] == "1")
                {
                    gameManager.EndGame(true);
                    AddConsoleLine("Ending game, player 1 won.");
                }
                else if (inputs[1] == "2")
                {
                    gameManager.EndGame(false);
                    AddConsoleLine("Ending game, player 2 won.");
                }
            }
            else if (inputs[0] == "sp" || inputs[0] == "skillpoint")
            {
                if (inputs.Length == 1)
                {
                    gameManager.ModifySkillPointCount(10);
                    AddConsoleLine("Added 10 skill points.");
                }
                else
                {
                    int points;
                    // Any int, negative ones included, goes straight to ModifySkillPointCount;
                    // "sp" alone adds 10.
                    if (int.TryParse(inputs[1], out points))
                    {
                        gameManager.ModifySkillPointCount(points);
                        AddConsoleLine($"Added {points} skill points.");
                    }
                    else
                    {
                        AddConsoleLine("Invalid skillpoint command. Expecting: (s)kill(p)oint [<int>amount to add]");
                    }
                }
            }
            else if (inputs[0] == "tp" || inputs[0] == "teleport")
            {
                int sceneIndex;
                if (inputs.Length == 1 || !int.TryParse(inputs[1], out sceneIndex))
                {
                    AddConsoleLine("Invalid teleport command. Expecting: (t)ele(p)ort [scene index] \n0: main menu\n1: town\n2: arena");
                }
                else
                {
                    // The static hotkey lock is cleared before the scene change, as in reset.
                    HUDManager.isHotKeyLock = false;
                    UnityEngine.SceneManagement.SceneManager.LoadScene(sceneIndex);
                }
            }
            else if (inputs[0] == "shop" || inputs[0] == "enable_arena_shop")
            {
                int valueToSet;
                if (inputs.Length == 1 || !int.TryParse(inputs[1], out valueToSet))
                {
                    AddConsoleLine("Invalid enable_arena_shop command. Expecting: enable_arena_(shop) [0 or 1] to toggle shop tab");
                }
                else
                {
                    // Only the scene named arenatest1 accepts this command.
                    if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "arenatest1")
                    {
                        AddConsoleLine("\"enable_arena_shop\" command only valid in arena scene.");
                    }
                    else
                    {
                        // Visibility uses the raw text, not the parsed number, so any argument but
                        // exactly "0" counts as on; "00" parses to 0 yet opens the shop.
                        HUDManager.manager.SetTabVisibilityState(inputs[1] != "0", HUDManager.PanelTabType.SHOP);
                        AddConsoleLine(inputs[1] != "0" ? "Arena Shop Enabled; Generated new shop items." : "Closing Shop Tab.");
                        if (inputs[1] != "0")
                        {
                            // Shop 0 is regenerated and shown each time the tab is turned on.
                            ShopManager.manager.RefreshShop(0);
                            ShopManager.manager.SwitchItemsByShopID(0);
                        }
                    }
                }
            }
            //skip blank commands
            else if (inputs.Length != 0 && !string.IsNullOrWhiteSpace(inputs[0]))
            {
                AddConsoleLine(inputs[0] + " is not a recognized command.");
            }
            // Recorded before the first yield, so Update's index reset in the same frame already
            // sees the new entry.
            commandHistory.Add(consoleInputField.text);
        }

        // The size fitter runs only for this rebuild and the frame that follows, then is switched
        // off.
        consoleTextContentSizeFitter.enabled = true;

        //Wait for update
        LayoutRebuilder.ForceRebuildLayoutImmediate(consolePanelRect);
        yield return new WaitForEndOfFrame();

        // After that the view is set to (0, 0), the bottom of the scroll area, so the newest line
        // stays in view.
        consoleTextContentSizeFitter.enabled = false;

        //Lock scroll
        consoleScrollRect.normalizedPosition = new Vector2(0, 0);

        //reset input string
        consoleInputField.text = "";
        consoleInputField.ActivateInputField();
    }

    /// <summary>
    /// Points just past the newest entry; with an empty history the index stays as it was.
    /// </summary>
    private void ResetCommandHistoryIndex()
    {
        if (commandHistory.Count > 0)
            currentCommandHistoryIndex = commandHistory.Count;
    }

    /// <summary>
    /// Up arrow: moves the index toward older entries, then returns the entry there, and stays on
    /// the oldest one.
    /// </summary>
    private string GetNextCommandInHistory()
    {
        if (commandHistory.Count > 0)
            return currentCommandHistoryIndex != 0 ? commandHistory[--currentCommandHistoryIndex] : commandHistory[0];
        else
            return "";
    }

    /// <summary>
    /// Down arrow: moves toward newer entries and stops on the newest; from the past-the-end index
    /// it returns the newest without moving, e.g. with 3 entries and index 3 it gives entry 2.
    /// </summary>
    private string GetPrevCommandInHistory()
    {
        if (commandHistory.Count > 0)
            return currentCommandHistoryIndex < commandHistory.Count - 1 ? commandHistory[++currentCommandHistoryIndex] : commandHistory[commandHistory.Count - 1];
        else
            return "";
    }

    // Update is called once per frame
    void Update()
    {
        //always allow (~) to toggle the console
        if (Input.GetKeyDown(KeyCode.BackQuote))
        {
            ToggleConsole();
        }

        // Every key below acts only while the console is shown.
        if (isConsoleShown)
        {
            //Attempt to submit on enter or keypad enter
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                SubmitText();
                // Runs after the coroutine has added the new command before its first yield, so the
                // index points just past it.
                ResetCommandHistoryIndex();
            }
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                // Tab puts focus back in the input field.
                consoleInputField.ActivateInputField();
            }
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape drops the typed text and returns history browsing to the newest end.
                ResetCommandHistoryIndex();
                consoleInputField.text = "";
            }
            if(Input.GetKeyDown(KeyCode.UpArrow))
            {
                consoleInputField.text = GetNextCommandInHistory();
            }
            if(Input.GetKeyDown(KeyCode.DownArrow))
            {
                consoleInputField.text = GetPrevCommandInHistory();
            }
        }
    }
}
