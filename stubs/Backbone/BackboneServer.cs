// Stand-in for the Backbone tournament server: an in-memory service seeded from tournaments.json (its times are minutes
// from the service's start). It keeps users, registrations, parties, invites, matches and game sessions, and runs each
// tournament from the clock and the results it is sent. A phase is played in rounds: each round puts the teams still in
// (in the order of the last round's matches and places) into matches of MaxTeamsPerMatch, within their group when
// the phase plays in groups, within their bracket in a double elimination (Results.cs); a match's places win it
// where the round's point table says so, for teams that checked in. A team with MaxLoses losses (if MaxLoses > 0) is
// out; after the last round the best MaxTeams of the next phase go on, and after the last phase everyone is placed.
// A match with too few checked-in teams when pairing time ends is decided as it stands (a walkover), and so is one still
// open at its deadline. Every method takes the acting user's id, so a test may act as other players.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nornevia.Backbone.GameSessions;
using Nornevia.Backbone.Notifications;
using Nornevia.Backbone.Profiles;
using Nornevia.Backbone.Season;
using Nornevia.Backbone.Tournaments;
using Nornevia.Backbone.User;
using Newtonsoft.Json;

namespace Nornevia.Backbone
{
    public partial class BackboneServer
    {
        static BackboneServer instance;
        public static BackboneServer Instance => instance ?? (instance = Load());

        // The service lives in the game's process: a new play session starts it afresh from its data file.
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        static void Restart() { instance = null; }

        internal static long Viewer => BackboneManager.Client?.User?.UserId ?? 0;

        const string CodeChars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        readonly Random random = new Random();
        readonly List<UserProfile> users = new List<UserProfile>();
        readonly List<Tournament> tournaments = new List<Tournament>();
        readonly List<TournamentPartyInviteNotification> invites = new List<TournamentPartyInviteNotification>();
        long nextId = 1000000;

        readonly List<string> games;
        internal Dictionary<string, string> GameProperties { get; }
        internal SeasonInfo Season { get; }

        class Seed
        {
            public List<string> Games = new List<string>();
            public Dictionary<string, string> GameProperties = new Dictionary<string, string>();
            public SeasonInfo Season = new SeasonInfo();
            public List<SeedUser> Users = new List<SeedUser>();
            public List<Tournament> Tournaments = new List<Tournament>();
        }

        class SeedUser
        {
            public long UserId;
            public string Nick;
        }

        static BackboneServer Load()
        {
            var assembly = typeof(BackboneServer).Assembly;
            string name = assembly.GetManifestResourceNames().First(n => n.EndsWith("tournaments.json"));
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
                return new BackboneServer(JsonConvert.DeserializeObject<Seed>(reader.ReadToEnd()), DateTime.UtcNow);
        }

        BackboneServer(Seed seed, DateTime now)
        {
            games = seed.Games;
            GameProperties = seed.GameProperties;
            Season = seed.Season;
            foreach (var u in seed.Users) users.Add(NewUser(u.UserId, u.Nick));
            foreach (var t in seed.Tournaments)
            {
                t.InvitationOpenTime = now.AddMinutes(t.RegistrationOpensInMinutes);
                t.Time = now.AddMinutes(t.StartsInMinutes);
                t.Status = now < t.InvitationOpenTime ? TournamentStatus.Pending : TournamentStatus.Active;
                foreach (var p in t.Phases) p.Tournament = t;
                foreach (var members in t.SeedTeams)
                {
                    var team = new Team { PartyId = NextId() };
                    team.Members.AddRange(members);
                    t.Teams.Add(team);
                }
                tournaments.Add(t);
            }
        }

        long NextId() => nextId++;

        static UserProfile NewUser(long id, string nick) => new UserProfile { UserId = id, UserNick = nick ?? "", NickHash = (int)(1000 + id % 9000) };

        string NewCode(int length) => new string(Enumerable.Range(0, length).Select(_ => CodeChars[random.Next(CodeChars.Length)]).ToArray());

        internal string NickOf(long userId) => users.Find(u => u.UserId == userId)?.UserNick ?? "";

        // The games whose clients the service serves.
        internal bool KnowsGame(string gameId) => games.Contains(gameId);

        public IEnumerable<Tournament> Tournaments => tournaments;
        public Tournament GetTournament(long id) => tournaments.Find(t => t.Id == id);

        // ---- users ----

        public UserProfile Login(LoginProvider provider, out string error)
        {
            error = null;
            if (provider == null || string.IsNullOrEmpty(provider.LoginId))
            {
                error = "The login has no id.";
                return null;
            }
            var user = users.Find(u => u.GetLoginId(provider.Type) == provider.LoginId);
            if (user == null)
            {
                if (!provider.CreateAccount)
                {
                    error = "No account for this login.";
                    return null;
                }
                user = NewUser(NextId(), provider.Nick);
                user.Logins[provider.Type] = provider.LoginId;
                users.Add(user);
            }
            user.LastUpdate = DateTime.UtcNow;
            return user;
        }

        public bool ChangeNickname(long userId, string nick)
        {
            var user = users.Find(u => u.UserId == userId);
            if (user == null || string.IsNullOrEmpty(nick)) return false;
            user.UserNick = nick;
            return true;
        }

        // ---- registration and parties ----

        // Null when signed up, else why not.
        public string Signup(long tournamentId, long userId)
        {
            var t = GetTournament(tournamentId);
            if (userId == 0) return "Not logged in.";
            if (t == null) return "No such tournament.";
            if (t.Status != TournamentStatus.Active) return "Registration is not open.";
            if (t.TeamOf(userId) != null) return "Already signed up.";
            if (t.IsInvitationOnly) return "This tournament is only for invited players.";
            if (t.CurrentInvites >= t.MaxInvites) return "This tournament is full.";
            var team = new Team { PartyId = NextId() };
            team.Members.Add(userId);
            t.Teams.Add(team);
            t.Revision++;
            return null;
        }

        public string CreatePartyCode(long tournamentId, long userId)
        {
            var t = GetTournament(tournamentId);
            var team = t?.TeamOf(userId);
            if (team == null || t.Status != TournamentStatus.Active) return null;
            if (team.Code == null)
            {
                do team.Code = NewCode(6); while (t.Teams.Any(x => x != team && x.Code == team.Code));
                t.Revision++;
            }
            return team.Code;
        }

        public TournamentCreatePartyInviteStatus InviteToParty(long tournamentId, long userId, string nick, int hash, out string error)
        {
            error = null;
            var t = GetTournament(tournamentId);
            if (t == null) return TournamentCreatePartyInviteStatus.InvalidParameters;
            var team = t.TeamOf(userId);
            var target = users.Find(u => u.UserNick == nick && u.NickHash == hash);
            if (team == null) error = "Sign up for the tournament first.";
            else if (target == null) error = string.Format("There is no player {0}#{1}.", nick, hash);
            else if (target.UserId == userId) error = "You cannot invite yourself.";
            if (error != null) return TournamentCreatePartyInviteStatus.Failed;
            invites.Add(new TournamentPartyInviteNotification
            {
                Id = NextId(),
                Type = NotificationType.TournamentPartyInvite,
                UserId = target.UserId,
                TournamentId = t.Id,
                PartyInviteId = NextId(),
                PartyId = team.PartyId,
                Message = NickOf(userId) + users.Find(u => u.UserId == userId)?.UserNickHash
            });
            return TournamentCreatePartyInviteStatus.Succeeded;
        }

        public List<Notification> NotificationsOf(long userId) => invites.Where(n => n.UserId == userId).Cast<Notification>().ToList();

        internal TournamentPartyInviteNotification FindInvite(long userId, long inviteId) => invites.Find(n => n.UserId == userId && n.PartyInviteId == inviteId);

        public TournamentAcceptPartyStatus AcceptPartyInvite(long tournamentId, long userId, long inviteId)
        {
            var invite = FindInvite(userId, inviteId);
            var t = GetTournament(tournamentId);
            if (invite == null || t == null || invite.TournamentId != tournamentId) return TournamentAcceptPartyStatus.NotFound;
            if (invite.IsDismissed) return TournamentAcceptPartyStatus.Expired;
            var team = t.Teams.Find(x => x.PartyId == invite.PartyId && x.Status != TournamentUserStatus.Withdrawn);
            if (team == null) return TournamentAcceptPartyStatus.Expired;
            var status = Join(t, team, userId);
            if (status == TournamentAcceptPartyStatus.Succeeded) invite.IsDismissed = true;
            return status;
        }

        public TournamentAcceptPartyStatus AcceptPartyCode(long tournamentId, long userId, string code)
        {
            var t = GetTournament(tournamentId);
            if (t == null) return TournamentAcceptPartyStatus.NotFound;
            if (code == null || code.Length != 6) return TournamentAcceptPartyStatus.MalformedInvite;
            var team = t.Teams.Find(x => x.Status != TournamentUserStatus.Withdrawn && string.Equals(x.Code, code, StringComparison.OrdinalIgnoreCase));
            return team == null ? TournamentAcceptPartyStatus.NotFound : Join(t, team, userId);
        }

        public bool DeclinePartyInvite(long userId, long inviteId)
        {
            var invite = FindInvite(userId, inviteId);
            if (invite == null) return false;
            invite.IsDismissed = true;
            return true;
        }

        TournamentAcceptPartyStatus Join(Tournament t, Team team, long userId)
        {
            if (t.Status != TournamentStatus.Active) return TournamentAcceptPartyStatus.RegistrationClosed;
            var own = t.TeamOf(userId);
            if (own == null) return TournamentAcceptPartyStatus.NotSignedUp;
            if (own == team) return TournamentAcceptPartyStatus.Succeeded;
            if (team.Members.Count >= t.PartySize) return TournamentAcceptPartyStatus.PartyFull;
            own.Members.Remove(userId);
            if (own.Members.Count == 0) t.Teams.Remove(own);
            team.Members.Add(userId);
            t.Revision++;
            return TournamentAcceptPartyStatus.Succeeded;
        }

        // The leader removes a member, or a member leaves; the one who goes keeps a party of their own. Leaving a party of
        // one withdraws from the tournament.
        public TournamentRemoveUserStatus RemovePartyUser(long tournamentId, long userId, long removedUserId)
        {
            var t = GetTournament(tournamentId);
            var team = t?.TeamOf(userId);
            if (team == null || !team.Members.Contains(removedUserId)) return TournamentRemoveUserStatus.UnknownEntry;
            if (t.Status != TournamentStatus.Active) return TournamentRemoveUserStatus.NotYetOpen;
            if (removedUserId != userId && team.Members[0] != userId) return TournamentRemoveUserStatus.NotLeader;
            if (team.Members.Count == 1)
            {
                team.Status = TournamentUserStatus.Withdrawn;
            }
            else
            {
                team.Members.Remove(removedUserId);
                var own = new Team { PartyId = NextId() };
                own.Members.Add(removedUserId);
                t.Teams.Add(own);
            }
            t.Revision++;
            return TournamentRemoveUserStatus.Success;
        }

        // ---- matches and game sessions ----

        // A party member checks in once their captain has.
        public void CheckIn(TournamentMatch match, long userId)
        {
            var user = match.GetMatchUserById(userId);
            if (user == null || user.IsCheckedIn || !match.IsOpen) return;
            long captain = match.Teams[user.TeamId - 1].Members[0];
            if (captain != userId && !match.GetMatchUserById(captain).IsCheckedIn) return;
            user.IsCheckedIn = true;
            match.Tournament.GetTournamentPhaseById(match.PhaseId).ScoreOf(match.Teams[user.TeamId - 1]).CheckedIn.Add(userId);
            match.Revision++;
            match.Tournament.Revision++;
        }

        TournamentMatch FindMatch(long matchId) => tournaments.SelectMany(t => t.AllMatches).FirstOrDefault(m => m.Id == matchId);

        // The open game of the match, made from the given players of the match if there is none yet.
        public GameSession CreateGameSession(IEnumerable<TournamentMatch.User> players, long matchId, byte type)
        {
            var match = FindMatch(matchId);
            if (match == null || !match.IsOpen) return null;
            if (match.OpenSession == null)
            {
                var list = players.Where(p => match.GetMatchUserById(p.UserId) != null).Select(p => new GameSession.User(p.UserId, p.TeamId)).ToList();
                if (list.Count == 0) return null;
                match.OpenSession = new GameSession(NextId(), type, list, match.Id);
                match.Status = TournamentMatchStatus.Playing;
                match.Revision++;
                match.Tournament.Revision++;
            }
            var open = match.OpenSession;
            return new GameSession(open.Id, open.Type, open.Users.Select(u => new GameSession.User(u.UserId, u.TeamId)).ToList(), open.MatchId);
        }

        // Counts the places of the match's open game; the same game sent again is taken as already counted.
        public bool SubmitGameSession(GameSession session, byte[] replay)
        {
            var match = session == null ? null : FindMatch(session.MatchId);
            if (match == null) return false;
            if (match.GameSessions.Any(s => s.Id == session.Id)) return true;
            if (match.OpenSession == null || match.OpenSession.Id != session.Id) return false;

            var t = match.Tournament;
            var phase = t.GetTournamentPhaseById(match.PhaseId);
            var round = phase.GetRoundById(match.RoundId);
            var played = new GameSession(session.Id, session.Type,
                session.Users.Select(u => new GameSession.User(u.UserId, u.TeamId) { Place = u.Place }).ToList(), match.Id)
            {
                PlayDate = session.PlayDate,
                PlayTime = session.PlayTime,
                ReplayData = replay
            };
            played.Replay.Status = replay != null ? ReplayStatus.Uploaded : ReplayStatus.NoReplay;

            // A team's place in the game is its best player's; teams that did not play come last and score nothing.
            var teamIds = Enumerable.Range(1, match.Teams.Count).Select(i => (byte)i)
                .OrderBy(id => played.Users.Where(u => u.TeamId == id && u.Place > 0).Select(u => u.Place).DefaultIfEmpty(int.MaxValue).Min())
                .ToList();
            for (int i = 0; i < teamIds.Count; i++)
            {
                byte teamId = teamIds[i];
                if (!played.Users.Any(u => u.TeamId == teamId)) continue;
                int points = round.PointsFor(i + 1);
                var score = phase.ScoreOf(match.Teams[teamId - 1]);
                score.TotalPoints += points;
                if (i == 0)
                {
                    score.GameWins++;
                    match.GameWins[teamId - 1]++;
                }
                else
                {
                    score.GameLoses++;
                }
                foreach (var user in match.Users.Where(u => u.TeamId == teamId))
                {
                    user.TeamPoints += points;
                    user.MatchPoints += points;
                    var player = played.Users.Find(u => u.UserId == user.UserId);
                    if (player != null) user.UserPoints += round.PointsFor(player.Place);
                }
            }
            match.GameSessions.Add(played);
            match.CurrentGameCount++;
            match.OpenSession = null;
            match.Revision++;
            t.Revision++;
            Rank(phase);
            if (match.CurrentGameCount >= match.MaxGameCount || match.GameWins.Max() * 2 > match.MaxGameCount)
                Conclude(match, DateTime.UtcNow);
            return true;
        }

        public bool LoadReplay(GameSession session)
        {
            var played = FindMatch(session.MatchId)?.GameSessions.Find(s => s.Id == session.Id);
            if (played?.ReplayData == null) return false;
            session.Replay.Status = ReplayStatus.Uploaded;
            session.Replay.IsLoaded = true;
            return true;
        }

        public UserSeasonProfile GetSeasonProfile(long userId)
        {
            var profile = new UserSeasonProfile();
            foreach (var t in tournaments.Where(x => x.Status == TournamentStatus.Finished))
            {
                var team = t.Teams.Find(x => x.FinalPlace > 0 && x.Members.Contains(userId));
                if (team == null || !Showed(t, team)) continue;
                profile.TournamentsPlayedCount++;
                if (team.FinalPlace == 1) profile.TournamentsWinCount++;
                if (!team.PrizeDelivered) continue;
                foreach (var prize in t.Prizes.Where(p => p.FromPlace <= team.FinalPlace && team.FinalPlace <= p.ToPlace))
                    foreach (var item in prize.Items)
                        profile.TournamentWinnings.Add(new UserSeasonProfile.PrizeItem { ItemId = item.Id, Amount = item.Amount, ItemType = item.Type });
            }
            var games = tournaments.SelectMany(t => t.AllMatches).SelectMany(m => m.GameSessions).Where(s => s.Users.Any(u => u.UserId == userId));
            foreach (var type in games.GroupBy(s => s.Type))
                profile.GameSessionTypeCountStats.Add(new GameSessionTypeCount { Type = type.Key, TotalGames = type.Count() });
            return profile;
        }

        // ---- the clock ----

        public void Tick(DateTime now)
        {
            foreach (var t in tournaments)
            {
                if (t.Status == TournamentStatus.Pending || t.Status == TournamentStatus.Active)
                {
                    if (now >= t.Time)
                    {
                        Start(t);
                    }
                    else if (now >= t.InvitationOpenTime && t.Status == TournamentStatus.Pending)
                    {
                        t.Status = TournamentStatus.Active;
                        t.Revision++;
                    }
                }
                while (t.Status == TournamentStatus.RUNNING)
                {
                    var due = t.AllMatches.Where(m => m.IsOpen).OrderBy(DueTime).FirstOrDefault();
                    if (due == null || DueTime(due) > now) break;
                    Conclude(due, DueTime(due));
                }
            }
        }

        static DateTime DueTime(TournamentMatch m)
        {
            var phase = m.Tournament.GetTournamentPhaseById(m.PhaseId);
            bool unpaired = m.OpenSession == null && m.CurrentGameCount == 0 && m.PartiallyCheckedInTeamCount < phase.MinTeamsPerMatch;
            return unpaired ? m.StartDeadline : m.EndTime;
        }

        void Start(Tournament t)
        {
            t.Status = TournamentStatus.RUNNING;
            t.Revision++;
            foreach (var team in t.Teams.Where(x => x.Status == TournamentUserStatus.Enrolled))
                team.Status = team.Members.Count == t.PartySize ? TournamentUserStatus.ACTIVE : TournamentUserStatus.PartyNotFull;
            var first = t.Phases[0];
            var entrants = t.Teams.Where(x => x.Status == TournamentUserStatus.ACTIVE).Take(first.MaxTeams).ToList();
            if (entrants.Count == 0 || entrants.Count < first.MinTeamsPerMatch)
                t.Status = TournamentStatus.Canceled;
            else
                StartPhase(t, first, entrants, t.Time);
        }

        void StartPhase(Tournament t, TournamentPhase phase, List<Team> entrants, DateTime at)
        {
            t.CurrentPhaseId = phase.Id;
            phase.Scores.Clear();
            phase.Scores.AddRange(entrants.Select((team, i) => new TournamentScore(team) { GroupId = GroupOf(phase, i, entrants.Count) }));
            Rank(phase);
            StartRound(t, phase, 1, entrants, at);
        }

        void StartRound(Tournament t, TournamentPhase phase, int roundId, List<Team> teams, DateTime at)
        {
            var round = phase.GetRoundById(roundId);
            if (round == null || teams.Count == 0 || teams.Count < phase.MinTeamsPerMatch || (roundId > 1 && teams.Count == 1 && phase.MaxLoses > 0))
            {
                EndPhase(t, phase, at);
                return;
            }
            t.CurrentRoundId = roundId;
            t.RoundStart = at;
            t.Revision++;
            var matches = new List<TournamentMatch>();
            int size = Math.Max(1, phase.MaxTeamsPerMatch);
            var chunks = phase.Type == TournamentPhaseType.DoubleEliminationBracket ? BracketChunks(phase, roundId, teams, size) : Chunks(phase, teams, size);
            for (int i = 0; i < chunks.Count; i++)
            {
                var match = new TournamentMatch
                {
                    Id = NextId(), MatchId = chunks[i].Number, GroupId = chunks[i].Group, PhaseId = phase.Id, RoundId = roundId,
                    Status = TournamentMatchStatus.Waiting, MaxGameCount = round.MaxGameCount, Secret = NewCode(8),
                    Deadline = at.AddMinutes(round.MaxLength), Tournament = t
                };
                match.EndTime = match.Deadline;
                match.StartDeadline = at.AddMinutes(round.MaxLength - round.MinGameLength * round.MaxGameCount);
                match.Teams = chunks[i].Teams;
                match.LoserBracket = phase.Type == TournamentPhaseType.DoubleEliminationBracket && match.Teams.All(team => phase.ScoreOf(team).MatchLoses > 0);
                match.GameWins = new int[match.Teams.Count];
                for (int k = 0; k < match.Teams.Count; k++)
                    foreach (var id in match.Teams[k].Members)
                        match.Users.Add(new TournamentMatch.User { UserId = id, TeamId = (byte)(k + 1), Nick = NickOf(id) });
                t.AllMatches.Add(match);
                matches.Add(match);
            }
            // Teams left without enough opponents go through (a bye).
            foreach (var bye in matches.Where(m => m.Teams.Count < phase.MinTeamsPerMatch))
                Conclude(bye, at);
        }

        // Places the match's teams by games won, points and check-in, and ends the round when it was its last open match.
        void Conclude(TournamentMatch match, DateTime at)
        {
            var t = match.Tournament;
            var phase = t.GetTournamentPhaseById(match.PhaseId);
            var round = phase.GetRoundById(match.RoundId);
            bool bye = match.Teams.Count < phase.MinTeamsPerMatch;
            Func<Team, int> teamIndex = team => match.Teams.IndexOf(team);
            match.Standing = match.Teams
                .OrderByDescending(team => match.GameWins[teamIndex(team)])
                .ThenByDescending(team => match.Users.First(u => u.TeamId == teamIndex(team) + 1).TeamPoints)
                .ThenByDescending(team => match.Users.Any(u => u.TeamId == teamIndex(team) + 1 && u.IsCheckedIn))
                .ToList();
            for (int i = 0; i < match.Standing.Count; i++)
            {
                var team = match.Standing[i];
                byte teamId = (byte)(teamIndex(team) + 1);
                bool checkedIn = match.Users.Any(u => u.TeamId == teamId && u.IsCheckedIn);
                bool win = bye || (checkedIn && round.WinsAt(i + 1));
                foreach (var user in match.Users.Where(u => u.TeamId == teamId)) user.IsWinner = win;
                var score = phase.ScoreOf(team);
                score.TotalRounds++;
                if (win) score.MatchWins++;
                else score.MatchLoses++;
            }
            match.OpenSession = null;
            match.Status = TournamentMatchStatus.Finished;
            match.Revision++;
            t.Revision++;
            Rank(phase);

            var roundMatches = t.AllMatches.Where(m => m.PhaseId == phase.Id && m.RoundId == match.RoundId).ToList();
            // A double elimination round also pairs the teams that waited.
            var next = phase.Type == TournamentPhaseType.DoubleEliminationBracket ? phase.Scores.Select(s => s.Team) : roundMatches.SelectMany(m => m.Standing);
            if (t.CurrentPhaseId == phase.Id && t.CurrentRoundId == match.RoundId && roundMatches.All(m => !m.IsOpen))
                StartRound(t, phase, match.RoundId + 1, next.Where(team => !phase.IsOut(team)).ToList(), at);
        }

        void EndPhase(Tournament t, TournamentPhase phase, DateTime at)
        {
            int index = t.Phases.IndexOf(phase);
            if (index + 1 < t.Phases.Count)
            {
                var next = t.Phases[index + 1];
                var entrants = phase.Scores.Where(s => !phase.IsOut(s.Team) && s.Position <= Quota(phase, next)).OrderBy(s => s.Position).Select(s => s.Team).Take(next.MaxTeams).ToList();
                if (entrants.Count > 0 && entrants.Count >= next.MinTeamsPerMatch)
                {
                    StartPhase(t, next, entrants, at);
                    return;
                }
            }
            Finish(t);
        }

        // Final places: the last phase's standing first, then those of each earlier phase; teams that never checked in
        // come after all others and get no prize.
        void Finish(Tournament t)
        {
            var placed = new List<Team>();
            for (int i = t.Phases.Count - 1; i >= 0; i--)
                placed.AddRange(t.Phases[i].Scores.Select(s => s.Team).Where(team => !placed.Contains(team)));
            placed = placed.OrderByDescending(team => Showed(t, team)).ToList();
            for (int i = 0; i < placed.Count; i++)
            {
                placed[i].FinalPlace = i + 1;
                placed[i].PrizeDelivered = Showed(t, placed[i]) && t.Prizes.Any(p => p.FromPlace <= i + 1 && i + 1 <= p.ToPlace);
            }
            foreach (var team in t.Teams.Where(x => x.Status == TournamentUserStatus.ACTIVE))
                team.Status = TournamentUserStatus.Finished;
            t.Status = TournamentStatus.Finished;
            t.Revision++;
        }

        static bool Showed(Tournament t, Team team) => t.Phases.Any(p => p.ScoreOf(team)?.IsCheckedIn == true);

        // Standing in a phase: teams still in first, then rounds played, points, check-in, match wins and game wins.
        static void Rank(TournamentPhase phase)
        {
            var ranked = phase.Scores
                .OrderBy(s => phase.IsOut(s.Team))
                .ThenByDescending(s => s.TotalRounds)
                .ThenByDescending(s => s.TotalPoints)
                .ThenByDescending(s => s.IsCheckedIn)
                .ThenByDescending(s => s.MatchWins)
                .ThenByDescending(s => s.GameWins)
                .ToList();
            phase.Scores.Clear();
            phase.Scores.AddRange(ranked);
            foreach (var group in ranked.GroupBy(s => s.GroupId))
            {
                int place = 0;
                foreach (var score in group) score.Position = ++place;
            }
        }
    }
}
