/// <summary>
/// Generic group list controller pairing score group button data with its button views.
/// </summary>
public class GUITournamentScoreGroupButtonList : GUIGroupListController<GUITournamentScoreGroupButtonListItem.TournamentScoreGroupButtonItem, GUITournamentScoreGroupButtonListItem>
{

}
