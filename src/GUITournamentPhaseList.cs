/// <summary>
/// Specializes the generic group list controller for tournament phase keys, rendered as
/// GUITournamentPhaseListItem rows, with no members of its own.
/// </summary>
public class GUITournamentPhaseList : GUIGroupListController<GUITournamentPhaseListItem.TournamentPhaseItem, GUITournamentPhaseListItem>
{
}
