/*
 * Builds the battle pass screen. Each enable rebuilds one tier card per tier, switches between the
 * purchase and active views, and records the current level. LateUpdate then does the work that
 * needs layout. On the first load only, it scrolls the current tier into view. It places the
 * progress bar and tier purchase button from the level, and refreshes the time-left label every
 * ten seconds. Claim handlers check reachability and claim state through BattlePassManager and
 * keep only one backend claim in flight. On success they play feedback and mark the card claimed.
 */
using System.Collections.Generic;
using System.Linq;
using GameAnalyticsSDK;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BattlePassViewController : MonoBehaviour
{
    public Transform tierRoot;
    public GameObject tierPrefab;
    public RectTransform progressBar;
    public RectTransform progressBG;
    public RectTransform purchaseTierButton;
    public GameObject passButton;
    public GameObject activeRoot;
    public RectTransform scrollContent;
    public RectTransform scrollViewport;

    /// <summary>
    /// Indexed by tier, so claim handlers can reach the card for a given tier index.
    /// </summary>
    public List<TierContainerHelper> TierItems = new List<TierContainerHelper>();

    public TextMeshProUGUI timeLabel;
    
    /// <summary>
    /// Set on the first load, so auto-scrolling happens once per component lifetime rather than on
    /// every re-enable.
    /// </summary>
    bool hasFocused = false;
    bool focusOnNextFrame = false;

    // hax because we need to wait for updates for slider to set correctly
    bool init = false;
    
    /// <summary>
    /// Starts above the ten-second threshold, so the first LateUpdate fills in the time label at
    /// once.
    /// </summary>
    float timer = 100;
    float value = 0f;
    int currentLevel = 0;

    /// <summary>
    /// True while a claim request is in flight. Both claim handlers refuse new claims until the
    /// callback resets it, whether or not the request succeeded.
    /// </summary>
    bool claimRequest = false;
    
    private void OnEnable() {
        LoadBattlePass();
    }

    public static List<SharedBattlePassTier> GetPassTiers() {
        if(User.Me.BattlePass.PassID < 0) {
            return MonoSingleton<Shared>.Instance.sharedData.BattlePass.Tiers;
        } else {
            return MonoSingleton<Shared>.Instance.sharedData.BattlePasses.Where(b => b.PassID == User.Me.BattlePass.PassID).FirstOrDefault().Tiers;
        }
    }
    
    private void LoadBattlePass() {
        // Clearing the list and the children first keeps TierItems matching the freshly created
        // cards on every enable.
        TierItems.Clear();
        GameManager.ClearChildren(tierRoot);
        
        var hasPurchased = User.Me.BattlePass.HasPurchased;
        passButton.SetActive(!hasPurchased);
        activeRoot.SetActive(hasPurchased);

        List<SharedBattlePassTier> tiers = GetPassTiers();

        var currentTokens = 0;
        var requiredTokens = 0;
        var level = 0;
        
        MonoSingleton<BattlePassManager>.Instance.GetCurrentPassLevel(User.Me.BattlePass.PassTokens, out level, out currentTokens, out requiredTokens);

        currentLevel = level;
        int length = tiers.Count;
        value = (level + (float)currentTokens / (float)requiredTokens) / length;
                
        for(int i = 0; i < tiers.Count; i ++) {
            var go = Instantiate(tierPrefab, tierRoot);
            go.GetComponent<TierContainerHelper>().SetData(i, tiers[i]);
            TierItems.Add(go.GetComponent<TierContainerHelper>());
        }

        // The scroll waits for LateUpdate because the new cards have no layout sizes yet.
        if(!hasFocused) {
            hasFocused = true;
            focusOnNextFrame = true;
        }
        
        // Makes the next LateUpdate reposition the progress bar for the new level.
        init = false;
    }

    private void FocusToCurrentLevel() {
        // Forces a layout pass, so the viewport, padding and card sizes read below are current.
        // Needs at least one tier card.
        Canvas.ForceUpdateCanvases();

        float viewportWidth = scrollViewport.rect.size.x;
        float spacing = scrollContent.GetComponent<HorizontalLayoutGroup>().spacing;
        float paddingLeft = scrollContent.GetComponent<HorizontalLayoutGroup>().padding.left;
        // Card stride: card width plus spacing.
        float widthPerCard = TierItems[0].GetComponent<RectTransform>().sizeDelta.x + spacing;
        
        // Puts the center of the current card at the middle of the viewport. Example: padding 10,
        // card 200, spacing 40 (stride 240), viewport 1000, level 2 gives -10 - (120 + 480) + 20 +
        // 500 = -90.
        scrollContent.anchoredPosition = new Vector2(-paddingLeft - (((0.5f) * widthPerCard) + (widthPerCard * currentLevel)) + (0.5f * spacing) + (0.5f * viewportWidth), scrollContent.anchoredPosition.y);
    }

    /// <summary>
    /// Shows only the two largest units, with a trailing space. 1 day 5 hours 3 minutes gives "1d
    /// 5h ", and 45 seconds gives "0m 45s ". Days are not capped.
    /// </summary>
    public static string GetFormattedTime(System.TimeSpan time) {
        int days = time.Days;
        int hours = time.Hours;
        int minutes = time.Minutes;
        int seconds = time.Seconds;

        string day = days + "d ";
        string hour = hours + "h ";
        string minute = minutes + "m ";
        string second = seconds + "s ";
        
        string resultTime = "";
        if(days > 0) {
            resultTime = day + hour;
        } else if (hours > 0) {
            resultTime = hour + minute;
        } else {
            resultTime = minute + second;
        }

        return resultTime;
    }
    
    private void LateUpdate() {
        if(focusOnNextFrame) {
            FocusToCurrentLevel();
            focusOnNextFrame = false;
        }

        timer += Time.deltaTime;
        if(timer > 10) {
            // SecondsToEnd is read as a count of seconds. The NEXT_PASS translation serves as a
            // format string that takes the colored time as argument {0}.
            var timeSpan = new System.TimeSpan(0, 0, User.Me.BattlePass.SecondsToEnd);
            string nextPass = I2.Loc.LocalizationManager.GetTranslation("NEXT_PASS");
            string timeString = "<color=white>" + GetFormattedTime(timeSpan) + "</color>";
            timeLabel.text = string.Format(nextPass, timeString);
            timer = 0f;
        }
        
        if(!init) {
            init = true;
            
            var w = progressBar.parent.GetComponent<RectTransform>().rect.width;
            // The bar length in pixels starts at 140 and grows by 240 per level, so level 3 gives
            // 860. The background and the button move in the same 240 steps.
            float target = (140 + (currentLevel * 240));
            
            progressBar.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, target);
            progressBG.anchoredPosition = new Vector2(20 + (currentLevel * 240), 0f);
            // At level 30 the tier purchase button is hidden.
            purchaseTierButton.gameObject.SetActive(currentLevel != 30);
            
            if(currentLevel == 0) {
                // At level 0 the button sits at 60 instead of 20.
                purchaseTierButton.anchoredPosition = new Vector2(60 + (currentLevel * 240), purchaseTierButton.anchoredPosition.y);
            } else {
                purchaseTierButton.anchoredPosition = new Vector2(20 + (currentLevel * 240), purchaseTierButton.anchoredPosition.y);
            }
        }
    }

    public void OnPurchaseBattlePassButton() {
        MonoSingleton<PopupManager>.Instance.OpenPopup("BattlePassPopup", 0f);
    }

    public void OnClaimFreeReward(int index) {
        var canClaim = MonoSingleton<BattlePassManager>.Instance.CanClaimTier(index);
        var isClaimed = MonoSingleton<BattlePassManager>.Instance.IsClaimed(index, false);
        
        // A claim needs a reachable tier, no earlier claim of it and no pending request.
        if(canClaim && !isClaimed && !claimRequest) {
            var claimRequestModel = new ClaimPassRewardRequest();
            claimRequestModel.IsPremium = false;
            claimRequestModel.TierIndex = index;

            // Set before the call, so taps during the request fall into the notification branch.
            claimRequest = true;
            
            MonoSingleton<Backend>.Instance.ClaimPassRewardV2(claimRequestModel, request => {
                claimRequest = false;
                
                if(request.IsSuccess) {
                    GameAnalytics.NewDesignEvent("PASS:CLAIM_FREE" + index);
                    MonoSingleton<AnalyticsManager>.Instance.Event("PASS_CLAIM_FREE", "INDEX", index);
                    MonoSingleton<SoundManager>.Instance.PlaySound2D("PRIZE_COLLECT");

                    // The first entry of User.Me.Rewards picks the feedback. Skin rewards open the
                    // spin view with the tier's free rarity and leave the card as it is. Other
                    // rewards mark the free card claimed.
                    if(User.Me.Rewards[0].Type == RewardType.SKIN) {
                        SpinViewController.Setup(MonoSingleton<BattlePassManager>.Instance.GetRarity(index, false), 1);
                        MonoSingleton<MenuStateController>.Instance.OpenState("SPIN_VIEW");
                    } else {
                        TierItems[index].freeItem.SetClaimed();
                        if(User.Me.Rewards[0].Type == RewardType.CURRENCY) {
                            // Currency named "gems" gets the gem analytics and effect. Any other
                            // currency is reported as tokens.
                            if(User.Me.Rewards[0].TypeInfo == "gems") {
                                int amount = User.Me.Rewards[0].Amount;
                                GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "gems", amount, "reward", "free_claim");
                                MonoSingleton<AnalyticsManager>.Instance.EarnCurrencyEvent("gems", "free_claim", amount, "reward");
                                MonoSingleton<MenuEffectController>.Instance.GemEffect(new Vector2(Screen.width / 2, Screen.height / 2), "CURRENCY", 10);
                            } else {
                                int amount = User.Me.Rewards[0].Amount;
                                MonoSingleton<AnalyticsManager>.Instance.EarnCurrencyEvent("tokens", "free_claim", amount, "reward");
                                MonoSingleton<MenuEffectController>.Instance.TokenEffect(new Vector2(Screen.width / 2, Screen.height / 2), "CURRENCY", 10);
                            }
                        }
                        
                        // Claiming free tier index 29 may open an offer popup, but only when the
                        // pass is unpurchased and the purchaser is initialized.
                        if(index == 29) {
                            if(!User.Me.BattlePass.HasPurchased && MonoSingleton<Purchaser>.Instance.IsInitialized()) {
                                MonoSingleton<PopupManager>.Instance.OpenPopup("Offer2Popup", 0.5f);
                            }
                        }
                    }
                } else {
                    // claimRequest is already reset, so another tap retries the claim.
                    Debug.LogError("free claim fail");
                }
            });
            
        } else {
            // Already claimed takes priority. Any other refusal shows COLLECT_STARS, including an
            // unreached tier or a pending request.
            if(isClaimed) {
                MonoSingleton<NotificationManager>.Instance.DisplayNotification(I2.Loc.LocalizationManager.GetTranslation("ALREADY_CLAIMED"));
            } else {
                MonoSingleton<NotificationManager>.Instance.DisplayNotification(I2.Loc.LocalizationManager.GetTranslation("COLLECT_STARS"));
            }
        }
    }

    public void OnPurchaseTier() {
        MonoSingleton<PopupManager>.Instance.OpenPopup("TierPopup");
    }
    
    public void OnClaimPremiumReward(int index) {
        var canClaim = MonoSingleton<BattlePassManager>.Instance.CanClaimTier(index);
        var isClaimed = MonoSingleton<BattlePassManager>.Instance.IsClaimed(index, true);
        var hasPurchased = User.Me.BattlePass.HasPurchased;
        
        // Same flow as the free claim, but it also requires a purchased pass, and the tier 29
        // offer does not apply.
        if(canClaim && !isClaimed && hasPurchased && !claimRequest) {
            var claimRequestModel = new ClaimPassRewardRequest();
            claimRequestModel.IsPremium = true;
            claimRequestModel.TierIndex = index;

            claimRequest = true;
            
            MonoSingleton<Backend>.Instance.ClaimPassRewardV2(claimRequestModel, request => {
                claimRequest = false;
                
                if(request.IsSuccess) {
                    GameAnalytics.NewDesignEvent("PASS:CLAIM_PREMIUM" + index);
                    MonoSingleton<AnalyticsManager>.Instance.Event("PASS_CLAIM_PREMIUM", "INDEX", index);
                    MonoSingleton<SoundManager>.Instance.PlaySound2D("PRIZE_COLLECT");

                    if(User.Me.Rewards[0].Type == RewardType.SKIN) {
                        SpinViewController.Setup(MonoSingleton<BattlePassManager>.Instance.GetRarity(index, true), 1);
                        MonoSingleton<MenuStateController>.Instance.OpenState("SPIN_VIEW");
                    } else {
                        
                        if(User.Me.Rewards[0].Type == RewardType.CURRENCY) {
                            if(User.Me.Rewards[0].TypeInfo == "gems") {
                                int amount = User.Me.Rewards[0].Amount;
                                GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "gems", amount, "reward", "premium_claim");
                                MonoSingleton<AnalyticsManager>.Instance.EarnCurrencyEvent("gems", "premium_claim", amount, "reward");
                                MonoSingleton<MenuEffectController>.Instance.GemEffect(new Vector2(Screen.width / 2, Screen.height / 2), "CURRENCY", 10);
                            } else {
                                int amount = User.Me.Rewards[0].Amount;
                                MonoSingleton<AnalyticsManager>.Instance.EarnCurrencyEvent("tokens", "premium_claim", amount, "reward");
                                MonoSingleton<MenuEffectController>.Instance.TokenEffect(new Vector2(Screen.width / 2, Screen.height / 2), "CURRENCY", 10);
                            }
                        }
                        
                        // The card is marked claimed after the currency feedback, and not for skin
                        // rewards.
                        TierItems[index].premiumItem.SetClaimed();
                    }
                } else {
                    Debug.LogError("premium claim fail");
                }
            });
        } else {
            
            // Messages are checked in order: already claimed, then pass not purchased, then
            // anything else.
            if(isClaimed) {
                MonoSingleton<NotificationManager>.Instance.DisplayNotification(I2.Loc.LocalizationManager.GetTranslation("ALREADY_CLAIMED"));
            } else if(!hasPurchased) {
                MonoSingleton<NotificationManager>.Instance.DisplayNotification(I2.Loc.LocalizationManager.GetTranslation("PASS_CLAIM_NOTIFICATION"));
            } else {
                MonoSingleton<NotificationManager>.Instance.DisplayNotification(I2.Loc.LocalizationManager.GetTranslation("COLLECT_STARS"));
            }
        }
    }
    
}
