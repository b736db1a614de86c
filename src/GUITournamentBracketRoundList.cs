/*
 * Bracket round list pairing TournamentRoundItem data with GUITournamentBracketRoundListItem
 * columns.
 */
using UnityEngine;
using Nornevia.Backbone.Tournaments;

public class GUITournamentBracketRoundList : GUIGroupListController<GUITournamentBracketRoundListItem.TournamentRoundItem, GUITournamentBracketRoundListItem>
{
}
