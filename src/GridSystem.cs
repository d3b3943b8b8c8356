/*
 * Builds the battle stage as one row of cell objects, places both fighters on it, and drives cell
 * highlighting for skill targeting. Awake sizes the floor collider and shifts the grid left so the
 * row is centered on the origin; Start then spawns the cells left to right into a list whose
 * positions match each Cell's index. Target mode ties highlighting to the HUD: SetTargetMode and
 * CascadeHighlightAndChangeDirection light cells through HighlightCell, which records each index
 * in Highlighted, and ResetHighlight fades every recorded index and clears the list. Update
 * cancels target mode on Escape or right click, and AddFloorEffect places or stacks a floor effect
 * after a percent roll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GridSystem : MonoBehaviour
{
	/// <summary>
	/// Singleton set by the first instance to wake; static helpers such as IndexIsInGrid read
	/// gridSize through it.
	/// </summary>
	public static GridSystem manager;
	// Cell icon categories, passed as the icon's duration change: a hit adds no duration.
	public enum iconCategories { Hit = 0 }
	/// <summary>
	/// Spawned cells in order; list position equals the cell's index, so index 0 is the leftmost
	/// cell.
	/// </summary>
	private List<GameObject> gridIndex;
	public GameObject cell;

	/// <summary>
	/// Stage width in world units, cast to int after the multiply; with the defaults, 10 cells
	/// times 4 gives 40.
	/// </summary>
	[HideInInspector] public int stageSize { get { return (int)(gridSize * cellSize); } }

	/// <summary>
	/// Number of cells left and right of the stage center at which the two fighters spawn.
	/// </summary>
	public int spawnCenterOffset = 2;
	private const int userStartingYOffset = 4;

	[Header("Number of cells in stage")]
	public int gridSize = 10;
	public static readonly float cellSize = 4;
	public static readonly float groundHeight = 2;

	[Header("Cell Highlight Colors")]
	public Color defaultCellHighlightColor;
	public Color rngCellHighlightColor;

	private UserController playerController;
	public BoxCollider2D floorCollider;

	/// <summary>
	/// Indices lit since the last ResetHighlight, in the order they were lit; the same index can
	/// appear more than once.
	/// </summary>
	[HideInInspector] public List<int> Highlighted;
	[HideInInspector] public bool isTargetMode;
	[Header("Debug")]
	public Skill targetModeSkill;
	/// <summary>
	/// Cell under the mouse during target mode; SourceHighlight compares against it when only the
	/// target cell is shown, and the cascade uses it to pick a side.
	/// </summary>
	public Cell targetModeHoveredCell;

	private float leftSpawnX;
	private float rightSpawnX;
	private GameManager gameManager;

	#region Stage Initialization
	private void Awake()
	{
		if (!manager)
		{
			manager = this;
		}
		// Floor collider is one cell wider than the stage on each side; with the defaults that is
		// 40 + 8 = 48 wide and 3 tall.
		floorCollider.size = new Vector2(stageSize + (cellSize * 2), 3);
		gridIndex = new List<GameObject>(gridSize);
		Highlighted = new List<int>();

		// Spawn X values are relative to the stage center; with offset 2 and cell size 4 they are
		// -8 and 8.
		leftSpawnX = -(cellSize * spawnCenterOffset); 
		rightSpawnX = cellSize * spawnCenterOffset; //set spawns a certain cells away from center

		// Moves the grid origin left by half the stage width (integer division), so with the
		// defaults cells start at x = -20 and the row spans the center.
		transform.position -= new Vector3(stageSize / 2, 0, 0);
	}

	//Applicable to player controller
	public static float GetScaledGroundYOffset(UserController userController)
	{
		float scale = userController.transform.localScale.x;
		// Ground Y offset is 2 * scale + 2, so an X scale of 1 gives 4 and a scale of 1.5 gives 5.
		return scale + 3 + scale - 1;
	}
	private void Start()
	{
		gameManager = GameManager.manager;
		playerController = gameManager.playerController_1;
		// Both fighters must exist before either is placed; if one is missing neither is moved,
		// but the cells below are still built.
		if (playerController && gameManager.playerController_2) //make sure they exists
		{
			//set players spawn in scene with spawns defined by center spawn locations
			playerController.transform.position = new Vector3(leftSpawnX, GetScaledGroundYOffset(playerController));
			gameManager.playerController_2.transform.position = new Vector3(rightSpawnX, GetScaledGroundYOffset(gameManager.playerController_2));
		}
		else
		{
			Debug.Log("Grid System ERROR: player or npc not found", gameObject);
		}
		int cellIndexCounter = 0;
		// Cells start at the grid's X position after Awake shifted it, and each next cell sits one
		// cell width further right.
		Vector3 spawnCellOffset = new Vector3(transform.position.x, 0, 0);
		for (int i = 0; i < gridSize; i++)
		{
			GameObject newCell = Instantiate(cell, spawnCellOffset, Quaternion.identity);
			newCell.transform.SetParent(this.gameObject.transform);
			spawnCellOffset += new Vector3(cellSize, 0, 0);
			newCell.name = "Cell " + cellIndexCounter;
			gridIndex.Add(newCell);
			// The Cell's index must match its list position, since GetCellFromIndex and the
			// highlight methods look cells up by that number.
			newCell.GetComponent<Cell>().cellIndex = cellIndexCounter;
			cellIndexCounter += 1;
			newCell.GetComponent<Collider2D>().enabled = false; //this is to force the cells to recaclculate their collision box size to match the parent collider
			newCell.GetComponent<Collider2D>().enabled = true;
		}
	}

	public static bool IndexIsInGrid(int index)
	{
		// True for 0 through gridSize - 1; AOEHighlight and SourceHighlight use it to skip
		// positions past either end.
		return 0 <= index && index < manager.gridSize;
	}
	public static int ClampGridIndex(int index)
	{
		return Mathf.Clamp(index, 0, manager.gridSize);
	}
	#endregion

	/// <summary>
	/// Indexer over the spawned cells with no clamping, so an out-of-range index makes the list
	/// throw.
	/// </summary>
	public GameObject this[int index]
	{
		get { return gridIndex[index]; }
		set { gridIndex[index] = value; }
	}

	public Vector3 GetNearestPointOnGrid(Vector3 position)
	{
		// Snaps in grid-local space: subtract the origin, round X to whole cells and Y to whole
		// ground heights, then add the origin back. With the origin at x = -20, a point at x = -13
		// is local 7, rounds to 2 cells (8), and returns x = -12; Z is set to 1 before the origin
		// is added.
		position -= transform.position;

		int xCount = Mathf.RoundToInt(position.x / cellSize);
		int yCount = Mathf.RoundToInt(position.y / groundHeight);

		Vector3 result = new Vector3(
			xCount * cellSize,
			yCount * groundHeight,
			1);

		result += transform.position;

		return result;
	}

	/** Returns the Cell associated to the gameObject in the Grid based on the index value, else returns null if not found
	 */
	public Cell GetCellFromIndex(int index)
	{
		// Out-of-range indices are clamped to the nearest end cell rather than rejected, so -3
		// yields cell 0; null comes only from a missing or destroyed entry.
		index = Mathf.Clamp(index, 0, gridSize - 1);
		if (gridIndex[index])
		{
			return gridIndex[index].GetComponent<Cell>();
		}
		return null;
	}

	public void AOEHighlight(int cellPosition, int radius)
	{
		// Lights every in-grid cell from cellPosition - radius to cellPosition + radius inclusive;
		// position 1 with radius 2 covers -1 to 3 and lights cells 0 through 3.
		for (int i = cellPosition - (radius); i <= cellPosition + (radius); i++)
		{
			if (IndexIsInGrid(i))
			{
				HighlightCell(i);
			}
		}
	}

	/// <summary>
	/// Walks away from the caster one cell at a time, and the caster's own cell is never
	/// highlighted. The skill pattern is indexed by step and repeats from its start when it is
	/// shorter than the range.
	/// </summary>
	public void SourceHighlight(int cellPosition, Skill skill, UserController.Direction charDirection, bool showTargetCellOnly = false)
	{
		int range = skill.range;
		int start;
		int end;
		// Any direction other than RIGHT walks left.
		if (charDirection == UserController.Direction.RIGHT) //others are implicitly move free
		{
			start = cellPosition;
			end = cellPosition + range;
		}
		else
		{
			start = cellPosition;
			end = cellPosition - range;
		}
		// Worked case with 10 cells: position 8, range 5, facing right gives end 10, so the walk
		// lights 9, then reaches 10, which IndexIsInGrid skips, and stops.
		start = Mathf.Clamp(start, 0, gridSize);
		end = Mathf.Clamp(end, 0, gridSize);

		int currentCell = start;
		int patternIndexer = 0;
		while (currentCell != end)
		{
			// A skill with an empty pattern treats every step as a Target step.
			Skill.PatternNode node = Skill.PatternNode.Target;
			if (skill.skillPattern.Length != 0)
			{
				node = skill.skillPattern[patternIndexer % skill.skillPattern.Length];
			}
			if (start < end)
			{
				currentCell++;
			}
			else
			{
				currentCell--;
			}
			if (IndexIsInGrid(currentCell))
			{
				// When the skill needs free cells and this one fails the traversal check, it is
				// not lit; a non-Movement skill, or a Movement that can pass through entities,
				// walks on past it, while any other Movement ends the walk here.
				if (skill.cellMustBeEmpty && !gridIndex[currentCell].GetComponent<Cell>().CellTraversableCheck(skill))
				{
					if (!(skill is Movement) || (skill as Movement).b_canMoveThroughEntities)
					{
						// The pattern index still advances on a skipped cell, so pattern steps
						// stay aligned with distance from the caster.
						patternIndexer++;
						continue;
					}
					break;
				}
				// With showTargetCellOnly set, only the hovered cell is lit, though the blocking
				// rules still run over the whole walk.
				if (!showTargetCellOnly || (showTargetCellOnly && GetCellFromIndex(currentCell) == targetModeHoveredCell))
				{
					if (node == Skill.PatternNode.Target)
					{
						HighlightCell(currentCell);
					}
					else if (node == Skill.PatternNode.Random)
					{
						// Random nodes use the separate highlight color; any other node kind is
						// walked over without lighting.
						HighlightCell(currentCell, rngCellHighlightColor);
					}
				}
			}
			patternIndexer++;
		}
	}

	public void HighlightSkillRange(int cellPosition, Skill skill)
	{
		// Both sides are walked from the same cell and appended to Highlighted without clearing
		// first.
		SourceHighlight(cellPosition, skill, UserController.Direction.LEFT);
		SourceHighlight(cellPosition, skill, UserController.Direction.RIGHT);
	}

	public void ResetHighlight()
	{
		// Each recorded index is faded out, repeats included, before the list is emptied.
		for (int i = 0; i < Highlighted.Count; i++)
		{
			Cell cell = GetCellFromIndex(Highlighted[i]);
			cell.FadeOut();
		}
		Highlighted.Clear();
	}

	public void SetTargetMode(bool mode)
	{
		if (mode)
		{
			// Entering target mode shows the skill's cost preview, a prompt, and hit chances on
			// each non-player character.
			HUDManager.manager.ShowSkillCostPreview(targetModeSkill, 1);
			isTargetMode = true;
			HUDManager.manager.DisplayTextPrompt("Choose a location. (Escape to Cancel)", ColorSelector.colors.UIDefault);

			foreach (UserController botController in GameManager.manager.characterList) //this fires when the target mode is first set to true, but otherwise does not update if the target changes
			{
				if (!botController.isPlayer)
				{
					// Hit chance is 100 minus the target's Dodge scaled by the skill's
					// effectiveness percent, rounded; Dodge 20 at 50 percent gives 100 - 10 = 90.
					// The second value applies StatusEffectDodge the same way.
					botController.characterCanvas.SetHitChanceText(targetModeSkill, 
						Mathf.RoundToInt(100 - (botController.GetComponent<CharacterStatController>().GetCurrentStat("Dodge").GetValueWithMultipliers() * (targetModeSkill.targetDodgeEffectiveness / 100f))),
						Mathf.RoundToInt(100 - (botController.GetComponent<CharacterStatController>().GetCurrentStat("StatusEffectDodge").GetValueWithMultipliers() * (targetModeSkill.targetEffectDodgeEffectiveness / 100f))));
				}
			}

			// Two-sided cascades highlight right away regardless of hover; other skills need a
			// hovered cell, where a cascade lights its side and a plain skill replays that cell's
			// mouse-enter handling.
			if (targetModeSkill.isCascadeBothSides)
			{
				CascadeHighlightAndChangeDirection();
				return;
			}
			if (targetModeHoveredCell)
			{
				if (targetModeSkill.isCascade)
				{
					CascadeHighlightAndChangeDirection();
				}
				else
				{
					targetModeHoveredCell.GetComponent<Cell>().OnMouseEnter();
				}
			}
		}
		else
		{
			// Leaving target mode clears highlights and all target-mode HUD text, including the
			// player's cost text.
			ResetHighlight();
			isTargetMode = false;
			HUDManager.manager.ResetSkillCostPreviews();
			HUDManager.manager.CloseTextPrompt();
			foreach (UserController botController in GameManager.manager.characterList)
			{
				if (!botController.isPlayer)
				{
					botController.characterCanvas.CloseHitChanceText();
				}
			}
			playerController.characterCanvas.CloseCostText();
		}
	}

	public void HighlightCell(int i, Color? overrideColor = null)
	{
		GetCellFromIndex(i).FadeIn(overrideColor);
		Highlighted.Add(i);
	}

	public void ManualDisableTargetMode()
	{
		// Cancel path used by Update: turns the player back toward the opponent, leaves target
		// mode and re-enables the buttons.
		HUDManager.manager.ResetSkillCostPreviews();
		gameManager.playerController_1.FaceOpponent();
		SetTargetMode(false);
		gameManager.SetInteractableButtons(true);
		ResetHighlight();
	}

	public void CascadeHighlightAndChangeDirection()
	{
		// A two-sided cascade that already has highlights is left as is, so repeated calls do not
		// redraw it.
		if (Highlighted.Count != 0 && targetModeSkill.isCascadeBothSides)
		{
			return;
		}
		ResetHighlight();
		int charIndex = playerController.GetComponent<GridInterface>().cellIndex;
		UserController.Direction direction;

		if (targetModeHoveredCell)
		{
			// A hovered cell left of the caster walks left; the caster's own cell or anything
			// right of it walks right. With no hover, the character's facing is used.
			direction = targetModeHoveredCell.cellIndex < charIndex ? UserController.Direction.LEFT : UserController.Direction.RIGHT;
		}
		else
		{
			direction = playerController.charDirection;
		}
		if (targetModeSkill.isCascadeBothSides)
		{
			HighlightSkillRange(charIndex, targetModeSkill);
		}
		else
		{
			GridSystem.manager.SourceHighlight(charIndex, GridSystem.manager.targetModeSkill, direction);
		}
		// Only non-movement skills turn the player toward the chosen side.
		if (!(GridSystem.manager.targetModeSkill is Movement))
		{
			playerController.ChangeDirection(direction);
		}
	}
	public void AddFloorEffect(Skill skill, int cellIndex, UserController userController)
	{
		if (!RNG.PercentChanceRoll(skill.floorEffectPercentChance))
		{
			return;
		}
		GameObject groundEffectPrefab = skill.floorEffect;
		Cell cell = GetCellFromIndex(cellIndex);
		// An existing effect gains a stack only when its ground skill matches the prefab's; a
		// different effect already on the cell stays and the new one is not added.
		if (cell.floorEffect != null)
		{
			if (cell.floorEffect.groundSkill == groundEffectPrefab.GetComponent<FloorEffect>().groundSkill)
			{
				cell.floorEffect.IncreaseStack();
			}
		}
		else
		{
			// The new effect is parented to the cell and stored on it, which is what the stacking
			// check above reads on later calls.
			GameObject newGroundEffect = Instantiate(groundEffectPrefab, cell.transform);
			FloorEffect floorEffect = newGroundEffect.GetComponent<FloorEffect>();
			floorEffect.Initialize(userController, cell);
			cell.floorEffect = floorEffect;
		}

		if (cell.CellHasHittableUserCheck(skill.floorEffect.GetComponent<FloorEffect>().groundSkill, userController))
		{
			cell.floorEffect.ActivateFloorEffect(); //apparently seems redundant, but this allows the floor effect to activate when the character is standing on the targeted cell
		}
	}

	public void Update()
	{
		if (isTargetMode)
		{
			// Escape and right click each cancel, so pressing both in one frame runs the cancel
			// twice.
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				ManualDisableTargetMode();
			}
			if (Input.GetMouseButtonDown(1))
			{
				ManualDisableTargetMode();
			}
		}
	}
}
