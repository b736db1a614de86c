/*
 * Builds and lays out one column of a tournament bracket. Matches for the round are gathered from
 * the tournament into a sorted list that feeds the inner match list. Padding and spacing on the
 * vertical layout group then place the match rows, with gaps that grow in later rounds. BindData
 * runs on initialization and records the lowest and highest in-round match numbers. The refresh
 * path reads those values together with the cached phase and the height of the first rendered
 * match row, so it relies on a bind having run for the same round first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Nornevia.Backbone.Tournaments;

/// <summary>
/// GUITournamentBracketRoundListItem script, Render one round item (containing match collection) for tournament bracket.
/// </summary>
public class GUITournamentBracketRoundListItem : GUIGroupListItemController<GUITournamentBracketRoundListItem.TournamentRoundItem>
{
    /// <summary>
    /// Inner list that renders the match rows; its first entry supplies the row height used by both
    /// layout methods.
    /// </summary>
    [UnityEngine.SerializeField]
    private GUITournamentBracketMatchList tournamentMatchList;
    /// <summary>
    /// Layout group whose spacing and top padding are rewritten on each refresh, and whose bottom
    /// padding is rewritten for round 1.
    /// </summary>
    [UnityEngine.SerializeField]
    private VerticalLayoutGroup verticalLayoutGroup;

    /// <summary>
    /// Reused buffer of match descriptors for this round, cleared and refilled by BindData and
    /// handed to the inner list.
    /// </summary>
    private List<GUITournamentBracketMatchListItem.TournamentMatchItem> matches = new List<GUITournamentBracketMatchListItem.TournamentMatchItem>();
    /// <summary>
    /// Lowest and highest in-round match numbers among the collected matches; SetMissingMatchFill
    /// turns them into empty space above the rows and masking below them.
    /// </summary>
    private int minRoundMatchId;
    private int maxRoundMatchId;
    /// <summary>
    /// Both are cached by BindData and read again by the layout methods at refresh time.
    /// </summary>
    private Tournament tournament;
    private TournamentPhase phase;

    /// <summary>
    /// OnInitializeItem event from GUIGroupListItemController.
    /// </summary>
    /// <param name="item">Initial tournament item value.</param>
    protected override void OnInitializeItem(TournamentRoundItem item)
    {
        // Initialization only binds data; layout values are set by OnRefreshItem.
        BindData(item);
    }

    /// <summary>
    /// OnRefreshItem event from GUIGroupListItemController.
    /// </summary>
    /// <param name="item">Refreshed tournament item value.</param>
    protected override void OnRefreshItem(TournamentRoundItem item)
    {
        // Refreshed before the layout steps, which measure the first match row.
        tournamentMatchList.RefreshList();

        // Spacing is set before padding because SetMissingMatchFill multiplies
        // verticalLayoutGroup.spacing into the padding values.
        SetVerticalGroupSpacing();
        SetMissingMatchFill();
    }

    /// <summary>
    /// Initialize and setup inner match list according to item value.
    /// </summary>
    /// <param name="item">Tournament round item.</param>
    private void BindData(TournamentRoundItem item)
    {
        // If the lookup returns null nothing is rebound, and the previous matches and min/max
        // values stay in place.
        tournament = BackboneManager.Client.Tournaments.GetTournamentById(item.tournamentId);
        if (tournament != null)
        {
            phase = tournament.GetTournamentPhaseById(ListItem.phaseId);

            matches.Clear();

            // With min starting at int.MaxValue and max at 0, the first match sets both values; if
            // no match is found they keep these starting values.
            minRoundMatchId = int.MaxValue;
            maxRoundMatchId = 0;

            // Collect all round matches from tournament and round info.
            for (int i = 0; i < tournament.AllMatches.Count; i++)
            {
                // A match belongs to this column only when its phase, round and group all equal
                // the item's.
                if (tournament.AllMatches[i].PhaseId == item.phaseId && tournament.AllMatches[i].RoundId == item.roundId && tournament.AllMatches[i].GroupId == item.groupId)
                {
                    // MatchId is the match's position within the round; the rest of the class
                    // treats positions as starting at 1.
                    GUITournamentBracketMatchListItem.TournamentMatchItem matchItem = new GUITournamentBracketMatchListItem.TournamentMatchItem()
                    {
                        tournamentId = tournament.Id,
                        tournamentPhaseId = item.phaseId,
                        tournamentRoundId = item.roundId,
                        tournamentMatchId = tournament.AllMatches[i].Id,
                        tournamentMatchIdInRound = tournament.AllMatches[i].MatchId
                    };
                    matches.Add(matchItem);

                    // Tracks the range of positions present; for example, positions 3 and 4 give
                    // min 3 and max 4.
                    minRoundMatchId = Mathf.Min(tournament.AllMatches[i].MatchId, minRoundMatchId);
                    maxRoundMatchId = Mathf.Max(tournament.AllMatches[i].MatchId, maxRoundMatchId);
                }
            }

            // One elimination singe bracket special case where first round missing matches needs to be created.
            if (phase.Type == TournamentPhaseType.SingleEliminationBracket)
            {
                // A single-elimination round r in a phase with R rounds has 2^(R - r) slots; for
                // example, R = 3 gives 4, 2 and 1 slots for rounds 1 to 3.
                int matchCount = (int)Mathf.Pow(2, phase.Rounds.Count - item.roundId);
                for (int i = 1; i <= matchCount; i++)
                {
                    // Each slot number from 1 to matchCount that has no real match gets a
                    // placeholder.
                    if (!matches.Exists(match => match.tournamentMatchIdInRound == i))
                    {
                        // Placeholders carry tournamentMatchId 0 but keep their slot number, so
                        // sorting puts them in the right row.
                        GUITournamentBracketMatchListItem.TournamentMatchItem matchItem = new GUITournamentBracketMatchListItem.TournamentMatchItem()
                        {
                            tournamentId = tournament.Id,
                            tournamentPhaseId = item.phaseId,
                            tournamentRoundId = item.roundId,
                            tournamentMatchId = 0,
                            tournamentMatchIdInRound = i
                        };
                        matches.Add(matchItem);

                        // Slot 1 is either already present or added here, so in single elimination
                        // min ends at 1 or below whenever matchCount is at least 1, and no top
                        // padding is added.
                        minRoundMatchId = Mathf.Min(i, minRoundMatchId);
                        maxRoundMatchId = Mathf.Max(i, maxRoundMatchId);
                    }
                }
            }

            // Sorts ascending by in-round position, so row order follows slot order whatever the
            // order in AllMatches or of the appended placeholders.
            matches.Sort(delegate(GUITournamentBracketMatchListItem.TournamentMatchItem match1, GUITournamentBracketMatchListItem.TournamentMatchItem match2)
                {
                    return match1.tournamentMatchIdInRound < match2.tournamentMatchIdInRound ? -1 : 1;
                });

            tournamentMatchList.InitializeList(matches);
        }
    }

    /// <summary>
    /// For the UI layout, sets the missing matches invisible block space to the correct height.
    /// </summary>
    private void SetMissingMatchFill()
    {
        // With no rows there is no height to measure, so both paddings are cleared.
        if(tournamentMatchList.Count == 0)
        {
            verticalLayoutGroup.padding.top = 0;
            verticalLayoutGroup.padding.bottom = 0;
            return;
        }

        Rect matchListItemRect = tournamentMatchList[0].GetMatchListItemRect().rect;
        // Rows before the first present position are left as empty space; for example, a first
        // position of 3 means 2 missing rows.
        var missingMatchCount = minRoundMatchId - 1;
        if (missingMatchCount > 0)
        {
            // Top padding covers the missing rows and their gaps: with row height 100, spacing 20
            // and 2 missing rows, 2*100 + 2*20 = 240, truncated to int.
            verticalLayoutGroup.padding.top = (int)(missingMatchCount * matchListItemRect.height + missingMatchCount * verticalLayoutGroup.spacing);
        }
        else
        {
            verticalLayoutGroup.padding.top = 0;
        }

        // Bottom padding is changed only for round 1 with a known phase; other rounds keep their
        // current bottom value.
        if (ListItem.roundId == 1 && phase != null)
        {
            if (phase.Type == TournamentPhaseType.DoubleEliminationBracket || phase.Type == TournamentPhaseType.SingleEliminationBracket)
            {
                verticalLayoutGroup.padding.bottom = 0;
            }
            else if(phase.Type == TournamentPhaseType.TripleEliminationBracket)
            {
                // When not loser bracket is not seeded we need to set masking for 1 round.
                if (phase.IsLoserBracketSeeded)
                {
                    verticalLayoutGroup.padding.bottom = 0;
                }
                else
                {
                    // Bottom padding spans maxRoundMatchId rows with one fewer gap; for example,
                    // max 4, height 100 and spacing 20 give 400 + 60 = 460.
                    verticalLayoutGroup.padding.bottom = (int)(maxRoundMatchId * matchListItemRect.height + (maxRoundMatchId - 1) * verticalLayoutGroup.spacing);
                }
            }
        }
    }

    /// <summary>
    /// For the UI bracket layout, the spacing between the rounds depends on tournament type and round index.
    /// </summary>
    private void SetVerticalGroupSpacing()
    {
        // For an empty list spacing is zero and there is nothing to measure.
        if (tournamentMatchList.Count == 0)
        {
            verticalLayoutGroup.spacing = 0;
            return;
        }

        if (phase != null)
        {
            // Spacing is expressed in multiples of the first row's height.
            Rect matchListItemRect = tournamentMatchList[0].GetMatchListItemRect().rect;

            if (phase.Type == TournamentPhaseType.DoubleEliminationBracket || phase.Type == TournamentPhaseType.SingleEliminationBracket)
            {
                if (verticalLayoutGroup != null)
                {
                    // The gap doubles each round as (2^(round-1) - 1) rows: round 1 gets 0, round
                    // 2 one row height and round 3 three.
                    verticalLayoutGroup.spacing = (Mathf.Pow(2, ListItem.roundId - 1) - 1) * matchListItemRect.height;
                }
            }
            else if (phase.Type == TournamentPhaseType.TripleEliminationBracket)
            {
                if (phase.IsLoserBracketSeeded)
                {
                    if (verticalLayoutGroup != null)
                    {
                        // Integer division pairs the rounds: rounds 1 and 2 get 0, rounds 3 and 4
                        // one row height, and rounds 5 and 6 three.
                        verticalLayoutGroup.spacing = (Mathf.Pow(2, (ListItem.roundId - 1) / 2) - 1) * matchListItemRect.height;
                    }
                }
                else
                {
                    if (verticalLayoutGroup != null)
                    {
                        // Without seeding the pairing shifts by one: round 1 gets 0, rounds 2 and
                        // 3 one row height, and rounds 4 and 5 three.
                        verticalLayoutGroup.spacing = (Mathf.Pow(2, (ListItem.roundId) / 2) - 1) * matchListItemRect.height;
                    }
                }
            }
        }
    }

    /// <summary>
    /// TournamentRoundItem struct containing reference data used for binding the round.
    /// </summary>
    public struct TournamentRoundItem
    {
        /// <summary>
        /// Keys used to find the tournament and filter its matches by phase, round and group;
        /// roundId also feeds the slot count and spacing formulas.
        /// </summary>
        public long tournamentId;
        public int phaseId;
        public int roundId;
        public int groupId;
    }
}
