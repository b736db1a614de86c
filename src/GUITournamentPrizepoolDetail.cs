/*
 * Keeps the latest tournament passed to Initialize or BindData. When the prizepool view opens, it
 * lists the prize tiers that pay the configured gem item. Closing only hides the container, and
 * opening does nothing before a tournament is set.
 */
using Nornevia.Backbone.Tournaments;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GUITournamentPrizepoolDetail : GUITournamentComponent
{
    private Tournament tournament;
    [SerializeField]
    private GUITournamentPrizeList tournamentPrizeList;
    [SerializeField]
    private GameObject prizepoolContainer;
    /// <summary>
    /// Compared with each prize item's ExternalId to pick out gem rewards.
    /// </summary>
    [SerializeField]
    private string gemId;

    List<GUITournamentPrizeListItem.TournamentPrizeListItem> prizeItems = new List<GUITournamentPrizeListItem.TournamentPrizeListItem>();

    public override void BindData(Tournament tournament)
    {
        this.tournament = tournament;
    }

    public override void Initialize(Tournament tournament)
    {
        this.tournament = tournament;
    }

    public void ClosePrizepoolDetail()
    {
        if (prizepoolContainer != null)
        {
            prizepoolContainer.SetActive(false);
        }
    }

    public void OpenPrizepoolDetail()
    {
        if (tournament == null)
        {
            return;
        }

        if (prizepoolContainer != null)
        {
            prizepoolContainer.SetActive(true);
        }

        if (tournamentPrizeList != null)
        {
            prizeItems.Clear();
            // Tiers without any gem item are dropped. Each remaining tier's gem amounts are summed
            // and cast to int, which drops fractions, so 10.5 and 5 give 15.
            prizeItems.AddRange(tournament.Prizes
                .Where(prize => prize.Items.Any(item => item.ExternalId == gemId))
                .Select(prize => new GUITournamentPrizeListItem.TournamentPrizeListItem
                {
                    fromPlace = prize.FromPlace,
                    toPlace = prize.ToPlace,
                    gemCount = (int)prize.Items.Sum(item => item.ExternalId == gemId ? item.Amount : decimal.Zero)
                }));

            tournamentPrizeList.InitializeList(prizeItems);
        }
    }
}
