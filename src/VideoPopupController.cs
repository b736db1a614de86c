/*
 * Runs a reward popup tied to a currency balance. It splits the balance into usable free spins and
 * video rewards, shows their counts, the drop odds and a reset countdown, and switches between the
 * enabled and disabled roots. LateUpdate polls every half second to refresh the countdown and the
 * visuals, and asks the backend for fresh economy data once the timer is more than two seconds
 * overdue. A click claims the reward only when a free spin is usable: it purchases the drop for
 * spinID behind a wait popup and opens the spin view on success.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using UI;

/// <summary>
/// A snapshot of counts built by GetRewardedState and read right away. It is not kept between
/// polls.
/// </summary>
public class RewardedState
{
    public int usableFreeSpinCount;
    public int usableVideoCount;
    public int freeSpinMax;
    public int videoMax;
}

public class VideoPopupController : MonoBehaviour
{
    public string currency = "";
    public string spinID = "";
    public TextMeshProUGUI timerLabel;
    public TextMeshProUGUI descr;
    public Transform chanceRoot;
    public GameObject chanceItemPrefab;
    public GameObject enableRoot;
    public GameObject disableRoot;
    public GameObject videoIcon;
    public GameObject videoRoot;
    public GameObject freeRoot;
    public MyNineSliceImage buttonBG;
    public TextMeshProUGUI disableTimer;
    public TextMeshProUGUI videoCount;
    public TextMeshProUGUI freeCount;
    public Sprite greenBG;
    public Sprite grayBG;
    public TextMeshProUGUI gemChance;
    public TextMeshProUGUI dustChance;
    public TextMeshProUGUI skinChance;

    private bool refreshingEconomy;
    private float pollTimer;

    public void OnEnable()
    {
        Init();
    }

    private void Init()
    {
        UpdateVisuals();
    }

    void UpdateVisuals()
    {
        RewardedState rewardableState = GetRewardedState(currency);
        bool hasDropToPurchase = false;
        // The drop list for spinID comes from shared settings and is read again on each call.
        List<string> drops = MonoSingleton<Shared>.Instance.sharedData.GeneralSettings.DropSettings.GetDropPurchase(spinID).Drops;

        int gems = 0;
        int dust = 0;
        int skin = 0;
        videoCount.text = rewardableState.usableVideoCount + "/" + rewardableState.videoMax;
        freeCount.text = rewardableState.usableFreeSpinCount + "/" + rewardableState.freeSpinMax;
        string descrText = LocalizationManager.GetTranslation("FREE_DESCR_STEAM", true);
        descr.text = string.Format(descrText, rewardableState.freeSpinMax);

        // Counts drop entries by prefix: "gems" goes to gems, "tokens" to dust and anything else
        // to skin. Each entry adds one, so ["gems_a", "gems_b", "x"] shows 2%, 0% and 1%.
        for (int i = 0; i < drops.Count; i++)
        {
            if (drops[i].StartsWith("gems"))
                gems++;
            else if (drops[i].StartsWith("tokens"))
                dust++;
            else
                skin++;
        }

        gemChance.text = gems + "%";
        dustChance.text = dust + "%";
        skinChance.text = skin + "%";

        // The popup is enabled only while a free spin is usable. Usable videos alone leave it on
        // the disabled root.
        if (rewardableState.usableFreeSpinCount > 0)
        {
            enableRoot.SetActive(true);
            disableRoot.SetActive(false);

            videoIcon.SetActive(false);
            videoRoot.SetActive(false);
            freeRoot.SetActive(rewardableState.usableFreeSpinCount > 0);

            if (rewardableState.usableFreeSpinCount > 0)
            {
                buttonBG.sprite = greenBG;
            }
            else
            {
                if (hasDropToPurchase)
                {
                    buttonBG.sprite = greenBG;
                }
                else
                {
                    buttonBG.sprite = grayBG;
                }
            }
        }
        else
        {
            enableRoot.SetActive(false);
            disableRoot.SetActive(true);
        }
    }

    void LateUpdate()
    {
        pollTimer += Time.deltaTime;
        if (pollTimer > 0.5f)
        {
            pollTimer = 0;
            // Negative once the next time has passed. The cast truncates toward zero, so 2.9
            // seconds overdue gives -2 and a refresh starts only at 3 full seconds overdue.
            int secsLeft = (int) (User.Me.GetBalanceDef(currency).GetNextTime() - DateTime.UtcNow).TotalSeconds;
            // The flag stops the half-second poll from sending a new refresh on every tick while
            // one is on its way; it clears when the answer comes.
            if (!refreshingEconomy && secsLeft < -2)
            {
                // Timer has elapsed, balances may need updating...
                Debug.Log("Refreshing user economy to update balances...");
                refreshingEconomy = true;
                // The callback runs on any result and clears the flag without checking req, so a
                // failed refresh can be retried on a later tick.
                MonoSingleton<Backend>.Instance.RefreshEconomy(req =>
                {
                    refreshingEconomy = false;
                    Init();
                });
            }

            // Clamped after the refresh check, so the labels show 0 instead of a negative time.
            secsLeft = Mathf.Clamp(secsLeft, 0, int.MaxValue);
            timerLabel.text = LocalizationManager.GetTranslation("RESETS_IN", true) + " " + ShopTimerHelper.GetFormattedTime(secsLeft);
            disableTimer.text = NetUtils.HumanTimeVerbose(secsLeft , false, true, "h", "m", "s");
            // Redrawn on every poll, so counts follow balance changes without any change events.
            UpdateVisuals();
        }
    }

    public static RewardedState GetRewardedState(string currency)
    {
        var state = new RewardedState();
        var balance = User.Me.GetBalance(currency);
        var max = User.Me.GetBalanceDef(currency).MaxAmount;
        var videoMax = MonoSingleton<Shared>.Instance.sharedData.AdSettings.RewardedCount;
        // One free spin plus the "remove_ads" balance, limited to 0..3. A balance of 0 gives 1,
        // and a balance of 5 gives 3.
        var freeSpinMax = Mathf.Clamp(1 + User.Me.GetBalance("remove_ads"), 0, 3);
        // The top freeSpinMax units of the balance count as free spins and the videoMax units
        // below them as videos. Example: max 10, videoMax 3, freeSpinMax 1 gives videoStart 6.
        var videoStart = max - freeSpinMax - videoMax;
        // With balance 10: clamp(10-3-6, 0, 1) = 1 free spin. With balance 8: clamp(-1) = 0.
        var usableFreeSpinCount = Mathf.Clamp(balance - videoMax - videoStart, 0, freeSpinMax);
        // With balance 10: clamp(10-1-6, 0, 3) = 3 videos. With balance 8: clamp(8-0-6) = 2. A
        // balance at or below videoStart yields neither kind.
        var usableVideoCount = Mathf.Clamp(balance - usableFreeSpinCount - videoStart, 0, videoMax);

        state.usableFreeSpinCount = usableFreeSpinCount;
        state.usableVideoCount = usableVideoCount;
        state.freeSpinMax = freeSpinMax;
        state.videoMax = videoMax;

        return state;
    }

    public void OnClick()
    {
        var rewardState = GetRewardedState(currency);

        // Does nothing when no free spin is usable.
        if (rewardState.usableFreeSpinCount > 0)
        {
            MonoSingleton<AnalyticsManager>.Instance.Event("FREE_PRIZE_CLICK", "TYPE", "FREE");
            ClaimReward(true);
        }
    }

    public void ClaimReward(bool free)
    {
        // The wait popup opens before the request and is closed first thing in the callback, on
        // both success and failure.
        var popup = MonoSingleton<PopupManager>.Instance.OpenPopup("WaitPopup", 0);
        popup.SetHeaderAndContent(LocalizationManager.GetTranslation("WAIT", true), "");
        MonoSingleton<Backend>.Instance.PurchaseDrop(spinID, 1, (request) =>
        {
            MonoSingleton<PopupManager>.Instance.ClosePopup("WaitPopup", null);
            if (request.IsSuccess)
            {
                Debug.Log("purchase drop success");
                Debug.Log(request.Response);

                // A successful purchase with null Rewards closes the wait popup and opens nothing
                // else.
                if (User.Me.Rewards != null)
                {
                    if(free)
                        MonoSingleton<AnalyticsManager>.Instance.Event("FREE_PRIZE_CLAIM", "TYPE", "FREE");
                    else
                        MonoSingleton<AnalyticsManager>.Instance.Event("FREE_PRIZE_CLAIM", "TYPE", "VIDEO");

                    SpinViewController.Setup(spinID, 1);
                    MonoSingleton<MenuStateController>.Instance.OpenState("SPIN_VIEW");
                }
            }
            else
            {
                Debug.LogError("claim backend fail");
            }
        });
    }
}
