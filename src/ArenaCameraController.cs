/*
 * Drives the arena's Cinemachine camera in two modes. In auto mode a target group holding both
 * players is enabled for the virtual camera to follow; in manual mode that group is disabled and
 * left-mouse drags pan it sideways. Awake publishes the camera, follow group and transform through
 * static fields so the static mode switches can reach them. Update reads scroll zoom and mouse
 * presses, and LateUpdate eases the lens size, applies clamped drag panning and notifies the
 * tooltip manager when the camera moved.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Cinemachine;

public class ArenaCameraController : MonoBehaviour
{	
	public CinemachineTargetGroup cameraTargetGroup;
	public CinemachineVirtualCamera mainArenaCamera;
	public CinemachineTargetGroup cameraFollowRef;
    public CompositeCollider2D cameraConfiner;
    public float zoomSpeed = 1f;
    public float smoothSpeed = 2f;
    public float minOrtho = 1f;
    public float maxOrtho = 20f;
    public float dragSensitivity = 1.5f;

	public static Camera mainCamera;
	public static CinemachineTargetGroup cameraFollow;
	public static Transform cameraTransform;

    public static bool isCameraMoving;

    public static bool manualModeLock;
    public static bool isAutoCameraMode = true;

    private Transform cameraFollowTransform;
    private Transform cameraConfinerTransform;

    private Vector3 dragOrigin;
    private Vector3 midPointOrigin;
    private Vector3 dragDelta;

	private GameManager gameManager;
	
    private float targetOrtho;
    private bool allowMouseDrag;

    private Vector3 cameraPositionLastFrame;

    private bool isMouseOverGameScreen
	{
		get{return !(0 > Input.mousePosition.x || 0 > Input.mousePosition.y 
			|| Screen.width < Input.mousePosition.x || Screen.height < Input.mousePosition.y);}
	}
	
	void Awake()
	{
		mainCamera = GetComponent<Camera>();
		cameraFollow = cameraFollowRef;
		cameraFollowTransform = cameraFollow.transform;
		cameraConfinerTransform = cameraConfiner.transform;
		cameraTransform = transform;		
    }
	
    void Start()
    {
        //start with auto camera mode by default
        isAutoCameraMode = true;
        manualModeLock = false;

        gameManager = GameManager.manager;
        targetOrtho = mainArenaCamera.m_Lens.OrthographicSize;

        cameraConfiner.GetComponent<BoxCollider2D>().size = new Vector2(GridSystem.manager.floorCollider.size.x, cameraConfiner.GetComponent<BoxCollider2D>().size.y);
        cameraTargetGroup.m_Targets[0].target = gameManager.playerController_1.transform;
        cameraTargetGroup.m_Targets[1].target = gameManager.playerController_2.transform;
    }

    /// <summary>
    /// After this call ToggleAutoCamera stops switching modes, so manual mode holds until Start
    /// runs again and clears the lock.
    /// </summary>
    public static void ManualLock()
	{
        isAutoCameraMode = false;
        manualModeLock = true;
	}
    
    public static void ToggleAutoCamera()
    {
		if(manualModeLock)
		{
			return;
		}
		
        isAutoCameraMode = !isAutoCameraMode;

        if(isAutoCameraMode && !cameraFollow.enabled)
        {
            cameraFollow.enabled = true;
        }
    }

	void Update()
	{
        float scroll = Input.GetAxis("Mouse ScrollWheel");

		// Zoom needs a nonzero scroll, a pointer off UI elements and a pointer on screen.
		// Scrolling up lowers the target size, so a scroll of 0.1 at zoomSpeed 1 turns 5 into 4.9,
		// a closer view.
		if(Mathf.Abs(scroll) > float.Epsilon && !EventSystem.current.IsPointerOverGameObject() && isMouseOverGameScreen)
		{
			targetOrtho -= scroll * zoomSpeed;        
			targetOrtho = Mathf.Clamp(targetOrtho, minOrtho, maxOrtho);
		}
		
		if(isAutoCameraMode)
		{
			if(!cameraFollow.enabled)
			{
				cameraFollow.enabled=true;
			}
		}
		else
		{
			if(cameraFollow.enabled)
			{
				cameraFollow.enabled=false;
			}		
			
			// While over UI or while the picker tooltip is up, dragging is cancelled, so a press
			// that began there cannot pan the camera.
			if(EventSystem.current.IsPointerOverGameObject() || ToolTipManager.manager.pickerToolTip)
			{
				allowMouseDrag = false;
				return;
			}

			if(Input.GetMouseButtonDown(0))
			{
                allowMouseDrag = true;
                // Snapping the follow target to the camera's current x starts the pan from where
                // the camera is, not from where it was still easing toward.
                StopCameraMovement();
                dragOrigin = mainCamera.ScreenToWorldPoint(Input.mousePosition);
                midPointOrigin = cameraFollowTransform.position;
			}	
		}
	}
	
	void LateUpdate()
	{
        isCameraMoving = Vector3.Distance(cameraPositionLastFrame, cameraTransform.position) > float.Epsilon;
        if(Vector3.Distance(cameraPositionLastFrame, cameraTransform.position) > float.Epsilon)
        {
            ToolTipManager.manager.RecalculateAndMoveCurrentTooltipPosition();
        }

        // Within 0.01 the size snaps to the target; otherwise Lerp closes part of the gap each
        // frame, e.g. 5 toward 4 at deltaTime 0.02 and smoothSpeed 2 gives 4.96.
        if(Mathf.Abs(mainArenaCamera.m_Lens.OrthographicSize - targetOrtho) < 0.01f)
        {
            mainArenaCamera.m_Lens.OrthographicSize = targetOrtho;
        }
        else
        {
            mainArenaCamera.m_Lens.OrthographicSize=Mathf.Lerp(mainArenaCamera.m_Lens.OrthographicSize, targetOrtho, Time.deltaTime * smoothSpeed);
        }

        if(isAutoCameraMode)
        {
            cameraPositionLastFrame = cameraTransform.position;
            return;
        }
		
		if(EventSystem.current.IsPointerOverGameObject())
		{
			return;
		}

        if (Input.GetMouseButton(0) && allowMouseDrag)
        {
            dragDelta = mainCamera.ScreenToWorldPoint(Input.mousePosition) - dragOrigin;

            float[] boundLimits = GetBoundLimits();

            // The follow target moves opposite to the drag: dragging 2 world units right at
            // sensitivity 1.5 puts it 3 units left of its position at the press.
            float xPos = Mathf.Clamp(midPointOrigin.x - dragDelta.x * dragSensitivity, boundLimits[0], boundLimits[1]);

            cameraFollowTransform.position = new Vector3(xPos, cameraFollowTransform.position.y, cameraFollowTransform.position.z);
        }

        cameraPositionLastFrame = cameraTransform.position;
    }

    /// <summary>
    /// Returns the lowest and highest x the camera centre can take while its view stays inside the
    /// confiner. At size 5 and aspect 16:9 the view is about 17.78 wide, so a 40-wide confiner
    /// centred at 0 gives about -11.11 to 11.11.
    /// </summary>
    public float[] GetBoundLimits()
    {
        float cameraXSize = (2f * mainArenaCamera.m_Lens.OrthographicSize) * mainArenaCamera.m_Lens.Aspect;

        float minXPos = cameraConfinerTransform.position.x - (cameraConfiner.bounds.size.x / 2f) + (cameraXSize / 2f);
        float maxXPos = cameraConfinerTransform.position.x + (cameraConfiner.bounds.size.x / 2f) - (cameraXSize / 2f);

        return new float[] {minXPos, maxXPos};
    }

    public void StopCameraMovement()
    {
        cameraFollowTransform.position = new Vector3(cameraTransform.position.x, cameraFollowTransform.position.y, cameraFollowTransform.position.z);
    }
}
