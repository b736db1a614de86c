/*
 * Holds ad-related state as a singleton: on awake it subscribes to shared-data, consent,
 * tracking-authorization and scene-load events, and it unsubscribes from the same four on destroy.
 * Consent updates can open the consent form when consent is required and settings ask for it. A
 * device-model block list from shared settings can mark this device as ad-disabled. Several
 * queries return constants: rewarded availability and load state are false, consent is true and
 * AdsDisabled is false. Rewarded eligibility itself comes from the user's "video" balance.
 */
using System;
using System.Collections.Generic;
using Balaso;
using UnityEngine;
using UnityEngine.SceneManagement;


public class AdManager : MonoSingleton<AdManager>
{
    
    /// <summary>
    /// Static, so it is shared by every instance and outlives scene loads. Start backdates it by 80
    /// seconds, so it reads as an interstitial shown 80 s before startup.
    /// </summary>
    public static DateTime lastInterstitialDisplayed;

    /// <summary>
    /// The three ad formats, one per group of Android/iOS unit IDs below.
    /// </summary>
    public enum AdType
    {
        INTERSTITIAL,
        REWARDED,
        BANNER
    }

    public bool useTestAds = true;
    string testInterstitialIDAndroid = "ca-app-pub-3940256099942544/1033173712";
    string testInterstitialIDIOS = "ca-app-pub-3940256099942544/4411468910";

    string androidInterstitialID = "YOUR_ANDROID_INTERSTITIAL_AD_UNIT_ID";
    string iOSInterstitialID = "YOUR_IOS_INTERSTITIAL_AD_UNIT_ID";

    string testRewardedIDAndroid = "ca-app-pub-3940256099942544/5224354917";
    string testRewardedIDIOS = "ca-app-pub-3940256099942544/1712485313";

    string androidRewardedID = "YOUR_ANDROID_REWARDED_AD_UNIT_ID";
    string iOSRewardedID = "YOUR_IOS_REWARDED_AD_UNIT_ID";

    string testBannerIDAndroid = "ca-app-pub-3940256099942544/6300978111";
    string testBannerIDIOS = "ca-app-pub-3940256099942544/2934735716";

    string androidBannerID = "YOUR_ANDROID_BANNER_AD_UNIT_ID";
    string iOSBannerID = "YOUR_IOS_BANNER_AD_UNIT_ID";

    float retryRewardedAdLoadTime = 5f;



    bool rewardedAdLoading = false;

    bool sharedLoaded = false;
    bool deviceDisable = false;
    bool consentInfoUpdated = false;

    float initTimer = 0f;
    bool rewardedAdFailedToLoad = false;
    float retryRewardedAdLoadTimer = 0f;

    bool init = false;
    int initCount = 0;

    float admobInitDuration = 10f;
    bool admobInitializing = false;

    public void ShowMediationTestSuite()
    {
    }

    public override void OnAwake()
    {
        // Handlers are added in OnAwake and removed in OnDestroy.
        Shared.OnSharedUpdated += OnSharedLoded;
        UMP.OnConsentInfoUpdated += OnConsentInfoUpdated;

        AppTrackingTransparency.OnAuthorizationRequestDone += OnAuthorizationRequestDone;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDestroy()
    {
        Shared.OnSharedUpdated -= OnSharedLoded;
        UMP.OnConsentInfoUpdated -= OnConsentInfoUpdated;
        AppTrackingTransparency.OnAuthorizationRequestDone -= OnAuthorizationRequestDone;
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void Start()
    {
        // Example: if Start runs at time T, the value becomes T minus 80 s, so any interval
        // measured from it already counts 80 s elapsed.
        lastInterstitialDisplayed = DateTime.Now - TimeSpan.FromSeconds(80f);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {

    }

    private void OnAuthorizationRequestDone(AppTrackingTransparency.AuthorizationStatus status)
    {
        Debug.Log("Callback from ATT request (AdManager)");
    }

    /// <summary>
    /// Sets deviceDisable only on an exact, case-sensitive match of SystemInfo.deviceModel in the
    /// list. An empty model, a null list or an empty list leaves the flag unchanged, and nothing
    /// resets it to false. sharedData and AdSettings are dereferenced without null checks.
    /// </summary>
    void CheckDeviceDisable()
    {
        string deviceName = SystemInfo.deviceModel;
        if (!string.IsNullOrEmpty(deviceName))
        {
            List<string> disableDevices = MonoSingleton<Shared>.Instance.sharedData.AdSettings.DisableForDevices;
            if (disableDevices != null && disableDevices.Count > 0)
            {
                if (disableDevices.Contains(deviceName))
                {
                    deviceDisable = true;
                }
            }
        }
    }
    
    void OnSharedLoded()
    {
       
    }

    /// <summary>
    /// The flag is set whether or not the update succeeded. The form is shown only when the status
    /// is REQUIRED and AskNewConsent is on.
    /// </summary>
    void OnConsentInfoUpdated(bool success)
    {
        consentInfoUpdated = true;

        if (MonoSingleton<UMP>.Instance.GetConsentStatus() == ConsentStatus.REQUIRED)
        {
            if(MonoSingleton<Shared>.Instance.sharedData.GeneralSettings.AskNewConsent)
                MonoSingleton<UMP>.Instance.ShowConsentForm(true);
        }
    }

    void LateUpdate()
    {
        
    }

    /// <summary>
    /// The init flag makes repeat calls no-ops. Mediation consents are applied before the SDK
    /// initialization step.
    /// </summary>
    void Init()
    {
        if(!init)
        {
            init = true;
           
            SetMediationConsents();
           
            InitializeAdMob();
        }
    }

    private void InitializeAdMob()
    {
        
    }

    public bool HasConsent()
    {
        return true;
    }

    private void SetMediationConsents()
    {
        
    }

    void InitializeBannerAd()
    {
        
    }

    void InitializeRewardedVideo()
    {
        
    }

    public bool CanWatchRewardedVideo()
    {
        return false;

    }

    public void ShowRewardedVideo(Action<bool> callBack)
    {
       AdsDisabled();
    }

    public bool IsRewardedVideoLoaded()
    {
        return false;
       
    }

    /// <summary>
    /// Eligibility depends only on the user's "video" balance. Zero or a negative balance gives
    /// false.
    /// </summary>
    public bool CanShowRewarded()
    {
        return User.Me.GetBalance("video") > 0;
    }

    private System.Action<bool> rewardedCallBack;
    private bool activateRewardedCallBack = false;
    /// <summary>
    /// Invokes the stored callback with true, then clears it and the flag, so one assignment fires
    /// at most once. A null callback is only logged.
    /// </summary>
    void ActivateRewardedCallback()
    {
        if(rewardedCallBack != null)
        {
            rewardedCallBack(true);
        }
        else
        {
            Debug.LogError("Rewarded ad callback was null OnAdRewarded");
        }
        rewardedCallBack = null;
        activateRewardedCallBack = false;
    }

    private System.Action interstitialCallBack;
    private bool activateInterstitialCallback;
    void InitializeInterstitial()
    {
       

    }

    public bool AdsDisabled()
    {
        return false;
    }

}
