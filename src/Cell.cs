/*
 * Turns a grid tile into the object the player hovers and clicks to aim the grid manager's
 * selected skill. It fades its sprite highlight with coroutines and applies its floor effect when
 * a user hitbox enters or leaves its trigger. It also records the user controllers standing on it
 * for traversal and hit checks, and keeps floor-effect icons keyed by ID. Hover and click handlers
 * read and write shared state on GridSystem.manager: target mode, the target skill, the hovered
 * cell and the highlighted list. They also turn the player's character. Awake hides the sprite,
 * Start caches the grid and player, and every mouse handler depends on that Start having run.
 */
using UnityEngine;
 using UnityEngine.EventSystems;
 using UnityEngine.UI;
 using System.Collections;
 using System;
 using System.Collections.Generic;

 //cells are the physical entity that is manipulated on mouse overs and clicks. 
 public class Cell : MonoBehaviour {

    /// <summary>
    /// Set true while the pointer is on this cell over the board, and set false when the pointer
    /// sits over UI or leaves the cell.
    /// </summary>
    [HideInInspector]
    public bool isMouseHovered;
    /// <summary>
    /// Compared with the caster's CellIndex to pick the facing direction and to test skill range.
    /// </summary>
    public int cellIndex;
    /// <summary>
    /// Working color shared by all fade coroutines; FadeOut_ changes only its alpha, so a fade-out
    /// keeps whatever color the last fade-in set.
    /// </summary>
    private Color c;
    /// <summary>
    /// Each ID may appear once per cell, because Dictionary.Add throws on an existing key.
    /// </summary>
    public IDictionary<string, CellIconEntry> cellIconDictionary = new Dictionary<string, CellIconEntry>();

    /// <summary>
    /// Handle of the running FadeIn or FadeOut, kept so a new fade can stop the old one before both
    /// write the alpha.
    /// </summary>
    private Coroutine fadingCoroutine;
    public Transform cellIconGridTransform; //The Transform holding the grid layout for generating cellib icons. Asigned in editor.
    public Renderer spriteRenderer; //The cells sprite renderer used for color editing when highlighted
    public FloorEffect floorEffect; //The effect applied by activating the cell.
    /// <summary>
    /// Filled by AddUserToCell without duplicates and read by the traversal and hit checks; nothing
    /// in this class removes entries.
    /// </summary>
    [Header("Debug Only")]
    public List<UserController> cellObjectUserControllers = new List<UserController>();


    /// <summary>
    /// Cached in Start and null before then, which is why the mouse handlers return early when grid
    /// is unset.
    /// </summary>
    GridSystem grid;
    UserController playerController;
    ToolTipInterface toolTipInterface;

    //determines if mouseovers for cell are contributing to target mode
    public bool isTargetMode {
        // Read live from the manager on every access, so the cell never holds its own copy of
        // target mode.
        get {
            return GridSystem.manager.isTargetMode;
        }
    }

    /// <summary>
    /// The material color is copied and its alpha set to 0, so every cell starts invisible until a
    /// fade-in runs.
    /// </summary>
    private void Awake() {

        //for basic flickering and highlight logic

        c = spriteRenderer.material.color;
        c.a = 0;
        spriteRenderer.material.color = c;

        //tool tip logic
        toolTipInterface = GetComponent<ToolTipInterface>();

    }

    /// <summary>
    /// Taken in Start rather than Awake so the singletons set by other scripts' Awake already
    /// exist.
    /// </summary>
    void Start() {

        //find references set by grid system
        playerController = GameManager.manager.playerController_1;
        grid = GridSystem.manager;

    }


    /// <summary>
    /// Always starts at alpha 1 whatever the current alpha is, then drops 0.05 per frame, about
    /// twenty frames until it falls below zero.
    /// </summary>
    IEnumerator FadeOut_() {

        for (float f = 1f; f >= 0; f -= 0.05f) {

           c.a = f;
           spriteRenderer.material.color = c;
           yield return null;

        }
     }
     /// <summary>
     /// The color is resolved on every step to the passed color or the grid default, and alpha
     /// climbs from 0 by 0.05 per frame.
     /// </summary>
     IEnumerator FadeIn_(Color? color = null) {

         for (float f = 0f; f <= 1; f += 0.05f) {

             c = color != null ? color.Value : grid.defaultCellHighlightColor;
             c.a = f;
             spriteRenderer.material.color = c;
             yield return null;

         }
     }

    /// <summary>
    /// Runs a full white fade-in as a nested coroutine, waits while alpha is at least 1, holds for
    /// 0.4 seconds, then fades out.
    /// </summary>
    IEnumerator Flash_() {

      yield return FadeIn_(color: Color.white);

      yield return new WaitWhile(() => spriteRenderer.material.color.a >= 1);

      yield return new WaitForSeconds(0.4f);

      yield return FadeOut_();

    }

    /// <summary>
    /// Started by name and not stored in fadingCoroutine, so a later FadeIn or FadeOut does not
    /// stop a running flash.
    /// </summary>
    public void Flash() {

      StartCoroutine("Flash_");

    }

    /// <summary>
    /// Any running fade is stopped first so only one coroutine drives the alpha.
    /// </summary>
    public void FadeIn(Color? color = null) {

        if (fadingCoroutine != null) {

          StopCoroutine(fadingCoroutine);

        }

        fadingCoroutine = StartCoroutine(FadeIn_(color: color != null ? color : grid.defaultCellHighlightColor));

    }

    public void FadeOut() {

        if (fadingCoroutine != null) {

            StopCoroutine(fadingCoroutine);

        }

        fadingCoroutine = StartCoroutine("FadeOut_");
    }

    /// <summary>
    /// Adding a controller that is already listed does nothing, so repeated calls leave a single
    /// entry.
    /// </summary>
    public void AddUserToCell( UserController userController ) {

        if (!cellObjectUserControllers.Contains(userController)) {
            cellObjectUserControllers.Add(userController);
        }

    }

    // When game object enters hit box
    public void OnTriggerEnter2D(Collider2D other) {

        //logic for floor effect
        if (other.GetComponent<UserHitbox>() && floorEffect) {

         // Fires for any collider carrying a UserHitbox when a floor effect is assigned, and fires
         // again on every entry.
         floorEffect.ActivateFloorEffect();

       }
    }

    //when game object exits hit box
    public void OnTriggerExit2D(Collider2D other) {

        //logic for floor effect
        if (other.GetComponent<UserHitbox>() && floorEffect && floorEffect.isPersistant) {
            // Only persistent effects remove their status from the leaving user; other effects
            // keep what they applied on entry.
            floorEffect.RemoveFloorStatusEffects(other.GetComponent<UserHitbox>().userController);
        }
    }

    //the cell can be traversed by skills if it does not contain an agent, platform, or a trap
    public bool CellTraversableCheck(Skill skill) {

        // A Summon is checked against the object type it summons; every other skill is checked as
        // an Agent.
        CellObjectType ColType = skill is Summon ? (skill as Summon).summonCellObjectType : CellObjectType.Agent;

        return CellTraversableCheck(ColType);

    }

    //the cell can be traversed by skills if it does not contain an agent, platform, or a trap
    public bool CellTraversableCheck(CellObjectType cellObjectTypeCheck) {

        // A cell blocks only when a listed controller matches the checked type and its
        // GridInterface cannot be passed; checking None matches every controller. For example,
        // checking Agent on a cell holding only an impassable Trap returns true, and an empty cell
        // always returns true.
        for (int i = 0; i < cellObjectUserControllers.Count; i++) {

            //if the cell has a user controller of the same CellObjectType of the skill or cellObjectTypeCheck = none
            //and cannot be passed, return; 
            if (cellObjectTypeCheck == cellObjectUserControllers[i].cellObjectType ||
                    cellObjectTypeCheck == CellObjectType.None) {

                if (!cellObjectUserControllers[i].GetComponent<GridInterface>().canBePassed) {

                  return false;

                }
             }
         }
        return true;
     }

    //checks if the cell contains a user that the skill can hit
    public bool CellHasHittableUserCheck(Skill skill, UserController user) {

		// Returns true at the first listed user the skill may hit that is not ignoring hits; an
		// empty cell returns false.
		for (int i = 0; i < cellObjectUserControllers.Count; i++) {

		    if (skill.SkillAllyAndSelfHitCheck(user, cellObjectUserControllers[i]) && !cellObjectUserControllers[i].isIgnoreHits) {

				return true;

			}
		 }

		return false;

    }


    //on cursor hover
    public void OnMouseEnter() {

        // Skips all hover logic until Start has cached the grid.
        if (!grid) {
            return;
        }

        // Set before the UI check, because OnMouseDown treats a null hovered cell as a cancel.
        grid.targetModeHoveredCell = this;

        //if pointer is hovering over an object, don't add highlight (like the HUD, base attack buttons, etc)
        if (EventSystem.current.IsPointerOverGameObject()) // returns true if mouse is hovered over a UI element
        {
            return;
        }

        //display cell tool tip
        if (ToolTipManager.manager.toolTipObject != toolTipInterface.customTooltipPosition && floorEffect) {
             // The tooltip opens only when this cell has a floor effect and the tooltip is not
             // already shown at this cell's tooltip position.
             ToolTipManager.manager.AssignSkillToolTip(toolTipInterface.customTooltipPosition, floorEffect.groundSkill, floorEffect.remainingDuration, isFloorEffect: true, remainingActivations: floorEffect.activations, isHidden: false);
        }

        isMouseHovered = true;

        if (isTargetMode) {

            var castingCharCell =  playerController.CellIndex;

            // A cell at or right of the caster faces RIGHT. With the caster at 3, hovering 1 gives
            // LEFT and hovering 3 gives RIGHT.
            var attackDirection = cellIndex >= castingCharCell ? UserController.Direction.RIGHT : UserController.Direction.LEFT;

            var skill = grid.targetModeSkill;

            // Cascade skills that hit both sides only turn the character. Other cascades redraw
            // when the pointer crosses to the other side of the caster, or when nothing is
            // highlighted.
            if (skill.isCascade) { //logic for any line skills (redirect edge case with dash functions on mouse enter)

                if (skill.isCascadeBothSides) {

                    playerController.ChangeDirection(attackDirection);

                } else if ((playerController.charDirection != attackDirection &&  cellIndex != castingCharCell) || GridSystem.manager.Highlighted.Count == 0) {

                    grid.CascadeHighlightAndChangeDirection();

                }

            } else if (GridSystem.manager.Highlighted.Count == 0) { //determines where everything is highlighted from source position,
                                                                    //AOE on mouse positions


                if (skill is Movement)
                {
                    // Non-cascade highlights are only redrawn when the highlight list is empty;
                    // movement highlights from the caster, showing only the target cell.
                    grid.SourceHighlight(castingCharCell, skill, attackDirection, showTargetCellOnly: true);
                }
                else if (cellIndex >= castingCharCell - skill.range && cellIndex <= castingCharCell + skill.range) //aoe can not be changed by movement
                {

                    // With the caster at 5 and range 2, the AOE circle is drawn for hovers on
                    // cells 3 to 7 and nothing is drawn outside them.
                    var aoeRadius = skill.radius;

                    grid.AOEHighlight(cellIndex, aoeRadius); //AOE circle around mouse position

                }


                // Hovering the caster's own cell faces the opponent; any other cell turns the
                // character toward the pointer.
                if (!(skill is Movement)) //if movement is not the selected skill, highlight logic for character sprite to mouse position
                {
                    if (cellIndex == castingCharCell)
                    {
                        playerController.FaceOpponent();
                    }
                    else {
                        playerController.ChangeDirection(attackDirection);
                    }

                }
                else if (skill is Movement) //if movement is selected, for highlights and display dash costs
                {
                    // The cost uses the distance in cells. With the caster at 2 and the pointer at
                    // 5, a distance of 3 goes to both the preview and GetMovementCost.
                    HUDManager.manager.ShowSkillCostPreview(skill, Mathf.Abs(castingCharCell - cellIndex));
                    //assign the cost to the game object floating info;
                    var cost = (skill as Movement).GetMovementCost(playerController, Mathf.Abs(castingCharCell - cellIndex));
                    playerController.characterCanvas.SetCostText(cost);
                }
            }
        }

    }

    /// <summary>
    /// Runs every frame while the pointer stays on the cell and stops once the game has ended.
    /// </summary>
    public void OnMouseOver() {

        if (GameManager.isEndOfGame || !grid)
        {
            return;
        }

        isMouseHovered = true; //used for clearing cell highlights after clicking away from the game board

        //if pointer is hovering over an object, don't add highlight (like the HUD, base attack buttons, etc)
       if (EventSystem.current.IsPointerOverGameObject()) { // returns true if mouse is hovered over a UI element

           // While the pointer is over UI, hover state and the hovered cell are cleared, and a
           // floor-effect tooltip shown here is closed.
           isMouseHovered = false;

           grid.targetModeHoveredCell = null;

           if (ToolTipManager.manager.toolTipObject == toolTipInterface.customTooltipPosition && ToolTipManager.currentTooltipData.isFloorEffect) {

                 ToolTipManager.manager.CloseToolTip();

           }

           //at this point the setting is not available due to the disabling logic, so it's hardcoded.
           if (isTargetMode && !grid.targetModeSkill.isCascadeBothSides) { //edit case, force skills like float to not rerun mouseovers if it's not caste
               // Highlights reset here unless the skill is cascade-both-sides.
               GridSystem.manager.ResetHighlight();
           }

           return;
       }


        grid.targetModeHoveredCell = this;

        //display cell tool tip
        if (ToolTipManager.manager.toolTipObject != toolTipInterface.customTooltipPosition && floorEffect) {
            // Both branches call OnMouseEnter, so the enter logic reruns every frame the pointer
            // stays over the board.
            OnMouseEnter();
        } else {
            OnMouseEnter();
        }
    }

    //OnmouseExit same as OnMouseEnter. We constantly want to check if we are hovering over the UI, if so abort any highlight logic, and clear already highlighted cells
    public void OnMouseExit() {

        // The hovered cell is cleared even when the pointer has moved onto UI.
        grid.targetModeHoveredCell = null;

        if (EventSystem.current.IsPointerOverGameObject()) { // returns true if mouse is hovered over a UI element
            return;
        }

        isMouseHovered = false;

        // Non-cascade highlights are cleared on exit; cascade highlights stay until the next
        // redraw.
        if (isTargetMode && !grid.targetModeSkill.isCascade) { //edit case, force skills like float to not rerun mouseovers if it's not caste
            grid.ResetHighlight();
        }

        //hide cell tool tip
        ToolTipManager.manager.CloseToolTip();

    }

    public void OnMouseDown()
    {


        // Clicks do nothing outside target mode.
        if (isTargetMode) { //only run mouse click logic if the manager is in target mode

            //if pointer is hovering over an object, don't add highlight (like the HUD, base attack buttons, etc)
            //or if the player cancels targeting mode, re-enable UI buttons and set targeting mode to false, reset highlighted cells
            if (EventSystem.current.IsPointerOverGameObject() || grid.targetModeHoveredCell == null) { // returns true if mouse is hovered over a UI element
                // A click on UI or with no hovered cell cancels targeting: buttons come back, the
                // caster faces the opponent and target mode ends.
                GameManager.manager.SetInteractableButtons(true);
                playerController.FaceOpponent(); //face character opponent to original direction
                grid.SetTargetMode(false); //change grid manager to non-target mode;
                return;
            }


            //editor fixes for cell clicks on accidental target mode trigger. Jank logic, but it works for now
            var skill = grid.targetModeSkill; //set target skill

            //click requirement on empty cell, within range, or for any skills that require aiming
            if (skill.cellMustBeEmpty && !CellTraversableCheck(skill) && !skill.isCascade) {
                // Only objects of the skill's own type block an empty-cell skill, and cascade
                // skills skip this test.
                TextDisplayManager.manager.DisplayErrorText("Cell must be empty for this skill.");
                GameManager.manager.SetInteractableButtons(true);
                playerController.FaceOpponent();
            } else {

                var castingCharCell = playerController.CellIndex;

                // Uses the same inclusive range as hovering: caster at 5 with range 2 accepts
                // clicks on cells 3 to 7 only.
                if (cellIndex >= castingCharCell - skill.range && cellIndex <= castingCharCell + skill.range) {

                    playerController.TargetModeTrigger(GridSystem.manager.targetModeSkill, this);

                } else { //refund skill points and etc if the player attempts to cast skill out of the grids range (example movement targeting empty cells)

                    GameManager.manager.SetInteractableButtons(true);
                    playerController.FaceOpponent();

                }
            }

            // Every handled click, whether cast, refused or out of range, ends target mode and
            // clears highlights.
            grid.SetTargetMode(false); //change grid manager to non-target mode;
            grid.ResetHighlight();


        }
    }

    //Set a cell icon object, used for floor effects like pains, armageddon, forest perimeter
    //primarily used for information display on floor effects
    public GameObject CreateCellIcon(string ID, Skill skill, int duration, int stacks, bool isinfiniteDuration = false, GameObject sourceObject = null) {
        // The icon is parented under the cell's icon grid and stored under ID, so later
        // UpdateCellIcon calls can find it.
        var cellIcon = Instantiate(HUDManager.manager.iconPrefab, cellIconGridTransform);
        cellIconDictionary.Add(ID, new CellIconEntry(cellIcon, duration, stacks, isinfiniteDuration));

        cellIcon.GetComponent<IconController>().SkillIconInitialize(skill, false, duration, stacks, GetComponent<ToolTipInterface>().customTooltipPosition, sourceObject);
        var imgColor = cellIcon.GetComponent<Image>().color;
        // Icons are drawn at half opacity.
        imgColor.a = 0.5f;
        cellIcon.GetComponent<Image>().color = imgColor;

        return cellIcon;

    }


    //update cell icon object, used for floor effects like pains, armageddon, forest perimeter
    //primarily used for information display on floor effects
    public void UpdateCellIcon(string ID, int duration, int stacks) {

        // The values are deltas. An entry with duration 3 and stacks 2 updated with (-1, 0)
        // becomes 2 and 2; a further (-2, 0) reaches 0 and removes it unless the duration is
        // infinite.
        if (cellIconDictionary.TryGetValue(ID, out CellIconEntry entryRef)) {

            entryRef.ChangeDurationAndUpdateIcon(duration);
            entryRef.ChangeStackAndUpdateIcon(stacks);

            if (entryRef.stacks <= 0 || (entryRef.duration <= 0 && !entryRef.isInfiniteDuration)) { //if the icon stacks or duration <= 0, destroy
                                                                                                    //the icon, and remove it from the dictionary

                var destroyObject =  entryRef.cellIconObject;
                // The entry is removed before its object is destroyed, so the ID can be reused at
                // once.
                cellIconDictionary.Remove(ID);
                Destroy(destroyObject);

            }


        } else {

            // An unknown ID is only logged; nothing throws.
            Debug.LogError("ERROR: could not find cell icon ID: " + ID + " in cell index " + cellIndex);

        }
    }

    //helper class for storing icon data to a specific cell (for effects like pains, armageddon, forest, etc)
    public class CellIconEntry {

        /// <summary>
        /// cellIconObject must carry an IconController, since both change methods read it to
        /// refresh text.
        /// </summary>
        public GameObject cellIconObject;
        public bool isInfiniteDuration;
        public int duration;
        public int stacks;

        /// <summary>
        /// Adds the delta and refreshes the text only while the result is positive; at zero or
        /// below, UpdateCellIcon removes the icon instead.
        /// </summary>
        public void ChangeDurationAndUpdateIcon(int value) {

            duration += value;

            if (duration > 0) {

                cellIconObject.GetComponent<IconController>().SetDurationText(duration);

            }
        }

        /// <summary>
        /// Same rule as duration: the stack text updates only while stacks stay above zero.
        /// </summary>
        public void ChangeStackAndUpdateIcon(int value) {

            stacks += value;

            if (stacks > 0) {

                cellIconObject.GetComponent<IconController>().SetStackText(stacks);

            }
        }

        /// <summary>
        /// Stores the starting values; later changes arrive as deltas.
        /// </summary>
        public CellIconEntry(GameObject cellIconObject, int duration, int stacks, bool isInfiniteDuration) {
            this.cellIconObject = cellIconObject;
            this.duration = duration;
            this.stacks = stacks;
            this.isInfiniteDuration = isInfiniteDuration;
        }


    }

}
