/// <summary>
/// Generic group list controller pairing tournament score rows with their row views.
/// </summary>
public class GUITournamentScoreList : GUIGroupListController<GUITournamentScoreListItem.TournamentScoreListItem, GUITournamentScoreListItem>
{
}
