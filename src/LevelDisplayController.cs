using TMPro;
using UnityEngine;

// Shows, on the waiting screen, the level that was picked.
public class LevelDisplayController : MonoBehaviour
{
    public TextMeshProUGUI levelLabel;

    // Shows the picked level's name, or its scene name when LevelManager doesn't know it.
    public void TargetToLevel(string sceneName)
    {
        LevelDef level = MonoSingleton<LevelManager>.Instance.GetLevel(sceneName);
        levelLabel.text = (level != null ? level.friendlyName : sceneName).ToUpper();
    }
}
