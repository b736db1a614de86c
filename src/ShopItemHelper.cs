/*
 * Fills one shop tile from a shop item definition and its purchasable item, and starts a purchase
 * when the tile's AnimatedButton is clicked. SetData reads only the first price and up to two
 * rewards, then picks one of three price displays from the price currency: a local store price for
 * "iap", a free label with a remaining count for the video currencies, or the plain amount
 * otherwise. Offers also get their value text and a discount against a reference product through
 * SetupOffer. BuyItem uses the static ShopViewController.cachedIAPProductID as a lock so only one
 * transaction starts at a time, clearing it again when the backend reports failure.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using Debug = UnityEngine.Debug;

public class ShopItemHelper : MonoBehaviour
{
    public TextMeshProUGUI header;
    public TextMeshProUGUI rewardLabel;
    public TextMeshProUGUI rewardLabel2;
    public TextMeshProUGUI priceLabel;
    public TextMeshProUGUI currencyCount;
    public TextMeshProUGUI valueLabel;
    public TextMeshProUGUI originalPrice;
    public TextMeshProUGUI discountLabel;
    public Material lockMaterial;
    public GameObject rewardRoot;
    public MyNineSliceImage bg;
    public Image priceIcon;
    public Image keyArt;
    public GameObject m_loadingPrice;

    private string productID;
    private string currencyID;
    
    enum CurrencyType{IAP, VIDEO, OTHER}
    private CurrencyType currencyType = CurrencyType.OTHER;

    public void SetData(ShopItemDef shopItemDef, SharedPurchasableItem purchasableItem, bool disablePurchase = false)
    {
        if (header != null)
        {
            header.text = LocalizationManager.GetTranslation(shopItemDef.header);
        }

        if (keyArt != null)
        {
            keyArt.sprite = MonoSingleton<UIArtManager>.Instance.GetSprite(shopItemDef.keyArt);
        }

        // Requires at least one price and at least one reward in the purchasable item.
        SharedPurchasableItemPrice price = purchasableItem.prices[0];
        SharedPurchasableItemReward reward = purchasableItem.rewards[0];
        SharedPurchasableItemReward reward2 = null;

        if (purchasableItem.rewards.Count > 1)
        {
            reward2 = purchasableItem.rewards[1];
        }

        bool isIAP = price.currency == "iap";
        // The price icon shows only for non-IAP currencies; the video branch below hides it again.
        priceIcon.gameObject.SetActive(!isIAP);

        if (rewardLabel != null)
        {
            rewardLabel.text = reward.min.ToString();
            rewardLabel.color = shopItemDef.rewardColor;
        }

        if(rewardLabel2 != null && reward2 != null)
        {
            rewardLabel2.text = reward2.min.ToString();
            if(rewardRoot != null)
            {
                rewardRoot.SetActive(true);
            }
        }

        productID = shopItemDef.ID;

        if (currencyCount != null)
        {
            currencyCount.gameObject.SetActive(false);
        }

        currencyID = price.currency;

        if (isIAP)
        {
            currencyType = CurrencyType.IAP;
            priceLabel.text = MonoSingleton<Purchaser>.Instance.GetLocalPrice(shopItemDef.ID);            
            // A price text containing a dash is treated as not yet available, so the label is
            // hidden and the loading indicator shown instead.
            if(priceLabel.text.Contains("-"))
            {
                priceLabel.gameObject.SetActive(false);
                priceIcon.gameObject.SetActive(false);
                if(m_loadingPrice != null)
                {
                    m_loadingPrice?.SetActive(true);
                }
            }
        }
        else if(price.currency == "video_gems" || price.currency == "video_coins")
        {
            currencyType = CurrencyType.VIDEO;            
            priceIcon.gameObject.SetActive(false);
            priceLabel.text = LocalizationManager.GetTranslation("FREE");

            currencyCount.gameObject.SetActive(true);
            BackendBalance balanceDef = User.Me.GetBalanceDef(price.currency);

            currencyCount.text = balanceDef.Amount + "/" + balanceDef.MaxAmount;

            // With no video views left (Amount at or below zero) the background and key art switch
            // to lockMaterial.
            if(balanceDef.Amount <= 0)
            {
                bg.material = lockMaterial;
                keyArt.material = lockMaterial;
            }
        }
        else
        {
            currencyType = CurrencyType.OTHER;
            priceLabel.text = price.amount.ToString();
        }

        // Listeners are added, not replaced: every SetData call with purchases enabled adds one
        // more BuyItem listener.
        if(!disablePurchase)
        {
            GetComponent<AnimatedButton>().onClick.AddListener(BuyItem);
        }

        if (shopItemDef.isOffer)
        {
            SetupOffer(productID);
        }

        bg.sprite = shopItemDef.bg;
    }

    private void SetupOffer(string id)
    {
        // Searches every offer rotation for an offer whose PurchasableItem equals id; break leaves
        // only the inner loop, so later rotations are still searched.
        List<SharedShopOfferRotation> pages = MonoSingleton<Shared>.Instance.sharedData.ShopDef.OfferRotations;

        for (int i = 0; i < pages.Count; ++i)
        {
            List<SharedShopOffer> offers = pages[i].Offers;

            for (int j = 0; j < offers.Count; ++j)
            {
                if (offers[j].PurchasableItem == id)
                {
                    valueLabel.text = offers[j].Value;

                    if (originalPrice != null)
                    {
                        decimal currentPrice = MonoSingleton<Purchaser>.Instance.GetPrice(id);
                        decimal originalValue = MonoSingleton<Purchaser>.Instance.GetPrice(offers[j].Reference);

                        originalPrice.text = MonoSingleton<Purchaser>.Instance.GetLocalPrice(offers[j].Reference);

                        // A zero reference price skips the discount, since decimal division by
                        // zero throws; discountLabel then keeps its previous text.
                        if (originalValue > 0)
                        {
                            Debug.Log("priceA:" + currentPrice);

                            // The discount is truncated, e.g. 4.99 against 9.99 gives (int)49.95 =
                            // 49 and the label -51%.
                            int percentage = 100 - (int)((currentPrice / originalValue) * 100);
                            discountLabel.text = "-" + percentage + "%";
                        }
                    }

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Clearing the sprite drops the reference to the key art while the tile is hidden.
    /// </summary>
    private void OnDisable()
    {
        if (keyArt != null)
        {
            keyArt.sprite = null;
        }
    }

    public void BuyItem()
    {
        // A non-empty cached product ID means a transaction is already in progress, so the click
        // is ignored.
        if(ShopViewController.cachedIAPProductID != string.Empty)
        {
            return;
        }

        MonoSingleton<AnalyticsManager>.Instance.Event("SHOP_ITEM_CLICK", "PRODUCT", productID);
        
        if(NORDERIO.SteamHandler.Instance.Initialized)
        {
            MonoSingleton<PopupManager>.Instance.OpenPopup("WaitPopup").SetHeaderAndContent(LocalizationManager.GetTranslation("WAIT"), "");
            // The ID stays cached after a successful request; only the failure paths below clear
            // it.
            ShopViewController.cachedIAPProductID = productID;

            // LIVE servers use InitSteamTxnV2; other server types call InitSteamTxnV3, which also
            // sends a language converted from StumbleLanguageCode.
            if (MonoSingleton<Backend>.Instance.ServerType == ServerType.LIVE)
            {
                MonoSingleton<Backend>.Instance.InitSteamTxnV2(productID,
                    delegate (HttpRequest request)
                    {
                        // Both callbacks close the wait popup and refresh the menu whether or not
                        // the request succeeded.
                        MonoSingleton<PopupManager>.Instance.ClosePopup("WaitPopup");
                        MonoSingleton<MenuStateController>.Instance.Refresh();

                        if (!request.IsSuccess)
                        {
                            ShopViewController.cachedIAPProductID = string.Empty;
                            MonoSingleton<PopupManager>.Instance.OpenPopup("InfoPopup").SetHeaderAndContent(
                                LocalizationManager.GetTranslation("SHOP_ERROR_HEADER"),
                                LocalizationManager.GetTranslation("SHOP_ERROR_DESCRIPTION"));
                        }
                    });
            }
            else
            {
                MonoSingleton<Backend>.Instance.InitSteamTxnV3(productID, NORDERIO.SteamHandler.Instance.ConvertCodeToLanguage(NORDERIO.SteamHandler.Instance.StumbleLanguageCode),
                    delegate (HttpRequest request)
                    {
                        MonoSingleton<PopupManager>.Instance.ClosePopup("WaitPopup");
                        MonoSingleton<MenuStateController>.Instance.Refresh();

                        if (!request.IsSuccess)
                        {
                            ShopViewController.cachedIAPProductID = string.Empty;
                            MonoSingleton<PopupManager>.Instance.OpenPopup("InfoPopup").SetHeaderAndContent(
                                LocalizationManager.GetTranslation("SHOP_ERROR_HEADER"),
                                LocalizationManager.GetTranslation("SHOP_ERROR_DESCRIPTION"));
                        }
                    });
            }
        }
        else
        {
            Debug.LogError("Steam is disabled, no purchases for you.");
        }
    }
}
