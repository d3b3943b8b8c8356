/*
 * Base behaviour for computer-controlled fighters on an indexed cell grid, stored as a
 * ScriptableObject and run through the UserController it is bound to. InitializeAI binds the
 * owner, picks the opposing player controller as the default target, and instances the walk skill
 * into a per-AI dictionary; the subclass's CreateSkillInstances instances every other skill into
 * the same dictionary. StartAI runs StartAICoroutine on the owner. That coroutine repeatedly asks
 * the subclass for a skill, walks or teleports into range with MoveInRange, fires the skill
 * through TriggerSkill, and finishes with a bonus action and EndTurn. The AIPause flag is the
 * shared handshake: steps set it before activating a skill or move, and wait until it is cleared
 * elsewhere before continuing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class AI : ScriptableObject
{
    [Header("Starting Equipment")]
    public Weapon mainHandWeapon;
    public Weapon offHandWeapon;
    public List<Armour> startingArmourList;
    [Header("Default movement skill, leave blank for default humanoid walk")]
    [SerializeField] protected Skill defaultWalk;
    [Header("AI Turn Restrictions")]
    protected int minActions = 1;
    protected int maxActions = 3;
    protected int minMovement = 1;
    protected int maxMovement = 2;
    /// <summary>
    /// -1 makes the blood fountain and fire bomb summons scan the whole grid width instead of a
    /// fixed distance.
    /// </summary>
    public int detectionRange = -1;



    [Header("DEBUG ONLY")]
    public bool isAIInitialized = false;
    [SerializeField] private bool AIPause_ = false;
    /// <summary>
    /// Keyed by skillID, and Dictionary.Add throws if two initialized skills share an ID, including
    /// the walk skill, which is added first.
    /// </summary>
    [SerializeField] private Dictionary<string, Skill> AISkillDictionary = null; // All skills that the boss uses (Add to this dictionary to add new attacks)
    [SerializeField] private CharacterPartController characterPartController = null;
    public UserController targetController = null;
    /// <summary>
    /// Lowered by DecrementMovementCounter; StartAICoroutine uses it to cap how far the walk before
    /// a skill may go.
    /// </summary>
    public int currentMovementCount = 0;
    /// <summary>
    /// The action loop runs while this is above zero and lowers it by one per completed action.
    /// </summary>
    public int currentActionCount = 0;
    /// <summary>
    /// Handle of the running StartAICoroutine, kept so EndTurn can stop it.
    /// </summary>
    Coroutine currentAILoop = null;
    protected UserController userController = null; // owner of the AI, ie this script is describes its behaviour
    protected UserController defaultTarget = null;
    protected AIMoveDisplayController aiMoveDisplayController = null;



    /// <summary>
    /// Starts at 1 and rises by one in each EndTurn.
    /// </summary>
    protected int localTurnCount = 1;



    protected abstract void CreateSkillInstances();
    public int CellIndex => userController.CellIndex;
    public int targetTeamID
    {
        get { return targetController.teamID; }
    }
    public int teamID
    {
        get
        {
            return userController.teamID;
        }
    }

    protected float GetCurrentResourceValue(ResourceType resourceType)
    {
        // The owner's resource dictionary must hold an entry for resourceType.
        return userController.resourceDictionary[resourceType].currentValue;
    }

    protected float GetCurrentResourceMax(ResourceType resourceType)
    {
        return userController.resourceDictionary[resourceType].maxValue;
    }

    /// <summary>
    /// Rounded percentage of current over max, e.g. 30 of 120 gives 25.
    /// </summary>
    protected int GetCurrentStatPercent(ResourceType resourceType)
    {
        return Mathf.RoundToInt((GetCurrentResourceValue(resourceType) / GetCurrentResourceMax(resourceType)) * 100.0f);
    }

    /// <summary>
    /// Strict comparison against the given percent of max life: with 50 of 100 life, 60 gives true
    /// and 50 gives false.
    /// </summary>
    protected bool CurrentLifePercent_LessThan(float percent)
    {
        return GetCurrentResourceValue(ResourceType.Life) < GetCurrentResourceMax(ResourceType.Life) * (percent / 100.0f);
    }

    protected bool CurrentLifePercent_GreaterThan(float percent)
    {
        return GetCurrentResourceValue(ResourceType.Life) > GetCurrentResourceMax(ResourceType.Life) * (percent / 100.0f);
    }

    /// <summary>
    /// Both target health properties fall back to 0 without a target, so both target percent checks
    /// then return false, since 0 is neither above nor below 0.
    /// </summary>
    protected float currentTargetHealth
    {
        get
        {
            if (targetController)
                return targetController.resourceDictionary[ResourceType.Life].currentValue;
            else return 0;
        }
    }
    protected float currentTargetMaxHealth
    {
        get
        {
            if (targetController)
                return targetController.resourceDictionary[ResourceType.Life].maxValue;
            else return 0;
        }
    }

    protected bool TargetCurrentLifePercent_GreaterThan(float percent)
    {
        return currentTargetHealth > currentTargetMaxHealth * (percent / 100.0f);
    }

    protected bool TargetCurrentLifePercent_LessThan(float percent)
    {
        return currentTargetHealth < currentTargetMaxHealth * (percent / 100.0f);
    }

    /// <summary>
    /// With no target this logs a warning and returns cell 0, so range and distance checks then
    /// measure to the first cell.
    /// </summary>
    protected int targetCellIndex
    {
        get
        {
            if (targetController)
                return targetController.CellIndex;
            else
            {
                Debug.LogWarning("No target found for cell index.");
                return 0;
            }
        }
    }



    /// <summary>
    /// Runs one turn: each iteration spends one action on the skill returned by
    /// ChooseNextSkillInAILoop, until actions run out or the choice asks to end the turn.
    /// </summary>
    protected virtual IEnumerator StartAICoroutine()
    {
        // Reset to the default target each turn, because MoveInRange can switch targetController
        // to a blocking entity.
        targetController = defaultTarget;
        aiMoveDisplayController.UpdateAIToNextTurn(this);

        while (currentActionCount > 0)
        {
            if (GameManager.isEndOfGame)
                yield break;

            ChosenSkillData chosenSkillData = ChooseNextSkillInAILoop();
            Skill chosenSkill = chosenSkillData.skill;
            if (chosenSkill)
            {
                if (chosenSkill.range > 0)
                {
                    int range = chosenSkill.range;
                    // A teleport uses the chosen skill itself with range -1 and no stay-within
                    // check, which MoveInRange turns into the cell one past the target on its far
                    // side.
                    if (chosenSkill is Movement movement && movement.isTeleport)
                    {
                        range = -1;
                        yield return MoveInRange(range, chosenSkill, false, 0, false);
                    }
                    else if (currentMovementCount > 0)
                    {
                        // Caps the walk at the remaining movement: distance 7, range 2 and
                        // movement 3 give range 4, so the AI walks 3 cells and stops 4 from the
                        // target.
                        if (GetTargetDistance() - range > currentMovementCount)
                            range = GetTargetDistance() - currentMovementCount;
                        yield return MoveInRange(range, defaultWalk, !chosenSkill.b_AlwaysMoveToExactRange);
                    }
                }
                
                // Movement skills have already acted through MoveInRange. Other skills fire when
                // the target is within range plus radius, when range is 0, or when they chain into
                // a nextSkill; otherwise the out-of-range splash shows and the action is still
                // spent.
                if (!(chosenSkill is Movement))
                {
                    if (CheckIfTargetInRange(chosenSkill.range + chosenSkill.radius) ||
                        chosenSkill.range == 0 ||
                        chosenSkill.nextSkill != null)
                    {
                        yield return TriggerSkill(chosenSkill, chosenSkillData.offset);
                    }
                    else
                    {
                        yield return ShowOutOfRangeMessage(chosenSkill.displayName);
                    }
                }
            }
            else
                Debug.LogWarning("AI: no skill chosen in loop", userController);

            // Ending the turn skips the decrement, so this action is not counted and the bonus
            // action and EndTurn follow directly.
            if (chosenSkillData.b_endTurn)
                break;

            currentActionCount--;
            aiMoveDisplayController.RemoveCurrentActionIcon();

            // Blocks the next choice until the previous skill's pause has been cleared.
            while (AIPause)
                yield return null;
        }

        // bonus actions
        yield return BonusActionAfterAILoop();

        // end turn
        yield return EndTurn();
    }

    /// <summary>
    /// The default returns no skill, which only logs a warning on each iteration; subclasses supply
    /// the real choice.
    /// </summary>
    protected virtual ChosenSkillData ChooseNextSkillInAILoop()
    {
        return new ChosenSkillData(null);
    }

    /// <summary>
    /// The default bonus step only waits one frame.
    /// </summary>
    protected virtual IEnumerator BonusActionAfterAILoop()
    {
        yield return null;
    }



    /// <summary>
    /// Must run before StartAI, EquipDefaultEquipment or DecrementMovementCounter, which rely on
    /// the references stored here.
    /// </summary>
    public virtual void InitializeAI(UserController _userController)
    {
        Debug.Log("Initialize AI " + _userController.name + ", AI: " + this.name);
        if (isAIInitialized)
            return;

        userController = _userController;
        // The default target is whichever of the two player controllers is not the owner, so an
        // owner that is neither player targets player 1.
        defaultTarget = GameManager.manager.playerController_1 == userController ? 
                GameManager.manager.playerController_2 : 
                GameManager.manager.playerController_1;
        targetController = defaultTarget;
        characterPartController = userController.GetComponent<CharacterPartController>();
        aiMoveDisplayController = HUDManager.manager.rightStatusDisplay.GetComponentInChildren<AIMoveDisplayController>();
        aiMoveDisplayController.GenerateNextTurnLimits(this);

        AISkillDictionary = new Dictionary<string, Skill>();

        defaultWalk = SkillDatabase.GetSkillInstance(defaultWalk == null ? "Walk" : defaultWalk.skillID); // instance the movement skill separately from the other skills (we want to know about the range and distances)
        // Added before CreateSkillInstances, so a subclass skill with the same ID makes this
        // dictionary's Add throw.
        AISkillDictionary.Add(defaultWalk.skillID, defaultWalk);

        CreateSkillInstances();

        // Summons and player 1's own controller skip registering skills with the NPC stat display;
        // TriggerSkill applies the same test before revealing a used skill.
        if(!userController.isSummon && userController != GameManager.manager.playerController_1)
            HUDManager.manager.npcStatDisplayController.InitializeHiddenAISkills(AISkillDictionary.Values);

        isAIInitialized = true;
    }

    /// <summary>
    /// Also retargets immediately, not only from the next turn.
    /// </summary>
    public void SetDefaultTarget(UserController newDefaultTarget)
    {
        defaultTarget = newDefaultTarget;
        targetController = defaultTarget;
    }
    public void SetTurnLimits(Vector2Int actionLimits, Vector2Int moveDistLimits)
    {
        minActions = actionLimits.x;
        maxActions = actionLimits.y;
        minMovement = moveDistLimits.x;
        maxMovement = moveDistLimits.y;
    }
    public Vector2Int GetTurnActionLimits()
    {
        return new Vector2Int(minActions, maxActions);
    }
    public Vector2Int GetTurnMovementLimits()
    {
        return new Vector2Int(minMovement, maxMovement);
    }

    public bool AIPause
    {
        get => AIPause_;
        set => AIPause_ = value;
    }

    /// <summary>
    /// The coroutine runs on the owner MonoBehaviour because a ScriptableObject cannot host
    /// coroutines.
    /// </summary>
    public void StartAI()
    {
        currentAILoop = userController.StartCoroutine(StartAICoroutine());
    }

    /// <summary>
    /// Does nothing until InitializeAI has found a CharacterPartController on the owner; armour is
    /// equipped in list order, before both weapon slots.
    /// </summary>
    public void EquipDefaultEquipment()
    {
        if (characterPartController)
        {
            if (startingArmourList == null)
                startingArmourList = new List<Armour>();
            for (int i = 0; i < startingArmourList.Count; ++i)
            {
                characterPartController.EquipArmour(startingArmourList[i]);
            }

            characterPartController.EquipWeapon(mainHandWeapon, Weapon.WeaponEquipType.MainHand);
            characterPartController.EquipWeapon(offHandWeapon, Weapon.WeaponEquipType.OffHand);
        }
    }

    /// <summary>
    /// Only counts once InitializeAI has set the display controller, and keeps the display in step
    /// with the counter.
    /// </summary>
    public void DecrementMovementCounter()
    {
        if (aiMoveDisplayController != null)
        {
            currentMovementCount--;
            aiMoveDisplayController.SetCurrentMovementCount(currentMovementCount);
        }
    }

    public void RecalculateAISkills()
    {
        // debug function to update AI damage dealt in-scene upon modification (since SO skill's data is persistent)
        if (AISkillDictionary == null)
            return;
        // Every instance is recomputed against the owner, the walk skill included.
        foreach (var skill in AISkillDictionary.Values)
        {
            skill.CalculateSkillData(userController);
        }
    }

    /// <summary>
    /// Returns the fresh instance, which subclasses store over their serialized reference so later
    /// calls use the per-AI copy.
    /// </summary>
    protected Skill InitializeAISkill(Skill skillRef)
    {
        // Get an instance of every skill an AI uses, upon AISkillDictionary initialization
        string skillID = skillRef.skillID;
        Skill instanceSkill = SkillDatabase.GetSkillInstance(skillID);
        AISkillDictionary.Add(skillID, instanceSkill);
        instanceSkill.CalculateSkillData(userController);
        return AISkillDictionary[skillID];
    }

    /// <summary>
    /// Follows the references' nextSkill chain and instances each stage. It stops at a null link or
    /// at an ID already collected, so a looping chain A→B→A yields [A, B]. Each stage also goes
    /// into the dictionary, so a stage also set up through InitializeAISkill makes Add throw.
    /// </summary>
    protected AIMultiSkill InitializeAIMultiSkill(Skill firstSkillRef)
    {
        List<Skill> skillList = new List<Skill>();
        Skill currentSkillInSequence = firstSkillRef;
        while (currentSkillInSequence != null && !skillList.Exists(x => x.skillID == currentSkillInSequence.skillID))
        {
            Skill instanceSkill = SkillDatabase.GetSkillInstance(currentSkillInSequence.skillID);
            AISkillDictionary.Add(instanceSkill.skillID, instanceSkill);
            instanceSkill.CalculateSkillData(userController);
            skillList.Add(instanceSkill);
            currentSkillInSequence = currentSkillInSequence.nextSkill;
        }
        return new AIMultiSkill(skillList);
    }

    /// <summary>
    /// Unknown IDs log an error and return null.
    /// </summary>
    public Skill GetSkillInstance(string skillID)
    {
        // return the AI local skill instance reference based on the skill ID
        if (AISkillDictionary.TryGetValue(skillID, out Skill returnVal))
        {
            return returnVal;
        }
        Debug.LogError("AI Skill \"" + skillID + "\" Instance not found.");
        return null;
    }

    /// <summary>
    /// Aims and fires one skill: takes the target cell from the chosen controller plus cellOffset,
    /// applies the empty-cell rule, then pauses the AI and activates the skill on the owner.
    /// </summary>
    protected IEnumerator TriggerSkill(Skill skill, int cellOffset = 0, bool targetSelf = false, bool targetIntermediateObject = false)
    {
        while (AIPause)
            yield return null;

        if (skill == null)
        {
            Debug.LogError("Skill not found on " + userController.name);
            yield break;
        }

        // A TargetCast's own isSelfCast overrides the targetSelf argument.
        if (skill is TargetCast targetCast)
        {
            targetSelf = targetCast.isSelfCast;
        }

        if (!targetController && !targetSelf)
        {
            // no target to shoot at
            yield break;
        }

        UserController targetUserController = null;
        // For self-casts, the offset is negated when the owner faces right: offset 2 from cell 5
        // then lands on 3.
        if (targetSelf)
        {
            targetUserController = userController;
            if (userController.charDirection == UserController.Direction.RIGHT)
                cellOffset = -cellOffset;
        }
        else
        {
            // Optionally hits the first entity of the target's team between the AI and the target
            // instead of the target itself.
            if (targetIntermediateObject)
            {
                UserController intermediateController;
                CellObjectScan(CellIndex, targetCellIndex, targetTeamID, out intermediateController);
                if (intermediateController)
                    targetUserController = intermediateController;
                else
                    targetUserController = targetController;
            }
            else
                targetUserController = targetController;

            // The offset is mirrored so a positive value points past the target, away from the AI:
            // with the AI at 8, target 5 and offset 2 give cell 3, while target 10 gives cell 12.
            if (targetUserController.CellIndex < CellIndex)
            {
                cellOffset = -cellOffset;
            }
        }

        // Clamped into the grid, so offsets past an edge land on the edge cell.
        int newIndex = Mathf.Clamp(targetUserController.CellIndex + cellOffset, 0, GridSystem.manager.gridSize - 1);
        userController.targetCell = GridSystem.manager.GetCellFromIndex(newIndex);
        // If the cell must be empty and is not traversable, the cast is dropped unless the skill
        // cascades; no pause is set, so the caller continues at once.
        if (skill is TargetCast tc && tc.cellMustBeEmpty)
        {
            if(!userController.targetCell.CellTraversableCheck(tc) && !tc.isCascade)
            {
                // can't cast on cells that can collide
                yield break;
            }
        }

        // Set before activation; anything waiting on AIPause resumes only after it is cleared.
        AIPause = true;

        // A queued reaction on the target is applied first unless the skill ignores reactions.
        if (targetController && targetController.activeReactionQueue.Count > 0 && !skill.ignoreReactions)
            targetController.ApplyNextReaction();

        if (targetController)
            yield return targetController.WaitAndEnableActionsCoroutine(false);
        aiMoveDisplayController.ShowSkillName(skill.displayName);
        userController.ActivateSkill(skill);
        if(!userController.isSummon && userController != GameManager.manager.playerController_1)
            HUDManager.manager.npcStatDisplayController.RevealSkill(skill);
    }

    /// <summary>
    /// The int overload of Random.Range excludes its upper bound, so each skill is equally likely;
    /// at least one skill must be passed.
    /// </summary>
    protected Skill RandomSkill(params Skill[] skills)
    {
        return skills[Random.Range(0, skills.Length)];
    }

    /// <summary>
    /// Only the picked coroutine runs; the others are never started.
    /// </summary>
    protected IEnumerator RandomCoroutine(params IEnumerator[] coroutines)
    {
        IEnumerator enumerator = coroutines[Random.Range(0, coroutines.Length)];
        yield return enumerator;
    }

    /// <summary>
    /// Rolls percentChance. On success it optionally moves with movementSkill, fires the skill, and
    /// briefly shows a bonus action icon; a moveRange of 0 becomes 1 inside MoveInRange.
    /// </summary>
    protected IEnumerator TriggerBonusAction(Skill skill, int percentChance, Skill movementSkill = null, int moveRange = 0, bool b_move_StayWithinRange = false)
    {
        if (RNG.PercentChanceRoll(percentChance))
        {
            Debug.Log("Bonus Action: " + skill.skillID);
            // move within range
            if (movementSkill != null)
                yield return MoveInRange(moveRange, movementSkill, !skill.b_AlwaysMoveToExactRange);
            yield return TriggerSkill(skill);

            aiMoveDisplayController.AddActionIcon(0, true);
            yield return new WaitForSeconds(AIMoveDisplayController.bonusMoveAnimationTime);
            aiMoveDisplayController.RemoveCurrentActionIcon();
        }
    }
    /// <summary>
    /// The stage is taken only after this roll succeeds, so the sequence advances only on success;
    /// the stage is then passed on with a chance of 100.
    /// </summary>
    protected IEnumerator TriggerBonusAction(AIMultiSkill multiSkill, int percentChance, Skill movementSkill = null, int moveRange = 0, bool b_move_StayWithinRange = false)
    {
        if (RNG.PercentChanceRoll(percentChance))
        {
            yield return TriggerBonusAction(multiSkill.GetNextStage(), 100, movementSkill, moveRange, b_move_StayWithinRange);
        }
    }



    /// <summary>
    /// Moves to cellRange cells from the target on the AI's side, or past the target for a negative
    /// range. It first retargets to any blocking entity of the target's team, then steps away from
    /// occupied cells it cannot pass, and hands the signed distance to MoveTrigger.
    /// </summary>
    protected IEnumerator MoveInRange(int cellRange, Skill moveSkill, bool stayWithinRange = true, int attempts = 0, bool moveIntoEntities = false)
    {
        while (AIPause)
            yield return null;

        // 0 is treated as 1, so the AI never aims for the target's own cell.
        if (cellRange == 0)
            cellRange = 1;

        if (!targetController)
        {
            if(defaultTarget)
            {
                targetController = defaultTarget;
            }
            else
            {
                Debug.Log("AI Movement: AI tried to move in range without target.");
                yield break;
            }
        }

        if (!(moveSkill is Movement))
        {
            Debug.LogError("AI Movement: MOVEMENT skill must be used for \"MoveInRange()\".");
            yield break;
        }

        int targetCellIndex = this.targetCellIndex;

        // Unless the move passes through entities, the nearest entity of the target's team between
        // the AI and the target becomes the target for the rest of the turn; with nothing in
        // between, this is the target itself, because its cell is scanned.
        if (!(moveSkill as Movement).b_canMoveThroughEntities && !moveIntoEntities)
        {
            UserController entityUserController;
            CellObjectScan(CellIndex, targetCellIndex, targetTeamID, out entityUserController);
            if (entityUserController)
            {
                targetController = entityUserController;
                targetCellIndex = this.targetCellIndex;
            }
        }

        // Worked case: with the AI at 2 and the target at 8, range 3 gives direction -1 and cell
        // 5, while range -1 gives cell 9 beyond the target.
        int directionMove = 1;
        if (targetCellIndex > CellIndex)
            directionMove = -1;

        // With stayWithinRange, already being within |cellRange| skips the move entirely.
        if (stayWithinRange && CheckInRange(CellIndex, targetCellIndex, cellRange))
        {
            yield break;
        }

        // 'cellRange' away from enemy, encouraging player to continue to move forward (ie, can hit the player)

        int moveToIndex = GridSystem.ClampGridIndex(targetCellIndex + cellRange * directionMove);

        // If not phasing through, check the cell the AI is about to move to see if it's able to be moved onto
        // AND if it isn't able to be moved onto, find the NEXT cell over (loop until suitable cell is found)
        if (!moveIntoEntities)
        {
            Cell moveToCell = GridSystem.manager.GetCellFromIndex(moveToIndex);
            // Steps away from the target one cell at a time while the cell holds entities the
            // owner cannot pass; it gives up on a cell holding the target, on the AI's own cell,
            // or on leaving the grid.
            while (moveToCell.cellObjectUserControllers.Count > 0 && !moveToCell.CellTraversableCheck(userController.cellObjectType))
            {
                if (GridSystem.manager.GetCellFromIndex(moveToIndex).cellObjectUserControllers.Contains(targetController) ||
                    moveToIndex == CellIndex)
                {
                    Debug.Log("AI Movement: " + userController.gameObject.name + ": No valid cell found for movement.");
                    yield break;
                }
                if (targetCellIndex > moveToIndex) // decrement
                    moveToIndex--;
                else // increment
                    moveToIndex++;

                if (!GridSystem.IndexIsInGrid(moveToIndex))
                {
                    Debug.Log("AI Movement: " + userController.gameObject.name + ": No valid cell found for movement.");
                    yield break;
                }
                moveToCell = GridSystem.manager.GetCellFromIndex(moveToIndex);
            }
        }

        // Recomputes the distance from the final cell and keeps cellRange's sign so MoveTrigger
        // picks the same side, e.g. target 8 and final cell 4 give 4.
        cellRange = Mathf.Abs(moveToIndex - targetCellIndex) * (int)Mathf.Sign(cellRange);

        yield return MoveTrigger(cellRange, moveSkill);
    }

    /// <summary>
    /// Turns the signed distance back into a cell: target - cellRange when the target is right of
    /// the AI, otherwise target + cellRange. It activates the move, then waits until the pause
    /// clears so the move has finished before returning.
    /// </summary>
    IEnumerator MoveTrigger(int cellRange, Skill moveSkill)
    {
        while (AIPause)
            yield return null;

        if (!targetController)
        {
            if (defaultTarget)
            {
                targetController = defaultTarget;
            }
            else
            {
                yield break;
            }
        }

        AIPause = true;
        // Reads the target's cell directly from its GridInterface component.
        int targetIndex = targetController.GetComponent<GridInterface>().cellIndex;

        if (targetIndex > CellIndex)
        {
            userController.targetCell = GridSystem.manager.GetCellFromIndex(targetIndex - cellRange);
            userController.ActivateSkill(moveSkill);
        }
        else
        {
            userController.targetCell = GridSystem.manager.GetCellFromIndex(targetIndex + cellRange);
            userController.ActivateSkill(moveSkill);
        }

        while (AIPause)
            yield return null;
    }

    /// <summary>
    /// Compares absolute values, so negative ranges such as the teleport's -1 still count as 1.
    /// </summary>
    protected bool CheckInRange(int first, int second, int range)
    {
        return Mathf.Abs(first - second) <= Mathf.Abs(range);
    }

    protected bool CheckIfTargetInRange(int range)
    {
        return Mathf.Abs(CellIndex - targetCellIndex) <= Mathf.Abs(range);
    }

    protected int GetTargetDistance()
    {
        return Mathf.Abs(CellIndex - targetCellIndex);
    }

    /// <summary>
    /// Compares the target's index with the number of cells from it to the grid end: with grid size
    /// 10, a target at 7 gives 7 &gt; 3 and returns 1, and a target at 2 gives 2 &lt; 8 and returns
    /// -1.
    /// </summary>
    public int CheckEmptySpaceFromTarget() // > 0 means more empty cell to the right, else more to the left
    {
        // get which side has more room (either behind the target or infront of the target)
        if (targetController.CellIndex > Mathf.Abs(targetController.CellIndex - GridSystem.manager.gridSize))
            return 1; // right
        else
            return -1; // left
    }

    /// <summary>
    /// True when the larger side found above is the target's far side from the AI: with grid 10,
    /// target 7 and AI at 9, the result is 1 with the target below the AI, so true.
    /// </summary>
    protected bool CheckIfMoreRoomBehindTarget()
    {
        // get which side has more room (either behind the target or infront of the target)
        bool bGreaterRoomOnRightSide = CheckEmptySpaceFromTarget() > 0;

        return (bGreaterRoomOnRightSide && targetCellIndex < CellIndex) ||
            (!bGreaterRoomOnRightSide && targetCellIndex > CellIndex);
    }

    protected List<UserController> CellObjectScan(int originIndex, int targetIndex, int teamIDLookUp, out UserController closest, int teamIDIgnore = -1, bool bIncludeOriginCell = false)
    {
        // return list of entities between the origin and target (exclusive) 
        //      teamIDLookUp: which team number to look for, ie, enemy teams
        //      team number 0 = player1, 1 = player2
        // return closest UserController (out variable) to the originIndex specificed
        closest = null; // unassigned value
        // The clamped span is walked in ascending order, target index included. The owner and
        // entities with isIgnoreHits are always skipped, and teamIDLookUp -1 accepts every team.
        List<UserController> userControllers = new List<UserController>();
        int minTargetIndex = GridSystem.ClampGridIndex(Mathf.Min(originIndex, targetIndex));
        int maxTargetIndex = GridSystem.ClampGridIndex(Mathf.Max(originIndex, targetIndex));

        for (int i = minTargetIndex; i <= maxTargetIndex; ++i)
        {
            if (!bIncludeOriginCell && i == originIndex)
                continue; // skip if ignoring this the origin cell

            Cell cell = GridSystem.manager.GetCellFromIndex(i);
            if(cell.cellObjectUserControllers.Count > 0)
            {
                foreach (var c in cell.cellObjectUserControllers)
                {
                    if (c.isIgnoreHits || c == userController)
                        continue; // skip entities that don't want to be counted
                    if (teamIDLookUp == -1 || c.teamID == teamIDLookUp) // looking for specific entities
                    {
                        if (teamIDIgnore != -1 && teamIDIgnore == c.teamID)
                            continue; // ignore a certain teamID
                        userControllers.Add(c);
                    }
                }
            }
        }

        if (userControllers.Count > 0)
        {
            // The list is in ascending cell order, so the closest is the first entry when scanning
            // upward and the last otherwise.
            closest = originIndex < targetIndex ? userControllers[0] : userControllers[userControllers.Count - 1];
        }

        return userControllers;
    }

    /// <summary>
    /// Scans range cells each way and keeps the nearer hit, measured from the AI's own cell. A tie
    /// goes to the left result, and null comes back when neither side finds anything.
    /// </summary>
    protected UserController FindClosestEntity(int originIndex, int range, int teamIDLookUp, int teamIDIgnore = -1, bool bIncludeOriginCell = false)
    {
        CellObjectScan(originIndex, originIndex - range, teamIDLookUp, out UserController leftController, teamIDIgnore, bIncludeOriginCell);
        CellObjectScan(originIndex, originIndex + range, teamIDLookUp, out UserController rightController, teamIDIgnore, bIncludeOriginCell);
        UserController controller = null;

        // both leftController and rightController are populated, find which one is closer
        if (rightController && leftController)
        {
            controller = Mathf.Abs(rightController.CellIndex - CellIndex) < Mathf.Abs(leftController.CellIndex - CellIndex) ? rightController : leftController;
        }
        // at least one of the two UserControllers are populated, return the non-null instance
        else if (rightController ^ leftController)
        {
            controller = rightController == null ? leftController : rightController;
        }

        return controller;
    }

    protected bool ObstacleCheck()
    {
        UserController controller;
        // True when any entity of any team flagged isObstacle sits between the AI and the target,
        // the target's cell included.
        return CellObjectScan(CellIndex, targetCellIndex, -1, out controller).Exists(x => x.isObstacle);
    }

    protected IEnumerator ShowOutOfRangeMessage(string skillName)
    {
        // Shows a red splash and holds the loop for half a second.
        userController.SetStatusEffectSplash(skillName + " Out of Range!", Color.red);
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Waits for any pending pause, then ends the owner's turn and stops the running AI loop.
    /// </summary>
    protected IEnumerator EndTurn()
    {
        while (AIPause)
            yield return null;

        localTurnCount++;
        // when the loop is done
        userController.EndTurn();
        if (currentAILoop != null)
            userController.StopCoroutine(currentAILoop);
    }

    /// <summary>
    /// Result of one choice: the skill (null only logs a warning), a cell offset passed to
    /// TriggerSkill, and whether to end the turn after it.
    /// </summary>
    protected class ChosenSkillData
    {
        public Skill skill;
        public int offset;
        public bool b_endTurn;

        public ChosenSkillData(Skill skill, int offset = 0, bool b_endTurn = false)
        {
            this.offset = offset;
            this.skill = skill;
            this.b_endTurn = b_endTurn;
        }
    }

    /// <summary>
    /// Cycles through a chain of stage instances: with three stages, GetNextStage returns stages 0,
    /// 1, 2, then 0 again. The list is copied, so later changes to the source list do not reach it.
    /// </summary>
    protected class AIMultiSkill
    {
        private List<Skill> multiSkillSequenceInstances;
        int multiSkillIndex = 0;

        public AIMultiSkill(List<Skill> _multiSkillSequence)
        {
            multiSkillSequenceInstances = new List<Skill>(_multiSkillSequence);
            multiSkillIndex = 0;
        }

        public Skill GetNextStage()
        {
            // Needs at least one stage; the modulo wraps the index back to the start.
            return multiSkillSequenceInstances[multiSkillIndex++ % multiSkillSequenceInstances.Count];
        }
    }

}
