using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EconomyTests
{
    internal static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            PlayerLoop.Step();
    }

    static T Find<T>(Func<T, bool> match = null) where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectsOfType<T>().First(c => match == null || match(c));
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

    // Changes the user on the server and brings the client's copy up to date.
    internal static void ChangeServerUser(Action<JObject> change)
    {
        JObject user = ServerUser();
        lock (user)
            change(user);
        Send(done => Backend.Instance.RefreshEconomy(done));
    }

    static HttpRequest Send(Action<Action<HttpRequest>> request)
    {
        HttpRequest reply = null;
        request(r => reply = r);
        TestWorld.RunUntil(() => reply != null);
        return reply;
    }

    static void SetServerBalance(string name, int amount)
    {
        ChangeServerUser(user => user["Balances"].First(b => (string)b["Name"] == name)["Amount"] = amount);
    }

    static void OpenShop()
    {
        Click("ShopButton");
        TestWorld.WaitState("SHOP_VIEW_NEW");
        Frames(2);
    }

    static string Label(Component tile, string field)
    {
        return ((TextMeshProUGUI)tile.GetType().GetField(field).GetValue(tile)).text;
    }

    [Fact]
    public void ShopListsCategoriesPricesAndOfferOpensAtItsPageAndTabsScroll()
    {
        TestWorld.BeginOnPlay();
        OpenShop();

        var shop = Find<ShopViewController>();
        Assert.Equal(0.5f, shop.scrollRect.horizontalNormalizedPosition);
        Assert.Equal(3, shop.categoryRoot.childCount);
        var drops = UnityEngine.Object.FindObjectsOfType<SkinPurchaseHelper>().OrderBy(d => d.tier).ToList();
        Assert.Equal(new[] { "COMMON", "RARE", "EPIC" }, drops.Select(d => d.purchaseID));
        Assert.Equal(new[] { "50", "150", "300" }, drops.Select(d => d.priceLabel.text));
        Assert.Single(UnityEngine.Object.FindObjectsOfType<FreeRewardsHelper>(), f => f.spinID == "FREE_SPIN");
        var tiles = UnityEngine.Object.FindObjectsOfType<ShopItemHelper>();
        Assert.Equal(7, tiles.Length);
        Assert.Contains(tiles, t => Label(t, "header") == "DUST_PACK1" && Label(t, "priceLabel") == "€6.00");
        Assert.Contains(tiles, t => Label(t, "header") == "SPECIAL_OFFER1" && Label(t, "priceLabel") == "€4.00");
        Assert.Equal("special_offer1", ShopViewController.GetOffer().offerID);
        Assert.StartsWith("ENDS_IN 23h 59m", Find<ShopTimerHelper>().timerLabel.text);

        Find<ShopTabController>().OnButtonClick(2);
        TestWorld.RunUntil(() => ShopViewController.setScrollPos == 0);
        Assert.True(shop.scrollRect.horizontalNormalizedPosition > 0.99f);
    }

    [Fact]
    public void SkinDropsBoughtWithGemsOpenTheWheelAndTooFewGemsOpenTheShopPopup()
    {
        TestWorld.BeginOnPlay();
        OpenShop();
        var popups = PopupManager.Instance;
        // Priced by the drop settings even when the skin-drop list leaves it out.
        Shared.Instance.sharedData.GeneralSettings.SkinDrops_v2.Purchases.RemoveAll(p => p.ID == "EPIC");
        Find<SkinPurchaseHelper>(d => d.purchaseID == "EPIC").GetComponent<Button>().onClick.Invoke();
        Assert.True(popups.IsPopupOpen("SkinBuyPopup"));
        var buy = Find<SkinPopupHelper>();
        buy.amountSlider.value = 2;
        Assert.Equal("600", buy.priceLabel.text);
        buy.amountSlider.value = 1;
        buy.transform.Find("BuyButton").GetComponent<Button>().onClick.Invoke();
        TestWorld.RunUntil(() => popups.IsPopupOpen("ShopPopup"));
        Assert.Equal(100, User.Me.GetBalance("gems"));
        popups.ClosePopup("ShopPopup");

        Find<SkinPurchaseHelper>(d => d.purchaseID == "COMMON").GetComponent<Button>().onClick.Invoke();
        buy.amountSlider.value = 2;
        Assert.Equal("100", buy.priceLabel.text);
        buy.transform.Find("BuyButton").GetComponent<Button>().onClick.Invoke();
        TestWorld.WaitState("SPIN_VIEW");
        Assert.Equal(0, User.Me.GetBalance("gems"));
        Assert.Equal(0, (int)ServerUser()["Balances"].First(b => (string)b["Name"] == "gems")["Amount"]);
        // Two drops, each maybe followed by its duplicate refund.
        Assert.InRange(User.Me.Rewards.Count, 2, 4);
    }

    static Texture ShownTexture(SkinHelper helper, string skin)
    {
        return helper.skins.First(s => s.skinID == skin).charRoot.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture;
    }

    [Fact]
    public void WheelLandsOnTheRewardShowsDuplicateRefundEquipsItAndClaimDisplayShowsIt()
    {
        TestWorld.BeginOnPlay();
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
        Assert.Equal(new[] { "SKIN2" }, TestWorld.ShownSkins(spin.skinHelper));
        Assert.Same(SkinManager.Instance.GetTexture("skin2_texture"), ShownTexture(spin.skinHelper, "SKIN2"));

        MenuStateController.Instance.OpenState("PURCHASE_VIEW", true);
        TestWorld.WaitState("PURCHASE_VIEW");
        Assert.Same(SkinManager.Instance.GetTexture("skin2_texture"), ShownTexture(Find<SkinClaimDisplayViewController>().skinHelper, "SKIN2"));
        Assert.NotNull(SkinManager.Instance.GetTexture("skin2_texture"));

        // A single spin with no reward leaves the screen once it may, as an empty multi-spin does.
        User.Me.Rewards = new List<BackendReward>();
        SpinViewController.Setup("COMMON", 1);
        TestWorld.OpenState("SPIN_VIEW");
        MenuStateController.Instance.Refresh();
        Assert.NotEqual("SPIN_VIEW", MenuStateController.Instance.GetCurrentState());
    }

    [Fact]
    public void FreePrizeSpinRefreshesOnceWhenOverdueFreeSkinChargeOpensClaimAndDailyOfferBuysItsSkin()
    {
        TestWorld.BeginOnPlay();
        Click("FreePrizeButton");
        TestWorld.WaitState("SHOP_VIEW_NEW");
        Frames(2);
        Assert.Equal(0.5f, Find<ShopViewController>().scrollRect.horizontalNormalizedPosition);
        var video = Find<VideoPopupController>();
        Assert.Equal("1/1", video.freeCount.text);
        video.transform.Find("SpinButton").GetComponent<Button>().onClick.Invoke();
        TestWorld.WaitState("SPIN_VIEW");
        Assert.Equal(2, User.Me.GetBalance("video"));

        int refreshes = 0;
        Action<HttpRequest> counted = r => { if (r.Path == "/user/refresheconomy") refreshes++; };
        Backend.OnResponse += counted;
        try
        {
            // Overdue twice: each time one refresh.
            for (int overdue = 1; overdue <= 2; overdue++)
            {
                JObject user = ServerUser();
                lock (user)
                    user["Balances"].First(b => (string)b["Name"] == "video")["Charged"] = DateTime.UtcNow.AddSeconds(-86410);
                int index = User.Me.Balances.FindIndex(b => b.Name == "video");
                User.Me.Balances[index] = new BackendBalance { Name = "video", Amount = 2, MaxAmount = 3, SecondsPerUnit = 86400, SecondsSince = 86410 };
                TestWorld.RunUntil(() => User.Me.GetBalance("video") == 3);
                Frames(300);
                Assert.Equal(overdue, refreshes);
            }
        }
        finally
        {
            Backend.OnResponse -= counted;
        }
        Assert.Equal("1/1", video.freeCount.text);
        PopupManager.Instance.ClosePopup("VideoPopup");

        SetServerBalance("skin_charge", 3);
        MenuStateController.Instance.OpenState("PLAY_VIEW");
        TestWorld.WaitState("PLAY_VIEW");
        int gems = User.Me.GetBalance("gems");
        Click("FreeSkinButton");
        TestWorld.WaitState("PURCHASE_VIEW");
        Assert.Equal(0, User.Me.GetBalance("skin_charge"));
        Assert.Equal(gems, User.Me.GetBalance("gems"));
        Assert.Contains("SKIN2", User.Me.Skins);

        SetServerBalance("dust", 200);
        MenuStateController.Instance.OpenState("SHOP_VIEW_NEW");
        TestWorld.WaitState("SHOP_VIEW_NEW");
        var offer = Find<SpecialSkinOfferHelper>();
        offer.SetData("SKIN3", 200);
        Assert.False(offer.ownRoot.activeSelf);
        Click("SkinOffer");
        Assert.True(PopupManager.Instance.IsPopupOpen("SkinOfferPopup"));
        Send(done => Backend.Instance.PurchaseOfferSkin("SKIN3", done));
        Assert.Equal(0, User.Me.GetBalance("dust"));
        offer.SetData("SKIN3", 200);
        Assert.True(offer.ownRoot.activeSelf);
    }

    static void ClickItem(Transform list, int index)
    {
        list.GetChild(index).GetComponent<Button>().onClick.Invoke();
    }

    static void OpenTab(CustomizeViewController customize, string tab)
    {
        Click("Tabs/" + tab);
        Frames(1);
        Assert.Equal(tab, customize.currentState);
    }

    [Fact]
    public void CustomizeBrowsesByRarityEquipsOwnedCosmeticsAndSetsAnEmoteSlot()
    {
        TestWorld.BeginOnPlay();
        ChangeServerUser(user =>
        {
            ((JArray)user["Skins"]).Add("SKIN3");
            ((JArray)user["Animations"]).Add("animation2");
            ((JArray)user["Footsteps"]).Add("footsteps_fire");
            ((JArray)user["Emotes"]).Add("emote_dance");
        });
        MenuStateController.Instance.OpenState("CUSTOMIZE_VIEW");
        TestWorld.WaitState("CUSTOMIZE_VIEW");
        var customize = Find<CustomizeViewController>();
        Assert.Equal("SKINS", customize.currentState);
        Assert.Equal(2, customize.commonRoot.childCount);
        Assert.Equal(3, customize.notOwnedRoot.childCount);
        customize.OnFilterButton(3);
        Frames(1);
        Assert.Equal(0, customize.commonRoot.childCount);
        Assert.Equal(1, customize.notOwnedRoot.childCount);
        customize.OnFilterButton(-1);
        Frames(1);

        var skinUse = customize.skinSelectionItem.GetComponent<SkinButtonHelper>().useRoot;
        ClickItem(customize.notOwnedRoot, 0);
        Assert.False(skinUse.activeSelf);
        ClickItem(customize.commonRoot, 1);
        Assert.True(skinUse.activeSelf);
        Click("Selection/Skin/Use");
        Assert.Equal("SKIN3", PlayerPrefs.GetString("USER_SKIN"));

        var tabs = new[] {
            ("COLORS", customize.colorRoot, "Color", "USER_COLOR", "COLOR2"),
            ("ANIMATIONS", customize.animationRoot, "Animation", "USER_ANIMATION", "animation2"),
            ("FOOTSTEPS", customize.footstepRoot, "Footstep", "USER_FOOTSTEPS", "footsteps_fire") };
        foreach (var (tab, list, selection, key, owned) in tabs)
        {
            OpenTab(customize, tab);
            ClickItem(list, 1);
            Click("Selection/" + selection + "/Use");
            Assert.Equal(owned, PlayerPrefs.GetString(key));
        }

        OpenTab(customize, "EMOTES");
        Assert.Equal(6, customize.emoteRoot.childCount);
        ClickItem(customize.emoteRoot, 5);
        Click("Selection/Emote/Use");
        var emotes = Find<EmotePopupHelper>();
        emotes.transform.Find("Slot2").GetComponent<Button>().onClick.Invoke();
        Assert.Equal("emote_dance", PlayerPrefs.GetString("USER_EMOTE2"));
        TestWorld.RunUntil(() => !PopupManager.Instance.IsPopupOpen("EmotePopup"));

        // The saved footsteps went out of production: they have no button, and another is chosen.
        SkinManager.Instance.GetFootsteps("footsteps_fire").useInProduction = false;
        OpenTab(customize, "FOOTSTEPS");
        ClickItem(customize.footstepRoot, 0);
        Click("Selection/Footstep/Use");
        Assert.Equal("footsteps_smoke", PlayerPrefs.GetString("USER_FOOTSTEPS"));
    }

    [Fact]
    public void BattlePassShowsReachedTierClaimsFreeAndAfterBuyingPremiumAndBuysATier()
    {
        TestWorld.BeginOnPlay();
        ChangeServerUser(user => user["BattlePass"]["PassTokens"] = 150);
        MenuStateController.Instance.OpenState("BATTLEPASS_VIEW");
        TestWorld.WaitState("BATTLEPASS_VIEW");
        var pass = Find<BattlePassViewController>();
        Assert.Equal(4, pass.TierItems.Count);
        Assert.Equal("3", pass.TierItems[2].tierLabel.text);
        Assert.Equal("20", pass.TierItems[1].freeItem.amountLabel.text);
        Assert.Equal(140 + 3 * 240, pass.progressBar.sizeDelta.x);
        Assert.True(pass.passButton.activeSelf);

        pass.TierItems[1].freeItem.button.onClick.Invoke();
        TestWorld.RunUntil(() => User.Me.GetBalance("dust") == 20);
        Assert.True(pass.TierItems[1].freeItem.claimedRoot.activeSelf);
        Assert.Equal(new[] { 1 }, User.Me.BattlePass.FreePassRewards);
        pass.TierItems[2].premiumItem.button.onClick.Invoke();
        var notice = NotificationManager.Instance.notification;
        Assert.Equal("PASS_CLAIM_NOTIFICATION", notice.GetComponentInChildren<TextMeshProUGUI>().text);

        // 100 gems are short of the pass: the shop opens instead.
        Click("PassButton");
        AccountTests.Click(Find<BattlePassPopupHelper>(), "BuyButton");
        Assert.True(PopupManager.Instance.IsPopupOpen("ShopPopup"));
        Assert.False(User.Me.BattlePass.HasPurchased);
        PopupManager.Instance.ClosePopup("ShopPopup");
        SetServerBalance("gems", 1000);
        AccountTests.Click(Find<BattlePassPopupHelper>(), "BuyButton");
        TestWorld.RunUntil(() => User.Me.BattlePass.HasPurchased);
        Frames(1);
        Assert.Equal(500, User.Me.GetBalance("gems"));
        Assert.False(pass.passButton.activeSelf);
        pass.TierItems[2].premiumItem.button.onClick.Invoke();
        TestWorld.WaitState("SPIN_VIEW");
        Assert.Equal(RewardType.SKIN, User.Me.Rewards[0].Type);
        Assert.Contains(User.Me.Rewards[0].TypeInfo, new[] { "SKIN3", "SKIN4", "SKIN5" });
        Assert.Contains(User.Me.Rewards[0].TypeInfo, User.Me.Skins);

        MenuStateController.Instance.OpenState("BATTLEPASS_VIEW", true);
        TestWorld.WaitState("BATTLEPASS_VIEW");
        Click("PurchaseTierButton");
        AccountTests.Click(Find<TierPopupHelper>(), "BuyButton");
        TestWorld.RunUntil(() => User.Me.BattlePass.PassTokens == 300);
        Assert.Equal(400, User.Me.GetBalance("gems"));
        Assert.True(BattlePassManager.Instance.CanClaimTier(3));
        Shared.Instance.sharedData.BattlePass.Tiers[3].FreeReward = null;
        Assert.Null(BattlePassManager.Instance.GetRarity(3, false));
    }

    [Fact]
    public void RoundRewardsReportWonRoundsShowSharedRewardsLevelUpAndBalancesRoll()
    {
        TestWorld.BeginOnPlay();
        typeof(MultiplayerRoomManager).GetField("wonRounds", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(MultiplayerRoomManager.Instance, 3);
        MenuStateController.Instance.OpenState("REWARDS_VIEW");
        var rewards = Find<RewardsViewController>();
        Assert.Equal("VICTORY", rewards.roundDescription.text);
        TestWorld.RunUntil(() => rewards.rewardRoot.activeSelf);
        Assert.Equal(new[] { "+40", "+150", "+20" }, new[] { rewards.starCount.text, rewards.xpCount.text, rewards.trophyCount.text });
        Assert.Equal(150, User.Me.Experience);
        Assert.Equal(20, User.Me.SkillRating);
        Assert.Equal(40, User.Me.BattlePass.PassTokens);
        Assert.Equal(1, User.Me.Crowns);
        Assert.Equal(2, ExperienceManager.Instance.GetLevel(User.Me.Experience));
        int current, required;
        ExperienceManager.Instance.GetCurrentExperience(User.Me.Experience, out current, out required);
        Assert.Equal(new[] { 50, 150 }, new[] { current, required });

        var gems = Find<CurrencyHelper>(c => c.currency.currencyID == "gems");
        Assert.Equal("100", gems.currencyLabel.text);
        SetServerBalance("gems", 1000);
        var shown = new List<int>();
        TestWorld.RunUntil(() => { shown.Add(int.Parse(gems.currencyLabel.text)); return shown.Last() == 1000; });
        Assert.Equal(100, shown[0]);
        Assert.Contains(shown, v => v > 100 && v < 1000);

        Click("ClaimButton");
        TestWorld.WaitState("PLAY_VIEW");
    }
}
