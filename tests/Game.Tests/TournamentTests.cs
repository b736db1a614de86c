using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Nornevia.Backbone;
using Nornevia.Backbone.Core;
using Nornevia.Backbone.Notifications;
using Nornevia.Backbone.Tournaments;
using Nornevia.Backbone.User;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class TournamentTests
{
    internal static void RunFor(float seconds)
    {
        float end = Time.time + seconds;
        TestWorld.RunUntil(() => Time.time >= end);
    }

    internal static void BeginSignedIn()
    {
        TestWorld.Begin();
        TestWorld.RunUntil(() => BackboneManager.IsUserLoggedIn);
    }

    static GUITournamentHubScreen OpenedHub()
    {
        TestWorld.WaitState("TOURNAMENT_HUB_VIEW");
        var hub = Object.FindObjectOfType<GUITournamentHubScreen>();
        TestWorld.RunUntil(() => hub.IsInitialized);
        return hub;
    }

    // The hub of a tournament from the loaded list, as the list and the menu button open it.
    internal static GUITournamentHubScreen OpenHub(long tournamentId)
    {
        var load = BackboneManager.Client.LoadTournamentList();
        load.Run(BackboneManager.Instance);
        TestWorld.RunUntil(() => load.IsDone);
        GUITournamentHubScreen.PreInitialize(tournamentId);
        if (MenuStateController.Instance.GetCurrentState() == "TOURNAMENT_HUB_VIEW") MenuStateController.Instance.Refresh();
        else MenuStateController.Instance.OpenState("TOURNAMENT_HUB_VIEW");
        return OpenedHub();
    }

    internal static GameObject Child(Component root, string path) => root.transform.Find(path).gameObject;
    internal static string Text(Component root, string path) => Child(root, path).GetComponent<TMP_Text>().text;
    internal static void Click(Component root, string path)
    {
        var button = Child(root, path);
        Assert.True(button.activeInHierarchy, path + " is not shown");
        button.GetComponent<Button>().onClick.Invoke();
    }

    internal static List<T> Shown<T>(Component root) where T : Component =>
        root.GetComponentsInChildren<T>(true).Where(c => c.gameObject.activeInHierarchy).ToList();

    static List<string> PartyRows(Component hub) =>
        Shown<GUITournamentPartyListItem>(Child(hub, "Timeline/Registration/Party").transform).Select(row => Text(row, "Nick")).ToList();

    // The tests share one backend user (one device): each sets the gems the player holds.
    static void HoldGems(int amount) => User.Me.GetBalanceDef("gems").Amount = amount;

    static string Nick => "<b>" + User.Me.Username + "</b>";

    // Signs the player up for the Duo Cup (parties of two, 50 gems to enter) in its hub.
    static GUITournamentHubScreen SignUpForDuoCup()
    {
        HoldGems(100);
        var hub = OpenHub(102);
        Click(hub, "Timeline/Registration/SignUp");
        TestWorld.RunUntil(() => PartyRows(hub).Count == 2);
        return hub;
    }

    // Backdates a time that the SDK keeps to itself (when the list was loaded, when the user was synced).
    static DateTime Backdate(object data, string property, TimeSpan age)
    {
        var stamp = DateTime.UtcNow - age;
        data.GetType().GetProperty(property).SetValue(data, stamp);
        return stamp;
    }

    static string BackboneLoginId => BackboneManager.Client.User?.GetLoginId(LoginProvider.Platform.CustomExternal);

    [Fact]
    public void SdkSignsInOnceTheLevelIsReachedAsTheBackendUserAndKeepsItsName()
    {
        TestWorld.Begin();
        BackboneIntegration.requiredLevel = 1000;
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
    public void SdkStaysOffInBetaUnlessEnabledThenSignsInWithTheBetaSetting()
    {
        TestWorld.Begin();
        Backend.Instance.ServerInfo.serverType = ServerType.BETA;
        TestWorld.RunUntil(TestWorld.LoggedIn);
        RunFor(3);
        Assert.False(BackboneManager.IsInitialized);

        TestWorld.Begin();
        Backend.Instance.ServerInfo.serverType = ServerType.BETA;
        typeof(BackboneIntegration).GetField("enableTournamentsInBeta", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Object.FindObjectOfType<BackboneIntegration>(), true);
        // Only the beta setting keeps its game id, and the SDK initializes with no other.
        foreach (string other in new[] { "test", "live" }) Resources.Load<BackboneClientSetting>("Backbone/BackboneClientSetting_" + other).gameId = "";
        TestWorld.RunUntil(() => BackboneManager.IsUserLoggedIn);
    }

    [Fact]
    public void EarlyAccessCodeOpensTheListAndLetsTheSdkSignIn()
    {
        TestWorld.Begin();
        typeof(BackboneIntegration).GetField("isEarlyAccessEnabled", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        TestWorld.RunUntil(TestWorld.LoggedIn);
        TestWorld.OpenState("TOURNAMENT_LIST_VIEW");
        var screen = Object.FindObjectOfType<GUITournamentListScreen>();
        var code = Child(screen, "EarlyAccess/Code").GetComponent<TMP_InputField>();
        Assert.True(code.gameObject.activeInHierarchy);

        code.text = "WRONG";
        RunFor(3);
        Assert.False(PlayerPrefs.HasKey("TOURNAMENTS_EA"));
        Assert.False(BackboneManager.IsInitialized);

        code.text = "early_access_code_placeholder";
        Assert.True(PlayerPrefs.HasKey("TOURNAMENTS_EA"));
        TestWorld.RunUntil(() => Child(screen, "Scroll").activeSelf);
        Assert.False(code.gameObject.activeInHierarchy);
        Assert.True(BackboneManager.IsUserLoggedIn);
    }

    [Fact]
    public void MenuButtonShowsTheLevelLockThenTheTournamentStartingSoonAndOpensItsHub()
    {
        TestWorld.Begin();
        BackboneIntegration.requiredLevel = 1000;
        TestWorld.RunUntil(TestWorld.LoggedIn);
        TestWorld.OpenState("PLAY_VIEW");
        var button = Object.FindObjectOfType<GUITournamentButtonController>();
        RunFor(2);
        Assert.True(Child(button, "Lock").activeSelf);
        Assert.False(Child(button, "List").GetComponent<Button>().interactable);

        BackboneIntegration.requiredLevel = 0;
        TestWorld.RunUntil(() => Child(button, "Upcoming").activeSelf);
        Assert.False(Child(button, "Lock").activeSelf);
        Assert.False(Child(button, "List").activeSelf);
        Assert.Equal("Daily Arena", Text(button, "Upcoming/Info/Name"));

        // With no tournament of the player's region known, the list is reloaded once it is over 30 minutes old.
        PlayerPrefs.SetString("PHOTON_REGION", "JP");
        foreach (var (minutes, reloaded) in new[] { (29, false), (31, true) })
        {
            var loaded = Backdate(BackboneManager.Client.Tournaments, "LastTournamentListUpdate", TimeSpan.FromMinutes(minutes));
            MenuStateController.Instance.Refresh();
            RunFor(2);
            Assert.Equal(reloaded, BackboneManager.Client.Tournaments.LastTournamentListUpdate != loaded);
        }
        PlayerPrefs.DeleteKey("PHOTON_REGION");
        TestWorld.RunUntil(() => Child(button, "Upcoming").activeSelf);

        Click(button, "Upcoming");
        Assert.Equal("Daily Arena", Text(OpenedHub(), "Info/Name"));
    }

    [Fact]
    public void ListSyncsTheUserOverSixHoursOldAndShowsPremiumUpcomingAndFinishedOfThePlayersRegionAndAnItemOpensItsHub()
    {
        BeginSignedIn();
        var user = BackboneManager.Client.User;
        var synced = Backdate(user, "LastUpdate", TimeSpan.FromHours(5.9));
        TestWorld.OpenState("PLAY_VIEW");
        Object.FindObjectOfType<PlayViewController>().OnTournamentButton();
        TestWorld.WaitState("TOURNAMENT_LIST_VIEW");
        var screen = Object.FindObjectOfType<GUITournamentListScreen>();
        Func<string[]> names = () => Shown<GUITournamentListItem>(screen).Select(item => Text(item, "Info/Name")).ToArray();
        TestWorld.RunUntil(() => Child(screen, "Scroll").activeSelf);
        Assert.Equal(new[] { "Premium Championship", "Spring Open", "Weekend Cup" }, names());
        Assert.True(Child(screen, "Scroll/List/PremiumSeparator").activeSelf);
        Assert.Equal(synced, user.LastUpdate);

        synced = Backdate(user, "LastUpdate", TimeSpan.FromHours(6.1));
        PlayerPrefs.SetString("PHOTON_REGION", "US");
        MenuStateController.Instance.Refresh();
        TestWorld.RunUntil(() => names().Contains("Night Arena"));
        Assert.NotEqual(synced, user.LastUpdate);
        Assert.Equal(new[] { "Night Arena", "Spring Open", "Weekend Cup" }, names());

        Click(Shown<GUITournamentListItem>(screen)[0], "Open");
        Assert.Equal("Night Arena", Text(OpenedHub(), "Info/Name"));
    }

    [Fact]
    public void HubShowsInfoCountdownPrizesStreamAndThePlayersStandingAsTheTournamentRunsAndDisconnectsWhenLeft()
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

        Func<object> connection = () => typeof(BackboneClient).GetProperty("Hub", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(BackboneManager.Client);
        Assert.NotNull(connection());
        TestWorld.OpenState("PLAY_VIEW");
        Assert.Null(connection());
    }

    [Fact]
    public void RegistrationRefusesWhilePendingAndWithTooFewGemsThenSignsUp()
    {
        BeginSignedIn();
        HoldGems(100);
        var hub = OpenHub(107);
        Click(hub, "Timeline/Registration/SignUp");
        Assert.True(PopupManager.Instance.IsPopupOpen("InfoPopup"));
        Assert.StartsWith("not yet open | ", Text(hub, "Timeline/Registration/Status"));

        hub = OpenHub(106);
        Assert.Equal("500", Text(hub, "Timeline/Registration/Fee/Gems"));
        Click(hub, "Timeline/Registration/SignUp");
        TestWorld.RunUntil(() => Child(hub, "Timeline/Registration/Error").activeSelf);
        Assert.Equal("Registration failed with error: Not enough gems", Text(hub, "Timeline/Registration/Error/Text"));
        Assert.Null(BackboneManager.Client.Tournaments.GetTournamentById(106).Invite);

        hub = OpenHub(102);
        Assert.Equal("50", Text(hub, "Timeline/Registration/Fee/Gems"));
        Click(hub, "Timeline/Registration/SignUp");
        TestWorld.RunUntil(() => Text(hub, "Timeline/Registration/Status").Contains("Signed up"));
        Assert.StartsWith("open | ", Text(hub, "Timeline/Registration/Status"));
        Assert.False(Child(hub, "Timeline/Registration/SignUp").activeSelf);
        Assert.Equal(TournamentUserStatus.Enrolled, BackboneManager.Client.Tournaments.GetTournamentById(102).Invite.Status);
    }

    [Fact]
    public void PartyCodeIsMadeAndSharedAndTheLeaderRemovesThePlayerWhoJoinedWithIt()
    {
        BeginSignedIn();
        var hub = SignUpForDuoCup();
        Click(hub, "Timeline/Registration/JoinOrCreate/Create");
        TestWorld.RunUntil(() => Child(hub, "Timeline/Registration/Code").activeSelf && Text(hub, "Timeline/Registration/Code/Text").Length == 6);
        string code = Text(hub, "Timeline/Registration/Code/Text");
        Click(hub, "Timeline/Registration/Code/Share");
        Assert.Equal(code, GUIUtility.systemCopyBuffer);

        Assert.Null(BackboneServer.Instance.Signup(102, 9005));
        Assert.Equal(TournamentAcceptPartyStatus.Succeeded, BackboneServer.Instance.AcceptPartyCode(102, 9005, code));
        TestWorld.RunUntil(() => PartyRows(hub).Contains("<b>Oskar</b>"));
        var oskar = Shown<GUITournamentPartyListItem>(hub).Single(row => Text(row, "Nick") == "<b>Oskar</b>");
        Assert.False(Child(oskar, "Leave").activeSelf);
        Click(oskar, "Kick");
        TestWorld.RunUntil(() => PartyRows(hub).SequenceEqual(new[] { Nick + " <size=12>(Captain)</size>", "<b>Free slot</b>" }));
        Assert.Single(BackboneManager.Client.Tournaments.GetTournamentById(102).Party.PartyUsers);
    }

    [Fact]
    public void PartyIsJoinedWithASixCharacterCodeAndLeft()
    {
        BeginSignedIn();
        Assert.Null(BackboneServer.Instance.Signup(102, 9005));
        string code = BackboneServer.Instance.CreatePartyCode(102, 9005);
        var hub = SignUpForDuoCup();
        Click(hub, "Timeline/Registration/JoinOrCreate/Join");
        var input = Child(hub, "PartyJoin/Form/Code").GetComponent<TMP_InputField>();
        Func<string> error = () => Text(hub, "PartyJoin/Form/Error/Text");
        input.text = "ABC";
        Click(hub, "PartyJoin/Form/Join");
        Assert.Equal("Entered code has invalid format.", error());
        input.text = "ZZZZZZ";
        Click(hub, "PartyJoin/Form/Join");
        TestWorld.RunUntil(() => error() == "Could not join the party because it no longer exists.");

        input.text = code;
        Click(hub, "PartyJoin/Form/Join");
        TestWorld.RunUntil(() => !Child(hub, "PartyJoin/Form").activeSelf && PartyRows(hub).Contains(Nick));
        Assert.Equal("<b>Oskar</b> <size=12>(Captain)</size>", PartyRows(hub)[0]);

        Click(Shown<GUITournamentPartyListItem>(hub).Single(row => Text(row, "Nick") == Nick), "Leave");
        TestWorld.RunUntil(() => PartyRows(hub).SequenceEqual(new[] { Nick + " <size=12>(Captain)</size>", "<b>Free slot</b>" }));
    }

    [Fact]
    public void PartyInvitesGoToANickWithTagAndAreDeclinedInTheHubOrAcceptedInTheInvitesScreen()
    {
        BeginSignedIn();
        var me = BackboneManager.Client.User;
        var hub = SignUpForDuoCup();
        Click(Shown<GUITournamentPartyListItem>(hub)[1], "Invite");
        Child(hub, "PartyInvite/Form/Nick").GetComponent<InputField>().text = "Wren#1006";
        Click(hub, "PartyInvite/Form/Invite");
        TestWorld.RunUntil(() => !Child(hub, "PartyInvite/Form").activeSelf);
        Assert.Contains(BackboneServer.Instance.NotificationsOf(9006), n => ((TournamentPartyInviteNotification)n).TournamentId == 102);

        foreach (long inviter in new long[] { 9005, 9008 })
        {
            Assert.Null(BackboneServer.Instance.Signup(102, inviter));
            BackboneServer.Instance.InviteToParty(102, inviter, me.UserNick, int.Parse(me.UserNickHash.TrimStart('#')), out _);
        }
        MenuStateController.Instance.Refresh();
        Func<List<GUITournamentPartyInviteListItem>> hubInvites = () => Shown<GUITournamentPartyInviteListItem>(hub);
        TestWorld.RunUntil(() => hubInvites().Count == 2);
        Click(hubInvites().Single(row => Text(row, "Message").Contains("Ivo#")), "Decline");
        TestWorld.RunUntil(() => hubInvites().Count == 1);

        TestWorld.OpenState("TOURNAMENT_INVITES_VIEW");
        var screen = Object.FindObjectOfType<GUITournamentInvitesScreen>();
        TestWorld.RunUntil(() => Shown<GUITournamentPartyInviteListItem>(screen).Count == 1);
        Assert.Equal("Duo Cup", Text(Shown<GUITournamentPartyInviteListItem>(screen)[0], "Info/Name"));
        Click(Shown<GUITournamentPartyInviteListItem>(screen)[0], "Accept");
        TestWorld.RunUntil(() => Shown<GUITournamentPartyInviteListItem>(screen).Count == 0);
        Assert.Equal(new long[] { 9005, me.UserId }, BackboneManager.Client.Tournaments.GetTournamentById(102).Party.PartyUsers.Select(u => u.UserId));
    }

    [Fact]
    public void SeasonStatsShowTheTournamentsPlayedAndWonGamesAndWinnings()
    {
        BeginSignedIn();
        long me = BackboneManager.Client.User.UserId;
        var service = BackboneServer.Instance;
        Assert.Null(service.Signup(101, me));
        service.Tick(DateTime.UtcNow.AddMinutes(11));
        var match = service.GetTournament(101).AllMatches.Single(m => m.GetMatchUserById(me) != null);
        service.CheckIn(match, me);
        var game = service.CreateGameSession(match.Users.Where(u => u.IsCheckedIn), match.Id, 0);
        game.SetPlace(me, 1);
        Assert.True(service.SubmitGameSession(game, null));
        service.Tick(DateTime.UtcNow.AddDays(1));

        TestWorld.OpenState("TOURNAMENT_STATS_VIEW");
        var screen = Object.FindObjectOfType<GUITournamentSeasonStatsScreen>();
        TestWorld.RunUntil(() => Child(screen, "Stats").activeSelf);
        Func<string, string> stat = path => Child(screen, path).GetComponent<Text>().text;
        Assert.Equal("Tournaments played: <b>1</b>", stat("Stats/Played"));
        Assert.Equal("Tournaments won: <b>1</b>", stat("Stats/Won"));
        Assert.Equal("Games played: <b>1</b>", stat("Stats/Games"));
        var winnings = Shown<GUITournamentSeasonWinningsListItem>(screen).Single();
        Assert.Equal("External Currency/Points 1 500", string.Join(" ", new[] { "Title", "Id", "Amount" }.Select(c => stat("Stats/Winnings/" + winnings.name + "/" + c))));
    }
}
