using System;
using System.Linq;
using System.Reflection;
using Nornevia.Backbone;
using Nornevia.Backbone.Tournaments;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TournamentTests;
using Object = UnityEngine.Object;

public class TournamentResultsTests
{
    static BackboneServer Service => BackboneServer.Instance;
    static long Me => BackboneManager.Client.User.UserId;

    // The tournament's clock passes its start.
    static void Start(long tournamentId) => Service.Tick(Service.GetTournament(tournamentId).Time.AddMinutes(1));

    // One game of the match, its players checked in and placed in the order given.
    static void Play(TournamentMatch match, byte[] replay, params long[] places)
    {
        foreach (long id in places) Service.CheckIn(match, id);
        var game = Service.CreateGameSession(match.Users.Where(u => places.Contains(u.UserId)), match.Id, 0);
        for (int i = 0; i < places.Length; i++) game.SetPlace(places[i], i + 1);
        game.PlayDate = DateTime.Now;
        game.PlayTime = 125;
        Assert.True(Service.SubmitGameSession(game, replay));
    }

    // A panel (Score, Arena, RoundRobin, Bracket) open with its content loaded.
    static T Opened<T>() where T : Component
    {
        var panel = Object.FindObjectOfType<T>();
        TestWorld.RunUntil(() => Child(panel, "Panel").activeSelf && Child(panel, "Panel/Content").activeSelf && !Child(panel, "Panel/Loading").activeSelf);
        return panel;
    }

    static GUITournamentPhaseListItem Phase(Component hub, int index) => Shown<GUITournamentPhaseListItem>(hub)[index];

    // "[Nick points, ...] team points", and "won" for a winner.
    static string Team(GUITournamentMatchTeamListItem team)
    {
        return "[" + string.Join(", ", Shown<GUITournamentMatchTeamMemberListItem>(team).Select(m => (Text(m, "Nick") + " " + Text(m, "Points")).Trim())) + "] " +
            Text(team, "Points") + (Child(team, "Win").activeSelf ? " won" : "");
    }

    static string[] Matches<T>(Component root) where T : Component
    {
        return Shown<T>(root).Select(match => Text(match, "Title") + ": " + string.Join(", ", Shown<GUITournamentMatchTeamListItem>(match).Select(Team))).ToArray();
    }

    static string[] Scores(Component list)
    {
        return Shown<GUITournamentScoreListItem>(list).Select(row => Text(row, "Place") + " " +
            string.Join(", ", Shown<GUITournamentScorePartyListItem>(row).Select(nick => nick.GetComponent<TMP_Text>().text)) + " " + Text(row, "Points") +
            (Child(row, "Finished").activeSelf ? " finished" : "")).ToArray();
    }

    static string[] Buttons<T>(Component list) where T : Component => Shown<T>(list).Select(b => b.GetComponent<TMP_Text>().text).ToArray();

    static void Press(Component button) => button.GetComponent<Button>().onClick.Invoke();

    [Fact]
    public void ArenaPhaseOpensItsScoresThenEachRoundsMatchesWithPlayersPointsAndStatus()
    {
        BeginSignedIn();
        string me = BackboneManager.Client.User.UserNick;
        Assert.Null(Service.Signup(101, Me));
        Start(101);
        Play(Service.GetTournament(101).AllMatches.Single(), null, Me);

        var hub = OpenHub(101);
        Assert.False(Child(Phase(hub, 1), "Arena").activeSelf);
        Click(Phase(hub, 0), "Arena");
        var score = Opened<GUITournamentScore>();
        Assert.False(Child(score, "Panel/Groups").activeSelf);
        Assert.Equal("Top 8 players move to next phase", Text(score, "Panel/Content/Line/Text"));
        Assert.Equal(new[] { "#1 " + me + " 10pts", "#2 Mara -", "#3 Juno -", "#4 Pike -", "#5 Tilde -", "#6 Oskar -" }, Scores(Child(score, "Panel/Content/Scores").transform));

        // A page that fails, the service not knowing the tournament for a while, is asked for again.
        var known = (System.Collections.Generic.List<Tournament>)typeof(BackboneServer).GetField("tournaments", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Service);
        var daily = Service.GetTournament(101);
        known.Remove(daily);
        Click(score, "Panel/Content/Matches");
        RunFor(2);
        known.Add(daily);
        var arena = Opened<GUITournamentArena>();
        Assert.Equal(new[] { "Round 1", "Round 2" }, Buttons<GUITournamentArenaRoundButtonListItem>(arena));
        Assert.Equal(new[] { "Finished: [Mara] 0, [Juno] 0, [Pike] 0, [Tilde] 0, [Oskar] 0, [" + me + "] 10 won, [TBD] 0, [TBD] 0" }, Matches<GUITournamentArenaMatchListItem>(arena));

        Press(Shown<GUITournamentArenaRoundButtonListItem>(arena)[1]);
        Opened<GUITournamentArena>();
        Assert.Equal(20, Shown<GUITournamentArenaRoundButtonListItem>(arena)[1].GetComponent<TMP_Text>().fontSize);
        Assert.Equal(new[] { "Not started: [" + me + "] 0, [Mara] 0, [Juno] 0, [Pike] 0, [Tilde] 0, [Oskar] 0, [TBD] 0, [TBD] 0" }, Matches<GUITournamentArenaMatchListItem>(arena));
    }

    [Fact]
    public void BracketShowsEachEliminationRoundWithItsMatchesAndTheSlotsStillToBeDecided()
    {
        BeginSignedIn();
        Start(102);
        var match = Service.GetTournament(102).AllMatches.Single();
        Play(match, null, 9001, 9003, 9002, 9004);
        Service.CreateGameSession(match.Users, match.Id, 0);

        var hub = OpenHub(102);
        Click(Phase(hub, 0), "Bracket");
        var bracket = Opened<GUITournamentBracket>();
        string slot = "[TBD, TBD] 0, [TBD, TBD] 0";
        Assert.Equal(new[]
        {
            new[] { "Quarterfinals | In progress: [Mara 1, Juno 0] 1, [Pike 0, Tilde 0] 0", "Quarterfinals | TBD: " + slot, "Quarterfinals | TBD: " + slot, "Quarterfinals | TBD: " + slot },
            new[] { "Semifinals | TBD: " + slot, "Semifinals | TBD: " + slot },
            new[] { "Final | TBD: " + slot }
        }, Shown<GUITournamentBracketRoundListItem>(bracket).Select(Matches<GUITournamentBracketMatchListItem>).ToArray());
    }

    [Fact]
    public void ABestOfThreeAtOneNilIsInProgressInTheBracketAndTheDetail()
    {
        BeginSignedIn();
        Start(102);
        Play(Service.GetTournament(102).AllMatches.Single(), null, 9001, 9003, 9002, 9004);
        Service.AddAdministrator(102, Me);

        var hub = OpenHub(102);
        Click(Phase(hub, 0), "Bracket");
        var item = Shown<GUITournamentBracketMatchListItem>(Opened<GUITournamentBracket>())[0];
        Assert.Equal("Quarterfinals | In progress", Text(item, "Title"));
        Press(item);
        var detail = Object.FindObjectOfType<GUITournamentMatchDetail>();
        TestWorld.RunUntil(() => Child(detail, "Panel").activeSelf && !Child(detail, "Panel/Loading").activeSelf);
        Assert.Equal("In progress", Text(detail, "Panel/Title"));
    }

    [Fact]
    public void DoubleEliminationDropsWinnerBracketLosersIntoTheLoserBracketAndBothMeetInTheGrandFinal()
    {
        BeginSignedIn();
        // Each match in turn is won by its first team, until the grand final is paired.
        var night = Service.GetTournament(105);
        while (!night.AllMatches.Any(m => m.PhaseId == 2 && m.RoundId == 4))
        {
            var match = night.AllMatches.First(m => m.Status != TournamentMatchStatus.Finished);
            Play(match, null, match.Users.Select(u => u.UserId).ToArray());
        }

        var hub = OpenHub(105);
        Click(Phase(hub, 1), "Bracket");
        Assert.Equal(new[]
        {
            new[] { " Finished: [Mara] 1 won, [Juno] 0", " Finished: [Pike] 1 won, [Tilde] 0" },
            new[] { "WB Final | Finished: [Mara] 1 won, [Pike] 0", " Finished: [Juno] 1 won, [Tilde] 0" },
            new[] { "LB Final | Finished: [Juno] 1 won, [Pike] 0" },
            new[] { "Grand Final | Not started: [Mara] 0, [Juno] 0" }
        }, Shown<GUITournamentBracketRoundListItem>(Opened<GUITournamentBracket>()).Select(Matches<GUITournamentBracketMatchListItem>).ToArray());

        // A Swiss phase's load, still reloading the tournament, gives way to the bracket opened after it.
        night.GetTournamentPhaseById(1).Type = TournamentPhaseType.Swiss;
        var bracket = Object.FindObjectOfType<GUITournamentBracket>();
        bracket.OpenBracket(night, 1);
        bracket.OpenBracket(night, 2);
        RunFor(1);
        Assert.Equal(4, Shown<GUITournamentBracketRoundListItem>(bracket).Count);
    }

    [Fact]
    public void GroupPhaseScoresShowEachGroupAroundItsCutAndOpenThatGroupsRoundRobinMatches()
    {
        BeginSignedIn();
        Play(Service.GetTournament(105).AllMatches.Single(m => m.GroupId == 2), null, 9004, 9002);

        var hub = OpenHub(105);
        Click(Phase(hub, 0), "RoundRobin");
        var score = Opened<GUITournamentScore>();
        Func<string, string[]> list = path => Scores(Child(score, "Panel/Content/" + path).transform);
        Assert.Equal(new[] { "Group 1", "Group 2" }, Buttons<GUITournamentScoreGroupButtonListItem>(score));
        Assert.Equal("Top 2 players move to next phase", Text(score, "Panel/Content/Line/Text"));
        Assert.Equal(new[] { "#1 Mara -", "#2 Pike -" }, list("Scores"));
        Assert.Equal(new[] { "#3 Oskar -" }, list("Out"));

        Press(Shown<GUITournamentScoreGroupButtonListItem>(score)[1]);
        Opened<GUITournamentScore>();
        Assert.Equal(new[] { "#1 Tilde 3pts finished", "#2 Juno 2pts finished" }, list("Scores"));
        Assert.Equal(new[] { "#3 Wren -" }, list("Out"));

        Click(score, "Panel/Content/Matches");
        var roundRobin = Opened<GUITournamentRoundRobin>();
        Assert.Equal(new[] { "Round 1" }, Buttons<GUITournamentRoundRobinRoundButtonListItem>(roundRobin));
        Assert.Equal(new[] { "Finished: [Juno] 2 won, [Tilde] 3 won, [Wren] 0, [TBD] 0" }, Matches<GUITournamentRoundRobinMatchListItem>(roundRobin));
    }

    [Fact]
    public void WinnersAreUndecidedWhileTheTournamentRunsThenTheFinalScoresShowTheWinningParty()
    {
        BeginSignedIn();
        Start(102);
        var hub = OpenHub(102);
        var winner = Object.FindObjectOfType<GUITournamentWinner>();
        Assert.Equal("| not decided yet", Text(winner, "Status"));
        Assert.False(Child(winner, "List").activeSelf);

        var match = Service.GetTournament(102).AllMatches.Single();
        Play(match, null, 9001, 9003, 9002, 9004);
        Play(match, null, 9002, 9004, 9001, 9003);
        TestWorld.RunUntil(() => Child(winner, "List").activeSelf);
        Assert.Equal("Winners", Text(winner, "Title"));
        Assert.Equal("", Text(winner, "Status"));
        Assert.Equal(new[] { "#1 Mara, Juno 2pts" }, Scores(Child(winner, "List").transform));
    }

    [Fact]
    public void TheWinnerOfAFinishedTournamentSeesTheirFinalPlace()
    {
        BeginSignedIn();
        Assert.Null(Service.Signup(106, Me));
        Start(106);
        var match = Service.GetTournament(106).AllMatches.Single();
        Play(match, null, Me, 9007);
        Play(match, null, Me, 9007);
        var phase = Phase(OpenHub(106), 0);
        Assert.True(Child(phase, "finishContainer").activeSelf);
        Assert.Equal("| You finished <b>#1</b>", Text(phase, "finishStatus"));
    }

    [Fact]
    public void OnlyAnAdministratorSeesAMatchsGamesAndDownloadsAGamesReplay()
    {
        BeginSignedIn();
        Start(102);
        var match = Service.GetTournament(102).AllMatches.Single();
        Play(match, new byte[] { 1, 2, 3 }, 9001, 9003, 9002, 9004);
        Play(match, null, 9003, 9001, 9004, 9002);
        Service.CreateGameSession(match.Users, match.Id, 0);

        var hub = OpenHub(102);
        Click(Phase(hub, 0), "Bracket");
        var item = Shown<GUITournamentBracketMatchListItem>(Opened<GUITournamentBracket>())[0];
        var detail = Object.FindObjectOfType<GUITournamentMatchDetail>();
        Press(item);
        Assert.False(Child(detail, "Panel").activeSelf);

        Service.AddAdministrator(102, Me);
        Press(item);
        TestWorld.RunUntil(() => Child(detail, "Panel").activeSelf && !Child(detail, "Panel/Loading").activeSelf);
        Assert.Equal("In progress", Text(detail, "Panel/Title"));
        Assert.Equal(new[] { "[Mara 1, Juno 0] 1", "[Pike 1, Tilde 0] 1" }, Shown<GUITournamentMatchTeamListItem>(detail).Select(Team));
        Assert.True(Child(detail, "Panel/Admin/Join").activeSelf);
        var games = Shown<GUIGameSessionListItem>(detail);
        Assert.Equal(new[] { "<b>Game 1</b>", "<b>Game 2</b>" }, games.Select(g => Text(g, "Info").Split(' ')[0] + " " + Text(g, "Info").Split(' ')[1]));
        Assert.EndsWith("| 2m:05s)</size>", Text(games[0], "Info"));
        Assert.Equal(new[] { "", "Replay not available" }, games.Select(g => Text(g, "Status")));
        Assert.False(Child(games[1], "Download").activeSelf);

        Click(games[0], "Download");
        Assert.True(Child(games[0], "Downloading").activeSelf);
        TestWorld.RunUntil(() => Child(games[0], "Watch").activeSelf);
        Assert.False(Child(games[0], "Download").activeSelf);
        Assert.False(Child(games[0], "Downloading").activeSelf);
    }

    [Fact]
    public void AdministratorJoinsAnOpenMatchFromItsDetailAsASpectator()
    {
        try
        {
            BeginSignedIn();
            Start(102);
            var match = Service.GetTournament(102).AllMatches.Single();
            Service.AddAdministrator(102, Me);
            var hub = OpenHub(102);
            Click(Phase(hub, 0), "Bracket");
            Press(Shown<GUITournamentBracketMatchListItem>(Opened<GUITournamentBracket>())[0]);
            var detail = Object.FindObjectOfType<GUITournamentMatchDetail>();
            TestWorld.RunUntil(() => !Child(detail, "Panel/Loading").activeSelf);
            Assert.Equal("No games found", Text(detail, "Panel/GamesStatus"));

            Click(detail, "Panel/Admin/Join");
            Assert.True(Child(hub, "ActiveMatch/Panel").activeSelf);
            TestWorld.RunUntil(() => MultiplayerRoomManager.GetPhotonClient()?.InRoom == true);
            var client = MultiplayerRoomManager.GetPhotonClient();
            Assert.Equal("PARTY_ROOM" + match.Secret + "_0", client.CurrentRoom.Name);
            Assert.Equal(true, client.LocalPlayer.CustomProperties["t_is"]);
        }
        finally
        {
            TournamentMatchHandler.RecentPlayedTournament = 0;
        }
    }
}
