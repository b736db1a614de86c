/*
 * Generic group list controller pairing season prize items with prize row views.
 */
using Nornevia.Backbone.Season;

public class GUITournamentSeasonWinningsList : GUIGroupListController<UserSeasonProfile.PrizeItem, GUITournamentSeasonWinningsListItem>
{
}
