/*
 * Shows one round-robin match. Initialize looks up the match, writes a status title, and fills the
 * nested team list with one entry per team slot of the phase. It also sets the team grid's row
 * height from the tournament's party size. Refresh only resizes the match grid cell to the row's
 * current height, which depends on layout already being computed. ShowDetail looks up the
 * tournament and match again by the stored ids and passes them to the detail event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using Nornevia.Backbone.Tournaments;

public class GUITournamentRoundRobinMatchListItem : GUIGroupListItemController<GUITournamentRoundRobinMatchListItem.TournamentMatchItem>
{
    [SerializeField] private TMP_Text matchTitle;
    [SerializeField] private GUITournamentMatchTeamList matchTeamList;
    [SerializeField] private RectTransform matchRect;
    [SerializeField] private GridLayoutGroup matchGrid;
    [SerializeField] private GridLayoutGroup gridLayoutGroup;
    [SerializeField] private TournamentMatchActionEvent onShowDetail;

    public struct TournamentMatchItem
    {
        public long tournamentId;
        public long tournamentMatchId;
    }

    /// <summary>
    /// Reused between binds and cleared before each rebuild.
    /// </summary>
    private List<GUITournamentMatchTeamListItem.TournamentMatchTeamItem> teams = new List<GUITournamentMatchTeamListItem.TournamentMatchTeamItem>();
    private int matchRoundId;

    protected override void OnInitializeItem(TournamentMatchItem item)
    {
        BindData(item);
    }

    protected override void OnRefreshItem(TournamentMatchItem item)
    {
        // update size of matchGrid cell if rect size changes
        if (matchGrid != null && matchRect != null)
        {
            // Keeps the cell width and writes only when the height has changed.
            if (matchGrid.cellSize.y != matchRect.rect.height)
            {
                matchGrid.cellSize = new Vector2(matchGrid.cellSize.x, matchRect.rect.height);
            }
        }
    }


    private void BindData(TournamentMatchItem item)
    {
        Tournament tournament = BackboneManager.Client.Tournaments.GetTournamentById(item.tournamentId);

        if(tournament != null)
        {
            TournamentMatch match = tournament.GetTournamentMatchById(item.tournamentMatchId);

            if(match != null)
            {
                matchRoundId = match.RoundId;
                TournamentPhase phase = tournament.GetTournamentPhaseById(match.PhaseId);

                if(phase != null)
                {
                    if(matchTitle != null)
                    {
                        // ERROR is shown as "Not started", while RETRY leaves the previous title
                        // in place.
                        switch (match.Status)
                        {
                            case TournamentMatchStatus.ERROR:
                            case TournamentMatchStatus.CREATED:
                            case TournamentMatchStatus.QUEUEING:
                                matchTitle.text = string.Format("Not started");
                                break;
                            case TournamentMatchStatus.SEARCHING:
                            case TournamentMatchStatus.STARTED:
                            case TournamentMatchStatus.PROGRESSING:
                                matchTitle.text = string.Format("In progress");
                                break;
                            case TournamentMatchStatus.RETRY:
                                break;
                            case TournamentMatchStatus.WEBERRORSTRIKE:
                            case TournamentMatchStatus.FINISHED:
                                matchTitle.text = string.Format("Finished");
                                break;
                        }
                    }

                    if(matchTeamList != null)
                    {   
                        teams.Clear();
                        // Team ids are 1-based and stored as bytes. A phase with MaxTeamsPerMatch
                        // 2 gives teams 1 and 2.
                        for (int i = 0; i < phase.MaxTeamsPerMatch; i++)
                        {
                            teams.Add(new GUITournamentMatchTeamListItem.TournamentMatchTeamItem
                            {
                                controller = null,
                                tournamentId = item.tournamentId,
                                tournamentMatchId = item.tournamentMatchId,
                                teamId = (byte)(i + 1),
                            });
                        }

                        matchTeamList.InitializeList(teams);
                    }

                    if (gridLayoutGroup != null)
                    {
                        // Each party member gets 30 units of height, so a party size of 4 gives
                        // cells 120 tall.
                        gridLayoutGroup.cellSize = new Vector2(gridLayoutGroup.cellSize.x, tournament.PartySize * 30);
                    }
                }
            }
        }
    }

    /// <summary>
    /// If either lookup fails, the event is still invoked, with null in place of what was not
    /// found.
    /// </summary>
    public void ShowDetail()
    {
        Tournament tournament = BackboneManager.Client.Tournaments.GetTournamentById(ListItem.tournamentId);
        TournamentMatch match = null;
        if(tournament != null)
        {
            match = tournament.GetTournamentMatchById(ListItem.tournamentMatchId);
        }

        onShowDetail.Invoke(tournament, match);
    }
}
