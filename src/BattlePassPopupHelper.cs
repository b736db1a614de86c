/*
 * Shows the premium battle pass offer. On enable it shows the premium cost and, if the last tier's
 * first premium reward is an emote, that emote's icon. OnPurchase checks the gem balance against
 * the same cost and then either buys through the backend or opens the shop.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BattlePassPopupHelper : MonoBehaviour
{
    public TextMeshProUGUI priceLabel;
    public Image specialEmote;

    private void OnEnable()
    {
        int price;
        // A negative PassID selects the default pass's cost. Otherwise the cost comes from the
        // first BattlePasses entry whose PassID matches the user's.
        if (User.Me.BattlePass.PassID < 0)
        {
            price = Shared.Instance.sharedData.BattlePass.PremiumCost;
        }
        else
        {
            price = Shared.Instance.sharedData.BattlePasses.Where(b => b.PassID == User.Me.BattlePass.PassID).FirstOrDefault().PremiumCost;
        }
        priceLabel.text = price.ToString();

        var passTiers = BattlePassViewController.GetPassTiers();
        // Reads the final tier of the pass, so GetPassTiers must return at least one tier, and
        // that tier must have at least one premium reward.
        var specialReward = passTiers[passTiers.Count - 1].PremiumReward[0];

        if (specialReward.type == "EMOTE")
        {
            EmoteDef emote = SkinManager.Instance.GetEmote(specialReward.typeInfo);
            Sprite iconSprite = UIArtManager.Instance.GetSprite("EmoteIcons/" + emote.sprite);
            specialEmote.sprite = iconSprite;
        }
    }

    public void OnPurchase()
    {
        int cost;
        // The cost is worked out again the same way as in OnEnable, so the shown price and the
        // checked price agree.
        if (User.Me.BattlePass.PassID < 0)
        {
            cost = Shared.Instance.sharedData.BattlePass.PremiumCost;
        }
        else
        {
            cost = Shared.Instance.sharedData.BattlePasses.Where(b => b.PassID == User.Me.BattlePass.PassID).FirstOrDefault().PremiumCost;
        }

        // Example: with 500 gems and a cost of 800, ShopPopup opens and the backend is not called.
        if (User.Me.GetBalance("gems") >= cost)
        {
            Backend.Instance.PurchasePassV2((request) =>
            {
                // Only success is handled. It plays the purchase sound, logs the gems spent to
                // both analytics calls and refreshes the current menu state so views built in
                // OnEnable rebuild.
                if (request.IsSuccess)
                {
                    SoundManager.Instance.PlaySound2D("PURCHASE");
                    GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "gems", cost, "purchase",  "bp_premium");
                    AnalyticsManager.Instance.SpendCurrencyEvent("gems", "bp_premium", cost, "purchase");                    
                    MenuStateController.Instance.Refresh();
                }
            });
        }
        else
        {
            PopupManager.Instance.OpenPopup("ShopPopup");
        }
    }
}
