/// <summary>
/// A concrete list of game session rows built on the generic pooled list.
/// </summary>
public class GUIGameSessionList : GUIGroupListController<GUIGameSessionListItem.GameSessionItem, GUIGameSessionListItem>
{
}
