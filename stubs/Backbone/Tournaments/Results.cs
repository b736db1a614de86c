// Stand-in for the Backbone tournament service's groups, double elimination and administrators. A phase with a GroupSize
// deals its entrants round the groups (ceil(entrants / GroupSize) of them, the first to group 1, the second to group 2...);
// each group is paired and ranked on its own, and the best MaxTeams / GroupCount of each group go on to the next phase.
// A DoubleEliminationBracket phase keeps a team in its winner bracket until it loses, then in its loser bracket until
// it is out at MaxLoses (BracketChunks). A tournament's administrators (set by the service's operator) see every match
// in detail.
using System;
using System.Collections.Generic;
using System.Linq;
using Nornevia.Backbone.Tournaments;

namespace Nornevia.Backbone.Tournaments
{
    public partial class Tournament
    {
        internal readonly HashSet<long> Administrators = new HashSet<long>();

        public bool IsAdministrator => Administrators.Contains(BackboneServer.Viewer);
    }
}

namespace Nornevia.Backbone
{
    public partial class BackboneServer
    {
        public void AddAdministrator(long tournamentId, long userId)
        {
            GetTournament(tournamentId)?.Administrators.Add(userId);
        }

        static int GroupOf(TournamentPhase phase, int entrant, int entrants)
        {
            return phase.HasGroups ? entrant % ((entrants + phase.GroupSize - 1) / phase.GroupSize) + 1 : 0;
        }

        // The round's matches: each group's teams, in order, by `size`, numbered from 1 in the group.
        static List<(int Group, int Number, List<Team> Teams)> Chunks(TournamentPhase phase, List<Team> teams, int size)
        {
            var chunks = new List<(int, int, List<Team>)>();
            foreach (var group in teams.GroupBy(team => phase.ScoreOf(team).GroupId).OrderBy(g => g.Key))
            {
                var members = group.ToList();
                for (int i = 0; i * size < members.Count; i++)
                    chunks.Add((group.Key, i + 1, members.Skip(i * size).Take(size).ToList()));
            }
            return chunks;
        }

        // A double elimination round: each bracket's teams in the order of their last matches, by `size`, the winner
        // bracket's matches first. The teams that just dropped from the winner bracket each meet one that stayed in the
        // loser bracket, and the winner bracket waits that round; a bracket's last team waits for the other's, and the
        // two meet in the grand final.
        static List<(int Group, int Number, List<Team> Teams)> BracketChunks(TournamentPhase phase, int roundId, List<Team> teams, int size)
        {
            var matches = phase.Tournament.AllMatches.Where(m => m.PhaseId == phase.Id).ToList();
            Func<Team, TournamentMatch> last = team => matches.LastOrDefault(m => m.Teams.Contains(team));
            var ordered = teams.OrderBy(team => matches.IndexOf(last(team))).ThenBy(team => last(team)?.Standing.IndexOf(team)).ToList();
            var winners = ordered.Where(team => phase.ScoreOf(team).MatchLoses == 0).ToList();
            var dropped = ordered.Where(team => !winners.Contains(team) && last(team).RoundId == roundId - 1 && !last(team).LoserBracket).ToList();
            var stayed = ordered.Except(winners).Except(dropped).ToList();
            var losers = new List<Team>();
            for (int i = 0; i < Math.Max(dropped.Count, stayed.Count); i++)
            {
                if (i < stayed.Count) losers.Add(stayed[i]);
                if (i < dropped.Count) losers.Add(dropped[i]);
            }

            var chunks = new List<List<Team>>();
            if (winners.Count == 1 && losers.Count == 1)
            {
                chunks.Add(winners.Concat(losers).ToList());
            }
            else
            {
                if (winners.Count > 1 && (dropped.Count == 0 || stayed.Count == 0))
                    chunks.AddRange(Chunks(phase, winners, size).Select(chunk => chunk.Teams));
                if (losers.Count > 1)
                    chunks.AddRange(Chunks(phase, losers, size).Select(chunk => chunk.Teams));
            }
            return chunks.Select((chunk, i) => (0, i + 1, chunk)).ToList();
        }

        // The places of each group that go on to the next phase.
        static int Quota(TournamentPhase phase, TournamentPhase next)
        {
            return phase.HasGroups ? Math.Max(1, next.MaxTeams / phase.GroupCount) : int.MaxValue;
        }
    }
}
