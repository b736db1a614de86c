using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Firebase.Analytics;
using GameAnalyticsSDK;
using Newtonsoft.Json.Linq;
using NORDERIO;
using NORDERIO.Utility;
using Quantum;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Input = UnityEngine.Input;

public class StoreTests
{
    // Steam as Init leaves it: the licence check always asks for a relaunch, so the test takes up after
    // it, with a Steam user signed in on the stand-in. Shutdown (on the next Reset) signs the user out.
    static SteamHandler SteamUp(ulong steamId, string persona)
    {
        SteamAPI.SignInForTest(steamId, persona);
        Assert.True(SteamAPI.Init());
        var steam = SteamHandler.Instance;
        typeof(SteamHandler).GetProperty("Initialized").SetValue(steam, true);
        var overlay = typeof(SteamHandler).GetMethod("onMicrotransactionResponse", BindingFlags.NonPublic | BindingFlags.Instance);
        Callback<MicroTxnAuthorizationResponse_t>.Create((Callback<MicroTxnAuthorizationResponse_t>.DispatchDelegate)
            Delegate.CreateDelegate(typeof(Callback<MicroTxnAuthorizationResponse_t>.DispatchDelegate), steam, overlay));
        return steam;
    }

    // A screen's controller whose buttons a test presses without opening the screen.
    static T Unopened<T>() where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    static void Press(string popup, string button)
    {
        TestWorld.Popup(popup).transform.Find(button).GetComponent<Button>().onClick.Invoke();
    }

    [Fact]
    public void SteamUserLogsInUnderSteamIdAndShopSendsSteamLanguageName()
    {
        HttpRequest init = null;
        Action<HttpRequest> seen = r => { if (r.Path.StartsWith("/economy/steam/inittxnv3")) init = r; };
        Backend.OnResponse += seen;
        try
        {
            TestWorld.Begin();
            var steam = SteamUp(76561198000000042, "Tester");
            TestWorld.RunUntil(TestWorld.LoggedIn);
            Assert.Equal("steam_76561198000000042", User.Me.DeviceId);
            Assert.Equal("Tester", steam.UserNickname);

            I2.Loc.LocalizationManager.CurrentLanguageCode = "de";
            OpenShopAt("gem_pack1").BuyItem();
            TestWorld.RunUntil(() => init != null);
            var body = JObject.Parse(Encoding.UTF8.GetString(init.RequestBody));
            Assert.Equal("gem_pack1", (string)body["IapName"]);
            Assert.Equal("german", (string)body["LanguageCode"]);
            Assert.Equal("de", steam.ConvertToLanguageCode((string)body["LanguageCode"]));
        }
        finally
        {
            Backend.OnResponse -= seen;
            I2.Loc.LocalizationManager.CurrentLanguageCode = "en";
            ShopViewController.cachedIAPProductID = string.Empty;
        }
    }

    static ShopItemHelper OpenShopAt(string productId)
    {
        MenuStateController.Instance.OpenState("SHOP_VIEW_NEW");
        TestWorld.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ShopItemHelper>().Any(t => ProductOf(t) == productId));
        return UnityEngine.Object.FindObjectsOfType<ShopItemHelper>().First(t => ProductOf(t) == productId);
    }

    // The product a shop tile sells, which the shop sets from its item def.
    static readonly FieldInfo productID = typeof(ShopItemHelper).GetField("productID", BindingFlags.NonPublic | BindingFlags.Instance);

    static string ProductOf(ShopItemHelper tile)
    {
        return (string)productID.GetValue(tile);
    }

    [Fact]
    public void ShopShowsTheFixedPricesAndSellsNothingWithoutSteamAndTheBackendsPricesWithSteam()
    {
        TestWorld.Begin();
        TestWorld.RunUntil(TestWorld.LoggedIn);
        var tile = OpenShopAt("gem_pack1");
        Assert.Equal("€2.00", tile.priceLabel.text);
        // Without Steam nothing can be bought for money.
        tile.BuyItem();
        Assert.Equal(string.Empty, ShopViewController.cachedIAPProductID);
        Assert.False(PopupManager.Instance.IsPopupOpen("WaitPopup"));

        TestWorld.Begin();
        SteamUp(76561198000000043, "Tester");
        TestWorld.RunUntil(() => Purchaser.Instance.HasSteamPrice("gem_pack1"));
        Assert.Equal("€1.99", OpenShopAt("gem_pack1").priceLabel.text);
    }

    [Fact]
    public void SteamOrderRefusedOrDeclinedFreesTheShopAndAnApprovedOneGivesItsRewards()
    {
        var orders = new List<string>();
        Action<HttpRequest> seen = r => { if (r.Path.StartsWith("/economy/steam/inittxn") && r.IsSuccess) orders.Add(r.Response); };
        Backend.OnResponse += seen;
        try
        {
            TestWorld.Begin();
            SteamUp(76561198000000044, "Tester");
            TestWorld.RunUntil(TestWorld.LoggedIn);
            var tile = OpenShopAt("dust_pack1");
            int dust = User.Me.GetBalance("dust");

            productID.SetValue(tile, "no_such_pack");
            tile.BuyItem();
            TestWorld.RunUntil(() => PopupManager.Instance.IsPopupOpen("InfoPopup"));
            Assert.Equal(string.Empty, ShopViewController.cachedIAPProductID);
            PopupManager.Instance.ClosePopup("InfoPopup");

            tile = OpenShopAt("dust_pack1");
            tile.BuyItem();
            TestWorld.RunUntil(() => orders.Count == 1);
            Assert.Equal("dust_pack1", ShopViewController.cachedIAPProductID);
            SteamAPI.PostCallbackForTest(new MicroTxnAuthorizationResponse_t { m_ulOrderID = ulong.Parse(orders[0]), m_bAuthorized = 0 });
            TestWorld.RunUntil(() => ShopViewController.cachedIAPProductID == string.Empty);

            tile.BuyItem();
            TestWorld.RunUntil(() => orders.Count == 2);
            TestWorld.Server.ApproveSteamOrder(orders[1]);
            SteamAPI.PostCallbackForTest(new MicroTxnAuthorizationResponse_t { m_ulOrderID = ulong.Parse(orders[1]), m_bAuthorized = 1 });
            TestWorld.RunUntil(() => PopupManager.Instance.IsPopupOpen("PurchaseCompletePopup"));
            Assert.Equal(dust + 100, User.Me.GetBalance("dust"));
            Assert.Equal("dust", User.Me.Rewards[0].TypeInfo);
            Assert.Equal(string.Empty, ShopViewController.cachedIAPProductID);

        }
        finally
        {
            Backend.OnResponse -= seen;
            ShopViewController.cachedIAPProductID = string.Empty;
        }
    }

    [Fact]
    public void AnalyticsReachBothServicesAndUploadInHashedBatchesOfTwentyOnceTheServerAnswers()
    {
        _ = TestWorld.Server;
        GameAnalytics.Events.Clear();
        FirebaseAnalytics.Events.Clear();
        Environment.SetEnvironmentVariable("ANALYTICS_PORT", TestWorld.FreePort().ToString());
        try
        {
            TestWorld.Begin();
            Shared.Instance.sharedData.UseFirebase = true;
            TestWorld.RunUntil(() => TestWorld.LoggedIn() && FirebaseAnalytics.Events.Contains("app_open"));
            Assert.Contains(GameAnalytics.Events, e => e.StartsWith("Design BACKEND:SUCCESS:USER_LOGIN "));
            Backend.Instance.Request("/tests/missing", null);
            TestWorld.RunUntil(() => GameAnalytics.Events.Any(e => e.StartsWith("Design BACKEND:FAILED:TESTS_MISSING ")));

            var analytics = AnalyticsManager.Instance;
            analytics.EarnCurrencyEvent("gems", "free_claim", 5, "reward");
            analytics.SpendCurrencyEvent("gems", "name_change", 100, "purchase");
            var runner = QuantumRunner.StartGame("analytics", new QuantumRunner.StartParameters { PlayerCount = 2 });
            runner.Game.RaiseEvent(new EventGameStart { RoundNumber = 3 });
            runner.Game.RaiseEvent(new EventPlayerEliminated { Player = 1, RoundNumber = 3 });
            runner.Game.RaiseEvent(new EventPlayerFinished { Player = 0, RoundNumber = 3 });
            runner.Game.RaiseEvent(new EventGameEnd { RoundNumber = 3 });
            runner.Game.RaiseEvent(new EventPlayerEliminated { Player = 0, RoundNumber = 4 });
            TestWorld.RunUntil(() => FirebaseAnalytics.Events.Contains("ROUND_END ROUND_NUMBER=3"));
            Assert.Contains("PLAYER_ELIMINATED ROUND_NUMBER=4", FirebaseAnalytics.Events);
            Assert.Contains("earn_virtual_currency virtual_currency_name=gems value=5 SOURCE_ID=free_claim SOURCE_TYPE=reward", FirebaseAnalytics.Events);
            Assert.Contains("spend_virtual_currency item_name=name_change virtual_currency_name=gems value=100 TYPE=purchase", FirebaseAnalytics.Events);
            Assert.Contains("PLAYER_QUALIFIED ROUND_NUMBER=3", FirebaseAnalytics.Events);
            Assert.Contains("PLAYER_WON", FirebaseAnalytics.Events);
            Assert.DoesNotContain("PLAYER_ELIMINATED ROUND_NUMBER=3", FirebaseAnalytics.Events);

            var collector = (AnalyticsCollector)AnalyticsCollector.Instance;
            string folder = Path.Combine(Application.persistentDataPath, "analytics", collector.Database, collector.Collection);
            for (int i = 0; i < 20; i++)
                analytics.Event("TEST_EVENT");
            TestWorld.RunUntil(() => Directory.Exists(folder) && Directory.GetFiles(folder).Length > 0);
            var failed = collector.Upload();
            TestWorld.RunUntil(() => failed.IsCompleted);
            Assert.NotEmpty(Directory.GetFiles(folder));

            int taken = TestWorld.Server.RawEvents.Count;
            Environment.SetEnvironmentVariable("ANALYTICS_PORT", null);
            TestWorld.RunUntil(() => Directory.GetFiles(folder).Length == 0);
            var packets = TestWorld.Server.RawEvents.Skip(taken).Select(p => p.ToObject<AnalyticsPacket>()).ToList();
            Assert.All(packets, p => Assert.Equal(20, p.Events.Count));
            Assert.All(packets, p => Assert.True(p.CheckHash()));
            var sent = packets.SelectMany(p => p.Events).Select(e => e.EventData).ToList();
            Assert.Contains("EARN_CURRENCY", sent);
            Assert.Contains("ROUND_START", sent);
            Assert.Contains("backend_response", sent);

            // Saves within one millisecond keep a file each.
            for (int i = 0; i < 5; i++)
            {
                analytics.Event("SAVE_" + i);
                collector.SaveFile();
            }
            TestWorld.RunUntil(() => TestWorld.Server.RawEvents.Count == taken + packets.Count + 5);
        }
        finally
        {
            Environment.SetEnvironmentVariable("ANALYTICS_PORT", null);
            QuantumRunner.ShutdownAll(true);
        }
    }

    [Fact]
    public void PrivacyPopupOpensPolicyAndConsentFormAndShowsErrorsWhereNoServiceAnswers()
    {
        TestWorld.Begin();
        TestWorld.RunUntil(TestWorld.LoggedIn);
        var settings = Unopened<SettingsViewController>();
        settings.OnPrivacyButton();
        Assert.True(PopupManager.Instance.IsPopupOpen("PrivacySteamPopup"));
        Press("PrivacySteamPopup", "PrivacyPolicyButton");
        Assert.Equal("http://www.gamestudio.example/privacy-policy/", Application.LastOpenedURL);

        Press("PrivacySteamPopup", "DataPrivacyButton");
        TestWorld.RunUntil(() => PopupManager.Instance.IsPopupOpen("UnityLinkErrorPopup") && !PopupManager.Instance.IsPopupOpen("PrivacySteamPopup"));
        Assert.Equal("UNITY_PRIVACY_FAIL_CONTENT\nAnalytics service is not available", TestWorld.Popup("UnityLinkErrorPopup").content.text);

        settings.OnPrivacyButton();
        Press("PrivacySteamPopup", "ChangeConsentsButton");
        TestWorld.RunUntil(() => !PopupManager.Instance.IsPopupOpen("PrivacySteamPopup"));

        Unopened<FreeSkinButtonController>().OnVideo();
        Assert.True(PopupManager.Instance.IsPopupOpen("ConsentErrorPopup"));
    }

    [Fact]
    public void AppleSignInFailsOnThisMachineAndKeepsNoAppleId()
    {
        TestWorld.Begin();
        TestWorld.RunUntil(TestWorld.LoggedIn);
        var apple = AppleLoginManager.Instance;
        var results = new List<bool>();
        apple.AttemptQuickLogin(results.Add);
        apple.SignInWithApple(results.Add);
        TestWorld.RunUntil(() => results.Count == 2);
        Assert.Equal(new[] { false, false }, results);
        Assert.False(apple.IsLoggedIn());
        Assert.False(apple.HasKeyInPlayerPrefs());
    }

    static Image Glyph<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectOfType<T>().transform.Find("m_imageSymbol").GetComponent<Image>();
    }

    static void Press(KeyCode key, Func<bool> until)
    {
        Input.SetKey(key, true);
        TestWorld.RunUntil(until);
        Input.SetKey(key, false);
    }

    [Fact]
    public void LastInputPicksKeyboardOrGamepadAndItsGlyphsSensitivityCursorAndWheelFollow()
    {
        var padY = KeyCode.Joystick1Button0 + 3;
        try
        {
            TestWorld.BeginOnPlay();
            var input = InputHandler.Instance;
            var changes = new List<ControllerType>();
            input.OnControllerChanged += changes.Add;
            Assert.Equal("m_keyboardAndMouse", Glyph<UpdateSymbolByDevice>().sprite.name);
            Assert.False(Glyph<ShowInputSymbol>().gameObject.activeSelf);
            Press(KeyCode.W, () => input.GetMovementInput() == new Vector2(0, 1));
            Press(KeyCode.Alpha2, () => input.GetEmoteInput() == SelectedEmote.emote2);
            Press(KeyCode.Space, input.GetJumpInput);

            var settings = Unopened<SettingsViewController>();
            settings.gamepadSensitivitySlider = new GameObject("Slider").AddComponent<Slider>();
            settings.gamepadSensitivitySlider.maxValue = 4;
            settings.gamepadSensitivitySlider.value = 4;
            settings.OnControllerSensitivityChanged();

            Input.SetJoystickNames("Controller (Xbox One For Windows)");
            Press(padY, () => input.CurrentControllertype == ControllerType.XboxController);
            Assert.Equal(new[] { ControllerType.XboxController }, changes);
            Assert.Equal("XboxOne_A", Glyph<ShowInputSymbol>().sprite.name);
            Assert.True(Glyph<ShowInputSymbol>().gameObject.activeSelf);
            Assert.Equal("m_xboxController", Glyph<UpdateSymbolByDevice>().sprite.name);

            Input.SetAxis("Horizontal", 0.5f);
            Input.SetAxis("HorizontalLook", -2f);
            Input.SetAxis("XboxDpadVertical", 1f);
            TestWorld.RunUntil(() => input.GetDpadDirection() == DpadDirection.up);
            Assert.Equal(SelectedEmote.emote1, input.GetEmoteInput());
            Assert.Equal(new Vector2(0.5f, 0), input.GetMovementInput());
            Vector2 camera = Vector2.zero;
            float sensitivity = 0;
            input.GetCameraInput(ref camera, ref sensitivity);
            Assert.Equal(new Vector2(-1, 0), camera);
            Assert.Equal(1.5f, sensitivity);
            Input.SetKey(KeyCode.Joystick1Button0, true);
            Assert.True(input.GetOkButtonInput() && input.GetJumpInput() && !input.GetCancelButtonInput() && !input.GetStartButtonInput());

            input.SetActiveGameplayState(true);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.False(Cursor.visible);
            input.SetActiveGameplayState(false);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);

            Press(KeyCode.A, () => input.CurrentControllertype == ControllerType.KeyboardAndMouse);
            Assert.Equal(new[] { ControllerType.XboxController, ControllerType.KeyboardAndMouse }, changes);
            Assert.Equal("m_keyboardAndMouse", Glyph<UpdateSymbolByDevice>().sprite.name);

            TestWorld.OpenState("SHOP_VIEW_NEW");
            var list = UnityEngine.Object.FindObjectOfType<ShopViewController>().scrollRect;
            Input.mouseScrollDelta = new Vector2(0, -1);
            PlayerLoop.Step();
            Input.mouseScrollDelta = Vector2.zero;
            Assert.True(list.velocity.x > 0);
            TestWorld.RunUntil(() => list.velocity == Vector2.zero && list.decelerationRate == 0.135f);
        }
        finally
        {
            Input.SetJoystickNames();
            Input.SetKey(KeyCode.Joystick1Button0, false);
            Input.SetAxis("Horizontal", 0);
            Input.SetAxis("HorizontalLook", 0);
            Input.SetAxis("XboxDpadVertical", 0);
            Input.mouseScrollDelta = Vector2.zero;
        }
    }
}
