/*
 * Specializes the generic group list controller for party member slots, each shown by a
 * GUITournamentPartyListItem.
 */
using Nornevia.Backbone.Tournaments;
using TMPro;

public class GUITournamentPartyList : GUIGroupListController<GUITournamentPartyListItem.PartyMemeber, GUITournamentPartyListItem> { }
