/*
 * Shows the free-spin reward state for a currency and opens the reward popup from the shop or menu
 * buttons. While update is set, LateUpdate polls twice a second. Each poll refreshes the countdown
 * labels from the currency's next refill time and recomputes the visuals through GetRewardedState,
 * which splits the current balance into usable free spins and videos.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using TMPro;
using I2.Loc;
using UnityEngine.UI;

public class FreeRewardsHelper : MonoBehaviour
{
    public bool update;
    public TextMeshProUGUI descr;
    public string currency;
    public string spinID;
    public TextMeshProUGUI timerLabel;
    public Transform chanceRoot;
    public GameObject chanceItemPrefab;

    public GameObject enableRoot;
    public GameObject disableRoot;
    public GameObject videoIcon;
    public MyNineSliceImage buttonBG;
    public TextMeshProUGUI disableTimer;
    public Sprite greenBG;
    public Sprite grayBG;

    float pollTimer;

    public void OnClickShop()
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("VIDEO:OPEN_POPUP:SHOP");
        GetRewardedState();
        AnalyticsManager.Instance.Event("FREE_PRIZE_OPEN", "SOURCE", "SHOP");
        PopupManager.Instance.OpenPopup("VideoPopup");
    }

    public void OnClickMenu()
    {
        // Presets the shop's scroll position before switching the menu to the shop view.
        ShopViewController.scrollPos = 0.5f;
        ShopViewController.setScrollPos = 1;
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("VIDEO:OPEN_POPUP:MAIN_MENU");
        AnalyticsManager.Instance.Event("SHOP_OPEN", "SOURCE", "FREE_PRIZES");
        AnalyticsManager.Instance.Event("FREE_PRIZE_OPEN", "SOURCE", "PLAY_VIEW");
        MenuStateController.Instance.OpenState("SHOP_VIEW_NEW");
        PopupManager.Instance.OpenPopup("VideoPopup");
    }
    
    public void LateUpdate()
    {
        if (update)
        {
            pollTimer += Time.deltaTime;
            if (pollTimer > 0.5f)
            {
                pollTimer = 0;
                int time = (int)(User.Me.GetBalanceDef(currency).GetNextTime() - System.DateTime.UtcNow).TotalSeconds;

                // More than one second past the refill time asks the backend to refresh the
                // economy; the clamp then shows 0 instead of a negative countdown.
                if(time < -1)
                {
                    Backend.Instance.RefreshEconomy(null);
                }

                time = Mathf.Clamp(time, 0, int.MaxValue);

                timerLabel.text = LocalizationManager.GetTranslation("RESETS_IN") + " " + ShopTimerHelper.GetFormattedTime(time);

                disableTimer.text = NetUtils.HumanTimeVerbose(time, false, true, "h", "m", "s");                
                UpdateVisuals();
            }
        }
    }
    
    public RewardedState GetRewardedState()
    {
        RewardedState state = new RewardedState();

        //Calculate free state
        int balance = User.Me.GetBalance(currency);
        int maxAmount = User.Me.GetBalanceDef(currency).MaxAmount;

        int videoMax = Shared.Instance.sharedData.AdSettings.RewardedCount;
        // Each remove_ads unit adds one free spin, up to 3.
        int freeSpinMax = Mathf.Clamp(1 + User.Me.GetBalance("remove_ads"), 0, 3);
        // The balance is read as stacked slices: the top freeSpinMax units are free spins, the
        // next videoMax units are videos, and anything below freeSpinAddedMax is neither. With
        // maxAmount 10, videoMax 5 and no remove_ads (freeSpinMax 1, freeSpinAddedMax 4), balance
        // 10 gives 1 free spin and 5 videos, and balance 7 gives 0 and 3.
        int freeSpinAddedMax = maxAmount - freeSpinMax - videoMax;
        int freeLoss = Mathf.Clamp(balance - videoMax - freeSpinAddedMax, 0, freeSpinMax);
        //FreeSpins
        int freeSpinsUsable = freeLoss;
        //Videos
        int videoUsable = Mathf.Clamp(balance - freeLoss - freeSpinAddedMax, 0, videoMax);

        state.usableFreeSpinCount = freeSpinsUsable;
        state.usableVideoCount = videoUsable;
        state.freeSpinMax = freeSpinMax;
        state.videoMax = videoMax;
        return state;
    }

    private void UpdateVisuals()
    {
        RewardedState rState = GetRewardedState();
        var drops = Shared.Instance.sharedData.GeneralSettings.DropSettings.GetDropPurchase(spinID).Drops;

        string descrString = LocalizationManager.GetTranslation("FREE_DESCR_STEAM");

        descr.text = string.Format(descrString, rState.freeSpinMax);

        // With free spins left, the enabled view is shown; otherwise the disabled view with its
        // countdown is shown.
        if (rState.usableFreeSpinCount > 0)
        {
            enableRoot.SetActive(true);
            disableRoot.SetActive(false);
            videoIcon.SetActive(false);

            if (rState.usableFreeSpinCount > 0)
            {
                buttonBG.sprite = greenBG;
            }
            else
            {
                buttonBG.sprite = grayBG;
            }


        }
        else
        {
            enableRoot.SetActive(false);
            disableRoot.SetActive(true);
            
        }
    }
}
