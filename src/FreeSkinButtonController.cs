/*
 * Shows one of three states for a free random skin button, chosen by comparing the player's charge
 * balance with the second listed price of the random skin and by whether any skin purchases
 * remain. OnEnable works out the state, the label and a fill ratio, and LateUpdate then sizes the
 * progress bar from that ratio. OnClick runs the same checks again, then either claims the skin or
 * plays a rewarded video that buys more charge.
 */
using System;
using GameAnalyticsSDK;
using I2.Loc;
using UnityEngine;
/// <summary>
/// Controls the free skin button behaviour
/// </summary>
public class FreeSkinButtonController : MonoBehaviour
{
    public GameObject normalRoot;

    public GameObject claimRoot;

    public GameObject emptyRoot;

    public TMPro.TextMeshProUGUI currencyAmount;

    public RectTransform progressBar;

    bool updateBar;
    float size;

    void Start()
    {
        // OnEnable has already run once by this point; the object stays hidden until other code
        // activates it, which runs OnEnable again.
        gameObject.SetActive(false);
    }

    void Update()
    {
    }

    void OnEnable()
    {
        var price = MonoSingleton<Shared>.Instance.sharedData.GetPurchasableItem("menu_random_skin").prices[1].amount;
        var current =  User.Me.GetBalance("skin_charge");

        var canClaim = current >= price;
        var hasLeft = User.Me.GetBalance("skin_purchase") > 0;

        normalRoot.SetActive(!canClaim && hasLeft);
        claimRoot.SetActive(canClaim && hasLeft);
        emptyRoot.SetActive(!hasLeft);

        // Fill ratio: for example, 3 charges against a price of 5 gives 0.6. The ratio is not
        // clamped, so a balance above the price gives a value over 1.
        size = (float)current / (float)price;

        currencyAmount.text =  User.Me.GetBalance("skin_charge").ToString() + "/" + price.ToString();

        updateBar = true;
    }

    public void LateUpdate()
    {
        // The bar is resized here only once per enable, and clearing the flag leaves it alone on
        // later frames.
        if (updateBar)
        {
            var maxWidth = progressBar.parent.GetComponent<RectTransform>().rect.width;
            progressBar.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, maxWidth * size);

            updateBar = false;
        }
    }

    /// <summary>
    /// Called on click of the button itself.
    /// </summary>
    public void OnClick()
    {
        var price = MonoSingleton<Shared>.Instance.sharedData.GetPurchasableItem("menu_random_skin").prices[1].amount;
        var current =  User.Me.GetBalance("skin_charge");
        var hasLeft = User.Me.GetBalance("skin_purchase") > 0;
        var canClaim = current >= price;

        // With no skin purchases left, a click does nothing, matching the empty state.
        if (!hasLeft)
        {
            return;
        }

        if (canClaim)
        {
            OnClaim();
        }
        else
        {
            OnVideo();
        }
    }

    public void OnVideo()
    {
        if (MonoSingleton<AdManager>.Instance.CanWatchRewardedVideo())
        {
            MonoSingleton<AdManager>.Instance.ShowRewardedVideo(delegate(bool shouldBeRewarded)
            {
                if (!shouldBeRewarded)
                {
                    MonoSingleton<PopupManager>.Instance.OpenPopup("InfoPopup", 0f).SetHeaderAndContent(LocalizationManager.GetTranslation("VIDEO_NOT_AVAILABLE_HEADER"), LocalizationManager.GetTranslation("VIDEO_NOT_AVAILABLE_CONTENT"));
                    return;
                }
                // Logged before the backend call, whatever that call's result.
                GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "gems", 25, "purchase", "free_skin");
                MonoSingleton<Backend>.Instance.Purchase("video_charge", delegate(HttpRequest req)
                {
                    // The refresh runs whatever the request outcome.
                    MonoSingleton<MenuStateController>.Instance.Refresh();
                });
            });
        }
        else
        {
            // Opened instead when no rewarded video can be shown.
            MonoSingleton<PopupManager>.Instance.OpenPopup("ConsentErrorPopup", 0f);
        }
    }

    public void OnClaim()
    {
        MonoSingleton<Backend>.Instance.Purchase("menu_random_skin", delegate(HttpRequest req)
        {
            // Only a successful purchase whose first reward is a skin opens the purchase view; any
            // other outcome leaves the menu as it is.
            if (req.IsSuccess && User.Me.Rewards != null && User.Me.Rewards[0].Type == RewardType.SKIN)
            {
                MonoSingleton<MenuStateController>.Instance.OpenState("PURCHASE_VIEW", false, true);
            }
        });
    }
}
