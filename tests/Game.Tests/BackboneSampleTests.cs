using System;
using System.Linq;
using System.Reflection;
using Nornevia.Backbone;
using Nornevia.Backbone.GameSessions;
using Nornevia.Backbone.Tournaments;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The Backbone SDK's sample screens, in their own scene beside the menu.
public class BackboneSampleTests
{
    static Transform screens;
    static GameObject Find(string path) => screens.Find(path).gameObject;
    static void Click(string path) => Find(path).GetComponent<Button>().onClick.Invoke();
    static bool Shown(string path) => Find(path).activeInHierarchy;
    static string Label(string path) => Find(path).GetComponent<Text>().text;

    // The sample scene, its client id filled in from the demo setting.
    static void OpenSample()
    {
        TestWorld.Begin(boot: false);
        SceneManager.LoadScene("backbone_sample");
        screens = UnityEngine.Object.FindObjectOfType<GUIInitializeScreen>().transform.parent;
        TestWorld.RunUntil(() => Find("Initialize/ClientId").GetComponent<InputField>().text == "party-game-demo");
    }

    // The sample scene, its client initialized with the demo setting, on the login screen.
    static void OpenLogin()
    {
        OpenSample();
        Click("Initialize/Initialize");
        TestWorld.RunUntil(() => Shown("Login"));
        Assert.False(Shown("Initialize"));
    }

    // Logged in under the nickname, on the main screen once its buttons have started.
    static void LogIn(string nickname)
    {
        Find("Login/Nickname").GetComponent<InputField>().text = nickname;
        Click("Login/Login");
        TestWorld.RunUntil(() => Shown("Main"));
        PlayerLoop.Step();
    }

    [Fact]
    public void SampleInitializesWithTheDemoSettingLogsInAnonymouslyNavigatesAndLogsOut()
    {
        OpenLogin();
        Click("Login/Login");
        Assert.True(Shown("Login/Error"));
        LogIn("Sampler");
        Assert.False(Shown("Login") || Shown("Login/Error"));
        var user = BackboneManager.Client.User;
        Assert.Equal("Sampler", user.UserNick);
        Assert.Equal("Logged as <color=#57C2F2>Sampler" + user.UserNickHash + "</color>", Label("Main/Subtitle"));

        Click("Main/Tournament");
        Assert.True(Shown("Hub"));
        Assert.False(Shown("Main"));
        Click("Hub/Back");
        Assert.True(Shown("Main"));
        Assert.False(Shown("Hub"));

        Click("Main/Logout");
        TestWorld.RunUntil(() => Shown("Login"));
        Assert.False(Shown("Main"));
        Assert.False(BackboneManager.IsUserLoggedIn);
    }

    [Fact]
    public void AMistypedClientIdIsRefusedWithTheInitializationError()
    {
        OpenSample();
        Find("Initialize/ClientId").GetComponent<InputField>().text = "party-game-dmeo";
        Click("Initialize/Initialize");
        TestWorld.RunUntil(() => Shown("Initialize/Error"));
        Assert.Equal("Initialization failed.", TournamentTests.Text(screens, "Initialize/Error/Text"));
        Assert.False(BackboneManager.IsInitialized);
    }

    [Fact]
    public void ExampleHandlerPlaysAMockMatchWhoseResultsAreSubmittedGameByGameThenLeavesToTheHub()
    {
        OpenLogin();
        LogIn("Sampler");
        long me = BackboneManager.Client.User.UserId;
        var service = BackboneServer.Instance;
        // The High Roller Cup: one on one against 9007, best of three.
        Assert.Null(service.Signup(106, me));
        service.Tick(DateTime.UtcNow.AddMinutes(301));
        var match = service.GetTournament(106).AllMatches.Single(m => m.GetMatchUserById(me) != null);
        service.CheckIn(match, 9007);

        var load = BackboneManager.Client.LoadTournamentList();
        load.Run(BackboneManager.Instance);
        TestWorld.RunUntil(() => load.IsDone);
        GUITournamentHubScreen.PreInitialize(106);
        Click("Main/Tournament");
        var hub = Find("Hub").GetComponent<GUITournamentHubScreen>();
        TestWorld.RunUntil(() => hub.IsInitialized);
        var controller = (ITournamentHubController)typeof(GUITournamentHubScreen)
            .GetField("tournamentHubController", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hub);
        var handler = UnityEngine.Object.FindObjectOfType<ExampleMatchCallbackHandler>();
        // Left at once, the match hears nothing more from the handler.
        using (var log = new DeveloperPanelTests.Log())
        {
            controller.JoinTournamentMatch(controller.Tournament.UserActiveMatch, handler);
            controller.LeaveTournamentMatch();
            TournamentTests.RunFor(5);
            Assert.DoesNotContain("[Exception]", log.Text);
        }
        controller.JoinTournamentMatch(controller.Tournament.UserActiveMatch, handler);

        // Ready ten seconds after joining, the player checks in and the handler opens the first game.
        TestWorld.RunUntil(() => Shown("SubmitResult"), 30);
        Assert.False(Shown("Hub"));
        Assert.True(match.GetMatchUserById(me).IsCheckedIn);
        Assert.Equal("<b>Match</b> <color=#57C2F2>| BO3 series | Game 1</color>", Label("SubmitResult/Title"));

        // Hidden while its result is on the way, then shown again for the same game: it can still submit.
        var screen = Find("SubmitResult").GetComponent<GUISubmitResultScreen>();
        var session = (GameSession)typeof(GUISubmitResultScreen).GetField("gameSession", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
        Click("SubmitResult/Submit");
        screen.gameObject.SetActive(false);
        screen.Initialize(controller.Tournament, match, session);
        screen.gameObject.SetActive(true);
        Assert.True(Find("SubmitResult/Submit").GetComponent<Button>().interactable);

        Click("SubmitResult/Submit");
        TestWorld.RunUntil(() => Label("SubmitResult/Title").EndsWith("Game 2</color>"));
        var played = match.GameSessions.Single();
        Assert.Equal(new[] { 1, 2 }, played.Users.Select(u => u.Place).OrderBy(p => p));
        Assert.Equal(new[] { 9007, me }, played.Users.Select(u => u.UserId).OrderBy(id => id));
        Assert.True(handler.IsGameSessionInProgress());

        while (!Shown("SubmitResult/Leave"))
        {
            int games = match.GameSessions.Count;
            Click("SubmitResult/Submit");
            TestWorld.RunUntil(() => match.GameSessions.Count > games && Find("SubmitResult/Submit").GetComponent<Button>().interactable);
        }
        Assert.False(Shown("SubmitResult/Submit"));
        Assert.Equal("<b>Match</b> <color=#57C2F2>| BO3 series | Finished</color>", Label("SubmitResult/Title"));
        Assert.Contains(match.Users, u => u.IsWinner);

        Click("SubmitResult/Leave");
        Assert.True(Shown("Hub"));
        Assert.False(Shown("SubmitResult"));
        TestWorld.RunUntil(() => hub.IsInitialized);
    }
}
