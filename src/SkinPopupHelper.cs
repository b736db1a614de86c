/*
 * Drives the skin drop purchase popup. SetupTier finds a drop purchase by ID, stores its first
 * price and currency, lists the rarities it can drop, and styles the header and text by tier. The
 * slider sets the quantity and the total shown, and OnPurchase checks the balance against cost
 * times count before it either calls the backend or opens the shop. SetupTier must run before a
 * purchase, because cost and currency keep their defaults until it finds a match.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using BrivoBex;
using I2.Loc;
using UnityEngine.UI;

public class SkinPopupHelper : MonoBehaviour
{
    [System.Serializable]
    public class RarityTier{
        public Color headerColor;
        public Sprite popupBG;
        public Sprite dropBG;
    }

    public TextMeshProUGUI header;
    public TextMeshProUGUI description;
    public List<RarityTier> tierDefs = new List<RarityTier>();
    public TextMeshProUGUI priceLabel;

    public string purchaseID = "COMMON";

    public MyNineSliceImage bg;
    public GameObject commonRoot, rareRoot, epicRoot;

    public Image currencyIcon;
    public RarityTier GetRarityTier(int tier){
        // Tiers start at 1 and the index is clamped, so tier 0 gives the first entry and tier 7
        // with four entries gives index 3.
        return tierDefs[Mathf.Clamp(tier - 1, 0, tierDefs.Count - 1)];
    }

    private string currency = "";

    public Transform chanceRoot;
    public GameObject chanceItemPrefab;

    /// <summary>
    /// SetupTier sets both fields; cost is the price of one drop and is multiplied by count for the
    /// label and the balance check.
    /// </summary>
    private int tier,cost;
    public Slider amountSlider;
    public TextMeshProUGUI amountText;
    private int count = 1;

    public void OnValueChanged(float value){
        // count takes the slider value truncated to an int, while the label shows the raw value.
        count = (int)value;
        amountText.text = "x" + value;

        List<SharedDropPurchase> purchases = MonoSingleton<Shared>.Instance.sharedData.GeneralSettings.DropSettings.Purchases;
        // The price only changes if purchaseID is in the DropSettings list, where SetupTier reads
        // cost from.
        for (int i = 0; i < purchases.Count; i++) 
        {
            if (purchaseID == purchases[i].ID) 
            {
                priceLabel.text = (cost * count).ToString();
                break;
            }
        }
    }

    private void OnEnable()
    {
        // Resets the quantity on each opening. The explicit call refreshes the label and price
        // even when the slider already sits at 1 and raises no change event.
        count = 1;
        amountSlider.value = 1;
        OnValueChanged((int)amountSlider.value);
    }

    public void SetupTier(string ID, int tier)
    {
        purchaseID = ID;
        this.tier= tier;

        List<SharedDropPurchase> purchases = MonoSingleton<Shared>.Instance.sharedData.GeneralSettings.DropSettings.Purchases;
        SharedDropPurchase purchase = null;

        for (int i = 0; i < purchases.Count; i++) 
        {
            if (purchaseID == purchases[i].ID) 
            {
                purchase = purchases[i];
                // Only the first price entry is used.
                cost = purchases[i].Prices[0].Amount;
                currency = purchases[i].Prices[0].Currency;
                priceLabel.text = cost.ToString();
                currencyIcon.sprite = MonoSingleton<CurrencyManager>.Instance.GetCurrencyDef(currency).currencyIcon;
                break;
            }
        }

        if(purchase != null){
            GameManager.ClearChildren(chanceRoot.transform);
            // Counts how often each rarity name appears in Drops and shows that count as a
            // percentage, so three "rare" entries display as 3%.
            Dictionary<string, int> dropCounts = new Dictionary<string, int>();

            for (int i = 0; i < purchase.Drops.Count; i++)
            {
                if(!dropCounts.ContainsKey(purchase.Drops[i])){
                    dropCounts.Add(purchase.Drops[i], 1);
                }else{
                    dropCounts[purchase.Drops[i]]++;
                }
            }

            // common, uncommon, rare, epic, legendary, special
            string[] rarities = new string[]{"common", "uncommon", "rare", "epic", "legendary", "special"};
            // Rarities are matched to tiers 1 to 6 by position and listed in this order; names
            // missing from Drops get no row.
            int[] tiers = new int[]{1, 2, 3, 4, 5, 6};

            for (int i = 0; i < rarities.Length; i++)
            {
                string rarity = rarities[i];
                int tierNum = tiers[i];
                
                if(dropCounts.ContainsKey(rarity)){
                    GameObject go = Instantiate(chanceItemPrefab, chanceRoot);

                    // The row text comes from SkinManager's tier definition, but the row
                    // background comes from this component's tierDefs.
                    TierDef def = MonoSingleton<SkinManager>.Instance.GetRarityTier(tierNum);

                    ChanceItemHelper helper = go.GetComponent<ChanceItemHelper>();
                    helper.left.text = LocalizationManager.GetTranslation(def.rarity, true, 0, true, false, null, null, true);
                    helper.right.text = dropCounts[rarity] + "%";
                    helper.bg.sprite = GetRarityTier(tierNum).dropBG;
                    helper.bg.color = Color.white;
                }
            }
        }else{
            // When no ID matches, the old chance rows and price label stay as they were.
            Debug.LogError("Drop purchase not found!!");
        }
        
        MonoSingleton<AnalyticsCollector<AnalyticsEvent>>.Instance?.StoreEvent("skin_purchase_open", new KeyValuePair<string, object>("id", purchaseID));
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("SKIN:PURCHASE_OPEN:" + purchaseID);

        // All roots are hidden first, so a root left on by an earlier tier does not stay visible
        // when the popup is reused.
        commonRoot.SetActive(false);
        rareRoot.SetActive(false);
        epicRoot.SetActive(false);

        // Tiers 1, 3 and 4 turn on their decoration root and set a highlight colour; any other
        // tier shows no root and no colour tag.
        string color = "";
        if(tier == 1){
            commonRoot.SetActive(true);
            color = "#dd8888";
        }else if(tier == 3){
            rareRoot.SetActive(true);
            color = "#4488ff";
        }else if(tier == 4){
            epicRoot.SetActive(true);
            color = "#ff00ff";
        }

        bg.sprite = GetRarityTier(tier).popupBG;
        header.color = GetRarityTier(tier).headerColor;
        header.text = LocalizationManager.GetTranslation(MonoSingleton<SkinManager>.Instance.GetRarityTier(tier).rarity + "_SKIN").ToUpper();

        string tierName = LocalizationManager.GetTranslation(MonoSingleton<SkinManager>.Instance.GetRarityTier(tier).rarity);
        if(color != ""){
            tierName = "<color="+color+">"+tierName+"</color>";
        }

        // The SKIN_DESCRIPTION translation is a format string whose {0} receives the tier name,
        // which may carry a colour tag.
        string description = string.Format(LocalizationManager.GetTranslation("SKIN_DESCRIPTION"), tierName);
        this.description.text = description;
    }

    public void OnPurchase(){

        // The check needs cost * count, so cost 50 and count 3 need a balance of at least 150.
        int balance = User.Me.GetBalance(currency);

        MonoSingleton<PopupManager>.Instance.ClosePopup("SkinBuyPopup");

        // The count is appended to the event names, so buying 3 logs SKIN_BUY_INIT3.
        string countString = count.ToString();

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("SKIN:PURCHASE_INIT:" + purchaseID);
        MonoSingleton<AnalyticsManager>.Instance.Event("SKIN_BUY_INIT" + countString, "TYPE", purchaseID);

        if(balance >= cost * count){
            MonoSingleton<PopupManager>.Instance.OpenPopup("WaitPopup").SetHeaderAndContent(LocalizationManager.GetTranslation("WAIT"), "");

            MonoSingleton<Backend>.Instance.PurchaseDrop(purchaseID, count, (req)=>{
                if(req.IsSuccess){
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent("SKIN:PURCHASE_COMPLETE:" + purchaseID);
                    MonoSingleton<AnalyticsManager>.Instance.Event("SKIN_BUY_COMPLETE" + countString, "TYPE", purchaseID);
                    MonoSingleton<SoundManager>.Instance.PlaySound2D("PURCHASE");
                    MonoSingleton<PopupManager>.Instance.ClosePopup("WaitPopup");
                    // On success, the spin view gets the same ID and count before the state
                    // switches to it.
                    SpinViewController.Setup(purchaseID, count);
                    MonoSingleton<MenuStateController>.Instance.OpenState("SPIN_VIEW");
                }else{
                    MonoSingleton<PopupManager>.Instance.ClosePopup("WaitPopup");
                    MonoSingleton<PopupManager>.Instance.OpenPopup("InfoPopup").SetHeaderAndContent(LocalizationManager.GetTranslation("ERROR_HEADER"), LocalizationManager.GetTranslation("ERROR_HEADER"));
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent("SKIN:PURCHASE_BACKEND_FAIL:" + purchaseID);

                    MonoSingleton<AnalyticsManager>.Instance.Event("SKIN_BUY_BACKEND_ERROR" + countString, "TYPE", purchaseID);
                }
            });

            
        }else{
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("SKIN:PURCHASE_GEM_FAIL:" + purchaseID);

            MonoSingleton<AnalyticsManager>.Instance.Event("SKIN_BUY_GEM_FAIL" + countString, "TYPE", purchaseID);
            // Too small a balance skips the backend and opens the shop popup after 0.3 seconds.
            MonoSingleton<PopupManager>.Instance.OpenPopup("ShopPopup", 0.3f);
        }
    }
}
