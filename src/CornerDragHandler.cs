/*
 * Resizes a panel by dragging its corner handle. OnPointerDown brings the panel to the front and
 * records the pointer position and panel size. OnDrag measures the pointer's movement from that
 * origin, clamped to a bounding rect, and applies it as a size change. The panel never shrinks
 * below the minimum width and height, and the battle log layout is rebuilt immediately.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CornerDragHandler : MonoBehaviour, IPointerDownHandler, IDragHandler {

	[Space(10)]
	public RectTransform boundRectTransform;
	public RectTransform battleLogRect;
	public RectTransform panelRectTransform;

	Vector2 pointerOrigin;
	Vector2 sizeDeltaOrigin;
	public float minWidth = 600f;
	public float minHeight = 300f;

    public void OnPointerDown (PointerEventData data) {
        panelRectTransform.SetAsLastSibling();

        pointerOrigin = data.position;
        sizeDeltaOrigin = panelRectTransform.sizeDelta;
    }

    public void OnDrag (PointerEventData data) {
        if (panelRectTransform == null) return;

        Vector2 mousePos = ClampToWindow(data);

        // Screen pixels are converted to 1920-wide reference units. On a 960-pixel-wide screen, a
        // 50-pixel drag becomes 100 units.
        Vector2 scaleFactor = (mousePos - pointerOrigin) * (1920f/Screen.width);
        // Y is inverted, so dragging downward makes the panel taller.
        Vector2 sizeDelta = sizeDeltaOrigin + new Vector2(scaleFactor.x, -scaleFactor.y);

        panelRectTransform.sizeDelta = new Vector2(Mathf.Max(minWidth, sizeDelta.x), Mathf.Max(minHeight, sizeDelta.y));

        LayoutRebuilder.ForceRebuildLayoutImmediate(battleLogRect);
	}

	public Vector2 ClampToWindow(PointerEventData data) {
		Vector2 rawPointerPosition = data.position;

		Vector3[] corners = new Vector3[4];
		boundRectTransform.GetWorldCorners(corners);

		// World corners 0 and 2 are the bottom-left and top-right corners, giving the clamp's
		// lower and upper bounds.
		float clampedX = Mathf.Clamp(rawPointerPosition.x, corners[0].x, corners[2].x);
		float clampedY = Mathf.Clamp(rawPointerPosition.y, corners[0].y, corners[2].y);

		Vector2 newPointerPosition = new Vector2(clampedX, clampedY);
		return newPointerPosition;
	}

}
