/*
 * Shows a detail panel for one tournament match, for tournament administrators only.
 * ShowMatchDetail stores the tournament and match, opens the container and binds once. It then
 * starts loading the match's game sessions and runs BindData again when the load finishes.
 * BindData turns the stored pair into the title text, one team slot per team the phase allows, the
 * game session rows and the visibility of the status text, admin controls and join button.
 * OnDisable drops the stored pair, so BindData does nothing until ShowMatchDetail is called again.
 * JoinMatch passes the stored pair to the inspector-wired event.
 */
using System.Collections.Generic;
using Nornevia.Backbone;
using Nornevia.Backbone.Core;
using Nornevia.Backbone.Tournaments;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUITournamentMatchDetail : MonoBehaviour {
  /// <summary>
  /// Set only by ShowMatchDetail and cleared by OnDisable; BindData acts only while this is
  /// non-null.
  /// </summary>
  private TournamentMatch tournamentMatch;
  private Tournament tournament;
  /// <summary>
  /// Reused buffers, cleared and refilled on every BindData before being handed to the child list
  /// controllers.
  /// </summary>
  private readonly List<GUITournamentMatchTeamListItem.TournamentMatchTeamItem> teams = new List<GUITournamentMatchTeamListItem.TournamentMatchTeamItem>();
  private readonly List<GUIGameSessionListItem.GameSessionItem> gameSessions = new List<GUIGameSessionListItem.GameSessionItem>();

	[SerializeField] private GameObject matchDetailContainer;
	[SerializeField] private TMP_Text matchTitle;
	[SerializeField] private GUITournamentMatchTeamList matchTeamList;
  [SerializeField] private GUIGameSessionList gameSessionList;
  [SerializeField] private GameObject gameSessionLoadingIndicator;
  [SerializeField] private TMP_Text gameSessionStatus;
	[SerializeField] private GameObject adminContainer;
	[SerializeField] private GameObject joinMatchButton;
	[SerializeField] private GridLayoutGroup gridLayoutGroup;
	[SerializeField] private TournamentMatchActionEvent onJoinTournamentMatch;

  /// <summary>
  /// Clearing the match makes any later BindData call, such as the load callback, a no-op until
  /// ShowMatchDetail sets the match again.
  /// </summary>
  private void OnDisable() {
    this.tournamentMatch = null;
    this.tournament = null;
    this.teams.Clear();
  }

  public void BindData() {
    if (this.tournamentMatch != null) {
      var match = this.tournamentMatch;

      // If the match's phase is not found, the title, team slots and grid size are left as they
      // were, but the game session, admin and join parts below are still bound.
      var phase = this.tournament.GetTournamentPhaseById(match.PhaseId);
      if (phase != null) {
        // Match title.
        if (this.matchTitle != null) {
          // A status not listed in any case leaves the previous title text unchanged.
          switch (match.Status) {
            case TournamentMatchStatus.Registration:
            case TournamentMatchStatus.RegistrationStarting:
            case TournamentMatchStatus.Waiting:
              this.matchTitle.text = string.Format("Not started");
              break;
            case TournamentMatchStatus.Starting:
            case TournamentMatchStatus.Playing:
            case TournamentMatchStatus.PlayingStopped:
              this.matchTitle.text = string.Format("In progress");
              break;
            case TournamentMatchStatus.Finished:
            case TournamentMatchStatus.Concluded:
              this.matchTitle.text = string.Format("Finished");
              break;
          }
        }

        // Match items.
        if (this.matchTeamList != null) {
          this.teams.Clear();
          // One slot per team the phase allows, whether or not a team has users yet; for example
          // MaxTeamsPerMatch 2 gives slots with team ids 1 and 2.
          for (var i = 0; i < phase.MaxTeamsPerMatch; i++) {
            // A null controller makes each member row count as connected and not ready.
            this.teams.Add(new GUITournamentMatchTeamListItem.TournamentMatchTeamItem {
              controller = null,
              tournamentId = this.tournament.Id,
              tournamentMatchId = this.tournamentMatch.Id,
              teamId = (byte) (i+1)
            });
          }
          this.matchTeamList.InitializeList(this.teams);
        }

				if (this.gridLayoutGroup != null) {
					// Only the cell height changes, at 30 units per party member: PartySize 3
					// gives a height of 90, and the width is kept.
					this.gridLayoutGroup.cellSize = new Vector2(this.gridLayoutGroup.cellSize.x, this.tournament.PartySize * 30);
				}
      }

      // Game session list items.
      if (this.gameSessionList != null) {
        this.gameSessions.Clear();
        // One row per session the match holds now; before the load finishes this may be empty or
        // hold earlier data.
        for (var i = 0; i < this.tournamentMatch.GameSessions.Count; i++) {
          this.gameSessions.Add(new GUIGameSessionListItem.GameSessionItem {
            index = i,
            session = this.tournamentMatch.GameSessions[i]
          });
        }
        this.gameSessionList.InitializeList(this.gameSessions);
      }

      // Game session loading indicator.
      if (this.gameSessionLoadingIndicator != null) {
        // BindData always ends the loading state. ShowMatchDetail turns the indicator back on
        // after its first BindData call, until the load callback binds again.
        this.gameSessionLoadingIndicator.SetActive(false);
      }

      // Game session status.
      if (this.gameSessionStatus != null) {
        // Counts the buffer, which is refilled only when a game session list is assigned; with an
        // empty buffer this shows "No games found".
        if (this.gameSessions.Count == 0) {
          this.gameSessionStatus.gameObject.SetActive(true);
          this.gameSessionStatus.text = "No games found";
        }
        else {
          this.gameSessionStatus.gameObject.SetActive(false);
        }
      }

			// Admin actions.
			if (this.adminContainer != null) {
				// Admin controls follow the tournament's administrator flag each time the panel
				// binds.
				this.adminContainer.SetActive(this.tournament.IsAdministrator);
			}

			// Join actions.
			if (this.joinMatchButton != null) {
				// Joining stays offered in every status except Finished and Concluded, including
				// the not-started statuses.
				this.joinMatchButton.SetActive(this.tournamentMatch.Status != TournamentMatchStatus.Finished && this.tournamentMatch.Status != TournamentMatchStatus.Concluded);
			}
    }
  }

	/// <summary>
	/// Non-administrators get no panel at all; the stored match and tournament stay unchanged.
	/// </summary>
	public void ShowMatchDetail(Tournament tournament, TournamentMatch match) {
		// Stop if user is not admin.
		if (!tournament.IsAdministrator) {
			return;
		}
		// Set local variables.
		this.tournamentMatch = match;
		this.tournament = tournament;

		// Display match details only if both valid.
		if (this.tournament != null && this.tournamentMatch != null &&
		    this.matchDetailContainer != null)
		{
			// Show the match.
			this.matchDetailContainer.SetActive(true);
			// This first bind shows cached data at once; the session load below refreshes it
			// later.
			this.BindData();

      // Display game session list as loading.
      if (this.gameSessionLoadingIndicator != null) {
        // The bind above just hid the indicator, so it is shown again here. It stays on until the
        // load finishes and its callback runs BindData, which hides it.
        this.gameSessionLoadingIndicator.SetActive(true);
      }

      // Hide game session status.
      if (this.gameSessionStatus != null) {
        // The status text is hidden while loading so "No games found" does not flash before the
        // sessions arrive.
        this.gameSessionStatus.gameObject.SetActive(false);
      }

      // Load game sessions.
      BackboneManager.Client.LoadTournamentMatchGameSessions(this.tournamentMatch).FinishCallback(this.BindData).Run(this);
		}
	}

	/// <summary>
	/// Only hides the panel; the stored match and tournament stay until OnDisable.
	/// </summary>
	public void CloseMatchDetail() {
		if (this.matchDetailContainer != null) {
			this.matchDetailContainer.SetActive(false);
		}
	}

	/// <summary>
	/// Raises the event with the pair last stored by ShowMatchDetail.
	/// </summary>
	public void JoinMatch() {
		this.onJoinTournamentMatch.Invoke(this.tournament, this.tournamentMatch);
	}
}
