/*
 * Keeps a static registry of town NPCs and the quest marker sprites they show; each NPC registers
 * itself for an ID, and Start refreshes every registered NPC's icon.
 */
using System.Collections.Generic;
using UnityEngine;

public class TownManager : MonoBehaviour
{
	private static int currentTownClickableID = 0;

	/// <summary>
	/// Static, so IDs keep counting up across scene loads; each NPC removes its entry when destroyed.
	/// </summary>
	private static IDictionary<int, TownNPCController> townNPCDict = new Dictionary<int, TownNPCController>();
	public static TownManager manager;

	public Sprite questionMark;
	public Sprite exclamationMark;

	void Awake()
	{
		if (manager == null)
		{
			manager = this;
		}
	}

	void Start()
	{
		UpdateAllNPCQuestIcons();
	}
	public static int CreateNewTownNPC(TownNPCController newTownClickable)
	{
		townNPCDict.Add(currentTownClickableID, newTownClickable);
		// Returns the ID just used, then advances the counter, so IDs start at 0 and are not
		// reused after removal.
		return currentTownClickableID++;
	}

	public static void RemoveTownNPC(int townNPCID)
	{
		townNPCDict.Remove(townNPCID);
	}

	public static void UpdateAllNPCQuestIcons()
	{
		foreach (TownNPCController townNPC in townNPCDict.Values)
		{
			townNPC.CheckAndUpdateIcon();
		}
	}
}
