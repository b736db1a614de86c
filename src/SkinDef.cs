/*
 * Create-menu asset describing a skin: ID, display name, sort value, production flag and optional
 * material, effect and animation overrides.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SkinDef", menuName = "SkinDef", order = 2)]
public class SkinDef : ScriptableObject
{
    public string friendlyName;
    public string skinID;
    public float sortValue;
    public bool useInProduction;

    public Material materialOverride;

    public string effectID = "";

    public string AnimationOverride = "";
}
