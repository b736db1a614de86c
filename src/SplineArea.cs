/*
 * Draws editor gizmos for marked stretches of a spline: for each entry in areas it samples the
 * sibling SplineSampler from startT to endT in 100 steps and joins consecutive points with red
 * lines raised one unit.
 */
using System.Collections.Generic;
using UnityEngine;

public class SplineArea : MonoBehaviour
{
    [System.Serializable]
    public struct AreaDef
    {
        /// <summary>
        /// Spline parameter range of one area; an endT below startT makes the drawing step
        /// backwards.
        /// </summary>
        public float startT;
        public float endT;
    };

    public List<AreaDef> areas = new List<AreaDef>();

    private void OnDrawGizmos()
    {
        SplineSampler sampler = GetComponent<SplineSampler>();
        sampler.GetSamples();

        Gizmos.color = Color.red;

        for (int i = 0; i < areas.Count; i++)
        {
            int steps = 100;
            float t = areas[i].startT;
            // Example: startT 0.2 and endT 0.7 give steps of 0.005, so the 100 segments end
            // exactly at endT.
            float tStep = (areas[i].endT - areas[i].startT) / steps;

            // Both samples are reused across every step rather than reallocated.
            SplineDataSample sampleOne = new SplineDataSample();
            SplineDataSample sampleTwo = new SplineDataSample();

            for (int z = 0; z < steps; z++)
            {
                sampler.Evaluate(t, sampleOne);
                sampler.Evaluate(t + tStep, sampleTwo);

                Gizmos.DrawLine(sampleOne.position + new Vector3(0, 1, 0), sampleTwo.position + new Vector3(0, 1, 0));

                t += tStep;
            }
        }
    }
}
