/*
 * Create-menu asset that pairs an animation ID with a display name, sprite name and clip name.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AnimationDef", menuName = "AnimationDef", order = 2)]
public class AnimationDef : ScriptableObject
{
    public string friendlyName;
    public string animationID;
    public string sprite;

    public string clipName;
}
