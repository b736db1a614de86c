using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EconomyTests
{
    static void LogInToPlay()
    {
        TestWorld.Begin();
        TestWorld.RunUntil(TestWorld.LoggedIn);
        MenuStateController.Instance.OpenState("PLAY_VIEW");
        WaitForState("PLAY_VIEW");
    }

    static void WaitForState(string state)
    {
        TestWorld.RunUntil(() => MenuStateController.Instance.GetCurrentState() == state && !MenuStateController.Instance.IsOpeningState);
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            PlayerLoop.Step();
    }

    static T Find<T>(System.Func<T, bool> match = null) where T : Object
    {
        return Object.FindObjectsOfType<T>().First(c => match == null || match(c));
    }

    static void Click(string path)
    {
        var state = MenuStateController.Instance.menuStateRoot.GetComponentsInChildren<MenuState>()
            .First(s => s.state == MenuStateController.Instance.GetCurrentState());
        state.transform.Find(path).GetComponent<Button>().onClick.Invoke();
    }

    static JObject ServerUser()
    {
        var auth = new JObject { ["DeviceId"] = Backend.Instance.DeviceId, ["Token"] = User.Me.Token };
        return TestWorld.Server.FindUser(new BackendServer.Request { Authorization = auth });
    }

    static void OpenShop()
    {
        Click("ShopButton");
        WaitForState("SHOP_VIEW_NEW");
        Frames(2);
    }

    static string Label(Component tile, string field)
    {
        return ((TextMeshProUGUI)tile.GetType().GetField(field).GetValue(tile)).text;
    }

    [Fact]
    public void ShopListsCategoriesPricesAndOfferOpensAtItsPageAndTabsScroll()
    {
        LogInToPlay();
        OpenShop();

        var shop = Find<ShopViewController>();
        Assert.Equal(0.5f, shop.scrollRect.horizontalNormalizedPosition);
        Assert.Equal(3, shop.categoryRoot.childCount);
        var drops = Object.FindObjectsOfType<SkinPurchaseHelper>().OrderBy(d => d.tier).ToList();
        Assert.Equal(new[] { "COMMON", "RARE", "EPIC" }, drops.Select(d => d.purchaseID));
        Assert.Equal(new[] { "50", "150", "300" }, drops.Select(d => d.priceLabel.text));
        Assert.Single(Object.FindObjectsOfType<FreeRewardsHelper>(), f => f.spinID == "FREE_SPIN");
        var tiles = Object.FindObjectsOfType<ShopItemHelper>();
        Assert.Equal(7, tiles.Length);
        Assert.Contains(tiles, t => Label(t, "header") == "DUST_PACK1" && Label(t, "priceLabel") == "50");
        Assert.Contains(tiles, t => Label(t, "header") == "OFFER_PACK1");
        Assert.Equal("offer_pack1", ShopViewController.GetOffer().offerID);
        Assert.StartsWith("ENDS_IN 23h 59m", Find<ShopTimerHelper>().timerLabel.text);

        Find<ShopTabController>().OnButtonClick(2);
        TestWorld.RunUntil(() => ShopViewController.setScrollPos == 0);
        Assert.True(shop.scrollRect.horizontalNormalizedPosition > 0.99f);
    }

    [Fact]
    public void SkinDropsBoughtWithGemsOpenTheWheelAndTooFewGemsOpenTheShopPopup()
    {
        LogInToPlay();
        OpenShop();
        var popups = PopupManager.Instance;
        Find<SkinPurchaseHelper>(d => d.purchaseID == "EPIC").GetComponent<Button>().onClick.Invoke();
        Assert.True(popups.IsPopupOpen("SkinBuyPopup"));
        Find<SkinPopupHelper>().transform.Find("BuyButton").GetComponent<Button>().onClick.Invoke();
        TestWorld.RunUntil(() => popups.IsPopupOpen("ShopPopup"));
        Assert.Equal(100, User.Me.GetBalance("gems"));
        popups.ClosePopup("ShopPopup");

        Find<SkinPurchaseHelper>(d => d.purchaseID == "COMMON").GetComponent<Button>().onClick.Invoke();
        var buy = Find<SkinPopupHelper>();
        buy.amountSlider.value = 2;
        Assert.Equal("100", buy.priceLabel.text);
        buy.transform.Find("BuyButton").GetComponent<Button>().onClick.Invoke();
        WaitForState("SPIN_VIEW");
        Assert.Equal(0, User.Me.GetBalance("gems"));
        Assert.Equal(0, (int)ServerUser()["Balances"].First(b => (string)b["Name"] == "gems")["Amount"]);
        var rewards = User.Me.Rewards;
        Assert.Equal(2, rewards.Where((r, i) => !(r.TypeInfo == "dust" && i > 0 && rewards[i - 1].Type == RewardType.SKIN)).Count());
    }

    static Texture ShownTexture(SkinHelper helper)
    {
        return helper.skins[0].charRoot.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture;
    }

    [Fact]
    public void WheelLandsOnTheRewardShowsDuplicateRefundEquipsItAndClaimDisplayShowsIt()
    {
        LogInToPlay();
        User.Me.Rewards = new List<BackendReward> {
            new BackendReward { Type = RewardType.SKIN, TypeInfo = "SKIN2", Amount = 1 },
            new BackendReward { Type = RewardType.CURRENCY, TypeInfo = "dust", Amount = 20 } };
        SpinViewController.Setup("COMMON", 1);
        MenuStateController.Instance.OpenState("SPIN_VIEW");
        var spin = Find<SpinViewController>();
        Assert.Equal(32, spin.spinner.itemRoot.childCount);
        Assert.Equal("common", spin.spinner.itemRoot.GetChild(0).GetComponent<SpinItemHelper>().header.text);
        float started = Time.time;
        TestWorld.RunUntil(() => !spin.spinner.gameObject.activeSelf);
        Assert.True(Time.time - started >= 10f);
        Assert.Equal("DUPLICATE", spin.rarityHelper.upperText.text);
        Assert.Equal("20", spin.duplicateCount.text);
        Assert.True(spin.convertButton.activeSelf);
        Assert.False(spin.okButton.activeSelf);
        Click("Buttons/EquipButton");
        Assert.Equal("SKIN2", PlayerPrefs.GetString("USER_SKIN"));
        Assert.True(spin.equippedItem.activeSelf);
        Assert.Same(SkinManager.Instance.GetTexture("skin2_texture"), ShownTexture(spin.skinHelper));

        MenuStateController.Instance.OpenState("PURCHASE_VIEW", true);
        WaitForState("PURCHASE_VIEW");
        Assert.Same(SkinManager.Instance.GetTexture("skin2_texture"), ShownTexture(Find<SkinClaimDisplayViewController>().skinHelper));
        Assert.NotNull(SkinManager.Instance.GetTexture("skin2_texture"));
    }
}
