/*
 * Shows the bracket of one tournament phase. OpenBracket stores the ids, picks the group with
 * SetGroup and restarts LoadBracketMatchesRoutine. That coroutine hides the content, loads all
 * matches of the phase and group, and builds one round list entry per phase round. It then forces
 * a layout pass before refreshing the list, because bracket items size their connectors from
 * measured rects. CloseBracket hides the container and stops a running load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Nornevia.Backbone.Tournaments;

public class GUITournamentBracket : MonoBehaviour
{
	[SerializeField]
	private GUITournamentBracketRoundList tournamentRoundList;
	[SerializeField]
	private GameObject bracketContainer;
	[SerializeField]
	private GameObject loadingIndicator;

	[SerializeField]
	private GameObject content;

	private long tournamentId;
	private int phaseId;
	/// <summary>
	/// Set by SetGroup; stays unchanged when the tournament or phase cannot be found.
	/// </summary>
	private int groupId;

	public void CloseBracket()
	{
		if (bracketContainer != null) {
			bracketContainer.SetActive(false);
		}
		StopAllCoroutines();
	}

	/// <summary>
	/// Like OpenArena, this stops a load already running before starting a new one.
	/// </summary>
	public void OpenBracket(Tournament tournament, int phaseId)
	{
		this.tournamentId = tournament.Id;
		this.phaseId = phaseId;

		if (bracketContainer != null) {
			bracketContainer.SetActive(true);
		}
		SetGroup();
		StopAllCoroutines();
		StartCoroutine(LoadBracketMatchesRoutine());
	}

	void SetGroup()
	{
		Tournament tournament = BackboneManager.Client.Tournaments.GetTournamentById(tournamentId);
		if (tournament != null) {
			TournamentPhase phase = tournament.GetTournamentPhaseById(phaseId);
			if (phase != null) {
				// The user's own group is used when they are assigned to one, otherwise group 0.
				if (phase.UserIsGroupAssigned) {
					groupId = phase.UserGroupId;
					return;
				}
				groupId = 0;
			}
		}
	}

	IEnumerator LoadBracketMatchesRoutine()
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
				// For Swiss phases the tournament is reloaded and the group read again, so the
				// match request uses the reloaded group value.
				if (phase.Type == TournamentPhaseType.Swiss) {
					yield return BackboneManager.Client.LoadTournament(tournament);
					SetGroup();
				}

				// Waits for all matches of the phase and group to load before the rounds are
				// built.
				yield return BackboneManager.Client.LoadTournamentMatchesAll(tournamentId, phaseId, groupId);

				if (content != null) {
					if (content != null) {
						content.SetActive(true);
					}
					List<GUITournamentBracketRoundListItem.TournamentRoundItem> rounds = new List<GUITournamentBracketRoundListItem.TournamentRoundItem>();
					for (int i = 0; i < phase.Rounds.Count; i++) {
						// Each round entry carries only ids; the group id goes along so the round
						// can pick its matches.
						rounds.Add(new GUITournamentBracketRoundListItem.TournamentRoundItem {
							tournamentId = tournament.Id,
							phaseId = phaseId,
							roundId = phase.Rounds[i].Id,
							groupId = groupId,
						});
					}
					tournamentRoundList.InitializeList(rounds);
					// Layout must be current before RefreshList, because match items compute
					// connector heights from their measured rect sizes.
					Canvas.ForceUpdateCanvases();
					tournamentRoundList.RefreshList();
				}
			}
		}

		// Runs even when the tournament or phase was not found, so the loading indicator is always
		// hidden at the end.
		if (content != null) {
			content.SetActive(true);
		}
		if (loadingIndicator != null) {
			loadingIndicator.SetActive(false);
		}
	}
}
