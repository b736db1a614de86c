/*
 * Holds one point on a spline, its position, direction and parameter t, and can set itself to a
 * blend of two others.
 */
using UnityEngine;

[System.Serializable]
public class SplineDataSample
{
    public Vector3 position;
    public Vector3 direction;
    public double t;

    public void Lerp(SplineDataSample A, SplineDataSample B, float lerpT)
    {
        position = Vector3.Lerp(A.position, B.position, lerpT);
        direction = Vector3.Slerp(A.direction, B.direction, lerpT);
        // t is interpolated in float precision and then widened back to double.
        t = Mathf.Lerp((float)A.t, (float)B.t, lerpT);
    }
}
