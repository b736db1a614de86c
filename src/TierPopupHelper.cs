/*
 * Shows and buys one battle pass tier with gems. When the user's PassID is negative, the price
 * comes from the default pass settings; otherwise it comes from the pass with the same PassID.
 * OnEnable and OnPurchase both repeat this lookup.
 */
using UnityEngine;
using TMPro;
using System.Linq;
using BrivoBex;

public class TierPopupHelper : MonoBehaviour
{
    public TextMeshProUGUI priceLabel;

    private void OnEnable(){
        int cost = 0;
        if(User.Me.BattlePass.PassID < 0){
            cost = MonoSingleton<Shared>.Instance.sharedData.BattlePass.TierCost;
        }else{
            
            cost = MonoSingleton<Shared>.Instance.sharedData.BattlePasses.Where(b => b.PassID == User.Me.BattlePass.PassID).FirstOrDefault().TierCost;
        }
        priceLabel.text = cost.ToString();
    }

    public void OnPurchase(){
        int cost = 0;
        if(User.Me.BattlePass.PassID < 0){
            cost = MonoSingleton<Shared>.Instance.sharedData.BattlePass.TierCost;
        }else{
            cost = MonoSingleton<Shared>.Instance.sharedData.BattlePasses.Where(b => b.PassID == User.Me.BattlePass.PassID).FirstOrDefault().TierCost;
        }

        int gems = User.Me.GetBalance("gems");

        // Gems are checked on the client before the backend call; with fewer gems than the cost,
        // the shop popup opens instead.
        if(gems >= cost){
            MonoSingleton<Backend>.Instance.PurchasePassTierV2((req)=>{
                // Only success is handled: it plays a sound, logs the gem spend and refreshes the
                // menu. A failed request shows nothing.
                if(req.IsSuccess){
                    MonoSingleton<SoundManager>.Instance.PlaySound2D("PURCHASE");
                    GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, 
                        "gems", cost, "purchase", "bp_tier");
                    
                    MonoSingleton<AnalyticsManager>.Instance.SpendCurrencyEvent("gems", "bp_tier", cost, "purchase");

                    MonoSingleton<MenuStateController>.Instance.Refresh();
                }
            });
        }else{
            MonoSingleton<PopupManager>.Instance.OpenPopup("ShopPopup");
        } 
    }


}
