/*
 * Round list controller specialized for tournament round items and their list components.
 */
using Nornevia.Backbone.Tournaments;
using UnityEngine;

public class GUITournamentRoundList : GUIGroupListController<GUITournamentRoundListItem.TournamentRoundItem, GUITournamentRoundListItem>
{
}
