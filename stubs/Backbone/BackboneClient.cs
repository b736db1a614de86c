// Stand-in for the Backbone SDK's client: every request goes to the in-memory service (BackboneServer) as the logged-in
// user and answers through a yieldable AsyncOperation; the client keeps what it has loaded (tournament list, notifications,
// season profile) and the hub and match controllers it has handed out.
using System;
using System.Collections.Generic;
using System.Linq;
using Nornevia.Backbone.Core;
using Nornevia.Backbone.GameSessions;
using Nornevia.Backbone.Notifications;
using Nornevia.Backbone.Operations;
using Nornevia.Backbone.Profiles;
using Nornevia.Backbone.Season;
using Nornevia.Backbone.Tournaments;
using Nornevia.Backbone.User;

namespace Nornevia.Backbone
{
    public class GameInfo
    {
        public IDictionary<string, string> CustomProperties { get; internal set; } = new Dictionary<string, string>();
    }

    public class BackboneClient
    {
        readonly BackboneServer server = BackboneServer.Instance;

        internal BackboneClient()
        {
            Game.CustomProperties = new Dictionary<string, string>(server.GameProperties);
            Season.Season = server.Season;
        }

        public UserProfile User { get; private set; }
        public GameInfo Game { get; } = new GameInfo();
        public TournamentData Tournaments { get; } = new TournamentData();
        public NotificationData Notifications { get; } = new NotificationData();
        public SeasonData Season { get; } = new SeasonData();

        internal TournamentHub Hub { get; private set; }
        internal TournamentMatchController Match { get; private set; }

        long Me => User?.UserId ?? 0;

        AsyncOperation<T> Call<T>(Func<T> request)
        {
            return new AsyncOperation<T>(() =>
            {
                server.Tick(ServerTime.UtcNow);
                return request();
            });
        }

        internal void Tick()
        {
            server.Tick(ServerTime.UtcNow);
            Match?.Tick();
            Hub?.Tick();
        }

        // ---- session and user ----

        public AsyncOperation<OperationResult> Login(LoginProvider provider)
        {
            return Call(() =>
            {
                var user = server.Login(provider, out string error);
                if (user != null) User = user;
                return new OperationResult(error);
            });
        }

        public AsyncOperation<bool> Logout()
        {
            return Call(() =>
            {
                DisconnectTournamentHub();
                LeaveMatch();
                User = null;
                return true;
            });
        }

        public AsyncOperation<bool> SynchUser(bool full)
        {
            return Call(() =>
            {
                if (User == null) return false;
                User.LastUpdate = ServerTime.UtcNow;
                return true;
            });
        }

        public AsyncOperation<bool> ChangeNickname(string nickname) => Call(() => server.ChangeNickname(Me, nickname));

        // ---- tournament data ----

        public AsyncOperation<IEnumerable<Tournament>> LoadTournamentList()
        {
            return Call<IEnumerable<Tournament>>(() =>
            {
                var until = ServerTime.UtcNow + TournamentData.tournamentListUntilOffset;
                var list = server.Tournaments.Where(t => t.Time <= until).ToList();
                Tournaments.SetList(list, ServerTime.UtcNow);
                return list;
            });
        }

        public AsyncOperation<Tournament> LoadTournament(long tournamentId)
        {
            return Call(() =>
            {
                var t = server.GetTournament(tournamentId);
                if (t == null) return null;
                t.HasAllDataLoaded = true;
                Tournaments.Add(t);
                return t;
            });
        }

        public AsyncOperation<Tournament> LoadTournament(Tournament tournament) => LoadTournament(tournament.Id);

        public AsyncOperation<List<TournamentMatch>> LoadTournamentMatches(long tournamentId, long[] matchIds)
        {
            return Call(() => server.GetTournament(tournamentId)?.AllMatches.Where(m => matchIds.Contains(m.Id)).ToList() ?? new List<TournamentMatch>());
        }

        public AsyncOperation<MatchesPaginatedResult> LoadTournamentMatches(long tournamentId, int phaseId, int fromRoundId, int toRoundId,
            int perPage, int page, bool userMatchesOnly = false, int groupId = 0)
        {
            return Call(() =>
            {
                var t = server.GetTournament(tournamentId);
                var matches = t == null ? new List<TournamentMatch>() : t.AllMatches
                    .Where(m => m.PhaseId == phaseId && m.RoundId >= fromRoundId && m.RoundId <= toRoundId && (groupId == 0 || m.GroupId == groupId))
                    .Where(m => !userMatchesOnly || m.GetMatchUserById(Me) != null).ToList();
                return new MatchesPaginatedResult(matches, perPage, page, t == null ? "No such tournament." : null);
            });
        }

        public AsyncOperation<List<TournamentMatch>> LoadTournamentMatchesAll(long tournamentId, int phaseId, int groupId)
        {
            return Call(() => server.GetTournament(tournamentId)?.AllMatches
                .Where(m => m.PhaseId == phaseId && (groupId == 0 || m.GroupId == groupId)).ToList() ?? new List<TournamentMatch>());
        }

        public AsyncOperation<ScoresPaginatedResult> LoadTournamentScores(long tournamentId, int phaseId, int perPage, int page, int groupId)
        {
            return Call(() =>
            {
                var phase = server.GetTournament(tournamentId)?.GetTournamentPhaseById(phaseId);
                var scores = phase == null ? new List<TournamentScore>() : phase.Scores.Where(s => groupId == 0 || s.GroupId == groupId).ToList();
                return new ScoresPaginatedResult(scores, perPage, page, phase == null ? "No such tournament phase." : null);
            });
        }

        // The match's games are kept with the match, so they are there once this answers.
        public AsyncOperation<List<GameSession>> LoadTournamentMatchGameSessions(TournamentMatch match) => Call(() => match.GameSessions);

        public AsyncOperation<List<Notification>> LoadNotifications()
        {
            return Call(() =>
            {
                var list = server.NotificationsOf(Me);
                Notifications.Set(list);
                return list;
            });
        }

        public AsyncOperation<UserSeasonProfile> LoadUserSeasonProfile(long userId, SeasonInfo season)
        {
            return Call(() => Season.UserSeasonProfile = server.GetSeasonProfile(userId));
        }

        // ---- registration and parties ----

        public AsyncOperation<OperationResult> SignupForTournament(long tournamentId) => Call(() => new OperationResult(server.Signup(tournamentId, Me)));

        public AsyncOperation<PartyCodeResult> CreatePartyCodeForTournament(long tournamentId)
        {
            return Call(() =>
            {
                string code = server.CreatePartyCode(tournamentId, Me);
                return new PartyCodeResult { PartyCode = code, Status = code != null ? TournamentCreatePartyCodeStatus.Success : TournamentCreatePartyCodeStatus.Failed };
            });
        }

        public AsyncOperation<PartyInviteResult> CreatePartyInviteForTournament(long tournamentId, string nick, int hash)
        {
            return Call(() =>
            {
                var status = server.InviteToParty(tournamentId, Me, nick, hash, out string error);
                return new PartyInviteResult(status, error);
            });
        }

        public AsyncOperation<TournamentRemoveUserStatus> RemovePartyUser(long tournamentId, long userId) => Call(() => server.RemovePartyUser(tournamentId, Me, userId));

        public AsyncOperation<TournamentAcceptPartyStatus> AcceptPartyInvite(long tournamentId, string partyCode) => Call(() => server.AcceptPartyCode(tournamentId, Me, partyCode));

        // The invite shows as processing until the answer comes.
        public AsyncOperation<TournamentAcceptPartyStatus> AcceptPartyInvite(long tournamentId, long partyInviteId)
        {
            var invite = server.FindInvite(Me, partyInviteId);
            if (invite != null) invite.Processing = true;
            return Call(() =>
            {
                if (invite != null) invite.Processing = false;
                return server.AcceptPartyInvite(tournamentId, Me, partyInviteId);
            });
        }

        public AsyncOperation<bool> DeclinePartyInvite(long partyInviteId)
        {
            var invite = server.FindInvite(Me, partyInviteId);
            if (invite != null) invite.Processing = true;
            return Call(() =>
            {
                if (invite != null) invite.Processing = false;
                return server.DeclinePartyInvite(Me, partyInviteId);
            });
        }

        // ---- game sessions ----

        public AsyncOperation<GameSession> CreateGameSession(IEnumerable<TournamentMatch.User> users, long matchId, byte type = 0)
        {
            var players = users.ToList();
            return Call(() => server.CreateGameSession(players, matchId, type));
        }

        public AsyncOperation<bool> SubmitGameSession(GameSession session, byte[] replay) => Call(() => server.SubmitGameSession(session, replay));

        public AsyncOperation<bool> DownloadGameSessionReplay(GameSession session) => Call(() => server.LoadReplay(session));

        // ---- hub ----

        public void ConnectTournamentHub(ITournamentHubCallbackHandler handler, Tournament tournament)
        {
            Hub = new TournamentHub(this, handler, tournament);
        }

        public void DisconnectTournamentHub()
        {
            Hub = null;
        }

        internal void JoinMatch(Tournament tournament, TournamentMatch match, ITournamentMatchCallbackHandler handler)
        {
            LeaveMatch();
            Match = new TournamentMatchController(this, tournament, match, handler);
            handler.OnJoinTournamentMatch(tournament, match, Match);
        }

        internal void LeaveMatch()
        {
            var left = Match;
            Match = null;
            left?.Handler.OnLeaveTournamentMatch();
        }

        internal void DropMatch() { Match = null; }
    }
}
