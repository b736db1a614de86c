// Stand-in for the Backbone SDK's tournament data: tournaments, phases, rounds, matches, parties, scores and prizes as
// the service (BackboneServer) keeps them; the members named User*, Invite and Party answer for the logged-in user.
using System;
using System.Collections.Generic;
using System.Linq;
using Nornevia.Backbone.Data.Types;
using Nornevia.Backbone.GameSessions;
using Nornevia.Backbone.Operations;
using Newtonsoft.Json;
using UnityEngine;

namespace Nornevia.Backbone.Data.Types
{
    public class CustomProperties
    {
        public Dictionary<string, string> Properties = new Dictionary<string, string>();
    }

    public class Requirements
    {
        public Dictionary<string, string> CustomRequirements = new Dictionary<string, string>();
    }
}

namespace Nornevia.Backbone.Tournaments
{
    public partial class Tournament
    {
        public long Id;
        public string TournamentName, Description, AdditionalDescription, IconUrl, ImageUrl, StreamUrl, ThemeColor;
        public TournamentType Type;
        public int PartySize = 1;
        public int MaxInvites;
        public bool IsInvitationOnly;
        public CustomProperties CustomProperties = new CustomProperties();
        public Requirements Requirements = new Requirements();
        public List<TournamentPhase> Phases = new List<TournamentPhase>();
        public List<TournamentPrize> Prizes = new List<TournamentPrize>();
        public TournamentEntryFee EntryFee = new TournamentEntryFee();

        [JsonIgnore] public TournamentStatus Status { get; internal set; }
        [JsonIgnore] public DateTime Time { get; internal set; }
        [JsonIgnore] public DateTime InvitationOpenTime { get; internal set; }
        [JsonIgnore] public int CurrentPhaseId { get; internal set; }
        [JsonIgnore] public bool HasAllDataLoaded { get; internal set; }
        [JsonIgnore] public List<TournamentMatch> AllMatches { get; } = new List<TournamentMatch>();
        public int PhaseCount => Phases.Count;
        public int CurrentInvites => Teams.Where(t => t.Status != TournamentUserStatus.Withdrawn).Sum(t => t.Members.Count);

        // Until the current phase's last round must end.
        public DateTime NextPhase
        {
            get
            {
                var phase = GetTournamentPhaseById(CurrentPhaseId);
                if (phase == null) return Time;
                return RoundStart.AddMinutes(phase.Rounds.Where(r => r.Id >= CurrentRoundId).Sum(r => r.MaxLength));
            }
        }

        public TournamentInvite Invite
        {
            get
            {
                var team = Teams.LastOrDefault(t => t.Members.Contains(BackboneServer.Viewer));
                return team == null ? null : new TournamentInvite { Status = team.Status, FinalPlace = team.FinalPlace, PrizeDelivered = team.PrizeDelivered };
            }
        }

        public TournamentParty Party
        {
            get
            {
                var team = TeamOf(BackboneServer.Viewer);
                if (team == null) return null;
                return new TournamentParty
                {
                    PartyId = team.PartyId,
                    PartyCode = team.Code,
                    IsPartyLeader = team.Members[0] == BackboneServer.Viewer,
                    PartyUsers = team.Users(null)
                };
            }
        }

        public TournamentMatch UserActiveMatch => AllMatches.FirstOrDefault(m => m.IsOpen && m.GetMatchUserById(BackboneServer.Viewer) != null);
        public IEnumerable<TournamentMatch> UserMatches => AllMatches.Where(m => m.GetMatchUserById(BackboneServer.Viewer) != null);

        public TournamentPhase GetTournamentPhaseById(int id) => Phases.Find(p => p.Id == id);
        public TournamentMatch GetTournamentMatchById(long id) => AllMatches.Find(m => m.Id == id);

        public DateTime GetMatchStartDeadline(TournamentMatch match)
        {
            return match.Deadline.AddMinutes(-RoundOf(match).MinGameLength * match.MaxGameCount);
        }

        public DateTime GetMatchNextGameDeadline(TournamentMatch match)
        {
            return match.Deadline.AddMinutes(-RoundOf(match).MinGameLength * Math.Max(0, match.MaxGameCount - match.CurrentGameCount - 1));
        }

        // A loser-bracket match merges (its winner meets another loser-bracket winner next) when no winner-bracket match
        // shares its round, so no one drops in, and another loser-bracket match does.
        public bool IsMatchInWinnerBracket(TournamentMatch match) => !match.LoserBracket;
        public bool IsMatchMergingInLoserBracket(TournamentMatch match)
        {
            var round = AllMatches.Where(m => m.PhaseId == match.PhaseId && m.RoundId == match.RoundId).ToList();
            return match.LoserBracket && round.All(m => m.LoserBracket) && round.Count > 1;
        }

        public Color GetThemeColor()
        {
            string hex = (ThemeColor ?? "").TrimStart('#');
            if (hex.Length < 6 || !int.TryParse(hex.Substring(0, 6), System.Globalization.NumberStyles.HexNumber, null, out int rgb))
                return Color.white;
            return new Color((rgb >> 16 & 255) / 255f, (rgb >> 8 & 255) / 255f, (rgb & 255) / 255f, 1f);
        }

        TournamentRound RoundOf(TournamentMatch match) => GetTournamentPhaseById(match.PhaseId).GetRoundById(match.RoundId);

        internal Team TeamOf(long userId) => Teams.FirstOrDefault(t => t.Status != TournamentUserStatus.Withdrawn && t.Members.Contains(userId));

        // Service state: times in the data file are minutes from the service's start.
        [JsonProperty("registrationOpensInMinutes")] internal double RegistrationOpensInMinutes;
        [JsonProperty("startsInMinutes")] internal double StartsInMinutes;
        [JsonProperty("teams")] internal List<List<long>> SeedTeams = new List<List<long>>();
        internal readonly List<Team> Teams = new List<Team>();
        internal int Revision;
        internal int CurrentRoundId;
        internal DateTime RoundStart;
    }

    // A registration: one party, its leader first.
    internal class Team
    {
        public long PartyId;
        public readonly List<long> Members = new List<long>();
        public string Code;
        public TournamentUserStatus Status = TournamentUserStatus.Enrolled;
        public int FinalPlace;
        public bool PrizeDelivered;

        public List<TournamentParty.User> Users(ICollection<long> checkedIn)
        {
            return Members.Select(id => new TournamentParty.User
            {
                UserId = id,
                Nick = BackboneServer.Instance.NickOf(id),
                IsPartyLeader = id == Members[0],
                Status = TournamentUserStatus.PartySignUpConfirmed,
                IsCheckedIn = checkedIn != null && checkedIn.Contains(id)
            }).ToList();
        }
    }

    public class TournamentData
    {
        public static TimeSpan tournamentListUntilOffset = TimeSpan.FromDays(7);

        readonly Dictionary<long, Tournament> loaded = new Dictionary<long, Tournament>();

        public IEnumerable<Tournament> TournamentList { get; private set; } = new List<Tournament>();
        public DateTime LastTournamentListUpdate { get; private set; }

        public Tournament GetTournamentById(long id) => loaded.TryGetValue(id, out var t) ? t : null;

        internal void SetList(List<Tournament> list, DateTime now)
        {
            TournamentList = list;
            LastTournamentListUpdate = now;
            foreach (var t in list) loaded[t.Id] = t;
        }

        internal void Add(Tournament t) { loaded[t.Id] = t; }
    }

    public class TournamentInvite
    {
        public TournamentUserStatus Status { get; internal set; }
        public int FinalPlace { get; internal set; }
        public bool PrizeDelivered { get; internal set; }
    }

    public class TournamentParty
    {
        public long PartyId { get; internal set; }
        public string PartyCode { get; internal set; }
        public bool IsPartyLeader { get; internal set; }
        public List<User> PartyUsers { get; internal set; }

        public class User
        {
            public long UserId { get; internal set; }
            public string Nick { get; internal set; }
            public bool IsPartyLeader { get; internal set; }
            public TournamentUserStatus Status { get; internal set; }
            public bool IsCheckedIn { get; internal set; }
        }
    }

    public class TournamentPhase
    {
        public int Id;
        public TournamentPhaseType Type;
        public int MinTeamsPerMatch = 2, MaxTeamsPerMatch = 2, MaxTeams, MaxLoses;
        public List<TournamentRound> Rounds = new List<TournamentRound>();
        [JsonIgnore] public List<TournamentScore> Scores { get; } = new List<TournamentScore>();
        internal Tournament Tournament;

        public int MaxPlayers => MaxTeams * Tournament.PartySize;
        public TournamentRound GetRoundById(int id) => Rounds.Find(r => r.Id == id);

        // The service plays a phase in groups of GroupSize teams if set. A double elimination's loser bracket is seeded
        // when it has a first-round match (the service starts every team in the winner bracket).
        public int GroupSize;
        public bool HasGroups => GroupSize > 0;
        public int GroupCount => !HasGroups ? 0 : Scores.Count > 0 ? Scores.Max(s => s.GroupId) : (MaxTeams + GroupSize - 1) / GroupSize;
        public int UserGroupId => UserScore?.GroupId ?? 0;
        public bool UserIsGroupAssigned => UserGroupId > 0;
        public bool IsLoserBracketSeeded => Tournament.AllMatches.Any(m => m.PhaseId == Id && m.RoundId == 1 && m.LoserBracket);

        TournamentScore UserScore => Scores.FirstOrDefault(s => s.Team.Members.Contains(BackboneServer.Viewer));
        public bool UserIsParticipating => UserScore != null;
        public int UserLoses => UserScore?.MatchLoses ?? 0;
        public int UserPoints => UserScore?.TotalPoints ?? 0;
        public int UserPositionTop => UserScore?.Position ?? 0;
        public int UserPositionBottom => UserScore?.Position ?? 0;
        public int UserPlayedRoundCount => UserScore?.TotalRounds ?? 0;

        internal TournamentScore ScoreOf(Team team) => Scores.Find(s => s.Team == team);
        internal bool IsOut(Team team) => MaxLoses > 0 && ScoreOf(team).MatchLoses >= MaxLoses;
    }

    public class TournamentRound
    {
        public int Id;
        public int MinGameLength;   // minutes
        public int MaxLength;       // minutes
        public int MaxGameCount = 1;
        public List<MatchPositionPoints> MatchPointDistribution = new List<MatchPositionPoints>();

        // Points and match win for a place in a game (1-based); places past the list get nothing.
        public class MatchPositionPoints
        {
            public int Points;
            public bool GrantsMatchWin;
        }

        internal int PointsFor(int place) => place >= 1 && place <= MatchPointDistribution.Count ? MatchPointDistribution[place - 1].Points : 0;
        internal bool WinsAt(int place) => place >= 1 && place <= MatchPointDistribution.Count && MatchPointDistribution[place - 1].GrantsMatchWin;
    }

    public class TournamentMatch
    {
        public long Id { get; internal set; }
        public int MatchId { get; set; }
        public int PhaseId { get; set; }
        public int RoundId { get; set; }
        public TournamentMatchStatus Status { get; set; }
        public int GroupId { get; internal set; }
        public int CurrentGameCount { get; internal set; }
        public int MaxGameCount { get; internal set; } = 1;
        public string Secret { get; internal set; }
        public DateTime Deadline { get; set; }
        public List<User> Users { get; } = new List<User>();
        public List<GameSession> GameSessions { get; } = new List<GameSession>();
        public int PartiallyCheckedInTeamCount => Users.Where(u => u.IsCheckedIn).Select(u => u.TeamId).Distinct().Count();

        public User GetMatchUserById(long userId) => Users.Find(u => u.UserId == userId);
        public IEnumerable<User> GetCheckInTeamUsers() => Users.Where(u => u.IsCheckedIn);

        // Service state: teams by TeamId - 1, when pairing must end and when the match must end; in a double elimination,
        // a match of teams that have all lost in the phase is in the loser bracket.
        internal Tournament Tournament;
        internal List<Team> Teams = new List<Team>();
        internal int[] GameWins;
        internal List<Team> Standing = new List<Team>();
        internal DateTime StartDeadline, EndTime;
        internal GameSession OpenSession;
        internal bool LoserBracket;
        internal int Revision;
        internal bool IsOpen => Status == TournamentMatchStatus.Waiting || Status == TournamentMatchStatus.Playing;

        public class User
        {
            public long UserId { get; internal set; }
            public byte TeamId { get; internal set; }
            public string Nick { get; internal set; }
            public bool IsCheckedIn { get; internal set; }
            public bool IsWinner { get; internal set; }
            public int MatchPoints { get; internal set; }
            public int UserPoints { get; internal set; }
            public int TeamPoints { get; internal set; }
        }
    }

    public class TournamentScore
    {
        internal TournamentScore(Team team) { Team = team; }

        internal readonly Team Team;
        internal readonly HashSet<long> CheckedIn = new HashSet<long>();

        public int Position { get; internal set; }
        public int GroupId { get; internal set; }
        public int TotalRounds { get; internal set; }
        public int MatchWins { get; internal set; }
        public int MatchLoses { get; internal set; }
        public int GameWins { get; internal set; }
        public int GameLoses { get; internal set; }
        public int TotalPoints { get; internal set; }
        public bool IsCheckedIn => CheckedIn.Count > 0;
        // The game reports no per-player stats, so these stay 0.
        public decimal Stat1Summed => 0m;
        public decimal Stat2Summed => 0m;
        public decimal LoseWeight => 0m;
        public List<TournamentParty.User> Users => Team.Users(CheckedIn);
    }

    public class TournamentItem
    {
        public long Id;
        public string ExternalId;
        public decimal Amount;
        public TournamentItemType Type;
    }

    public class TournamentPrize
    {
        public int FromPlace, ToPlace;
        public List<TournamentItem> Items = new List<TournamentItem>();
    }

    public class TournamentEntryFee
    {
        public List<TournamentItem> Items = new List<TournamentItem>();
    }

    public class MatchesPaginatedResult : PaginatedResult<TournamentMatch>
    {
        internal MatchesPaginatedResult(IList<TournamentMatch> all, int perPage, int page, string error) : base(all, perPage, page, error) { }
        public List<TournamentMatch> Matches => Items;
    }

    public class ScoresPaginatedResult : PaginatedResult<TournamentScore>
    {
        internal ScoresPaginatedResult(IList<TournamentScore> all, int perPage, int page, string error) : base(all, perPage, page, error) { }
        public List<TournamentScore> Scores => Items;
    }
}
