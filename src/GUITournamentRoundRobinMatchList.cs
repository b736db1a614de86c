/// <summary>
/// List controller for round-robin match rows, with nothing added to its base.
/// </summary>
public class GUITournamentRoundRobinMatchList : GUIGroupListController<GUITournamentRoundRobinMatchListItem.TournamentMatchItem, GUITournamentRoundRobinMatchListItem>
{

}
