/*
 * Shows a tournament's winners under a title and a status line. BindData first works out how many
 * places win, using the prize range that starts at place 1, and reads the last phase's scores. By
 * tournament status it then shows a canceled label, an undecided label, or the winners list. For a
 * finished tournament the stored last-phase scores are used directly, unless they are empty or a
 * winning entry has played fewer rounds than the phase has. In those cases scores are fetched from
 * the client, and the list is filled when the callback arrives. Both paths apply the same filter
 * and end in InitializeWinners, which refills a reused buffer and shows the list.
 */
using System.Collections.Generic;
using System.Linq;
using Nornevia.Backbone.Core;
using Nornevia.Backbone.Tournaments;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUITournamentWinner : GUITournamentComponent
{
    [SerializeField]
    private TMP_Text title;
    [SerializeField]
    private TMP_Text status;
    [SerializeField]
    private Color cancelStatusColor;
    [SerializeField]
    private GUIProgressHandlerComponent progressHandler;
    [SerializeField]
    private GUITournamentScoreList winnersList;
    [SerializeField]
    private GridLayoutGroup gridLayoutGroup;

    /// <summary>
    /// Reused buffer behind the winners list, cleared and refilled by InitializeWinners on each
    /// bind.
    /// </summary>
    private List<GUITournamentScoreListItem.TournamentScoreListItem> winners = new List<GUITournamentScoreListItem.TournamentScoreListItem>();

    public override void BindData(Tournament tournament) {
        // The width of this prize range is the winner count, e.g. places 1 to 3 give 3; without
        // such a prize one winner is assumed.
        TournamentPrize winnerPlaceRange = tournament.Prizes.FirstOrDefault(prize => prize.FromPlace == 1);
        int winnerCount = 1;
        if (null != winnerPlaceRange) {
            winnerCount = winnerPlaceRange.ToPlace - winnerPlaceRange.FromPlace + 1;
        }
        // lastPhaseId is the phase count passed to the score request, while lastPhaseIndex is the
        // zero-based index into Phases; Phases must hold at least one entry.
        int lastPhaseId = tournament.PhaseCount;
        int lastPhaseIndex = tournament.PhaseCount - 1;
        List<TournamentScore> scoresList = tournament.Phases[lastPhaseIndex].Scores;
        int lastPhaseRoundCount = tournament.Phases[lastPhaseIndex].Rounds.Count;
        int lastPhaseGroupId = tournament.Phases[lastPhaseIndex].UserGroupId;
        int lastPhaseMinMatchWins = 0;
        // In a SwissBreak last phase a winner must have won all rounds but one, e.g. 5 rounds need
        // 4 match wins; other phase types add no minimum.
        if (tournament.Phases[lastPhaseIndex].Type == TournamentPhaseType.SwissBreak) {
            lastPhaseMinMatchWins = lastPhaseRoundCount - 1;
        }
        if (title != null) {
            // The title is plural when parties have several members or several places win.
            title.text = tournament.PartySize > 1 || winnerCount > 1 ? "Winners" : "Winner";
        }
        if (gridLayoutGroup != null) {
            // Cell height is 30 units per party member, with the width kept.
            gridLayoutGroup.cellSize = new Vector2(gridLayoutGroup.cellSize.x, tournament.PartySize * 30);
        }
        switch( tournament.Status ) {
            case TournamentStatus.Canceled:
                if( null != progressHandler ) {
                    progressHandler.OnPostProgress();
                }
                if (status != null) {
                    status.text =string.Format("| <color=#{0}>Canceled</color>", ColorUtility.ToHtmlStringRGB(cancelStatusColor));
                }
                break;
            case TournamentStatus.Finished:
                if( null != progressHandler ) {
                    progressHandler.OnPostProgress();
                }
                if (status != null) {
                    status.text = string.Empty;
                }
                // Stored scores are reloaded when missing, or when any entry within the winning
                // places has fewer rounds than the last phase.
                if (scoresList == null || scoresList.Count == 0 || scoresList.Any(score => score.Position <= winnerCount && score.TotalRounds < lastPhaseRoundCount)) {
                    // Force load last phase scores
                    BackboneManager.Client.LoadTournamentScores(tournament.Id, lastPhaseId, 256, 1, lastPhaseGroupId).ResultCallback(result => {
                        // On a null result InitializeWinners is not called, so the list is not
                        // refreshed.
                        if (result != null) {
                            // Keeps checked-in entries within the winning places that meet the
                            // SwissBreak minimum and, when the last phase's group id is not 0,
                            // belong to that group; isFinished marks entries that played every
                            // round.
                            InitializeWinners(result.Scores.Where(score => score.IsCheckedIn && score.Position <= winnerCount 
																															&& score.MatchWins >= lastPhaseMinMatchWins && (lastPhaseGroupId == 0 || score.GroupId == lastPhaseGroupId)).Select(score => new GUITournamentScoreListItem.TournamentScoreListItem() {
                                                                                                                                isFinished = score.TotalRounds == lastPhaseRoundCount,
                                                                                                                                score = score
                                                                                                                            }));
                        }
                    }).Run(this);
                } else {
                    // Same filter and mapping as the loaded-score path, applied to the stored
                    // scores.
                    InitializeWinners(scoresList.Where(score => score.IsCheckedIn && score.Position <= winnerCount 
																													&& score.MatchWins >= lastPhaseMinMatchWins && (lastPhaseGroupId == 0 || score.GroupId == lastPhaseGroupId)).Select(score => new GUITournamentScoreListItem.TournamentScoreListItem() {
                                                                                                                     isFinished = score.TotalRounds == lastPhaseRoundCount,
                                                                                                                     score = score
                                                                                                                 }));
                }
                break;
            // Any other status shows the undecided text; the list is hidden and progress set to
            // pre progress only when a progress handler is assigned.
            default:
                if( null != progressHandler) {
                    winnersList.gameObject.SetActive(false);
                    progressHandler.OnPreProgress();
                }
                if( null != status) {
                    status.text = "| not decided yet";
                }
                break;
        }
    }

    /// <summary>
    /// The incoming query is evaluated once into the reused buffer, and the list is then
    /// initialised from that buffer.
    /// </summary>
    private void InitializeWinners(IEnumerable<GUITournamentScoreListItem.TournamentScoreListItem> winners) {
        this.winners.Clear();
        this.winners.AddRange(winners);
        winnersList.gameObject.SetActive(true);
        winnersList.InitializeList(this.winners);
    }

    /// <summary>
    /// Only hides the winners list, and only when a progress handler is assigned; all data is bound
    /// in BindData.
    /// </summary>
    public override void Initialize(Tournament tournament) {
        if( null != progressHandler) {
            winnersList.gameObject.SetActive(false);
        }
    }
}
