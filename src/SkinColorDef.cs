/*
 * Create-menu asset pairing a color ID and display name with a Color.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SkinColorDef", menuName = "SkinColorDef", order = 2)]
public class SkinColorDef : ScriptableObject
{
    public string friendlyName;
    public string colorID;
    public Color color;
}
