/*
 * Group list of Tournament items rendered by GUITournamentListItem.
 */
using UnityEngine;
using Nornevia.Backbone.Tournaments;

public class GUITournamentList : GUIGroupListController<Tournament, GUITournamentListItem>
{
	

}
