/*
 * On enable it asks for an ad. OnAdResponse waits 0.5 s through the ActionHandler and then opens
 * the PLAY_VIEW menu state, whatever wasLoaded is.
 */
using static BrivoBex.Easing;
using System;
using UnityEngine;

public class AdViewController : MonoBehaviour
{

    void OnEnable()
    {
        ShowAd();
    }
    void ShowAd()
    {
        
    }

    void OnAdResponse(bool wasLoaded)
    {
        GetComponent<BrivoBex.ActionHandler>().Delay(0.5f).Func(gameObject, (go) =>
        {
           
            MonoSingleton<MenuStateController>.Instance.OpenState("PLAY_VIEW", false, true);
        });      
    }
}
