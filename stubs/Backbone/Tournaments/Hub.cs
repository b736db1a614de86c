// Stand-in for the Backbone SDK's tournament hub: the callback interfaces the game implements, and the hub and match
// controllers the client hands it. Both are ticked every frame by BackboneManager; they push status changes and updates
// to the registered handlers (a match the user has not checked in to is ready: SetUserReady checks them in), check the
// user in once the match handler says they are ready, and ask it to start a game
// when enough teams are checked in (all of them, or whoever is there once pairing time is over).
using System;
using System.Collections.Generic;
using System.Linq;
using Nornevia.Backbone.GameSessions;
using Nornevia.Backbone.Notifications;

namespace Nornevia.Backbone.Tournaments
{
    public interface ITournamentHubCallbackHandler
    {
        void OnInitialized(ITournamentHubController controller);
        void OnHubStatusChanged(TournamentHubStatus newStatus);
        void OnTournamentUpdate();
        void OnHubMatchStatusChanged(TournamentHubMatchStatus newStatus);
        void OnHubMatchUpdate();
    }

    public interface ITournamentHubController
    {
        Tournament Tournament { get; }
        TournamentHubStatus Status { get; }
        IEnumerable<TournamentPartyInviteNotification> PartyInvites { get; }
        bool IsMatchHandlerInitialized { get; }
        void SetUserReady();
        void JoinTournamentMatch(TournamentMatch match, ITournamentMatchCallbackHandler handler);
        void LeaveTournamentMatch();
        bool IsUserConnectedToMatch(long userId);
        bool IsUserReadyForMatch(long userId);
    }

    public interface ITournamentMatchCallbackHandler
    {
        bool IsConnectedToGameServerNetwork();
        bool IsGameSessionInProgress();
        bool IsUserConnectedToMatch(long userId);
        bool IsUserReadyForMatch(long userId);
        void OnJoinTournamentMatch(Tournament tournament, TournamentMatch match, ITournamentMatchController controller);
        void OnLeaveTournamentMatch();
        void ReplayGameSession(GameSession session);
        void StartGameSession(IEnumerable<TournamentMatch.User> checkedInUsers);
    }

    public interface ITournamentMatchController
    {
        void ReportStatusChange();
        void ReportJoinedUser(long userId);
        void ReportDisconnectedUser(long userId);
    }

    internal class TournamentHub : ITournamentHubController
    {
        readonly BackboneClient client;
        internal readonly ITournamentHubCallbackHandler Handler;
        bool initialized;
        int revision;

        internal TournamentHub(BackboneClient client, ITournamentHubCallbackHandler handler, Tournament tournament)
        {
            this.client = client;
            Handler = handler;
            Tournament = tournament;
        }

        public Tournament Tournament { get; }
        public TournamentHubStatus Status { get; private set; }
        internal bool IsInitialized => initialized;

        public IEnumerable<TournamentPartyInviteNotification> PartyInvites =>
            BackboneServer.Instance.NotificationsOf(BackboneServer.Viewer).OfType<TournamentPartyInviteNotification>().Where(n => n.TournamentId == Tournament.Id);

        public bool IsMatchHandlerInitialized => client.Match != null && client.Match.Tournament == Tournament;

        public void SetUserReady()
        {
            var match = Tournament.UserActiveMatch;
            if (match != null) BackboneServer.Instance.CheckIn(match, BackboneServer.Viewer);
        }

        public void JoinTournamentMatch(TournamentMatch match, ITournamentMatchCallbackHandler handler)
        {
            var known = match == null ? null : Tournament.GetTournamentMatchById(match.Id);
            if (known != null && handler != null) client.JoinMatch(Tournament, known, handler);
        }

        public void LeaveTournamentMatch()
        {
            if (IsMatchHandlerInitialized) client.LeaveMatch();
        }

        public bool IsUserConnectedToMatch(long userId) => IsMatchHandlerInitialized && client.Match.Handler.IsUserConnectedToMatch(userId);
        public bool IsUserReadyForMatch(long userId) => IsMatchHandlerInitialized && client.Match.Handler.IsUserReadyForMatch(userId);

        TournamentHubStatus Evaluate()
        {
            switch (Tournament.Status)
            {
                case TournamentStatus.Pending:
                    return TournamentHubStatus.REGISTRATION_CLOSED;
                case TournamentStatus.Active:
                    return Tournament.CurrentInvites >= Tournament.MaxInvites ? TournamentHubStatus.REGISTRATION_FULL : TournamentHubStatus.REGISTRATION_FILLING;
                case TournamentStatus.RUNNING:
                    var match = Tournament.UserActiveMatch;
                    if (match == null) return TournamentHubStatus.TOURNAMENT_IN_PROGRESS;
                    if (match.OpenSession != null) return TournamentHubStatus.MATCH_IN_PROGRESS;
                    return match.GetMatchUserById(BackboneServer.Viewer).IsCheckedIn ? TournamentHubStatus.MATCH_LOADED : TournamentHubStatus.MATCH_READY;
                case TournamentStatus.Canceled:
                    return TournamentHubStatus.TOURNAMENT_DESTRUCTED;
                default:
                    return TournamentHubStatus.TOURNAMENT_FINISHED;
            }
        }

        internal void Tick()
        {
            var status = Evaluate();
            if (!initialized)
            {
                initialized = true;
                Status = status;
                revision = Tournament.Revision;
                client.Tournaments.Add(Tournament);
                Tournament.HasAllDataLoaded = true;
                Handler.OnInitialized(this);
                return;
            }
            if (status != Status)
            {
                Status = status;
                Handler.OnHubStatusChanged(status);
            }
            if (revision != Tournament.Revision)
            {
                revision = Tournament.Revision;
                Handler.OnTournamentUpdate();
            }
        }
    }

    internal class TournamentMatchController : ITournamentMatchController
    {
        readonly BackboneClient client;
        internal readonly Tournament Tournament;
        internal readonly TournamentMatch Match;
        internal readonly ITournamentMatchCallbackHandler Handler;
        TournamentHubMatchStatus? reported;
        int revision = -1;
        bool changed;
        DateTime lastStart;

        internal TournamentMatchController(BackboneClient client, Tournament tournament, TournamentMatch match, ITournamentMatchCallbackHandler handler)
        {
            this.client = client;
            Tournament = tournament;
            Match = match;
            Handler = handler;
        }

        public void ReportStatusChange() { changed = true; }
        public void ReportJoinedUser(long userId) { changed = true; }
        public void ReportDisconnectedUser(long userId) { changed = true; }

        TournamentHubMatchStatus Evaluate(long me, TournamentMatch.User self)
        {
            if (!Match.IsOpen) return TournamentHubMatchStatus.MATCH_COMPLETED;
            if (!Handler.IsConnectedToGameServerNetwork()) return TournamentHubMatchStatus.MATCH_SERVER_CONNECTING;
            if (!Handler.IsUserConnectedToMatch(me)) return TournamentHubMatchStatus.MATCH_CONNECTING;
            if (Match.OpenSession != null) return TournamentHubMatchStatus.MATCH_READY;
            if (self != null && Match.Users.Any(u => u.TeamId == self.TeamId && !u.IsCheckedIn)) return TournamentHubMatchStatus.MATCH_FILLING;
            if (Match.PartiallyCheckedInTeamCount < MinTeams) return TournamentHubMatchStatus.MATCH_SEARCHING;
            return Handler.IsGameSessionInProgress() ? TournamentHubMatchStatus.MATCH_LOADING : TournamentHubMatchStatus.MATCH_PREPARED;
        }

        int MinTeams => Math.Max(1, Tournament.GetTournamentPhaseById(Match.PhaseId).MinTeamsPerMatch);

        bool PairingOver()
        {
            var round = Tournament.GetTournamentPhaseById(Match.PhaseId).GetRoundById(Match.RoundId);
            return DateTime.UtcNow >= Tournament.GetMatchNextGameDeadline(Match).AddMinutes(-round.MinGameLength);
        }

        internal void Tick()
        {
            if (Handler is UnityEngine.Object behaviour && behaviour == null)
            {
                client.DropMatch();
                return;
            }
            long me = BackboneServer.Viewer;
            var self = Match.GetMatchUserById(me);
            if (self != null && !self.IsCheckedIn && Match.IsOpen && Handler.IsUserReadyForMatch(me))
                BackboneServer.Instance.CheckIn(Match, me);

            var status = Evaluate(me, self);
            bool waiting = status == TournamentHubMatchStatus.MATCH_FILLING || status == TournamentHubMatchStatus.MATCH_SEARCHING || status == TournamentHubMatchStatus.MATCH_PREPARED;
            if (waiting && self != null && self.IsCheckedIn && Match.PartiallyCheckedInTeamCount >= MinTeams &&
                (Match.Users.All(u => u.IsCheckedIn) || PairingOver()) && DateTime.UtcNow >= lastStart.AddSeconds(1))
            {
                lastStart = DateTime.UtcNow;
                Handler.StartGameSession(Match.GetCheckInTeamUsers().ToList());
            }

            var hub = client.Hub != null && client.Hub.IsInitialized && client.Hub.Tournament == Tournament ? client.Hub.Handler : null;
            if (status != reported)
            {
                reported = status;
                hub?.OnHubMatchStatusChanged(status);
            }
            if (revision != Match.Revision || changed)
            {
                revision = Match.Revision;
                changed = false;
                hub?.OnHubMatchUpdate();
            }
        }
    }
}
