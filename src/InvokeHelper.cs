using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Delayed calls for code that has no MonoBehaviour of its own. The helper object is made on
/// first use and kept across scene loads.
/// </summary>
public class InvokeHelper : MonoBehaviour
{
    private static InvokeHelper instance;

    /// <summary>
    /// Runs the action on the main thread after the given seconds of game time.
    /// </summary>
    public static void Invoke(Action action, float seconds)
    {
        if (instance == null)
        {
            var go = new GameObject("InvokeHelper");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<InvokeHelper>();
        }
        instance.StartCoroutine(InvokeAfter(action, seconds));
    }

    private static IEnumerator InvokeAfter(Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
