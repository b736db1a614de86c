/*
 * At start, turns off a scene light's shadows if the saved shadow setting is 0.
 */
using UnityEngine;

public class GameVisualManager : MonoBehaviour
{
    void Start()
    {
        if (PlayerPrefs.GetInt("SHADOW_SETTING", 1) == 0)
        {
            FindObjectOfType<Light>().shadows = LightShadows.None;
        }
    }
}
