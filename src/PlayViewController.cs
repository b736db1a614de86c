/*
 * Runs the main play menu. Each enable picks a default Photon region once, fills in the player's
 * name, rating, crowns, level and equipped skin and color, and may show a disconnect notice or an
 * ad. It then checks the offer popup and the free-skin badge and labels beta and test servers.
 * LateUpdate toggles the exit popup on Escape and opens matchmaking on the OK input, skipping the
 * first frame after enabling. It also handles purchase completion, the tournament button and
 * region choice, stored under PHOTON_REGION, which the party screens also read.
 */
using GameAnalyticsSDK;
using Newtonsoft.Json;
using System;
using NORDERIO;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;

public class PlayViewController : MonoBehaviour
{
    /// <summary>
    /// Static, so the value is shared across instances and kept while this view is disabled.
    /// OnEnable clears it when the rating is at or below the ad limit, after a disconnect notice,
    /// or after showing an ad.
    /// </summary>
    public static bool showAd = false;
    /// <summary>
    /// Set in OnEnable so that the first LateUpdate returns early and a press from the frame that
    /// opened this view is not handled again.
    /// </summary>
    bool delayInput;

    public TextMeshProUGUI playerName;
    public TextMeshProUGUI playerLevel;
    public TextMeshProUGUI playerRank;
    public TextMeshProUGUI playerWins;
    public SkinHelper skinHelper;
    public TextMeshProUGUI regionDisplay;
    public GameObject freeSkinNotification;
    public GameObject betaRoot;

    void CheckPopups()
    {
        var accountAge = DateTime.Now - User.Me.Created;
        int removeAdsBalance = User.Me.GetBalance("remove_ads");

        int customDisplay = PlayerPrefs.GetInt("CUSTOMIZE_DISPLAY", 0);

        CheckOfferPopups();

        PlayerPrefs.Save();
    }

    void CheckOfferPopups()
    {
        OfferData offer = ShopViewController.GetOffer();
        if (offer.showPopup && MonoSingleton<Purchaser>.Instance.IsInitialized())
        {
            // The counter and last-shown time are kept per offerID in PlayerPrefs. The default of
            // -10000 lets the first check pass on any account.
            int popupCount = PlayerPrefs.GetInt(offer.offerID + "_POPUP", 0);
            int popupTime = PlayerPrefs.GetInt(offer.offerID + "_TIME", -10000);
            int secondsFromCreated = User.Me.SecondsSinceCreated;
            int interval = 1800;
            int triggerTime = secondsFromCreated - interval;
            // This counts at most once per controller instance, and only when the account is more
            // than 1800 s past the last showing. For example, at 100 s old, triggerTime is -1700,
            // which is above -10000, so the count becomes 1.
            if (newSession && triggerTime > popupTime)
            {
                popupCount++;
                PlayerPrefs.SetInt(offer.offerID + "_POPUP", popupCount);
                newSession = false;
            }
            // The popup opens on the second counted session. It then resets the count and records
            // the time, so the next showing needs 1800 s more and two more counted sessions.
            if (popupCount > 1)
            {
                popupCount = 0;
                PlayerPrefs.SetInt(offer.offerID + "_POPUP", popupCount);
                PlayerPrefs.SetInt(offer.offerID + "_TIME", User.Me.SecondsSinceCreated);
                PopupManager.Instance.OpenPopup("OfferPopup", 1);
            }
            PlayerPrefs.Save();
        }
    }

    void CheckFreeSkinNotification()
    {
        RewardedState state = VideoPopupController.GetRewardedState("skin_purchase");

        // The badge shows only when free spins remain, and its text is the remaining count.
        bool hasFreeSpins = state.usableFreeSpinCount > 0;
        freeSkinNotification.SetActive(hasFreeSpins);
        if (hasFreeSpins)
        {
            freeSkinNotification.GetComponentInChildren<TMP_Text>().SetText(state.usableFreeSpinCount.ToString());
        }
    }

    void SelectInitialRegionBasedOnContinent()
    {
        // REGION_SETUP makes this automatic choice happen only once, so a region picked later in
        // the region popup is not overwritten.
        if (PlayerPrefs.GetInt("REGION_SETUP", 0) <= 0)
        {
            var region = User.Me.Region;
            var country = User.Me.Country;
            string defaultRegion = "EU";
            if (region == "AS" || region == "OC")
            {
                defaultRegion = "ASIA";
            }
            if (region == "NA")
            {
                defaultRegion = "US";
            }
            if (region == "SA")
            {
                defaultRegion = "SA";
            }
            // The country checks run last, so they override the continent. For example, region AS
            // with country IN gives IN, not ASIA.
            if (country == "IN" || country == "PK")
            {
                defaultRegion = "IN";
            }
            PlayerPrefs.SetInt("REGION_SETUP", 1);
            PlayerPrefs.SetString("PHOTON_REGION", defaultRegion);
            PlayerPrefs.Save();
            Debug.Log("default region setup: " + defaultRegion);
        }
    }

    public void LateUpdate()
    {
        if (delayInput)
        {
            delayInput = false;
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape toggles the exit popup only when no blocking popup is open and no menu state
            // is mid-transition.
            if (!PopupManager.Instance.IsBlockingPopupOpen() && !MenuStateController.Instance.IsOpeningState)
            {
                {
                    if (PopupManager.Instance.IsPopupOpen("ExitPopup") == false)
                    {
                        PopupManager.Instance.OpenPopup("ExitPopup", 0);
                    }
                    else
                    {
                        PopupManager.Instance.ClosePopup("ExitPopup");
                    }
                }
            }
        }

        if (InputHandler.Instance.GetOkButtonInput())
        {
            if (!PopupManager.Instance.IsBlockingPopupOpen())
            {
                MenuStateController.Instance.OpenState("MATCHMAKING", false);
            }
        }
    }

    public void OnRemoveAdsButton()
    {

        MonoSingleton<Purchaser>.Instance.BuyProductID("special_offer1");

    }

    public void OnPurchaseIAPCompleted(bool success, Product product)
    {
        if (success)
        {
            // The thank-you popup appears only while this view is active in the hierarchy.
            if (this.gameObject.activeInHierarchy)
            {
                PopupManager.Instance.OpenPopup("InfoPopup", 0).SetHeaderAndContent(I2.Loc.LocalizationManager.GetTranslation("PURCHASE_COMPLETE_HEADER"), I2.Loc.LocalizationManager.GetTranslation("THANK_FOR_PURCHASE"));
                User.Me.GetBalance("remove_ads");
            }
        }

    }

    public void Start()
    {
        Purchaser.OnPurchaseCompleted += OnPurchaseIAPCompleted;
    }

    void OnDestroy()
    {
        Purchaser.OnPurchaseCompleted -= OnPurchaseIAPCompleted;
    }

    bool newSession = true;

    public void OnEnable()
    {

        SelectInitialRegionBasedOnContinent();
        delayInput = true;

        playerName.text = User.Me.Username;
        playerRank.text = User.Me.SkillRating.ToString();
        playerWins.text = User.Me.Crowns.ToString();
        playerLevel.text = ExperienceManager.Instance.GetLevel(User.Me.Experience).ToString();

        regionDisplay.text = "Server: " + PlayerPrefs.GetString("PHOTON_REGION", "EU");

        string skinID = PlayerPrefs.GetString("USER_SKIN", "SKIN1");
        string colorID = PlayerPrefs.GetString("USER_COLOR", "COLOR1");
        skinHelper.DisplaySkin(skinID);
        skinHelper.DisplayColor(SkinManager.Instance.GetSkinColor(colorID).color);

        var showAdRating = Shared.Instance.sharedData.AdSettings.AdRankLimit;
        if (User.Me.SkillRating <= showAdRating)
        {
            showAd = false;
        }

        // The disconnect notice takes priority over an ad, clears showAd, and opens after a 0.5 s
        // delay.
        if(MultiplayerRoomManager.displayDisconnectPopup)
        {
            showAd = false;
            MultiplayerRoomManager.displayDisconnectPopup = false;
            GetComponent<BrivoBex.ActionHandler>().Delay(0.5f).Func(gameObject, (go) =>
            {
                PopupManager.Instance.OpenPopup("InfoPopup", 0).SetHeaderAndContent(I2.Loc.LocalizationManager.GetTranslation("ERROR_HEADER"), I2.Loc.LocalizationManager.GetTranslation("DISCONNECTED_CONTENT"));

            }, null, 0f, BrivoBex.Easing.EasingType.LINEAR);
        }
        else if (showAd && User.Me.GetBalance("remove_ads") <= 0)
        {
            ShowAd();
            showAd = false;
        }

        CheckPopups();
        CheckFreeSkinNotification();
        // Beta and test servers get the same version label and font size.
        if (Backend.Instance.ServerType == ServerType.BETA)
        {
            betaRoot.SetActive(true);
            betaRoot.GetComponentInChildren<TMP_Text>().SetText(MultiplayerRoomManager.GetVersion() + " (STEAM)", true);
            betaRoot.GetComponentInChildren<TMP_Text>().fontSize = 36;
        }
        else if(Backend.Instance.ServerType == ServerType.TEST)
        {
            betaRoot.SetActive(true);
            betaRoot.GetComponentInChildren<TMP_Text>().SetText(MultiplayerRoomManager.GetVersion() + " (STEAM)", true);
            betaRoot.GetComponentInChildren<TMP_Text>().fontSize = 36;


        }
    }

    public void OnTournamentButton()
    {
        // Beta servers refuse tournaments with an info popup instead of opening the tournament
        // list.
        if (Backend.Instance.ServerType == ServerType.BETA)
        {
            PopupManager.Instance.OpenPopup("InfoPopup", 0).SetHeaderAndContent("Error", "Tournaments are not used in Beta. To join tournaments play the latest official Google Play version of the game");
        }
        else
        {
            MenuStateController.Instance.OpenState("TOURNAMENT_LIST_VIEW");
        }
    }

    public void OnRegionButton()
    {
        var go = PopupManager.Instance.OpenPopup("RegionPopup", 0);
        go.SetHeaderAndContent(I2.Loc.LocalizationManager.GetTranslation("SELECT_REGION"), "EU, US, ASIA");
        // The chosen region is saved immediately and the server label is refreshed from the stored
        // value.
        go.GetComponent<RegionPopupHelper>().OnRegionSubmit.AddListener((region) => {
            PlayerPrefs.SetString("PHOTON_REGION", region);
            this.regionDisplay.text = "Server: " + PlayerPrefs.GetString("PHOTON_REGION", "EU");

            PlayerPrefs.Save();
        });
    }

    void ShowAd()
    {
    }
}
