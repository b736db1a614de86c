/*
 * Shows the matches of one tournament phase, one round at a time, with a row of round buttons
 * above them. OpenArena and SelectRound store the tournament, phase and round ids, rebuild the
 * buttons from the cached phase, then restart LoadArenaMatchesRoutine. That coroutine hides the
 * content behind a loading indicator and pulls the round's matches page by page. It then hands the
 * match ids to the match list and forces a layout pass before refreshing it. CloseArena hides the
 * container and stops any load still running.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Nornevia.Backbone.Tournaments;
using System;

public class GUITournamentArena : MonoBehaviour
{
	[SerializeField]
	private GUITournamentArenaRoundButtonList tournamentRoundButtonList;
	[SerializeField]
	private GUITournamentArenaMatchList tournamentArenaMatchList;
	[SerializeField]
	private GameObject arenaContainer;
	[SerializeField]
	private GameObject loadingIndicator;
	[SerializeField]
	private Text loadingIndicatorStatus;
	[SerializeField]
	private GameObject content;
	/// <summary>
	/// Written by OpenArena and SelectRound and read by SetRoundButtons and on every page request
	/// of the load routine.
	/// </summary>
	private long tournamentId;
	private int phaseId;
	private int roundId;
	/// <summary>
	/// Rebuilt in place by SetRoundButtons, so it holds exactly one entry per round of the current
	/// phase.
	/// </summary>
	private List<GUITournamentArenaRoundButtonListItem.TournamentArenaRoundButtonItem> roundButtons = new List<GUITournamentArenaRoundButtonListItem.TournamentArenaRoundButtonItem>();
	/// <summary>
	/// Holds only tournament and match ids; each list item looks up the match data itself when it
	/// binds.
	/// </summary>
	private List<GUITournamentArenaMatchListItem.TournamentMatchItem> arenaMatches = new List<GUITournamentArenaMatchListItem.TournamentMatchItem>();

	IEnumerator LoadArenaMatchesRoutine()
	{
		if (content != null) {
			content.SetActive(false);
		}
		if (loadingIndicator != null) {
			loadingIndicator.SetActive(true);
		}

		Tournament tournament = BackboneManager.Client.Tournaments.GetTournamentById(tournamentId);
		if (tournament != null) {
			TournamentPhase phase = tournament.GetTournamentPhaseById(phaseId);
			if (phase != null) {
				// Cleared before paging starts so matches from an earlier round or phase are not
				// kept.
				arenaMatches.Clear();
				int page = 1;
				Nornevia.Backbone.Core.AsyncOperation<MatchesPaginatedResult> loadMatchesOperation = null;
				// A full page means more may follow, and a failed page is asked for again. When the
				// total is an exact multiple of 100, one extra request returns an empty page and ends
				// the loop.
				while (loadMatchesOperation == null || loadMatchesOperation.ReturnValue.HasError || loadMatchesOperation.ReturnValue.Matches.Count == loadMatchesOperation.ReturnValue.MaxResultsPerPage)
				{
					// Passes the current round twice, a page size of 100 and the 1-based page
					// number.
					loadMatchesOperation = BackboneManager.Client.LoadTournamentMatches(tournamentId, phaseId, roundId, roundId, 100, page);

					yield return loadMatchesOperation;

					if (!loadMatchesOperation.ReturnValue.HasError) {
						if (loadingIndicatorStatus != null) {
							// The count is read before this page is added, so with 250 matches the
							// first page reports 0/250 and the second 100/250.
							loadingIndicatorStatus.text = string.Format("Loading matches {0}/{1}", arenaMatches.Count, loadMatchesOperation.ReturnValue.TotalResultCount);
						}
						arenaMatches.AddRange(loadMatchesOperation.ReturnValue.Matches.Select(match => new GUITournamentArenaMatchListItem.TournamentMatchItem {
							tournamentId = tournamentId,
							tournamentMatchId = match.Id
						}));
						page++;
					} else {
						if (loadingIndicatorStatus != null) {
							loadingIndicatorStatus.text = string.Format("Error has occured, retrying...");
						}
						// The page number is not advanced on error, so after the 5 second wait the
						// same page is requested again.
						yield return new WaitForSeconds(5f);
					}
				}

				if (tournamentArenaMatchList != null) {
					tournamentArenaMatchList.InitializeList(arenaMatches);
				}
				if (content != null) {
					if (content != null) {
						content.SetActive(true);
					}
					// Forces layout so item rects have real sizes before RefreshList, whose items
					// size their grids from those rects.
					Canvas.ForceUpdateCanvases();
					tournamentArenaMatchList.RefreshList();
				}
			}
		}

		// Runs whether or not the tournament and phase were found, so the loading indicator is
		// always turned off at the end.
		if (content != null) {
			content.SetActive(true);
		}
		if (loadingIndicator != null) {
			loadingIndicator.SetActive(false);
		}
	}

	void SetRoundButtons()
	{
		Tournament tournament = BackboneManager.Client.Tournaments.GetTournamentById(tournamentId);
		if (tournament != null) {
			TournamentPhase phase = tournament.GetTournamentPhaseById(phaseId);
			if (phase != null)
			{
				if (tournamentRoundButtonList != null) {
					roundButtons.Clear();

					for (int i = 0; i < phase.Rounds.Count; i++) {
						TournamentRound round = phase.Rounds[i];
						roundButtons.Add(new GUITournamentArenaRoundButtonListItem.TournamentArenaRoundButtonItem {
							roundId = round.Id,
							isLastRound = phase.Rounds.Count == round.Id,
							isSelected = roundId == round.Id
						});
					}
					tournamentRoundButtonList.InitializeList(roundButtons);
				}
			}
		}
	}

	public void CloseArena()
	{
		if (arenaContainer != null) {
			arenaContainer.SetActive(false);
		}
		// Stops a load still in progress so it does not keep requesting pages or fill the list
		// after closing.
		StopAllCoroutines();
	}

	public void OpenArena(Tournament tournament, int phaseId)
	{
		this.tournamentId = tournament.Id;
		this.phaseId = phaseId;
		// Opening always starts on round 1, and SetRoundButtons marks that round as selected.
		this.roundId = 1;

		if (arenaContainer != null) {
			arenaContainer.SetActive(true);
		}
		SetRoundButtons();
		// Only one load may run at a time, because every run clears and refills the same
		// arenaMatches list.
		StopAllCoroutines();
		StartCoroutine(LoadArenaMatchesRoutine());
	}

	/// <summary>
	/// Rebuilds the buttons so the new round shows as selected, then discards any running load and
	/// loads this round's matches.
	/// </summary>
	public void SelectRound(int roundId)
	{
		this.roundId = roundId;
		SetRoundButtons();
		StopAllCoroutines();
		StartCoroutine(LoadArenaMatchesRoutine());
	}
}
