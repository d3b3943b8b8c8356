// Stand-in for the Unity engine's RectTransformUtility, written from the game's calls: a screen point is taken
// into the rectangle's plane (directly for an overlay canvas, through the camera otherwise).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 worldPoint = new Vector3(screenPoint.x, screenPoint.y, 0f);
            if (cam != null)
            {
                worldPoint = cam.ScreenToWorldPoint(worldPoint);
            }
            worldPoint.z = rect.position.z;
            localPoint = rect.InverseTransformPoint(worldPoint);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Vector2 local;
            ScreenPointToLocalPointInRectangle(rect, screenPoint, null, out local);
            Rect r = rect.rect;
            return local.x >= r.x && local.x < r.x + r.width && local.y >= r.y && local.y < r.y + r.height;
        }
    }
}
