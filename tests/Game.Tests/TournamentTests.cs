using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Nornevia.Backbone;
using Nornevia.Backbone.Tournaments;
using Nornevia.Backbone.User;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class TournamentTests
{
    static void RunFor(float seconds)
    {
        float end = Time.time + seconds;
        TestWorld.RunUntil(() => Time.time >= end);
    }

    static void BeginSignedIn()
    {
        TestWorld.Begin();
        TestWorld.RunUntil(() => BackboneManager.IsUserLoggedIn);
    }

    static void OpenState(string state)
    {
        MenuStateController.Instance.OpenState(state);
        TestWorld.RunUntil(() => MenuStateController.Instance.GetCurrentState() == state && !MenuStateController.Instance.IsOpeningState);
    }

    // The hub of a tournament from the loaded list, as the list and the menu button open it.
    static GUITournamentHubScreen OpenHub(long tournamentId)
    {
        var load = BackboneManager.Client.LoadTournamentList();
        load.Run(BackboneManager.Instance);
        TestWorld.RunUntil(() => load.IsDone);
        GUITournamentHubScreen.PreInitialize(tournamentId);
        if (MenuStateController.Instance.GetCurrentState() == "TOURNAMENT_HUB_VIEW") MenuStateController.Instance.Refresh();
        else OpenState("TOURNAMENT_HUB_VIEW");
        var hub = Object.FindObjectOfType<GUITournamentHubScreen>();
        TestWorld.RunUntil(() => hub.IsInitialized);
        return hub;
    }

    static GameObject Child(Component root, string path) => root.transform.Find(path).gameObject;
    static string Text(Component root, string path) => Child(root, path).GetComponent<TMP_Text>().text;
    static void Click(Component root, string path) => Child(root, path).GetComponent<Button>().onClick.Invoke();

    static List<T> Shown<T>(Component root) where T : Component =>
        root.GetComponentsInChildren<T>(true).Where(c => c.gameObject.activeInHierarchy).ToList();

    static string BackboneLoginId => BackboneManager.Client.User?.GetLoginId(LoginProvider.Platform.CustomExternal);

    [Fact]
    public void SdkSignsInOnceTheLevelIsReachedAsTheBackendUserAndKeepsItsName()
    {
        TestWorld.Begin();
        BackboneIntegration.requiredLevel = 1;
        TestWorld.RunUntil(TestWorld.LoggedIn);
        RunFor(3);
        Assert.False(BackboneManager.IsInitialized);

        BackboneIntegration.requiredLevel = 0;
        TestWorld.RunUntil(() => BackboneManager.IsUserLoggedIn);
        Assert.Equal(User.Me.Id.ToString(), BackboneLoginId);
        Assert.Equal(User.Me.Username, BackboneManager.Client.User.UserNick);

        BackboneManager.Client.Login(LoginProvider.CustomExternal(true, "Other", new KeyValuePair<string, object>("userId", "424242"))).Run(BackboneManager.Instance);
        TestWorld.RunUntil(() => BackboneLoginId == "424242");
        TestWorld.RunUntil(() => BackboneLoginId == User.Me.Id.ToString());

        User.Me.Username = "Renamed";
        TestWorld.RunUntil(() => BackboneManager.Client.User.UserNick == "Renamed");
    }

    [Fact]
    public void SdkStaysOffInBetaUnlessEnabled()
    {
        TestWorld.Begin();
        Backend.Instance.ServerInfo.serverType = ServerType.BETA;
        TestWorld.RunUntil(TestWorld.LoggedIn);
        RunFor(3);
        Assert.False(BackboneManager.IsInitialized);
    }

    [Fact]
    public void EarlyAccessCodeOpensTheListAndLetsTheSdkSignIn()
    {
        TestWorld.Begin();
        typeof(BackboneIntegration).GetField("isEarlyAccessEnabled", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        TestWorld.RunUntil(TestWorld.LoggedIn);
        OpenState("TOURNAMENT_LIST_VIEW");
        var screen = Object.FindObjectOfType<GUITournamentListScreen>();
        var code = Child(screen, "EarlyAccess/Code").GetComponent<TMP_InputField>();
        Assert.True(code.gameObject.activeInHierarchy);

        code.text = "WRONG";
        screen.OnEarlyAccessCodeInputTextChange();
        RunFor(3);
        Assert.False(PlayerPrefs.HasKey("TOURNAMENTS_EA"));
        Assert.False(BackboneManager.IsInitialized);

        code.text = "early_access_code_placeholder";
        screen.OnEarlyAccessCodeInputTextChange();
        Assert.True(PlayerPrefs.HasKey("TOURNAMENTS_EA"));
        TestWorld.RunUntil(() => Child(screen, "Scroll").activeSelf);
        Assert.False(code.gameObject.activeInHierarchy);
        Assert.True(BackboneManager.IsUserLoggedIn);
    }

    [Fact]
    public void MenuButtonShowsTheLevelLockThenTheTournamentStartingSoonAndOpensItsHub()
    {
        TestWorld.Begin();
        BackboneIntegration.requiredLevel = 1;
        TestWorld.RunUntil(TestWorld.LoggedIn);
        OpenState("PLAY_VIEW");
        var button = Object.FindObjectOfType<GUITournamentButtonController>();
        RunFor(2);
        Assert.True(Child(button, "Lock").activeSelf);
        Assert.False(Child(button, "List").GetComponent<Button>().interactable);

        BackboneIntegration.requiredLevel = 0;
        TestWorld.RunUntil(() => Child(button, "Upcoming").activeSelf);
        Assert.False(Child(button, "Lock").activeSelf);
        Assert.False(Child(button, "List").activeSelf);
        Assert.Equal("Daily Arena", Text(button, "Upcoming/Info/Name"));

        Click(button, "Upcoming");
        TestWorld.RunUntil(() => MenuStateController.Instance.GetCurrentState() == "TOURNAMENT_HUB_VIEW");
        var hub = Object.FindObjectOfType<GUITournamentHubScreen>();
        TestWorld.RunUntil(() => hub.IsInitialized);
        Assert.Equal("Daily Arena", Text(hub, "Info/Name"));
    }

    [Fact]
    public void ListShowsPremiumUpcomingAndFinishedOfThePlayersRegionAndAnItemOpensItsHub()
    {
        BeginSignedIn();
        OpenState("PLAY_VIEW");
        Object.FindObjectOfType<PlayViewController>().OnTournamentButton();
        TestWorld.RunUntil(() => MenuStateController.Instance.GetCurrentState() == "TOURNAMENT_LIST_VIEW" && !MenuStateController.Instance.IsOpeningState);
        var screen = Object.FindObjectOfType<GUITournamentListScreen>();
        Func<string[]> names = () => Shown<GUITournamentListItem>(screen).Select(item => Text(item, "Info/Name")).ToArray();
        TestWorld.RunUntil(() => Child(screen, "Scroll").activeSelf);
        Assert.Equal(new[] { "Premium Championship", "Spring Open", "Weekend Cup" }, names());
        Assert.True(Child(screen, "Scroll/List/PremiumSeparator").activeSelf);

        PlayerPrefs.SetString("PHOTON_REGION", "US");
        MenuStateController.Instance.Refresh();
        TestWorld.RunUntil(() => names().Contains("Night Arena"));
        Assert.Equal(new[] { "Night Arena", "Spring Open", "Weekend Cup" }, names());

        Click(Shown<GUITournamentListItem>(screen)[0], "Open");
        TestWorld.RunUntil(() => MenuStateController.Instance.GetCurrentState() == "TOURNAMENT_HUB_VIEW");
        var hub = Object.FindObjectOfType<GUITournamentHubScreen>();
        TestWorld.RunUntil(() => hub.IsInitialized);
        Assert.Equal("Night Arena", Text(hub, "Info/Name"));
    }

    [Fact]
    public void HubShowsInfoCountdownPrizesStreamAndThePlayersStandingAsTheTournamentRuns()
    {
        BeginSignedIn();
        Assert.Null(BackboneServer.Instance.Signup(101, BackboneManager.Client.User.UserId));
        var hub = OpenHub(101);
        Assert.Equal("Daily Arena", Text(hub, "Info/Name"));
        Assert.Equal(new Color(0xF2 / 255f, 0xA8 / 255f, 0x3B / 255f, 1f), Child(hub, "Info/Frame").GetComponent<Image>().color);
        Assert.Equal("900", Text(hub, "Info/Prizes/Gems/Amount"));
        Assert.Equal("5000", Text(hub, "Info/Prizes/Coins/Amount"));
        Assert.Matches(@"\| \d\dm \d\ds$", Text(hub, "Start/Status"));
        TestWorld.RunUntil(() => Child(hub, "Stream/Watch").activeSelf);

        Click(hub, "Prizepool/Open");
        Assert.Equal(new[] { "#1 500", "#2 - 3 200" },
            Shown<GUITournamentPrizeListItem>(hub).Select(item => Text(item, "Place") + " " + Text(item, "Gems")).ToArray());

        var phases = Shown<GUITournamentPhaseListItem>(hub);
        Assert.Equal(new[] { "Phase 1", "Phase 2" }, phases.Select(phase => Text(phase, "Title")).ToArray());
        Assert.False(Child(phases[0], "Stats").activeSelf);

        BackboneServer.Instance.Tick(DateTime.UtcNow.AddMinutes(11));
        TestWorld.RunUntil(() => Child(phases[0], "Stats").activeSelf);
        Assert.Equal("| Arena", Text(phases[0], "Type"));
        Assert.Equal("<b>Position</b> 6/16", Text(phases[0], "Stats/Position"));
        Assert.Equal("<b>Total points</b> | 0pts", Text(phases[0], "Stats/Points"));
        Assert.Equal(new[] { "Round 1 in progress", "Round 2 TBD" },
            Shown<GUITournamentRoundListItem>(phases[0]).Select(round => Text(round, "Round") + " " + Text(round, "Status")).ToArray());
        Assert.False(Child(phases[1], "Stats").activeSelf);
    }
}
