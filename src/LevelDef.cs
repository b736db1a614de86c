using UnityEngine;

/// <summary>
/// Data asset for a level: the scene it loads and its display name.
/// </summary>
[CreateAssetMenu(fileName = "LevelDef", menuName = "LevelDef", order = 2)]
public class LevelDef : ScriptableObject
{
	public string sceneName;

	public string friendlyName;
}
