/*
 * Create-menu asset holding a footsteps ID, display name, sprite name and a production flag.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "FootstepsDef", menuName = "FootstepsDef", order = 2)]
public class FootstepsDef : ScriptableObject
{
    public string friendlyName;
    public string footstepsID;
    public string sprite;
    public bool useInProduction = true;
}
