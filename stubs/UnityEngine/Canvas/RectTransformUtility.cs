// Stand-in for Unity's RectTransformUtility: screen and rect-local points by plain projection.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        // With no camera (an overlay canvas) world units are screen pixels.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            return cam.WorldToScreenPoint(worldPoint);
        }

        // Solves screenPoint = o + x * ax + y * ay, where o, ax and ay are the screen images of the
        // rect's origin and of its local unit axes.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector2 o = WorldToScreenPoint(cam, rect.TransformPoint(Vector3.zero));
            Vector2 ax = WorldToScreenPoint(cam, rect.TransformPoint(Vector3.right)) - o;
            Vector2 ay = WorldToScreenPoint(cam, rect.TransformPoint(Vector3.up)) - o;
            float det = ax.x * ay.y - ax.y * ay.x;
            if (Mathf.Abs(det) < 1e-12f)
            {
                localPoint = Vector2.zero;
                return false;
            }
            Vector2 d = screenPoint - o;
            localPoint = new Vector2((d.x * ay.y - d.y * ay.x) / det, (ax.x * d.y - ax.y * d.x) / det);
            return true;
        }
    }
}
