using UnityEngine;
using UnityEngine.EventSystems;

public abstract class TownClickableBase : MonoBehaviour
{
	public int proximityDistance = 5;
	private bool b_allowProximityCheckEveryFrame = false;
	public abstract string tooltipString { get; }

	private Vector3 cameraPos; //used to recalculate box scale
	private ToolTipInterface toolTipInterface;
	private Transform mainCamTransform;
	private Transform clickableTransform;

	protected abstract void OnPlayerInteract();

	protected virtual void Awake()
	{
		clickableTransform = GetComponent<Transform>();
		toolTipInterface = GetComponent<ToolTipInterface>();
	}

	protected virtual void Start()
	{
		mainCamTransform = GameManager.mainCam.transform;
		cameraPos = mainCamTransform.position;
	}

	public void OnMouseDown()
	{
		if (EventSystem.current.IsPointerOverGameObject()) //ignore if something on top of the NPC collider is being intersected by cursor, e.g. when dialogue tree is open
		{
			return;
		}
		// Clamps the cursor to the screen so the walk target stays within the visible area.
		Vector3 movePoint = GameManager.mainCam.ScreenToWorldPoint(new Vector3(
			Mathf.Clamp(Input.mousePosition.x, 0, Screen.width - 1), 
			Mathf.Clamp(Input.mousePosition.y, 0, Screen.height - 1), 
			0));
		GameManager.manager.playerController_1.townWalktarget = new Vector3(movePoint.x, movePoint.y, 0);
		// Interaction fires on the first frame the player comes within proximityDistance after the
		// click.
		b_allowProximityCheckEveryFrame = true;
	}

	public void OnMouseEnter()
	{
		if (EventSystem.current.IsPointerOverGameObject()) //ignore if something on top of the NPC collider is being intersected by cursor, e.g. when dialogue tree is open
		{
			return;
		}
		var data = new ToolTipData
		{
			location = toolTipInterface.customTooltipPosition,
			title = tooltipString
		};
		ToolTipManager.manager.AssignToolTip(data);
	}

	public void OnMouseExit()
	{
		ToolTipManager.manager.CloseToolTip();
	}

	public bool IsPlayerInRange()
	{
		return Vector3.Distance(GameManager.manager.playerController_1.transform.position, clickableTransform.position) <= proximityDistance;
	}

	void Update()
	{
		// Keeps the tooltip pinned to this object while the camera moves.
		if (mainCamTransform.position != cameraPos)
		{
			ToolTipManager.manager.RecalculateAndMoveCurrentTooltipPosition();
		}
		cameraPos = mainCamTransform.position;

		if (b_allowProximityCheckEveryFrame && IsPlayerInRange())
		{
			OnPlayerInteract();
			b_allowProximityCheckEveryFrame = false;
		}
	}
}
