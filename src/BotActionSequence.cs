/*
 * Inspector data for one bot waypoint: the actions to run there, the reach radius, and the speed
 * and target radius multipliers.
 */
using System.Collections.Generic;
using UnityEngine;

public class BotActionSequence : MonoBehaviour
{
    [System.Serializable]
    public enum BotAction {
        JUMP, WAIT
    }
    
    public List<BotAction> actions = new List<BotAction>();
    public EntityComponentMapEntityIndex pointParent;
    
    public float radius = 0.3f;
    public float speedMultiplier = 1f;
    public float targetRadiusMultiplier = 0.75f;
}
