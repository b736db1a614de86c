using System.Collections.Generic;
using UnityEngine;

// Holds the level definitions and finds one by its scene name.
public class LevelManager : MonoSingleton<LevelManager>
{
    public List<LevelDef> levels = new List<LevelDef>();

    // Null when no level has this scene name.
    public LevelDef GetLevel(string sceneName)
    {
        for (int i = 0; i < levels.Count; i++)
        {
            if (levels[i].sceneName == sceneName)
            {
                return levels[i];
            }
        }
        return null;
    }
}
