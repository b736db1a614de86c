using System;
using System.Linq;
using System.Reflection;
using Nornevia.Backbone;
using Nornevia.Backbone.Tournaments;
using Quantum;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class TournamentMatchTests
{
    // The member rows of the match panel, the player's own team first: nick, and whether it shows disconnected.
    static (string nick, bool away)[] Members(Component hub) =>
        TournamentTests.Shown<GUITournamentMatchTeamMemberListItem>(TournamentTests.Child(hub, "ActiveMatch/Panel/Content/Teams").transform)
            .Select(row => (TournamentTests.Text(row, "Nick"), TournamentTests.Child(row, "Disconnected").activeSelf)).ToArray();

    static object RoomProperty(string key) => MultiplayerRoomManager.GetPhotonClient().CurrentRoom.CustomProperties[key];

    [Fact]
    public unsafe void PlayJoinsTheMatchRoomInTheTournamentsRegionReportsPlayersStartsTheGameAndSubmitsThePlacements()
    {
        try
        {
            TournamentTests.BeginSignedIn();
            var service = BackboneServer.Instance;
            long me = BackboneManager.Client.User.UserId;
            foreach (long user in new[] { me, 9006, 9007 }) Assert.Null(service.Signup(101, user));
            var tournament = service.GetTournament(101);
            tournament.CustomProperties.Properties["override_level"] = "level1_race";
            tournament.CustomProperties.Properties["phase1_exclude_level"] = "level2_hex";
            service.Tick(DateTime.UtcNow.AddMinutes(11));
            var match = tournament.UserActiveMatch;
            var deadline = match.Deadline;
            PlayerPrefs.SetString("PHOTON_REGION", "US");

            var hub = TournamentTests.OpenHub(101);
            Assert.Equal("Join your match, not being present in match lobby can lead to autolose.", TournamentTests.Text(hub, "ActiveMatch/PlayStatus"));
            TournamentTests.Click(hub, "ActiveMatch/Play");
            TestWorld.RunUntil(() => MultiplayerRoomManager.GetPhotonClient()?.InRoom == true && RoomProperty("t_mdl") != null);
            var client = MultiplayerRoomManager.GetPhotonClient();
            Assert.Equal("eu", client.CloudRegion);
            Assert.Equal("PARTY_ROOM" + match.Secret + "_0", client.CurrentRoom.Name);
            Assert.Equal(me, client.LocalPlayer.CustomProperties["BBUSERID"]);
            Assert.Equal(match.GetMatchUserById(me).TeamId, client.LocalPlayer.CustomProperties["BBTEAMID"]);
            Assert.Equal(101L, RoomProperty("t_id"));
            Assert.Equal(match.Id, RoomProperty("t_mid"));
            Assert.Equal("level1_race", RoomProperty("t_olid"));
            Assert.Equal("level2_hex", RoomProperty("t_elid"));
            // A full match waits no longer than the round allows: the deadline comes forward and the room keeps it.
            Assert.Equal(match.Deadline.Ticks, RoomProperty("t_mdl"));
            Assert.True(deadline - match.Deadline >= TimeSpan.FromMinutes(9));
            Assert.True(match.GetMatchUserById(me).IsCheckedIn);
            TestWorld.RunUntil(() => TournamentTests.Text(hub, "ActiveMatch/Panel/Content/Status/Text").StartsWith("Waiting for players to get ready... | "));
            Assert.Equal("| Round 1", TournamentTests.Text(hub, "ActiveMatch/Panel/Title"));
            Assert.Equal(8, Members(hub).Length);
            Assert.Equal(match.GetMatchUserById(me).Nick, Members(hub)[0].nick);

            // A rival checks in, joins the room and leaves it.
            service.CheckIn(match, 9001);
            TestWorld.RunUntil(() => Members(hub).Contains(("Mara", true)));
            using (var peer = new PartyTests.Peer("Mara"))
            {
                peer.As(() => peer.Manager.CreateParty(match.Secret + "_0", true, "t101", false, true, new Hashtable { { "BBUSERID", 9001L } }, 0, 0, null));
                TestWorld.RunUntil(() => { peer.Step(); return Members(hub).Contains(("Mara", false)); });
            }
            TestWorld.RunUntil(() => Members(hub).Contains(("Mara", true)));

            // Everyone is in: the game session is made and the round starts with the player's tournament ids.
            foreach (var user in match.Users) service.CheckIn(match, user.UserId);
            TestWorld.RunUntil(() => QuantumRunner.Default != null && SceneManager.GetActiveScene().name == "level1_race", 30);
            Assert.Equal(true, RoomProperty("PARTYSTART"));
            long session = (long)RoomProperty("t_sid");
            var game = RoundTests.PlayingWithRival();
            var frame = game.Frames.Verified;
            Assert.Equal((ulong)me, frame.GetRunTimePlayer(0).BackboneUserId);
            Assert.Equal(match.GetMatchUserById(me).TeamId, frame.GetRunTimePlayer(0).BackboneTeamId);
            frame.GetRunTimePlayer(1).BackboneUserId = 9001;
            frame.GetRunTimePlayer(1).BackboneTeamId = 1;
            frame.ResolveDictionary(frame.Global->Placement).Add(1, 1);
            frame.ResolveDictionary(frame.Global->Placement).Add(0, 2);

            RoundTests.EndRound(game, 1, new[] { 1 }, new[] { 0 });
            TestWorld.RunUntil(() => match.GameSessions.Count == 1);
            Assert.Equal(session, match.GameSessions[0].Id);
            Assert.Equal(new[] { (9001L, 1), (me, 2) }, match.GameSessions[0].Users.Select(u => (u.UserId, u.Place)).OrderBy(u => u.Item2));
            Assert.Equal(TournamentMatchStatus.Finished, match.Status);
            Assert.Equal(7, match.GetMatchUserById(me).TeamPoints);
        }
        finally
        {
            TournamentMatchHandler.RecentPlayedTournament = 0;
        }
    }

    [Fact]
    public void AFinishedMatchJoinedWithoutARoomIsFollowedWithoutFault()
    {
        try
        {
            TournamentTests.BeginSignedIn();
            var service = BackboneServer.Instance;
            long me = BackboneManager.Client.User.UserId;
            Assert.Null(service.Signup(101, me));
            service.Tick(DateTime.UtcNow.AddMinutes(11));
            var match = service.GetTournament(101).UserActiveMatch;
            service.CheckIn(match, me);
            service.Tick(match.Deadline.AddMinutes(1));
            Assert.Equal(TournamentMatchStatus.Finished, match.Status);

            var hub = TournamentTests.OpenHub(101);
            var controller = (ITournamentHubController)typeof(GUITournamentHubScreen)
                .GetField("tournamentHubController", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hub);
            using (var log = new DeveloperPanelTests.Log())
            {
                controller.JoinTournamentMatch(match, UnityEngine.Object.FindObjectOfType<TournamentMatchHandler>());
                TournamentTests.RunFor(3);
                Assert.Null(MultiplayerRoomManager.GetPhotonClient());
                Assert.DoesNotContain("[Exception]", log.Text);
            }
        }
        finally
        {
            TournamentMatchHandler.RecentPlayedTournament = 0;
        }
    }

    [Fact]
    public void APartyMemberGetsReadyOnlyAfterTheCaptainAndLeavingTheMatchLeavesItsRoom()
    {
        try
        {
            TournamentTests.BeginSignedIn();
            var service = BackboneServer.Instance;
            long me = BackboneManager.Client.User.UserId;
            foreach (long user in new[] { 9005, me, 9006, 9007 }) Assert.Null(service.Signup(102, user));
            foreach (var (captain, member) in new[] { (9005L, me), (9006L, 9007L) })
            {
                Assert.Equal(TournamentAcceptPartyStatus.Succeeded, service.AcceptPartyCode(102, member, service.CreatePartyCode(102, captain)));
            }
            service.Tick(DateTime.UtcNow.AddMinutes(181));
            var match = service.GetTournament(102).UserActiveMatch;

            var hub = TournamentTests.OpenHub(102);
            TournamentTests.Click(hub, "ActiveMatch/Play");
            Assert.Equal("Loading next match... (Waiting for captain)", TournamentTests.Text(hub, "ActiveMatch/Panel/Loading/Status"));
            TournamentTests.RunFor(6);
            Assert.False(match.GetMatchUserById(me).IsCheckedIn);

            service.CheckIn(match, 9005);
            TestWorld.RunUntil(() => match.GetMatchUserById(me).IsCheckedIn && MultiplayerRoomManager.GetPhotonClient()?.InRoom == true);
            Assert.Equal("PARTY_ROOM" + match.Secret + "_0", MultiplayerRoomManager.GetPhotonClient().CurrentRoom.Name);
            TestWorld.RunUntil(() => TournamentTests.Text(hub, "ActiveMatch/Panel/Content/Status/Text").StartsWith("Waiting for opponents to join... | "));

            TournamentTests.Click(hub, "ActiveMatch/Panel/Leave");
            TestWorld.RunUntil(() => !MultiplayerRoomManager.GetPhotonClient().IsConnected);
            Assert.False(TournamentTests.Child(hub, "ActiveMatch/Panel").activeSelf);
            TournamentTests.RunFor(2);
            Assert.False(MultiplayerRoomManager.GetPhotonClient().IsConnected);
        }
        finally
        {
            TournamentMatchHandler.RecentPlayedTournament = 0;
        }
    }
}
