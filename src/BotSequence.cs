/*
 * Groups bot waypoints into an ordered path and draws it in the editor. Each point gets a white
 * sphere of its radius, jump points also get a red box, and lines join consecutive points in list
 * order.
 */
using System.Collections.Generic;
using UnityEngine;

public class BotSequence : MonoBehaviour
{
    public int SequenceIndex = 0;
    public List<BotActionSequence> points = new List<BotActionSequence>();

    private void OnDrawGizmos() {
        for(int i = 0; i < points.Count; i ++) {
            Gizmos.color = Color.red;
            if(points[i].actions.Contains(BotActionSequence.BotAction.JUMP)) {
                Gizmos.DrawWireCube(points[i].transform.position, new Vector3(0.3f, 1f, 0.3f));
            }
            Gizmos.color = Color.white;
            Gizmos.DrawWireSphere(points[i].transform.position, points[i].radius);
            if(i < points.Count - 1) {
                Gizmos.DrawLine(points[i].transform.position, points[i+1].transform.position);
            }
        }
    }
}
