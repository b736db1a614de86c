/*
 * Generic group list controller pairing tournament party users with nickname row views.
 */
using Nornevia.Backbone.Tournaments;

public class GUITournamentScorePartyList : GUIGroupListController<TournamentParty.User, GUITournamentScorePartyListItem>
{
}
