/*
 * On start, places the object on the chosen edge of the main orthographic camera's view and shifts
 * it by the offsets. The other axis is set to its offset alone.
 */
using UnityEngine;

public class ScreenRelativePosition : MonoBehaviour
{

    public enum ScreenEdge
    {
        LEFT,
        RIGHT,
        TOP,
        BOTTOM
    };

    // Use this for initialization
    void Start()
    {
        Vector3 pos = transform.position;
        Camera c = Camera.main;

        switch (screenEdge)
        {
            case ScreenEdge.RIGHT:
                // Half the view height times the aspect is half the width, so size 5 at 16:9 puts
                // the right edge at about 8.89. The camera's own position is not added.
                pos.x = (c.aspect * c.orthographicSize) + xOffset;
                pos.y = yOffset;
                break;
            case ScreenEdge.TOP:
                pos.y = c.orthographicSize + yOffset;
                pos.x = xOffset;
                break;
            case ScreenEdge.LEFT:
                pos.x = (-c.aspect * c.orthographicSize) + xOffset;
                pos.y = yOffset;
                break;
            case ScreenEdge.BOTTOM:
                pos.y = (-c.orthographicSize) + yOffset;
                pos.x = xOffset;
                break;
            default:
                break;
        }

        transform.position = pos;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public ScreenEdge screenEdge;
    public float yOffset;
    public float xOffset;
}
