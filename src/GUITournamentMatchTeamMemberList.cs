/*
 * Specializes the generic group list controller for team member rows, each shown by a
 * GUITournamentMatchTeamMemberListItem.
 */
using Nornevia.Backbone.Tournaments;

public class GUITournamentMatchTeamMemberList : GUIGroupListController<GUITournamentMatchTeamMemberListItem.TournamentMatchTeamMemberItem, GUITournamentMatchTeamMemberListItem> { }
