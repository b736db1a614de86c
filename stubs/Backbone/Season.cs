// Stand-in for the Backbone SDK's season data: the current season and a user's tournament record in it.
using System.Collections.Generic;
using Nornevia.Backbone.Tournaments;

namespace Nornevia.Backbone.Season
{
    public class SeasonInfo
    {
        public int Id;
        public string Name;
    }

    public class SeasonData
    {
        public SeasonInfo Season { get; internal set; }
        public UserSeasonProfile UserSeasonProfile { get; internal set; }
    }

    public class UserSeasonProfile
    {
        public int TournamentsPlayedCount { get; internal set; }
        public int TournamentsWinCount { get; internal set; }
        public List<GameSessionTypeCount> GameSessionTypeCountStats { get; } = new List<GameSessionTypeCount>();
        public List<PrizeItem> TournamentWinnings { get; } = new List<PrizeItem>();

        public class PrizeItem
        {
            public long ItemId { get; internal set; }
            public decimal Amount { get; internal set; }
            public TournamentItemType ItemType { get; internal set; }
        }
    }

    public class GameSessionTypeCount
    {
        public byte Type { get; internal set; }
        public int TotalGames { get; internal set; }
    }
}
