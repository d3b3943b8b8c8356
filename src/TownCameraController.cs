using UnityEngine;

public class TownCameraController : MonoBehaviour {
    //Camera Controls
    public float smoothSpeed;
    public float xOffset;

    [Header("Bounds")]
    public GameObject leftBound;
    public GameObject rightBound;

    //Private Vars
    private float Xmin;
    private float Xmax;

    private float height;
    private float width;

    private float originalXOffset;

    //Components & Transforms
    private Vector3 targetPos;
    private Transform playerTransform;
    private new Transform transform;

	public void Start () {
        playerTransform = GameManager.manager.playerController_1.transform;
        transform = GetComponent<Transform>();
        targetPos = transform.position;

        //objects only move on the x axis
        originalXOffset = xOffset; //Used in an instance where character is flipped

        Camera cam = Camera.main;
        height = 2f * cam.orthographicSize;
        width = height * cam.aspect;

        // Clamps the camera centre so the view edges stay inside the outer edges of the bound
        // sprites.
        Xmin = leftBound.transform.position.x - leftBound.GetComponent<SpriteRenderer>().bounds.size.x / 2 + width / 2;
        Xmax = rightBound.transform.position.x + rightBound.GetComponent<SpriteRenderer>().bounds.size.x / 2 - width / 2;
    }

    void LateUpdate()
    {
        if (!playerTransform)
        {
            return;
        }

        // The camera moves only once the player is more than xOffset from its centre, giving a
        // dead zone 2 * xOffset wide.
        if (playerTransform.position.x > transform.position.x + xOffset || playerTransform.position.x < transform.position.x - xOffset) //this allow for the cam to only move when somewhat far from the character
        {  
            targetPos.x = Mathf.Clamp(playerTransform.position.x, Xmin, Xmax);
            transform.position = Vector3.MoveTowards(transform.position, targetPos, smoothSpeed * Time.deltaTime);
        }
    }
}
