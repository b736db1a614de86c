/*
 * Bracket match list pairing TournamentMatchItem data with GUITournamentBracketMatchListItem
 * boxes.
 */
using UnityEngine;

public class GUITournamentBracketMatchList : GUIGroupListController<GUITournamentBracketMatchListItem.TournamentMatchItem, GUITournamentBracketMatchListItem>
{
}
