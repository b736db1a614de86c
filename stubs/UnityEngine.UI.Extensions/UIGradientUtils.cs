// Stand-in for UI Extensions' UIGradientUtils: the maths of a gradient at an angle across a rect.
// In namespace UnityEngine.UI because its caller (UITextGradient) imports only that one.
namespace UnityEngine.UI
{
    public static class UIGradientUtils
    {
        // An affine map of the plane: (x, y) -> (m00 x + m01 y + m02, m10 x + m11 y + m12).
        public struct Matrix2x3
        {
            public float m00, m01, m02, m10, m11, m12;

            public static Vector2 operator *(Matrix2x3 m, Vector2 v)
            {
                return new Vector2(m.m00 * v.x + m.m01 * v.y + m.m02, m.m10 * v.x + m.m11 * v.y + m.m12);
            }
        }

        // The corners of a quad in vertex order: top-left, top-right, bottom-right, bottom-left.
        public static readonly Vector2[] VerticePositions = { new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 0) };

        // The unit direction at angle degrees, counter-clockwise from +x.
        public static Vector2 RotationDir(float angle)
        {
            float rad = angle * Mathf.Deg2Rad;
            return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
        }

        // Maps a point of rect to the gradient's frame, turned by dir (dir (1, 0) leaves the axes as
        // they are): y runs 0 to 1 from the rect's lowest to its highest point along the turned up
        // axis, x likewise along the turned right axis.
        public static Matrix2x3 LocalPositionMatrix(Rect rect, Vector2 dir)
        {
            float cos = dir.x, sin = dir.y;
            Vector2 c = rect.center;
            float spanX = Mathf.Abs(cos) * rect.width + Mathf.Abs(sin) * rect.height;
            float spanY = Mathf.Abs(sin) * rect.width + Mathf.Abs(cos) * rect.height;
            float sx = spanX > 0 ? 1f / spanX : 0f;
            float sy = spanY > 0 ? 1f / spanY : 0f;
            Matrix2x3 m = new Matrix2x3();
            m.m00 = cos * sx;
            m.m01 = sin * sx;
            m.m02 = 0.5f - (cos * c.x + sin * c.y) * sx;
            m.m10 = -sin * sy;
            m.m11 = cos * sy;
            m.m12 = 0.5f - (-sin * c.x + cos * c.y) * sy;
            return m;
        }
    }
}
