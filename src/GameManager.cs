/*
 * Sets up and runs a turn-based fight between two sides, and skips most of the fight setup when
 * the Town scene is active. Awake stores the static singleton, resets the team table and may give
 * player one the first turn. Start turns the quest's fight task, or a random fallback, into queued
 * opponent rounds, then activates and registers the first opponent. EndTurn lets summons finish,
 * ticks timed entities and starts the other user's turn. EndGame then either spawns the next
 * round's opponent or shows the victory or defeat modal. Round state lives in static fields that
 * the static RemainingNPCOpponentCheck reads.
 */
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static GameManager manager;
    public static Camera mainCam;
    /// <summary>
    /// True only when the active scene is named "Town"; Awake, Start and Update use it to skip
    /// fight logic.
    /// </summary>
    public static bool IsInTown { get { return SceneManager.GetActiveScene().name == "Town"; } }
    [SerializeField]
    private StatGenerator testStatGenerator;
    /// <summary>
    /// Team id given to every opponent; in the AI-vs-AI path player one is put on team 0.
    /// </summary>
    private const int aiTeamID = 1;
    [Header("Debug Modes")]
    public bool b_devMode = false;
    public bool b_demoMode = false;
    [Header("Other")]
    public bool player1FirstTurn = true;
    public bool b_AIvsAI;
    public bool b_enableMusic;

    [Header("User Refs")]
    public UserController playerController_1;
    public UserController playerController_2;

    //character system
    public static IDictionary<int,List<GameObject>> teamDictionary;
    public List<UserController> characterList = new List<UserController>();

    public static bool isEndOfGame = false;

    /// <summary>
    /// Set when a turn is handed out, in Awake, in the AI-vs-AI branch of Start, and in
    /// EndTurnWithDelay.
    /// </summary>
    public static UserController currentTurnUser;

    //ui menu stuff
    [HideInInspector]
    public Button[] buttonArray;
    [HideInInspector]
    public bool buttonInteractableState = true;

    //Experience
    [Header("Prefabs")]
    public Experience levelExperience;


    //summons that last throughout the entire battle
    public List<GameObject> timedEntities = new List<GameObject>();

    [Header("Debug")]
    public int turnCount = 1;

    private HUDManager HUDManager;

    [Header("Audio Refs")]
    public GameObject Score;
    public AudioMixer mixer;


    void Awake()
    {
        if (manager == null)
        {
            manager = this;
        }
        else if (manager != null)
        {
            Destroy(gameObject);
        }
        // Initialize Camera
        mainCam = Camera.main;
        //initialization for user info
        turnCount = 1;

        //character system
        teamDictionary = new Dictionary<int, List<GameObject>>();
        // Initialize player controllers
        if (player1FirstTurn && playerController_1 && !IsInTown && (!b_AIvsAI || QuestManager.nextFightTaskInstance is not null))
        {
            // With AI vs AI and no fight task the first turn is instead given after the
            // replacement player is built in Start.
            playerController_1.myTurn = true;
            currentTurnUser = playerController_1;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        HUDManager = HUDManager.manager;
        if (!IsInTown)
        {
            if (playerController_2)
            {
                // The scene's own player two is discarded; the opponent is taken from
                // upcomingRounds further down.
                Destroy(playerController_2.gameObject);
            }       
            // Holds one list per round, and each list holds that round's opponents, kept inactive
            // until their round starts.
            upcomingRounds = new List<List<UserController>>();
            FightTask currentFightTask = QuestManager.nextFightTaskInstance;
            if (currentFightTask is not null)
            {
                //Load current fight task as game scene
                for (int ii = 0; ii < currentFightTask.rounds.Length; ii++)
                {
                    var currentOpponents = new List<UserController>();
                    GameObject npc = null;
                    var roundData = currentFightTask.rounds[ii];
                    // A PREFAB entry instantiates its own prefab, while a RANDOM entry fills a
                    // blank humanoid with generated stats.
                    for (int jj = 0; jj < roundData.opponentData.Length; jj++)
                    {
                        if (roundData.opponentData[jj].opponentType == FightTask.OpponentType.PREFAB)
                        {
                            npc = Instantiate(roundData.opponentData[jj].opponentPrefab);
                        }
                        else if (roundData.opponentData[jj].opponentType == FightTask.OpponentType.RANDOM)
                        {
                            npc = Instantiate(CreatureDatabase.GetCreaturePrefabRef("NPC_humanoid_blank"));
                            CreatureGenerator.GenerateRandom_Humanoid(npc, testStatGenerator);
                        }
                        npc.GetComponent<UserController>().teamID = aiTeamID;
                        //ai controller reads in user controller's teamID for reference
                        npc.gameObject.SetActive(false);
                        currentOpponents.Add(npc.GetComponent<UserController>());
                    }
                    upcomingRounds.Add(currentOpponents);
                }
            }
            else
            {
                if (b_AIvsAI)
                {
                    // Player one is replaced by a generated humanoid on team 0, which gets the
                    // first turn that Awake held back and is registered like any character.
                    Destroy(playerController_1.gameObject);
                    var replacementPlayer = Instantiate(CreatureDatabase.GetCreaturePrefabRef("NPC_humanoid_blank"));
                    playerController_1 = replacementPlayer.GetComponent<UserController>();
                    CreatureGenerator.GenerateRandom_Humanoid(replacementPlayer, testStatGenerator);
                    replacementPlayer.GetComponent<UserController>().teamID = 0;
                    playerController_1.myTurn = true;
                    currentTurnUser = playerController_1;
                    AddCharacter(playerController_1.gameObject, 0);
                }
                Debug.LogWarning("WARNING: No fight task detected, generating random opponent.");
                // Initialize (random) enemy npcs based on the number of rounds for this scene.
                var numOfRounds = 1; // currentFightTask.rounds is null on town start
                for (int ii = 0; ii < numOfRounds; ii++)
                {
                    var newOpponent = Instantiate(CreatureDatabase.GetCreaturePrefabRef("NPC_humanoid_blank"));
                    CreatureGenerator.GenerateRandom_Humanoid(newOpponent, testStatGenerator);
                    newOpponent.GetComponent<UserController>().teamID = aiTeamID;
                    newOpponent.gameObject.SetActive(false);
                    upcomingRounds.Add(new List<UserController>() { newOpponent.GetComponent<UserController>() });
                }
                if (b_AIvsAI)
                {
                    // Player one targets the first opponent and faces the middle of the grid, and
                    // its first turn waits until both AIs are ready.
                    playerController_1.aiInstance.SetDefaultTarget(upcomingRounds[0][0]);
                    playerController_1.FaceCell(GridSystem.manager.gridSize / 2);
                    StartCoroutine(StartFirstAIAfterInit());
                }

                
            }
            currentRoundIndex = 0;
            // Only the first opponent of round 0 becomes player two; it is activated and
            // registered on the AI team.
            playerController_2 = upcomingRounds[0][0];
            playerController_2.gameObject.SetActive(true);
            AddCharacter(playerController_2.gameObject, aiTeamID); //hmm: this assumes one player team vs ai team
        }
        if (b_enableMusic)
        {
            Debug.Log("DEMO MODE ACTIVE");
            // In Town, score layer 4 plays at start; in a fight, layers 1 and 3 do, both at volume
            // 0.3.
            if (IsInTown)
            {
                Debug.Log("Manually setting volume until we have normalized levels in audio assets.");
                SetLogrithmicVolumeValue(0.3f);
                Score.transform.GetChild(4).GetComponent<ScoreLayerController>().playAtStart = true;
            }
            else
            {
                //enable fight background music
                SetLogrithmicVolumeValue(0.3f);
                Score.transform.GetChild(1).GetComponent<ScoreLayerController>().playAtStart = true;
                Score.transform.GetChild(3).GetComponent<ScoreLayerController>().playAtStart = true;
            }
        }
    }

    private IEnumerator StartFirstAIAfterInit()
    {
        // Both controllers need an aiInstance that reports isAIInitialized before player one's
        // turn can begin.
        yield return new WaitUntil(() => playerController_1.aiInstance && playerController_2.aiInstance && playerController_1.aiInstance.isAIInitialized && playerController_2.aiInstance.isAIInitialized);
        playerController_1.BeginTurn();
    }
    public static bool SameTeamCheck(UserController user1, UserController user2)
    {
        // Unity's boolean check treats a destroyed or missing user as false, so such a pair never
        // counts as the same team.
        if (!user1 || !user2) return false;
        return user1.teamID == user2.teamID;
    }
    public void AddCharacter(GameObject character, int characterTeamID, bool isSummon = false)
    {
        var characterController = character.GetComponent<UserController>();
        //add to team
        if (!isSummon)
        {
            // Non-summons never share a team. If the requested id is taken, the character gets id
            // Count instead. For example, with teams 0 and 1 present and a request for 1, it goes
            // into a new team 2 and its teamID becomes 2.
            if (teamDictionary.TryGetValue(characterTeamID, out var teamList))
            {
                //team id exists, create a new team entry for the character
                teamDictionary.Add(teamDictionary.Count, new List<GameObject>() { character });
                characterController.teamID = teamDictionary.Count - 1;
            }
            else
            {
                //team id not found, create team dictionary entry for it
                teamDictionary.Add(characterTeamID, new List<GameObject>() { character });
                characterController.teamID = characterTeamID;
            }
        }
        else {
            // A summon joins the existing list for characterTeamID, so that team must already be
            // in the dictionary.
            teamDictionary[characterTeamID].Add(character);
            
        }

        characterList.Add(characterController);

        //add to characterCanvasManager
        var characterCanvas = Instantiate(HUDManager.manager.characterCanvasPrefab, this.transform);
        characterCanvas.GetComponent<CharacterCanvasController>().Initialize(characterController);
        characterCanvas.name = character.GetComponent<CharacterStatController>().characterSheet.characterName + " CharacterCanvas";
        //mark: proof for dual references to character canvas id, eh redundant
        character.GetComponent<UserController>().characterCanvas = characterCanvas.GetComponent<CharacterCanvasController>();
    }
    /// <summary>
    /// Unregisters a character from its cell, its team list (found by its current teamID), its
    /// canvas and characterList. The GameObject itself is left in place.
    /// </summary>
    public void RemoveCharacter(UserController characterController)
    {
        //removing from the cell they are in
        characterController.CurrentCell.cellObjectUserControllers.Remove(characterController);
        //removing from team dictionary
        teamDictionary[characterController.teamID].Remove(characterController.gameObject);
        //mk This is cleaner than removing from target group manually. Sets player to nullify on death.
        characterController.characterCanvas.userController = null;
        //mk removing from characterList
        characterList.Remove(characterController);
    }
    public void UpdateButtonArray()
    {
        // Collects every Button under the skill bar's parent; SetInteractableButtons walks this
        // array, so this must run first.
        buttonArray = HUDManager.leftSkillBar.transform.parent.GetComponentsInChildren<Button>();
    }
    // Update is called once per frame
    void Update()
    {
        if (!IsInTown)
        {
            if (playerController_1 && playerController_2 && b_enableMusic)
            {
                // The hurt layers, score children 0 and 2, are on while either player fails
                // HealthPercentCheck(50), and off otherwise.
                if (!playerController_1.HealthPercentCheck(50) || !playerController_2.HealthPercentCheck(50))
                {
                    //activate "being hurt" layer
                    Score.transform.GetChild(0).GetComponent<ScoreLayerController>().SetLayer(true);
                    Score.transform.GetChild(2).GetComponent<ScoreLayerController>().SetLayer(true);
                }
                else
                {
                    Score.transform.GetChild(0).GetComponent<ScoreLayerController>().SetLayer(false);
                    Score.transform.GetChild(2).GetComponent<ScoreLayerController>().SetLayer(false);
                }
            }
        }
    }
    public void BeginTurnUpdateFloorEffects(GameObject user)
    {
        //kill dead objects
        timedEntities.RemoveAll(x => x == null);
        foreach (var entity in timedEntities)
        {
           FloorEffect floorEffect = entity.GetComponent<FloorEffect>();
            // Only floor effects owned by the user whose turn begins are activated.
            if (floorEffect && user == floorEffect.userController)
            {
                floorEffect.ActivateFloorEffect();
            }
        }
    }
    public void EndTurn(UserController user)
    {
        StartCoroutine(EndTurnCoroutine(user));
    }
    private IEnumerator EndTurnCoroutine(UserController user)
    {
        if (user.userActiveSkillObjectDictionary.TryGetValue("summon", out var summonObjectList))
        {
            // Each summon runs its end-turn trigger in turn, and the next one starts only after
            // this one's myTurn clears. Looping over a copy keeps the loop going if the list
            // changes while it waits.
            var summonListCopy = new List<GameObject>(summonObjectList);
            foreach (var summon in summonListCopy)
            {
                var summonController = summon.GetComponent<SummonController>();
                summonController.SummonEndTurnTrigger();
                yield return new WaitUntil(() => !summonController.myTurn);
            }
        }
        BattleLog.AddLine(HUDManager.GetTextWithColor("End of Turn " + (turnCount) + "\n", ColorSelector.colors.UIGrey), false, false);
        // turnCount goes up once per ended turn, whichever side ended it.
        turnCount++;

        // Any user other than playerController_1 passes the turn to playerController_1.
        StartCoroutine(EndTurnWithDelay(user == playerController_1 ? playerController_2 : playerController_1, user));
        HUDManager.UpdateTurnText();
    }
    public IEnumerator EndTurnWithDelay(UserController turnBeginUser, UserController endTurnUser)
    {
        if (turnBeginUser)
        {
            // If either user is missing, no new turn starts.
            if (!endTurnUser) yield break;
            timedEntities.RemoveAll(x => x == null);
            List<GameObject> timedEntitiesCopy = new List<GameObject>(timedEntities);
            // Every timed entity ticks down once for the ending user with EndOfTurn timing, and
            // then once for the beginning user with TurnBegin timing, each tick awaited in order.
            // Looping over a copy allows entities to be destroyed mid-loop.
            foreach (var entity in timedEntitiesCopy)
            {
                //decrement counter
                if (entity != null) yield return entity.GetComponent<IDurationEntity>().UpdateCountdown(-1, endTurnUser, StatBase.TurnTiming.EndOfTurn);
            }
            foreach (var entity in timedEntitiesCopy)
            {
                //decrement counter
                if (entity != null) yield return entity.GetComponent<IDurationEntity>().UpdateCountdown(-1, turnBeginUser, StatBase.TurnTiming.TurnBegin);
            }

            //kill dead objects
            yield return new WaitForEndOfFrame();
            timedEntities.RemoveAll(x => x == null);
            //add stun check:
            //based on dumb logic, turns off when it wears off
            var stunController = turnBeginUser.resourceDictionary[ResourceType.StunAttribute];
            // A stunned user has its stun flag cleared and its stun resource reset to 0 after half
            // a second, and its turn still begins afterwards.
            if (turnBeginUser.stunned)
            {
                turnBeginUser.animator.SetBool("stunTrigger", false);
                yield return new WaitForSeconds(0.5f);
                stunController.SetValue(0);
            }


            HUDManager.manager.DisplayTextPrompt(turnBeginUser.CharacterName + "'s turn begin", ColorSelector.colors.UIAlert);
            yield return new WaitForSeconds(0.5f);
            //BeginTurn
            turnBeginUser.myTurn = true;
            yield return turnBeginUser.WaitAndEnableActionsCoroutine();
            currentTurnUser = turnBeginUser;
            turnBeginUser.BeginTurn();
        }
    }
    public void SetInteractableButtons(bool state)
    {
        buttonInteractableState = state;
        foreach (var button in buttonArray)
        {
            button.interactable = state;
        }
    }
    /// <summary>
    /// True unless the current round is the last one. With 3 rounds it is true at indexes 0 and 1
    /// and false at index 2; the single random round makes it false at once.
    /// </summary>
    public static bool RemainingNPCOpponentCheck() { return !(currentRoundIndex == upcomingRounds.Count - 1); }
    public void EndGame(bool playerWon)
    {
        if (playerWon)
        {
            // Winning the last round shows the victory modal and reports progress 1 to the quest;
            // winning an earlier round moves to the next one.
            if (!RemainingNPCOpponentCheck()) { ShowEndFightModal(true); QuestManager.UpdateFightTask(1); }
            else
            {
                currentRoundIndex++;
                StartCoroutine(SpawnNextOpponentWithDelayCoroutine());
            }

        }
        else { ShowEndFightModal(false); }
    }
    private static int currentRoundIndex = 0;
    private static List<List<UserController>> upcomingRounds;
    private IEnumerator SpawnNextOpponentWithDelayCoroutine()
    {
        

        // The first opponent of the new round is registered before it is activated and moved.
        playerController_2 = upcomingRounds[currentRoundIndex][0];

        //SpawnIn Animation
        AddCharacter(playerController_2.gameObject, aiTeamID);
        yield return new WaitForSeconds(0.5f);
        playerController_2.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.5f);

        AI oppAi = playerController_2.aiInstance;
        // The opponent is placed at x = player x + cellSize × (empty cells × −2). For example,
        // player x 4, cellSize 1 and 3 empty cells give x = −2.
        float distance = playerController_1.transform.position.x + GridSystem.cellSize * (oppAi.CheckEmptySpaceFromTarget() * -2);
        playerController_2.transform.position = new Vector3(distance, GridSystem.GetScaledGroundYOffset(playerController_2), 0);
        //mk this was what was causing camera shake, there was no actual crash
        ArenaCameraController.cameraFollow.m_Targets[1].target = playerController_2.transform;
    }

    public void ShowEndFightModal(bool playerWon)
    {
        ModalData modal = new ModalData();
        if (playerWon)
        {
            string xpRewardText = "";
            if (playerController_1 != null)
            {
                // With integer arguments, Random.Range returns an int from 0 to 49, so the reward
                // is a whole number.
                float xpReward = Random.Range(0, 50);
                ModifyXP(xpReward);
                xpRewardText = xpReward.ToString();
            }
            modal.title = "Victory!";
            modal.prompt = xpRewardText + " XP rewarded." + "\n Restart Match?";
        }
        else
        {
            modal.title = "Defeat!";
            modal.prompt = "Restart Match?";
        }
        ButtonData buttondata1 = new ButtonData();
        buttondata1.title = "Yes";
        // "Yes" closes the panel and reloads the scene through DataManager; "No" closes it and
        // loads Town.
        buttondata1.function += ModalWindowController.controller.ClosePanel;
        buttondata1.function += DataManager.manager.ReloadScene;
        modal.buttonData1 = buttondata1;

        ButtonData buttondata2 = new ButtonData();
        buttondata2.title = "No";
        buttondata2.function += ModalWindowController.controller.ClosePanel;
        buttondata2.function += () => { SceneManager.LoadScene("Town"); };
        modal.buttonData2 = buttondata2;

        ModalWindowController.controller.ShowModal(modal);
        ToolTipManager.manager.CloseToolTip();
        // isEndOfGame is static, so other code can see that the fight has ended.
        isEndOfGame = true;
    }

    private void ModifyXP(float value)
    {
        StartCoroutine(ModifyXPCoroutine(value));
    }

    IEnumerator ModifyXPCoroutine(float value)
    {
        var XPSlider = HUDManager.manager.XPBar.GetComponent<Slider>();
        // The slider holds total XP. It moves to the target in steps of value/50, one step per
        // frame, about 50 frames. For example, a reward of 20 steps by 0.4. A reward of 0 skips
        // the loop.
        var targetValue = XPSlider.value + value;
        var playerLevel = playerController_1.characterStatController.GetCurrentAttributeStat("Level");
        var experience = playerController_1.characterStatController.GetCurrentAttributeStat("Experience");
        //gradually increment the value
        for (float ii = XPSlider.value; ii < targetValue; ii += value / 50)
        {
            XPSlider.value = ii;
            //Max out at level
            int levelXp = levelExperience.GetExperienceRequired(playerLevel.attributeValue + 1);
            // Reaching the XP needed for the next level, within 0.1, moves the slider range up one
            // level, raises Level and grants one skill point.
            if (XPSlider.value >= levelXp - 0.1f)
            {
                XPSlider.minValue = levelXp;
                XPSlider.maxValue = levelExperience.GetExperienceRequired(playerLevel.attributeValue + 2);
                //LEVEL UP
                playerLevel.attributeValue += 1;
                Debug.Log("LEVEL UP to " + playerLevel.attributeValue);
                TextDisplayManager.manager.DisplayErrorText("LEVEL UP to " + playerLevel.attributeValue);
                ModifySkillPointCount(1);
            }
            yield return null;
        }
        XPSlider.value = targetValue;
        // The Experience stat is set only after the animation, to the slider's final total.
        experience.attributeValue = targetValue;
    }

    public void ModifySkillPointCount(int value)
    {
        // The skill point counter is shown only while the count is above 0.
        var skillPointStat = playerController_1.characterStatController.GetCurrentAttributeStat("Skill Point");
        skillPointStat.attributeValue += value;
        HUDManager.manager.skillTreeCanvasController.skillPointText.gameObject.SetActive(skillPointStat.attributeValue > 0);
        //if stat value is > 0...
        HUDManager.manager.skillTreeCanvasController.skillPointText.text =  skillPointStat.attributeValue.ToString();
    }
    public IEnumerator HitPause()
    {
        //hit pause:
        Time.timeScale = 0;
        // Because timeScale is 0, this needs real time; a scaled wait would never finish.
        // timeScale is then set to 1, not back to its earlier value.
        yield return new WaitForSecondsRealtime(0.1f);
        Time.timeScale = 1;
    }
    public void QuitGame()
    {
        Application.Quit();
    }
    public void SetLogrithmicVolumeValue(float value)
    {
        // The linear value is turned into decibels: 0.3 gives about −10.5 dB, 1 gives 0 dB, and 0
        // gives negative infinity.
        mixer.SetFloat("ScoreMasterVolume", Mathf.Log10(value) * 20);
    }
}
