using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Zooms the content with the scroll wheel and pans it by dragging, only while isInteractable.
/// </summary>
public class ZoomRectScroll : MonoBehaviour, IDragHandler
{
    public RectTransform content;
    public float zoomSpeed = 0.5f;
    public float minZoom = 0.5f;
    public float maxZoom = 2f;

    [HideInInspector]
    public bool isInteractable;

    void Update()
    {
        float scroll = Input.GetAxis("Mouse ScrollWheel");

        if (isInteractable && Mathf.Abs(scroll) > float.Epsilon)
        {
            float zoom = Mathf.Clamp(content.localScale.x + scroll * zoomSpeed, minZoom, maxZoom);
            content.localScale = new Vector3(zoom, zoom, 1);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (isInteractable)
        {
            content.anchoredPosition += eventData.delta;
        }
    }
}
