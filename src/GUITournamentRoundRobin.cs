/*
 * Drives the round-robin match screen. Opening it stores the tournament, phase and group, starts
 * at round 1, and builds one round button per phase round. It then starts a coroutine that fetches
 * every page of matches for the chosen round and group into the match list. Selecting a round
 * rebuilds the buttons so the highlight moves, then restarts the load. Every entry point stops
 * running coroutines first, so only one load fills the shared match list at a time. The ids held
 * in fields are the shared state that the helpers and the coroutine read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Nornevia.Backbone.Tournaments;
using System.Linq;
using Nornevia.Backbone.Core;

public class GUITournamentRoundRobin : MonoBehaviour
{
    [SerializeField] private GUITournamentRoundRobinRoundButtonList tournamentRoundButtonList;
    [SerializeField] private GUITournamentRoundRobinMatchList tournamentRoundRobinMatchList;
    [SerializeField] private GameObject roundRobinContainer;
    [SerializeField] private GameObject loadingIndicator;
    [SerializeField] private Text loadingIndicatorStatus;
    [SerializeField] private GameObject content;

    /// <summary>
    /// Both lists are reused between opens; each is cleared before it is rebuilt.
    /// </summary>
    private List<GUITournamentRoundRobinRoundButtonListItem.TournamentRoundRobinRoundButtonItem> roundButtons = new List<GUITournamentRoundRobinRoundButtonListItem.TournamentRoundRobinRoundButtonItem>();
    private List<GUITournamentRoundRobinMatchListItem.TournamentMatchItem> roundRobinMatches = new List<GUITournamentRoundRobinMatchListItem.TournamentMatchItem>();

    private long tournamentId;
    private int phaseId;
    private int roundId;
    /// <summary>
    /// Passed as the group filter for loading. When opened without an explicit group it is the
    /// user's group, or 0 when the user has no group.
    /// </summary>
    private int groupId;

    /// <summary>
    /// Hides the content and shows the loading indicator while pages arrive, then shows the list.
    /// </summary>
    private IEnumerator LoadRoundRobinMatchesRoutine()
    {
        if(content != null)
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
                roundRobinMatches.Clear();

                int page = 1;
                AsyncOperation<MatchesPaginatedResult> loadMatchesOperation = null;
                // The first pass always runs because no operation exists yet, and later passes
                // continue only while the last page came back full. With 100 per page and 230
                // matches, pages 1, 2 and 3 return 100, 100 and 30, and the loop stops. With
                // exactly 200, a fourth request returns 0 and ends it.
                while (loadMatchesOperation == null || loadMatchesOperation.ReturnValue.Matches.Count == loadMatchesOperation.ReturnValue.MaxResultsPerPage)
                {      
                    // The current roundId is passed twice, along with a page size of 100, the page
                    // number and the group filter.
                    loadMatchesOperation = BackboneManager.Client.LoadTournamentMatches(tournamentId, phaseId, roundId, roundId, 100, page, false, groupId);            
                    yield return loadMatchesOperation;
                    
                    // On error the page number is not advanced, so after the 5-second wait the
                    // same page is requested again.
                    if (!loadMatchesOperation.ReturnValue.HasError)
                    {
                        if (loadingIndicatorStatus != null)
                        {
                            // The count is taken before this page is added. After the second of
                            // three pages it reads "Loading matches 100/230".
                            loadingIndicatorStatus.text = string.Format("Loading matches {0}/{1}", roundRobinMatches.Count, loadMatchesOperation.ReturnValue.TotalResultCount);
                        }

                        roundRobinMatches.AddRange(loadMatchesOperation.ReturnValue.Matches.Select(match => new GUITournamentRoundRobinMatchListItem.TournamentMatchItem { tournamentId = tournamentId, tournamentMatchId = match.Id }));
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

                if (tournamentRoundRobinMatchList != null)
                {
                    tournamentRoundRobinMatchList.InitializeList(roundRobinMatches);
                }
                
                if(content != null)
                {
                    if (content != null)
                    {
                        content.SetActive(true);
                    }
                    // Content is activated and layout forced first, so that refreshing items sees
                    // real rect sizes. Each match item's refresh sizes its grid cell from its rect
                    // height.
                    Canvas.ForceUpdateCanvases();
                    tournamentRoundRobinMatchList.RefreshList();
                }
            }
        }

        // Runs even when the tournament or phase was not found, so the indicator never stays up.
        if(content != null)
        {
            content.SetActive(true);
        }

        if (loadingIndicator != null)
        {
            loadingIndicator.SetActive(false);
        }
    }

    /// <summary>
    /// The highlight comes from the current roundId. isLastRound compares a round's id with the
    /// round count, which treats round ids as 1 to N. Nothing is rebuilt when no button list is
    /// assigned.
    /// </summary>
    private void SetRoundButtons()
    {
        Tournament tournament = BackboneManager.Client.Tournaments.GetTournamentById(tournamentId);
        if (tournament != null)
        {
            TournamentPhase phase = tournament.GetTournamentPhaseById(phaseId);
            if (phase != null)
            {
                if (tournamentRoundButtonList != null)
                {
                    roundButtons.Clear();
                    for (int i = 0; i < phase.Rounds.Count; i++)
                    {
                        TournamentRound round = phase.Rounds[i];
                        roundButtons.Add(new GUITournamentRoundRobinRoundButtonListItem.TournamentRoundRobinRoundButtonItem
                        {
                            roundId = round.Id,
                            isLastRound = phase.Rounds.Count == round.Id,
                            isSelected = roundId == round.Id,
                        });
                    }

                    tournamentRoundButtonList.InitializeList(roundButtons);
                }
            }
        }
    }

    /// <summary>
    /// Unlike the score screen, an unassigned user gets group 0 here even in a grouped phase.
    /// </summary>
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
                    groupId = 0;
                }
            }
        }
    }

    /// <summary>
    /// Stopping coroutines also abandons any page load in progress.
    /// </summary>
    public void CloseRoundRobin()
    {
        if (roundRobinContainer != null)
        {
            roundRobinContainer.SetActive(false);
        }

        StopAllCoroutines();
    }

    /// <summary>
    /// Takes the group from the user's own assignment, through SetGroup.
    /// </summary>
    public void OpenRoundRobin(Tournament tournament, int phaseId)
    {
        this.tournamentId = tournament.Id;
        this.phaseId = phaseId;
        this.roundId = 1;

        if (roundRobinContainer != null)
        {
            roundRobinContainer.SetActive(true);
        }

        SetRoundButtons();

        SetGroup();

        StopAllCoroutines();
        StartCoroutine(LoadRoundRobinMatchesRoutine());
    }

    /// <summary>
    /// Uses the caller's group instead of the user's assignment and does not call SetGroup.
    /// </summary>
    public void OpenRoundRobin(Tournament tournament, int phaseId, int groupId)
    {
        this.tournamentId = tournament.Id;
        this.phaseId = phaseId;
        this.roundId = 1;

        if (roundRobinContainer != null)
        {
            roundRobinContainer.SetActive(true);
        }

        SetRoundButtons();

        this.groupId = groupId;

        StopAllCoroutines();
        StartCoroutine(LoadRoundRobinMatchesRoutine());
    }

    /// <summary>
    /// Keeps the current tournament, phase and group and reloads only the chosen round.
    /// </summary>
    public void SelectRound(int roundId)
    {
        this.roundId = roundId;

        SetRoundButtons();

        StopAllCoroutines();
        StartCoroutine(LoadRoundRobinMatchesRoutine());
    }
}
