/*
 * Declares the round-button list controller and the serializable int event that a round button
 * raises with its round id.
 */
using UnityEngine.Events;

public class GUITournamentRoundRobinRoundButtonList : GUIGroupListController<GUITournamentRoundRobinRoundButtonListItem.TournamentRoundRobinRoundButtonItem, GUITournamentRoundRobinRoundButtonListItem>
{

}

[System.Serializable]
public class SelectTournamentRoundRobinRoundEvent : UnityEvent<int>
{

}
