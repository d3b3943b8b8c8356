/*
 * Lets a sprite object in the world act as a hover tooltip and a click toggle. Mouse events on its
 * collider show and hide a tooltip with its text. A click switches toggleObject on or off and
 * fades the sprite out. Update asks the tooltip manager to reposition the open tooltip whenever
 * the main camera has moved since the last frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

using Cinemachine;

public class GameObjectTextTooltip : MonoBehaviour
{
    public string text;

    public GameObject toggleObject;
    Vector3 currentCameraPos;

    ToolTipInterface toolTipInterface;

    Transform mainCamTransform;

    void Start()
    {
        mainCamTransform = GameManager.mainCam.transform;
        currentCameraPos = mainCamTransform.position;

        toolTipInterface = GetComponent<ToolTipInterface>();
    }
    public void OnMouseDown()
    {
        if (!toggleObject) return;

        toggleObject.SetActive(!toggleObject.activeSelf);

        StartCoroutine(Flash());
    }

    public void OnMouseEnter()
    {
        // Hovering is ignored while the pointer is over UI, so world tooltips do not open beneath
        // interface elements.
        if (EventSystem.current.IsPointerOverGameObject()) return;

        ToolTipData data = new ToolTipData { location = toolTipInterface.customTooltipPosition, title = text };
        ToolTipManager.manager.AssignToolTip(data);
    }

    public void OnMouseExit()
    {
        ToolTipManager.manager.CloseToolTip();
    }
    public IEnumerator Flash()
    {
        Color c = GetComponent<SpriteRenderer>().color;

        // Lowers the sprite's alpha by 0.01 per frame, taking about 100 frames, and leaves the
        // sprite nearly transparent.
        for (float i = 1; i >= 0; i -= 0.01f)
        {
            c.a = i;
            GetComponent<SpriteRenderer>().color = c;

            yield return null;
        }
    }
    private void Update()
    {
        // Comparing against the previous frame's camera position keeps the tooltip attached to
        // this object on screen while the camera pans.
        if (mainCamTransform.position != currentCameraPos)
        {
            ToolTipManager.manager.RecalculateAndMoveCurrentTooltipPosition();
        }

        currentCameraPos = mainCamTransform.position;
    }
}
