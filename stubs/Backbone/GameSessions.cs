// Stand-in for the Backbone SDK's game sessions: one game of a tournament match, with each player's place.
using System;
using System.Collections.Generic;

namespace Nornevia.Backbone.GameSessions
{
    public enum ReplayStatus { NoReplay, Processing, Uploaded, Expired }

    public class GameSession
    {
        public GameSession(long id, byte type, List<User> users, long matchId)
        {
            Id = id;
            Type = type;
            Users = users;
            MatchId = matchId;
        }

        public long Id { get; }
        public byte Type { get; }
        public long MatchId { get; }
        public List<User> Users { get; }
        public DateTime PlayDate { get; set; }
        public decimal PlayTime { get; set; }
        public GameSessionReplay Replay { get; } = new GameSessionReplay();
        internal byte[] ReplayData;

        public void SetPlace(long userId, int place)
        {
            var user = Users.Find(u => u.UserId == userId);
            if (user != null) user.Place = place;
        }

        public class User
        {
            public User(long userId, byte teamId)
            {
                UserId = userId;
                TeamId = teamId;
            }

            public long UserId { get; }
            public byte TeamId { get; }
            public int Place { get; set; }
        }
    }

    public class GameSessionReplay
    {
        public ReplayStatus Status { get; internal set; }
        public bool IsLoaded { get; internal set; }
    }
}
