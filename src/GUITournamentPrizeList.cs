/// <summary>
/// Specializes the generic group list controller for prize tier rows, rendered by
/// GUITournamentPrizeListItem.
/// </summary>
public class GUITournamentPrizeList : GUIGroupListController<GUITournamentPrizeListItem.TournamentPrizeListItem, GUITournamentPrizeListItem>
{
}
