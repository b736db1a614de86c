// Stand-in for the Backbone SDK's notifications: the party invites sent to the logged-in user.
using System.Collections.Generic;

namespace Nornevia.Backbone.Notifications
{
    public enum NotificationType { TournamentPartyInvite }

    public class Notification
    {
        public long Id { get; internal set; }
        public NotificationType Type { get; internal set; }
        internal long UserId;
    }

    public class TournamentPartyInviteNotification : Notification
    {
        public long TournamentId { get; internal set; }
        public long PartyInviteId { get; internal set; }
        public string Message { get; internal set; }
        public bool IsDismissed { get; internal set; }
        public bool Processing { get; internal set; }
        internal long PartyId;
    }

    public class NotificationData
    {
        List<Notification> loaded = new List<Notification>();

        public List<Notification> GetNotificationByType(NotificationType type)
        {
            return loaded.FindAll(n => n.Type == type);
        }

        internal void Set(List<Notification> notifications) { loaded = notifications; }
    }
}
