/*
 * Drives a skin-drop purchase button for one purchase ID and rarity tier. OnEnable shows the first
 * price amount of the matching SkinDrops_v2 purchase and a localized description with the tier's
 * rarity name, colored for some tiers. OnClick opens the skin buy popup for this tier only while
 * at least one production skin is still unowned; otherwise it logs an analytics event and shows an
 * info popup.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SkinPurchaseHelper : MonoBehaviour
{
    public string purchaseID = "COMMON";
    public TextMeshProUGUI priceLabel;
    public TextMeshProUGUI description;
    public Image keyArt;
    public int tier;

    private void OnEnable()
    {
        List<SharedSkinDropPurchase> purchases = MonoSingleton<Shared>.Instance.sharedData.GeneralSettings.SkinDrops_v2.Purchases;

        for (int i = 0; i < purchases.Count; ++i)
        {
            // Only the first matching purchase is used; if none matches, priceLabel keeps its
            // current text.
            if (purchaseID == purchases[i].ID)
            {
                int amount = purchases[i].Prices[0].Amount;

                priceLabel.text = amount.ToString();

                break;
            }
        }

        if (description != null)
        {
            // Tiers other than 1, 3 and 4 keep an empty color, and the rarity is then not wrapped
            // in a color tag.
            string color = "";
            if (tier == 1)
            {
                color = "#dd8888";
            }
            else if (tier == 3)
            {
                color = "#4488ff";
            }
            else if (tier == 4)
            {
                color = "#ff00ff";
            }

            string rarity = I2.Loc.LocalizationManager.GetTranslation(
                MonoSingleton<SkinManager>.Instance.GetRarityTier(tier).rarity);
            if (color != "")
            {
                rarity = "<color=" + color + ">" + rarity + "</color>";
            }
            string format = I2.Loc.LocalizationManager.GetTranslation("SKIN_DESCRIPTION");
            // SKIN_DESCRIPTION is used as a format string that receives the possibly colored
            // rarity text as argument 0.
            string final = string.Format(format, rarity);

            description.text = final;
        }
    }

    private void OnDisable()
    {
        // keyArt must be assigned, as its sprite is cleared without a null check.
        keyArt.sprite = null;
    }

    public void OnClick()
    {
        bool isThereSkinToGet = false;

        for (int i = 0; i < MonoSingleton<SkinManager>.Instance.skins.Count; ++i)
        {
            string id = MonoSingleton<SkinManager>.Instance.skins[i].skinID;

            // A skin counts as obtainable only if the user lacks it and it is flagged
            // useInProduction; the scan stops at the first such skin.
            if (!User.Me.HasSkin(id) && MonoSingleton<SkinManager>.Instance.skins[i].useInProduction)
            {
                isThereSkinToGet = true;
                break;
            }
        }

        if (isThereSkinToGet)
        {
            MonoSingleton<PopupManager>.Instance.OpenPopup("SkinBuyPopup").GetComponent<SkinPopupHelper>().SetupTier(purchaseID, tier);
            MonoSingleton<AnalyticsManager>.Instance.Event("SKIN_BUY_CLICK", "TYPE", purchaseID);
        }
        else
        {
            MonoSingleton<AnalyticsManager>.Instance.Event("OWN_ALL_SKINS");
            MonoSingleton<PopupManager>.Instance.OpenPopup("InfoPopup").SetHeaderAndContent("Can't purchase", "You already own all the skins!");
        }
    }
}
