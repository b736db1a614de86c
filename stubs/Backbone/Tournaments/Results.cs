// Stand-in for the Backbone tournament service's groups and administrators. A phase with a GroupSize deals its entrants
// round the groups (ceil(entrants / GroupSize) of them, the first to group 1, the second to group 2...); each group is
// paired and ranked on its own, and the best MaxTeams / GroupCount of each group go on to the next phase. A tournament's
// administrators (set by the service's operator) see every match in detail.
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

        // The places of each group that go on to the next phase.
        static int Quota(TournamentPhase phase, TournamentPhase next)
        {
            return phase.HasGroups ? Math.Max(1, next.MaxTeams / phase.GroupCount) : int.MaxValue;
        }
    }
}
