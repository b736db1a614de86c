/*
 * Drives the phase score screen. Opening it picks the group: the user's own, else group 1 in a
 * grouped phase, else 0. It then builds group tabs and starts a coroutine that fetches every page
 * of scores for that phase and group. The loaded scores, in the order received, are split at a
 * line taken from the next phase's team capacity. Entries above the line fill one list and the
 * rest fill another. Selecting a group rebuilds the tabs and restarts the load, and each entry
 * point stops running coroutines first. OpenMatches sends the current tournament, phase and group
 * to the round-robin or arena event, depending on phase type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Nornevia.Backbone.Core;
using Nornevia.Backbone.Tournaments;
using System.Linq;
using TMPro;

public class GUITournamentScore : MonoBehaviour
{
    [SerializeField] private GUITournamentScoreGroupButtonList tournamentGroupButtonList;
    [SerializeField] private GUITournamentScoreList tournamentScoreList;
    [SerializeField] private GameObject knockoutLineContainer;
    [SerializeField] private TMP_Text knockoutLineText;
    [SerializeField] private GUITournamentScoreList tournamentKnockedOutScoreList;
    [SerializeField] private GameObject scoreContainer;
    [SerializeField] private GameObject loadingIndicator;
    [SerializeField] private TMP_Text loadingIndicatorStatus;
    [SerializeField] private GameObject content;
    [SerializeField] private GameObject groupButtonListContainer;
    [SerializeField] private TournamentPhaseActionEvent onOpenArena;
    [SerializeField] private TournamentPhaseGroupActionEvent onOpenRoundRobin;
    

    /// <summary>
    /// Both lists are reused and cleared before each rebuild.
    /// </summary>
    private List<GUITournamentScoreGroupButtonListItem.TournamentScoreGroupButtonItem> groupButtons = new List<GUITournamentScoreGroupButtonListItem.TournamentScoreGroupButtonItem>();
    private List<GUITournamentScoreListItem.TournamentScoreListItem> groupScores = new List<GUITournamentScoreListItem.TournamentScoreListItem>();

    private long tournamentId;
    private int phaseId;
    /// <summary>
    /// 0 means no group filter. Grouped phases use 1 to GroupCount.
    /// </summary>
    private int groupId; 

    private IEnumerator LoadScoresRoutine()
    {
        if (content != null)
        {
            content.SetActive(false);
        }

        if (loadingIndicator != null)
        {
            loadingIndicator.SetActive(true);
        }

        Tournament tournament = BackboneManager.Client.Tournaments.GetTournamentById(tournamentId);
        if (tournament != null)
        {
            TournamentPhase phase = tournament.GetTournamentPhaseById(phaseId);
            if (phase != null)
            {
                groupScores.Clear();

                int page = 1;
                AsyncOperation<ScoresPaginatedResult> loadScoresOperation = null;
                // Keeps requesting pages while the last one was full. On error the same page is
                // requested again after 5 seconds, because page is not advanced.
                while (loadScoresOperation == null || loadScoresOperation.ReturnValue.Scores.Count == loadScoresOperation.ReturnValue.MaxResultsPerPage)
                {
                    loadScoresOperation = BackboneManager.Client.LoadTournamentScores(tournamentId, phaseId, 100, page, groupId);
                    yield return loadScoresOperation;

                    if (!loadScoresOperation.ReturnValue.HasError)
                    {
                        if(loadingIndicatorStatus != null)
                        {
                            loadingIndicatorStatus.text = string.Format("Loading scores {0}/{1}", groupScores.Count, loadScoresOperation.ReturnValue.TotalResultCount);
                        }

                        // A score counts as finished when the player is checked in and has played
                        // as many rounds as the phase has, e.g. TotalRounds 5 in a five-round
                        // phase.
                        groupScores.AddRange(loadScoresOperation.ReturnValue.Scores.Select(score => new GUITournamentScoreListItem.TournamentScoreListItem { isFinished = score.IsCheckedIn && score.TotalRounds == phase.Rounds.Count, score = score }));
                        page++;
                    }
                    else
                    {
                        if (loadingIndicatorStatus != null)
                        {
                            loadingIndicatorStatus.text = "Error has occured, retrying...";
                        }

                        yield return new WaitForSeconds(5f);
                    }
                }

                // By default everyone is above the line, which is what the final phase keeps.
                int knockoutLineNumber = groupScores.Count;
                // Phase ids are treated as 1 to PhaseCount, so only earlier phases have a next
                // phase to qualify for.
                if (phase.Id < tournament.PhaseCount)
                {
                    TournamentPhase nextPhase = tournament.GetTournamentPhaseById(phase.Id + 1);
                    if (phase.HasGroups)
                    {
                        // Integer division shares the next phase's places among the groups. For
                        // example, 16 teams over 4 groups gives the top 4 per group, and 10 over 3
                        // gives 3.
                        knockoutLineNumber = nextPhase.MaxTeams / phase.GroupCount;
                    }
                    else
                    {
                        knockoutLineNumber = nextPhase.MaxTeams;
                    }

                    // A party size of 1 means single players, so the wording switches between
                    // players and teams.
                    if (tournament.PartySize == 1)
                    {
                        if (knockoutLineText != null)
                        {
                            knockoutLineText.text = string.Format("Top {0} players move to next phase", knockoutLineNumber);
                        }
                    }
                    else
                    {
                        if (knockoutLineText != null)
                        {
                            knockoutLineText.text = string.Format("Top {0} teams move to next phase", knockoutLineNumber);
                        }
                    }

                    if(knockoutLineContainer != null)
                    {
                        knockoutLineContainer.SetActive(true);
                    }
                }
                else
                {
                    if (knockoutLineContainer != null)
                    {
                        knockoutLineContainer.SetActive(false);
                    }
                }

                if (tournamentScoreList != null)
                {
                    // If the line exceeds the number of scores, Take returns all of them and Skip
                    // returns none. With 20 scores and a line of 4, the lists get 4 and 16.
                    tournamentScoreList.InitializeList(groupScores.Take(knockoutLineNumber).ToArray());
                }

                if(tournamentKnockedOutScoreList != null)
                {
                    tournamentKnockedOutScoreList.InitializeList(groupScores.Skip(knockoutLineNumber).ToArray());
                }

                if(content != null)
                {
                    if (content != null)
                    {
                        content.SetActive(true);
                    }
                }
            }
        }

        // Runs even when the tournament or phase was not found, so the indicator is always
        // cleared.
        if (content != null)
        {
            content.SetActive(true);
        }

        if (loadingIndicator != null)
        {
            loadingIndicator.SetActive(false);
        }
    }

    /// <summary>
    /// Depends on groupId already being set, since each tab's highlight compares against it. When
    /// the phase has no groups, the container is hidden and the list is set up empty.
    /// </summary>
    private void SetGroupButtons()
    {
        Tournament tournament = BackboneManager.Client.Tournaments.GetTournamentById(tournamentId);
        if (tournament != null)
        {
            TournamentPhase phase = tournament.GetTournamentPhaseById(phaseId);
            if (phase != null)
            {
                // Uses Unity's object-to-bool conversion, which is false for a missing or
                // destroyed object.
                if(groupButtonListContainer)
                {
                    groupButtonListContainer.SetActive(phase.HasGroups);
                }

                if (tournamentGroupButtonList != null)
                {
                    groupButtons.Clear();
                    if (phase.HasGroups)
                    {
                        for (int i = 0; i < phase.GroupCount; i++)
                        {
                            int buttonGroupId = i + 1;
                            groupButtons.Add(new GUITournamentScoreGroupButtonListItem.TournamentScoreGroupButtonItem
                            {
                                groupId = buttonGroupId,
                                isLastGroup = buttonGroupId == phase.GroupCount,
                                isSelected = groupId == buttonGroupId,
                            });
                        }
                    }

                    tournamentGroupButtonList.InitializeList(groupButtons);
                }
            }
        }
    }

    private void SetGroup()
    {
        Tournament tournament = BackboneManager.Client.Tournaments.GetTournamentById(tournamentId);
        if (tournament != null)
        {
            TournamentPhase phase = tournament.GetTournamentPhaseById(phaseId);
            if (phase != null)
            {
                if (phase.UserIsGroupAssigned)
                {
                    groupId = phase.UserGroupId;
                }
                else
                {
                    if (phase.HasGroups)
                    {
                        groupId = 1;
                    }
                    else
                    {
                        groupId = 0;
                    }
                }
            }
        }
    }

    public void CloseScores()
    {
        if(scoreContainer != null)
        {
            scoreContainer.SetActive(false);
        }

        StopAllCoroutines();
    }

    public void OpenScores(Tournament tournament, int phaseId)
    {
        tournamentId = tournament.Id;
        this.phaseId = phaseId;

        if(scoreContainer != null)
        {
            scoreContainer.SetActive(true);
        }

        // SetGroup must run before SetGroupButtons so the highlighted tab matches the group being
        // loaded.
        SetGroup();
        SetGroupButtons();

        StopAllCoroutines();
        StartCoroutine(LoadScoresRoutine());
    }

    /// <summary>
    /// Keeps the phase and reloads only the chosen group.
    /// </summary>
    public void SelectGroup(int groupId)
    {
        this.groupId = groupId;
        SetGroupButtons();

        StopAllCoroutines();
        StartCoroutine(LoadScoresRoutine());
    }

    public void OpenMatches()
    {
        Tournament tournament = BackboneManager.Client.Tournaments.GetTournamentById(tournamentId);
        if (tournament != null)
        {
            TournamentPhase phase = tournament.GetTournamentPhaseById(phaseId);
            if (phase != null)
            {
                // Knockout phase types are handled with no action.
                switch(phase.Type)
                {
                    case TournamentPhaseType.ROUND_ROBIN:
                        onOpenRoundRobin.Invoke(tournament, phaseId, groupId);
                        break;
                    case TournamentPhaseType.ARENA:
                        onOpenArena.Invoke(tournament, phaseId);
                        break;
                    case TournamentPhaseType.KNOCKOUT:
                        break;
                    case TournamentPhaseType.ROUND_ROBIN_KNOCKOUT:
                        break;
                }
            }
        }
    }
}
