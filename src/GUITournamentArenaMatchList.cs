/*
 * Arena match list pairing TournamentMatchItem data with GUITournamentArenaMatchListItem rows.
 */
using UnityEngine;

public class GUITournamentArenaMatchList : GUIGroupListController<GUITournamentArenaMatchListItem.TournamentMatchItem, GUITournamentArenaMatchListItem>
{
}
