/*
 * Town NPC that registers with TownManager on Awake and unregisters on destroy, starts its
 * dialogue tree once the player walks into range, and shows a quest icon chosen by that tree.
 */
using UnityEngine;

public class TownNPCController : TownClickableBase
{
	private int townNPCID;

	public SpriteRenderer iconRenderer;
	public NPC npcData; //this would have to be moved if Town NPCs were ever instantiated

	public override string tooltipString { get { return npcData.displayName; } }
	protected override void Awake()
	{
		base.Awake();
		townNPCID = TownManager.CreateNewTownNPC(this);
	}

	void OnDestroy()
	{
		TownManager.RemoveTownNPC(townNPCID);
	}

	protected override void OnPlayerInteract()
	{
		if (npcData.dialogueTree)
		{
			npcData.dialogueTree.StartDialogue(npcData.displayName);
		}
	}

	public void CheckAndUpdateIcon()
	{
		// Missing NPC data, dialogue tree or icon renderer leaves the icon unchanged.
		if (npcData == null || npcData.dialogueTree == null || iconRenderer == null)
			return;
		switch (npcData.dialogueTree.UpdateNPCIcon())
		{
			case NPCStatusIcon.NONE:
				// No status clears the sprite, hiding the icon.
				iconRenderer.sprite = null;
				break;
			case NPCStatusIcon.QUESTION:
				iconRenderer.sprite = TownManager.manager.questionMark;
				break;
			case NPCStatusIcon.EXCLAMATION:
				iconRenderer.sprite = TownManager.manager.exclamationMark;
				break;
			default:
				Debug.LogError("ERROR: Unsupported status icon");
				break;
		}
	}
}
