/*
 * Round button list pairing TournamentArenaRoundButtonItem data with
 * GUITournamentArenaRoundButtonListItem buttons.
 */
using UnityEngine;
using UnityEngine.Events;

public class GUITournamentArenaRoundButtonList : GUIGroupListController<GUITournamentArenaRoundButtonListItem.TournamentArenaRoundButtonItem, GUITournamentArenaRoundButtonListItem>
{
}
