using System.Collections.Generic;
using UnityEngine;

// A spline through its points (world positions), sampled at even t into SplineDataSamples;
// Evaluate blends the two samples around t.
public class SplineSampler : MonoBehaviour
{
    public List<Vector3> points = new List<Vector3>();

    public int sampleCount = 100;

    private List<SplineDataSample> samples;

    // Builds the samples on first use: a Catmull-Rom curve through the points, direction along it.
    public List<SplineDataSample> GetSamples()
    {
        if (samples != null)
        {
            return samples;
        }
        samples = new List<SplineDataSample>();
        int count = Mathf.Max(sampleCount, 2);
        for (int i = 0; i < count; i++)
        {
            float t = (float)i / (count - 1);
            SplineDataSample sample = new SplineDataSample();
            sample.position = PointAt(t);
            Vector3 ahead = PointAt(Mathf.Min(t + 0.001f, 1f)) - PointAt(Mathf.Max(t - 0.001f, 0f));
            sample.direction = ahead.normalized;
            sample.t = t;
            samples.Add(sample);
        }
        return samples;
    }

    public void Evaluate(float t, SplineDataSample into)
    {
        List<SplineDataSample> list = GetSamples();
        float f = Mathf.Clamp01(t) * (list.Count - 1);
        int i = Mathf.Min((int)f, list.Count - 2);
        into.Lerp(list[i], list[i + 1], f - i);
    }

    private Vector3 PointAt(float t)
    {
        if (points.Count == 0)
        {
            return transform.position;
        }
        if (points.Count == 1)
        {
            return points[0];
        }
        float f = t * (points.Count - 1);
        int i = Mathf.Min((int)f, points.Count - 2);
        float u = f - i;
        Vector3 p0 = points[Mathf.Max(i - 1, 0)];
        Vector3 p1 = points[i];
        Vector3 p2 = points[i + 1];
        Vector3 p3 = points[Mathf.Min(i + 2, points.Count - 1)];
        return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
    }
}
