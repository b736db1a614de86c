/*
 * A singleton component that wraps an Android Java plugin class and relays consent-update results
 * to subscribers through the static OnConsentInfoUpdated event. The plugin class and its instance
 * are created on first access and cached in static fields. Two receiver methods turn a result into
 * a bool: one takes a bool, the other a string in which only "success" counts as success. The
 * public consent methods shown return fixed values or only log. A nested proxy maps Java success
 * and error callbacks onto a bool action.
 */
using System;
using UnityEngine;

public class UMP : MonoSingleton<UMP>
{
    private const string pluginName = "com.dalsarix.plugins.UMP";
    private static AndroidJavaClass _UMPPlugin;
    private static AndroidJavaObject _UMPInstance;

    public static event Action<bool> OnConsentInfoUpdated;

    public override void OnAwake()
    {
        // Only logs. The component keeps running under any other object name.
        if (gameObject.name != "UMP")
        {
            Debug.LogError("The gameobject holding this script must be named 'UMP' for ConsentInfo update callback to work on iOS!");
        }
    }

    public static AndroidJavaClass UMPPlugin
    {
        get
        {
            if (_UMPPlugin == null)
            {
                _UMPPlugin = new AndroidJavaClass(pluginName);
            }

            return _UMPPlugin;
        }
    }

    public static AndroidJavaObject UMPInstance
    {
        get
        {
            if (_UMPInstance == null)
            {
                // Calls the static getInstance on the plugin class. The cached result means later
                // reads reuse one Java object.
                _UMPInstance = UMPPlugin.CallStatic<AndroidJavaObject>("getInstance");
                
            }
            return _UMPInstance;
        }
    }

    public void UpdateConsentInfo()
    {
    }

    void ConsentInfoUpdateCallbackAndroid(bool success)
    {
        if (success)
        {
            Debug.Log("UMP ConsentInfo updated successfully!");
        }
        else
        {
            Debug.LogError("UMP ConsentInfo update error!");
        }

        // A C# event with no subscribers is null, so this check avoids a null invocation.
        if (OnConsentInfoUpdated != null)
        {
            OnConsentInfoUpdated(success);
        }
    }

    void ConsentInfoUpdateCallback(string message)
    {
        if (message == "success")
        {
            Debug.Log("UMP ConsentInfo updated successfully!");
        }
        else
        {
            Debug.LogError("UMP ConsentInfo update error, msg: " + message);
        }

        if (OnConsentInfoUpdated != null)
        {
            // Any other message, including an empty one, is reported to subscribers as false.
            OnConsentInfoUpdated(message == "success");
        }
    }

    public void ShowConsentForm(bool forceShow)
    {
    }

    public ConsentStatus GetConsentStatus()
    {
        // Always returns UNKNOWN, whatever the stored consent is.
        return ConsentStatus.UNKNOWN;
    }

    public string GetPurposeContentString()
    {
        Debug.Log("Get purpose consents string");
        var purposeString = "";

        if (purposeString == "NOT_FOUND")
        {
            Debug.LogWarning("Purpose consent string not set in SharedPreferences/NSUserDefaults!");
        }

        return purposeString;
    }

    public void ResetConsentInfo()
    {
        Debug.Log("Reset UMP consent info");
    }


    private AndroidJavaObject GetCurrentActivity()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // Reads Unity's static currentActivity field from the UnityPlayer Java class.
        return unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
    }

    private class ConsentInfoUpdateProxy : AndroidJavaProxy
    {
        public Action<bool> Callback;

        /// <summary>
        /// The string names the Java interface this proxy implements. Java reaches Success and
        /// Error by method name, so renaming them breaks the link.
        /// </summary>
        public ConsentInfoUpdateProxy() : base("com.dalsarix.plugins.ConsentInfoUpdateCallback") { }

        void Success()
        {
            // Callback must be assigned before Java calls in, or this call throws on null.
            Callback(true);
        }

        void Error(string message)
        {
            Debug.LogError("Error while updating consent info, message: " + message);
            Callback(false);
        }
    }
}
