/*
 * Marks a UI element as an endpoint for effects. MenuEffectController flies icons to TARGET
 * entries whose targetID matches.
 */
using TMPro;
using UnityEngine;

public class EffectsTarget : MonoBehaviour
{
    public string targetID = "";
    public enum TargetType
    {
        SOURCE,
        TARGET
    }
    public TargetType type;
    public TextMeshProUGUI label;
}
