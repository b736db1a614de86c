/*
 * Specializes the generic group list controller for match team slots, each shown by a
 * GUITournamentMatchTeamListItem.
 */
using Nornevia.Backbone.Tournaments;

public class GUITournamentMatchTeamList : GUIGroupListController<GUITournamentMatchTeamListItem.TournamentMatchTeamItem, GUITournamentMatchTeamListItem> { }
