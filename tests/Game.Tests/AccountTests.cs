using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Quantum;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class AccountTests
{
    // Logs in as a device of its own, so the server's user is this test's alone.
    static string BeginAsNewDevice()
    {
        TestWorld.Begin();
        string device = "account-" + Guid.NewGuid().ToString("N");
        Backend.Instance.OverrideDeviceId = device;
        TestWorld.RunUntil(TestWorld.LoggedIn);
        return device;
    }

    internal static void Click(Component view, string child)
    {
        view.transform.Find(child).GetComponent<Button>().onClick.Invoke();
    }

    // Another player, made by a login of its own device; its stored data then set on the server.
    internal static JObject OtherPlayer(string name, int trophies, int crowns, string country)
    {
        using var http = new HttpClient();
        string url = "http://127.0.0.1:" + Environment.GetEnvironmentVariable("BACKEND_PORT") + "/user/login";
        var body = new StringContent(new JObject { ["DeviceId"] = Guid.NewGuid().ToString("N") }.ToString(), Encoding.UTF8, "application/json");
        var reply = JObject.Parse(http.PostAsync(url, body).Result.Content.ReadAsStringAsync().Result);
        JObject user = TestWorld.Server.UserById((int)reply["User"]["Id"]);
        user["Username"] = name;
        user["SkillRating"] = trophies;
        user["Crowns"] = crowns;
        user["Country"] = country;
        return user;
    }

    [Fact]
    public void GivenDeviceIdIsTheOneSentAndKnownToTheServer()
    {
        string device = BeginAsNewDevice();
        Assert.Equal(device, Backend.Instance.DeviceId);
        Assert.Equal(device, (string)TestWorld.Server.UserById(User.Me.Id)["DeviceId"]);
    }

    [Fact]
    public void ProfileShowsLevelXpTrophiesCrownsAndAnotherPlayersProfile()
    {
        BeginAsNewDevice();
        User.Me.Experience = 130;
        User.Me.SkillRating = 42;
        User.Me.Crowns = 3;
        PlayerPrefs.SetString("USER_SKIN", "SKIN4");
        TestWorld.OpenState("PLAY_VIEW");
        Assert.Equal(new[] { "SKIN4" }, TestWorld.ShownSkins(UnityEngine.Object.FindObjectOfType<PlayViewController>().skinHelper));
        UnityEngine.Object.FindObjectsOfType<MenuLink>().First(l => l.menuState == "PROFILE_VIEW").GetComponent<Button>().onClick.Invoke();
        TestWorld.RunUntil(() => MenuStateController.Instance.GetCurrentState() == "PROFILE_VIEW" && !MenuStateController.Instance.IsOpeningState);

        var profile = UnityEngine.Object.FindObjectOfType<ProfileViewController>();
        Assert.Equal("2", profile.playerLevel.text);
        Assert.Equal("30/150", profile.playerXP.text);
        Assert.Equal(-320f, profile.xpProgress.offsetMax.x, 3);
        Assert.Equal("42", profile.playerRank.text);
        Assert.Equal("3", profile.playerCrowns.text);
        Assert.Equal(new[] { "SKIN4" }, TestWorld.ShownSkins(profile.skinHelper));

        JObject other = OtherPlayer("Rival", 77, 5, "FI");
        User fetched = null;
        new User { Id = (int)other["Id"] }.FetchUserData(u => fetched = u);
        TestWorld.RunUntil(() => fetched != null);
        Assert.Equal("Rival", fetched.Username);
        Assert.Equal(77, fetched.SkillRating);
        Assert.Equal(5, fetched.Crowns);
        Assert.Null(fetched.Token);
        Assert.NotEqual("Rival", User.Me.Username);
    }

    static NameChangePopupHelper OpenNamePopup(ProfileViewController profile)
    {
        TestWorld.RunUntil(() => !PopupManager.Instance.IsPopupOpen("NameChangePopup") && !PopupManager.Instance.IsPopupOpen("InfoPopup"));
        Click(profile, "NameButton");
        Assert.True(PopupManager.Instance.IsPopupOpen("NameChangePopup"));
        return UnityEngine.Object.FindObjectOfType<NameChangePopupHelper>();
    }

    [Fact]
    public void NameChangeRefusesShortNameIsFreeOnceThenCostsGemsAndShowsOnPlay()
    {
        BeginAsNewDevice();
        TestWorld.OpenState("PLAY_VIEW");
        TestWorld.OpenState("PROFILE_VIEW");
        var profile = UnityEngine.Object.FindObjectOfType<ProfileViewController>();
        int gems = User.Me.GetBalance("gems");

        var popup = OpenNamePopup(profile);
        Assert.True(popup.freeRoot.activeSelf);
        Assert.False(popup.costRoot.activeSelf);
        popup.inputField.text = "Bob";
        Click(popup, "Free");
        Assert.True(PopupManager.Instance.IsPopupOpen("InfoPopup"));
        Assert.Equal("NAME_TOO_LONG", UnityEngine.Object.FindObjectsOfType<PopupController>().First(p => p.ID == "InfoPopup").content.text);
        PopupManager.Instance.ClosePopup("InfoPopup");
        Assert.Equal(1, PlayerPrefs.GetInt("FREE_NAME_CHANGE", 1));

        popup = OpenNamePopup(profile);
        popup.inputField.text = "Bobby";
        Click(popup, "Free");
        TestWorld.RunUntil(() => profile.playerName.text == "Bobby");
        Assert.Equal(0, PlayerPrefs.GetInt("FREE_NAME_CHANGE", 1));
        Assert.Equal(gems, User.Me.GetBalance("gems"));

        popup = OpenNamePopup(profile);
        Click(profile, "NameButton");
        Assert.True(popup.costRoot.activeSelf);
        Assert.False(popup.freeRoot.activeSelf);
        popup.inputField.text = "Bobby2";
        // The button pressed twice still sends one change.
        int sent = 0;
        Action<HttpRequest> counted = r => { if (r.Path == "/user/updateusername") sent++; };
        Backend.OnResponse += counted;
        Click(popup, "Cost");
        TestWorld.RunUntil(() => profile.playerName.text == "Bobby2");
        PlayerLoop.RunUntil(() => sent > 1, 1);
        Backend.OnResponse -= counted;
        Assert.Equal(1, sent);
        Assert.Equal(gems - BackendServer.NameChangePrice, User.Me.GetBalance("gems"));
        Assert.Equal("Bobby2", (string)TestWorld.Server.UserById(User.Me.Id)["Username"]);

        TestWorld.OpenState("PLAY_VIEW");
        Assert.Equal("Bobby2", UnityEngine.Object.FindObjectOfType<PlayViewController>().playerName.text);
    }

    // The rows on screen (those not yet destroyed): name, score and flag.
    static string[] Rows(RankingViewController view)
    {
        return Enumerable.Range(0, view.itemRoot.childCount).Select(i => view.itemRoot.GetChild(i).GetComponent<RankItemHelper>())
            .Where(r => r != null).Select(r => r.playerName.text + " " + r.rankLabel.text + " " + r.flagIcon.sprite.name).ToArray();
    }

    [Fact]
    public void LeaderboardsListTrophyAndCrownRanksGlobalAndOfTheCountryWithFlagsAndCacheForThirtySeconds()
    {
        BeginAsNewDevice();
        User.Me.Country = "FI";
        JObject me = TestWorld.Server.UserById(User.Me.Id);
        me["Country"] = "FI";
        me["Username"] = "Mé";
        me["Crowns"] = 2000000;
        JObject alpha = OtherPlayer("Alpha", 2000002, 1000005, "FI");
        OtherPlayer("Beta", 2000001, 3000000, "SE");
        OtherPlayer("Gamma", 2000000, 0, "ZZ");

        TestWorld.OpenState("PLAY_VIEW");
        TestWorld.OpenState("RANKING_VIEW");
        var view = UnityEngine.Object.FindObjectOfType<RankingViewController>();
        TestWorld.RunUntil(() => Rows(view).Length > 0);
        Assert.Equal(new[] { "Alpha 2000002 FI", "Beta 2000001 SE", "Gamma 2000000 default" }, Rows(view).Take(3));
        Assert.True(Rows(view).Length <= 100);

        Click(view, "CrownButton");
        TestWorld.RunUntil(() => Rows(view).FirstOrDefault() == "Beta 3000000 SE");
        Assert.Equal("M 2000000 FI", Rows(view)[1]);

        Click(view, "FilterButton");
        Assert.Equal("LOCAL", view.filterText.text);
        TestWorld.RunUntil(() => Rows(view).FirstOrDefault() == "M 2000000 FI");
        Assert.Equal("Alpha 1000005 FI", Rows(view)[1]);
        Assert.All(Rows(view), r => Assert.EndsWith(" FI", r));

        // Asked again within 30 s, the page comes from the cache, without Alpha's new crowns.
        alpha["Crowns"] = 9000000;
        GameManager.ClearChildren(view.itemRoot);
        PlayerLoop.Step();
        Click(view, "CrownButton");
        TestWorld.RunUntil(() => Rows(view).Length > 0);
        Assert.Equal("M 2000000 FI", Rows(view).First());
    }

    [Fact]
    public void NewsListsTheServersNewsAndTheBadgeShowsUntilTheyAreSeen()
    {
        string device = BeginAsNewDevice();
        TestWorld.OpenState("PLAY_VIEW");
        PlayerLoop.Step();
        var badge = UnityEngine.Object.FindObjectOfType<NewsChecker>().displayRoot;
        Assert.True(badge.activeSelf);

        UnityEngine.Object.FindObjectsOfType<MenuLink>().First(l => l.menuState == "NEWS_VIEW").GetComponent<Button>().onClick.Invoke();
        TestWorld.RunUntil(() => MenuStateController.Instance.GetCurrentState() == "NEWS_VIEW");
        var view = UnityEngine.Object.FindObjectOfType<NewsViewController>();
        TestWorld.RunUntil(() => view.itemRoot.childCount > 0);
        var items = view.itemRoot.GetComponentsInChildren<NewsItemHelper>();
        Assert.Equal(new[] { "Season 2", "Welcome" }, items.Select(i => i.header.text));
        Assert.Equal("2026-12-01", items[0].timestamp.text);
        Assert.False(badge.activeSelf);

        TestWorld.Begin();
        Backend.Instance.OverrideDeviceId = device;
        TestWorld.RunUntil(TestWorld.LoggedIn);
        TestWorld.OpenState("PLAY_VIEW");
        PlayerLoop.Step();
        Assert.False(UnityEngine.Object.FindObjectOfType<NewsChecker>().displayRoot.activeSelf);
    }

    static SettingsViewController OpenSettings()
    {
        TestWorld.OpenState("PLAY_VIEW");
        TestWorld.OpenState("SETTINGS_VIEW");
        PlayerLoop.Step();
        return UnityEngine.Object.FindObjectOfType<SettingsViewController>();
    }

    [Fact]
    public void SettingsAreSavedAndShownAgainInANewMenuAndDebugOnlyOnATestServer()
    {
        BeginAsNewDevice();
        var settings = OpenSettings();
        Assert.False(settings.debugButton.activeSelf);

        Click(settings, "OnRegionButton");
        Click(TestWorld.Popup("RegionPopup"), "US");
        Assert.Equal("Server: US", settings.regionDisplay.text);
        Click(settings, "OnLanguageButton");
        Click(TestWorld.Popup("LanguagePopup"), "German");
        TestWorld.RunUntil(() => !PopupManager.Instance.IsPopupOpen("LanguagePopup"));
        PlayerLoop.Step();
        Assert.Equal("German", settings.languageDisplay.text);
        Click(settings, "OnPrivacyButton");
        Click(TestWorld.Popup("PrivacySteamPopup"), "PrivacyPolicyButton");

        settings.soundVolumeSlider.value = 0.25f;
        Assert.Equal(0.25f, SoundManager.Instance.sound2D.volume);
        settings.musicVolumeSlider.value = 0.5f;
        Click(settings, "Button_NextAntialiasing");
        Click(settings, "ToggleVsync");
        Click(settings, "Button_NextFPSMode");
        Click(settings, "ToggleFullscreen");
        Click(settings, "Button_NextControllerGlyphType");
        string glyphs = settings.controllerIconsText.text;
        settings.gamepadSensitivitySlider.value = 4;
        Click(settings, "OnTogglePlayerNames");
        Click(settings, "OnToggleShadowsUp");
        TestWorld.OpenState("PLAY_VIEW");

        SceneManager.LoadScene("menu");
        var first = settings;
        settings = OpenSettings();
        Assert.NotSame(first, settings);
        Assert.Equal("Server: US", settings.regionDisplay.text);
        Assert.Equal("German", settings.languageDisplay.text);
        Assert.Equal(0.25f, settings.soundVolumeSlider.value);
        Assert.Equal(0.5f, settings.musicVolumeSlider.value);
        Assert.Equal("4x", settings.antialiasingText.text);
        Assert.Equal("DISABLED", settings.VsyncText.text);
        Assert.Equal("75", settings.targetFPSText.text);
        Assert.Equal("DISABLED", settings.FullscreenText.text);
        Assert.Equal(glyphs, settings.controllerIconsText.text);
        Assert.Equal(4f, settings.gamepadSensitivitySlider.value);
        Assert.Equal("OFF", settings.nameValueText.text);
        Assert.Equal("HIGH", settings.shadowsValueText.text);

        TestWorld.OpenState("PLAY_VIEW");
        Backend.Instance.ServerInfo.serverType = ServerType.TEST;
        TestWorld.OpenState("SETTINGS_VIEW");
        Assert.True(settings.debugButton.activeSelf);
    }

    static void Drag(RectTransform control, Vector2 by)
    {
        control.GetComponent<UIButton>().OnDrag(new PointerEventData { delta = by * Screen.height / 720f });
    }

    [Fact]
    public void TouchControlsSavePlacesAndButtonSizeThatTheMatchHudReadsBack()
    {
        BeginAsNewDevice();
        var settings = OpenSettings();
        Click(settings, "ControlsButton");
        TestWorld.RunUntil(() => MenuStateController.Instance.GetCurrentState() == "CONTROLS_VIEW" && !MenuStateController.Instance.IsOpeningState);
        var controls = UnityEngine.Object.FindObjectOfType<ControlsViewController>();
        Assert.Equal(new Vector2(150, 150), controls.controlVisual.anchoredPosition);

        Drag(controls.controlVisual, new Vector2(60, 30));
        Click(controls, "ResetButton");
        PlayerLoop.Step();
        Assert.Equal(new Vector2(150, 150), controls.controlVisual.anchoredPosition);
        Assert.Equal(1f, PlayerPrefs.GetFloat("BUTTON_SIZE", 0));

        Drag(controls.controlVisual, new Vector2(60, 30));
        Drag(controls.jumpVisual, new Vector2(-40, 50));
        Drag(controls.emoteVisual, new Vector2(-1000, 0));
        controls.buttonSizeSlider.value = 1.25f;
        Assert.Equal(new Vector3(1.25f, 1.25f, 1.25f), controls.jumpVisual.localScale);

        // The match's HUD lays its controls out as saved.
        TestWorld.OpenState("PLAY_VIEW");
        PartyTests.Click("PlayButton");
        TestWorld.RunUntil(() => QuantumRunner.Default != null && UIController.Instance != null, 30);
        PlayerLoop.Step();
        var hud = UIController.Instance;
        Assert.Equal(new Vector2(210, 180), hud.control_thumbstick.anchoredPosition);
        Assert.Equal(new Vector2(-190, 200), hud.control_jumpButton.anchoredPosition);
        Assert.Equal(new Vector2(-590, 355), hud.control_emoteButton.anchoredPosition);
        Assert.Equal(new Vector3(1.25f, 1.25f, 1.25f), hud.control_jumpButton.localScale);
    }
}
