/*
 * Specializes the generic group list controller for party invite notifications, each shown by a
 * GUITournamentPartyInviteListItem.
 */
using Nornevia.Backbone.Notifications;

public class GUITournamentPartyInviteList : GUIGroupListController<TournamentPartyInviteNotification, GUITournamentPartyInviteListItem> { }
