/*
 * Shows the user's active tournament match in a Unity panel, driven by callbacks from a tournament
 * hub controller. OnHubInitialized hands in the controller; until then every entry point does
 * nothing. Hub status changes run BindDataPlayButton and then BindData, which turn
 * TournamentHubStatus into button visibility and a choice between the content and loading panels.
 * Per-match status changes go through OnHubMatchStatusChanged, which sets the indicators,
 * countdowns and warnings and rebuilds the team list through BindDataTournamentMatch. The joins,
 * the leave and OnDisable share the hubController, match and isEnabled state, and BindData acts
 * only after a join has set isEnabled.
 */
using Nornevia.Backbone.Tournaments;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUITournamentActiveMatch : GUITournamentComponent
{
	/// <summary>
	/// Set only by OnHubInitialized and cleared in OnDisable; each public entry point checks it for
	/// null first.
	/// </summary>
	private ITournamentHubController hubController;
	/// <summary>
	/// Set by the two-argument JoinTournamentMatch, or by BindData when the hub's active match
	/// differs; the MATCH_SEARCHING and MATCH_PREPARED cases read its members directly, so they
	/// need a join to have set it.
	/// </summary>
	private TournamentMatch match;
	/// <summary>
	/// Holds the enum's default (zero) value until the first match-status callback arrives.
	/// </summary>
	private TournamentHubMatchStatus lastMatchStatus;
	/// <summary>
	/// One yield instruction is reused on every pass of SetUserReadyRoutine, so the loop waits five
	/// seconds between checks without allocating each time.
	/// </summary>
	private WaitForSeconds waitForSetReady = new WaitForSeconds(5);
	/// <summary>
	/// A reused buffer that BindDataTournamentMatch clears and refills before handing it to
	/// teamList.InitializeList.
	/// </summary>
	private List<GUITournamentMatchTeamListItem.TournamentMatchTeamItem> teams = new List<GUITournamentMatchTeamListItem.TournamentMatchTeamItem>();
	/// <summary>
	/// Gate for BindData, separate from Unity's enabled flag; the joins set it true, while
	/// LeaveTournamentMatch and OnDisable set it false.
	/// </summary>
	private bool isEnabled;

	[SerializeField]
	private TMP_Text titleStatus;

	[SerializeField]
	private Button playButton;

	[SerializeField]
	private TMP_Text playButtonStatus;

	[SerializeField]
	private GameObject activeMatchContainer;

	[SerializeField]
	private GameObject contentContainer;

	[SerializeField]
	private GameObject loadingIndicator;

	[SerializeField]
	private TMP_Text loadingIndicatorStatus;

	[SerializeField]
	private GameObject matchStatusIndicator;

	[SerializeField]
	private TMP_Text matchStatus;

	[SerializeField]
	private GUITimer matchTimer;

	[SerializeField]
	private GUIWarningController warning;

	[SerializeField]
	private GUITournamentMatchTeamListItem myTeam;

	[SerializeField]
	private TournamentMatchCallbackHandler matchHandler;

	[SerializeField]
	private GUITournamentMatchTeamList teamList;

	[SerializeField]
	private GUITimer loadingIndicatorTimer;

	[SerializeField]
	private GridLayoutGroup gridLayoutGroup;

	[SerializeField]
	private TournamentMatchActionEvent onTournamentMatchJoin;

	[SerializeField]
	private TournamentMatchActionEvent onTournamentMatchLeave;

	/// <summary>
	/// Dropping the controller means that after re-enabling, the component stays inert until
	/// OnHubInitialized supplies a controller again.
	/// </summary>
	private void OnDisable()
	{
		hubController = null;
		match = null;
		isEnabled = false;

		// Close upon disable
		if (activeMatchContainer != null)
		{
			activeMatchContainer.SetActive(false);
		}
	}

	/// <summary>
	/// Every five seconds, re-sends SetUserReady for a non-leader member of a party larger than one
	/// while the hub sits in MATCH_READY. BindData also calls it on each pass in that status; this
	/// loop keeps it going between passes. Each call of the parameterless JoinTournamentMatch
	/// starts another instance, and the loop condition ends it once the component is no longer
	/// active and enabled.
	/// </summary>
	private IEnumerator SetUserReadyRoutine()
	{
		while (isActiveAndEnabled)
		{
			if (hubController != null && hubController.Status == TournamentHubStatus.MATCH_READY &&
				hubController.Tournament.PartySize > 1 && !hubController.Tournament.Party.IsPartyLeader)
			{
				hubController.SetUserReady();
			}

			yield return waitForSetReady;
		}
	}

	/// <summary>
	/// Shows the button only when the user counts as in the match, and makes it interactable only
	/// in the match statuses and during phase ending. Statuses with no branch leave the button and
	/// its text as they were.
	/// </summary>
	private void BindDataPlayButton()
	{
		if (hubController != null)
		{
			// All three must hold: an invite exists, it is ACTIVE, and the party is full. For
			// example, PartySize 3 with 2 party users hides the button.
			var isUserInMatch = hubController.Tournament.Invite != null &&
				hubController.Tournament.Invite.Status == TournamentUserStatus.ACTIVE &&
				hubController.Tournament.Party.PartyUsers.Count == hubController.Tournament.PartySize;

			// Registration Open
			if (hubController.Status == TournamentHubStatus.REGISTRATION_FILLING || hubController.Status == TournamentHubStatus.REGISTRATION_FULL)
			{
				if (playButton != null)
				{
					playButton.gameObject.SetActive(isUserInMatch);
					playButton.interactable = false;
				}

				if (playButtonStatus != null)
				{
					playButtonStatus.text = "Registration has not opened yet, come back later to sign up for this tournament.";
				}
			}
			// Registration Closed - Not Yet Started
			else if (hubController.Status == TournamentHubStatus.REGISTRATION_CLOSED
				|| hubController.Status == TournamentHubStatus.TOURNAMENT_READY
				|| hubController.Status == TournamentHubStatus.TOURNAMENT_STARTING
				|| hubController.Status == TournamentHubStatus.TOURNAMENT_STARTED
				)
			{
				if (playButton != null)
				{
					playButton.gameObject.SetActive(isUserInMatch);
					playButton.interactable = false;
				}

				if (isUserInMatch)
				{
					if (playButtonStatus != null)
					{
						playButtonStatus.text = "You are all set, just wait or come back when tournament begins.";
					}
				}
				else
				{
					if (playButtonStatus != null)
					{
						playButtonStatus.text = "Tournament has not started yet.";
					}
				}
			}
			// Tournament Is In Progress
			else if (hubController.Status == TournamentHubStatus.TOURNAMENT_IN_PROGRESS)
			{
				if (playButton != null)
				{
					playButton.gameObject.SetActive(isUserInMatch);
					playButton.interactable = false;
				}

				if (playButtonStatus != null)
				{
					playButtonStatus.text = "Tournament is in progress.";
				}
			}
			// Tournament Is In Progress - Joined Match
			else if (hubController.Status == TournamentHubStatus.MATCH_LOADED || hubController.Status == TournamentHubStatus.MATCH_PAIRING_TIME_EXHAUSTED || hubController.Status == TournamentHubStatus.MATCH_IN_PROGRESS || hubController.Status == TournamentHubStatus.MATCH_READY)
			{
				if (playButton != null)
				{
					playButton.gameObject.SetActive(isUserInMatch);
					playButton.interactable = true;
				}

				if (playButtonStatus != null)
				{
					playButtonStatus.text = "Join your match, not being present in match lobby can lead to autolose.";
				}
			}
			// Phase Is About to Finish
			else if (hubController.Status == TournamentHubStatus.TOURNAMENT_IN_PROGRESS_PHASE_ENDING)
			{
				if (playButton != null)
				{
					playButton.gameObject.SetActive(isUserInMatch);
					playButton.interactable = true;
				}

				if (playButtonStatus != null)
				{
					playButtonStatus.text = "Current phase is about to finish, next phase will start shortly.";
				}
			}
			// Kicked Out
			else if (hubController.Status == TournamentHubStatus.KICKED_OUT)
			{
				if (playButton != null)
				{
					playButton.gameObject.SetActive(false);
				}

				if (playButtonStatus != null)
				{
					playButtonStatus.text = "You have been kicked out by administrators.";
				}
			}
			// Tournament Already Finished - Can't Rejoin
			else if (hubController.Status == TournamentHubStatus.TOURNAMENT_FINISHED || hubController.Status == TournamentHubStatus.TOURNAMENT_DESTRUCTING || hubController.Status == TournamentHubStatus.TOURNAMENT_DESTRUCTED)
			{
				if (playButton != null)
				{
					playButton.gameObject.SetActive(false);
				}
				
				if (playButtonStatus != null)
				{
					playButtonStatus.text = string.Empty;
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the team list with the user's own team first, followed by the other teams. LINQ
	/// Distinct keeps first-appearance order, so users on teams [2,1,2,3] with the user on team 2
	/// give [2,1,3]. If the user is not in the match, the list holds every distinct team. myTeam is
	/// hidden in both branches. Does nothing when match is null.
	/// </summary>
	private void BindDataTournamentMatch()
	{
		if (match != null)
		{
			var myUser = match.GetMatchUserById(BackboneManager.Client.User.UserId);

			if (myUser != null)
			{
				if (myTeam != null)
				{
					myTeam.gameObject.SetActive(false);
				}

				if (teamList != null)
				{
					teams.Clear();
					teams.Add(new GUITournamentMatchTeamListItem.TournamentMatchTeamItem
					{
						controller = hubController,
						tournamentId = hubController.Tournament.Id,
						tournamentMatchId = match.Id,
						teamId = myUser.TeamId
					});
					
					// Skips the user's own team, which was added just above, so it appears only
					// once.
					teams.AddRange(match.Users.Where((TournamentMatch.User user) => { return user.TeamId != myUser.TeamId; }).Select((TournamentMatch.User user) => { return user.TeamId; }).Distinct().
											   Select((byte teamId) => { return new GUITournamentMatchTeamListItem.TournamentMatchTeamItem { controller = hubController, tournamentId = hubController.Tournament.Id, tournamentMatchId = match.Id, teamId = teamId }; }));
					
					teamList.InitializeList(teams);
				}
			}
			else
			{
				if (myTeam != null)
				{
					myTeam.gameObject.SetActive(false);
				}

				if (teamList != null)
				{
					teams.Clear();
					teams.AddRange(match.Users.Select((TournamentMatch.User user) => { return user.TeamId; }).Distinct().
											   Select((byte teamId) => { return new GUITournamentMatchTeamListItem.TournamentMatchTeamItem { controller = hubController, tournamentId = hubController.Tournament.Id, tournamentMatchId = match.Id, teamId = teamId }; }));
					teamList.InitializeList(teams);
				}
			}

			if (gridLayoutGroup != null)
			{
				// Keeps the cell width and makes each cell 30 units tall per party member; a party
				// of 4 gives 120.
				gridLayoutGroup.cellSize = new Vector2(gridLayoutGroup.cellSize.x, hubController.Tournament.PartySize * 30);
			}

			// Check teams
			if (lastMatchStatus == TournamentHubMatchStatus.MATCH_SEARCHING)
			{
				var phase = hubController.Tournament.GetTournamentPhaseById(match.PhaseId);

				if (phase.MinTeamsPerMatch > 2 && match.PartiallyCheckedInTeamCount < phase.MinTeamsPerMatch)
				{
					if (hubController.Tournament.PartySize > 1)
					{
						if (warning != null)
						{
							warning.ShowWarning($"{phase.MinTeamsPerMatch} teams are required for match to start.");
						}
					}
					else
					{
						if (warning != null)
						{
							warning.ShowWarning($"{phase.MinTeamsPerMatch} players are required for match to start.");
						}
					}
				}
				else
				{
					if (warning != null)
					{
						warning.HideWarning();
					}
				}
			}
		}
	}

	/// <summary>
	/// Acts only when the tournament id matches the hub's and the match exists in the hub's
	/// tournament. The panel opens, data binds and the join event fires only if
	/// IsMatchHandlerInitialized is true right after the hub call; otherwise the match is stored
	/// but isEnabled stays unchanged. Unlike the parameterless overload, this one starts no
	/// readiness coroutine.
	/// </summary>
	public void JoinTournamentMatch(Tournament tournament, TournamentMatch match)
	{
		if (hubController != null)
		{
			if (hubController.Tournament.Id == tournament.Id)
			{
				var matchNode = hubController.Tournament.GetTournamentMatchById(match.Id);

				if (matchNode != null)
				{
					// Handle match
					this.match = match;

					// match is assigned before this call so that BindData below writes the title
					// for this match.
					hubController.JoinTournamentMatch(match, matchHandler);

					// Need to initialize to get current context
					if (hubController.IsMatchHandlerInitialized)
					{
						isEnabled = true;

						// Open active match
						if (activeMatchContainer != null)
						{
							activeMatchContainer.SetActive(true);
						}

						// Only show container after joined handled, avoid weird states
						if (matchStatusIndicator != null)
						{
							matchStatusIndicator.SetActive(false);
						}

						// Reset any warning
						if (warning != null)
						{
							warning.HideWarning();
						}

						// Data
						BindData();

						// Action events
						onTournamentMatchJoin.Invoke(tournament, match);
					}
				}
			}
		}
	}

	/// <summary>
	/// Reopens the panel with whatever match is already held, which may be null; the title is then
	/// cleared and the event gets a null match. No hub join happens here; BindData's MATCH_LOADED
	/// and MATCH_IN_PROGRESS branch joins the hub's active match when needed.
	/// </summary>
	public void JoinTournamentMatch()
	{
		if (hubController != null)
		{
			isEnabled = true;

			// Open active match
			if (activeMatchContainer != null)
			{
				activeMatchContainer.SetActive(true);
			}

			// Only show container after joined handled, avoid weird states
			if (matchStatusIndicator != null)
			{
				matchStatusIndicator.SetActive(false);
			}

			// Reset any warning
			if (warning != null)
			{
				warning.HideWarning();
			}

			// Data
			BindData();

			// Action events
			onTournamentMatchJoin.Invoke(hubController.Tournament, match);

			StartCoroutine(SetUserReadyRoutine());
		}
	}

	/// <summary>
	/// Clears isEnabled before leaving, so later status callbacks skip BindData. BindData's
	/// KICKED_OUT and finished branches call this, so it runs once per join rather than on every
	/// later status change. The match is kept and passed to the leave event.
	/// </summary>
	public void LeaveTournamentMatch()
	{
		if (hubController != null)
		{
			isEnabled = false;
			hubController.LeaveTournamentMatch();

			// Close active match
			if (activeMatchContainer != null)
			{
				activeMatchContainer.SetActive(false);
			}

			// Action events
			onTournamentMatchLeave.Invoke(hubController.Tournament, match);
		}
	}

	/// <summary>
	/// Does nothing unless a join has set isEnabled. Each branch chooses between the content and
	/// loading panels for the hub status; statuses with no branch leave the panels as they were.
	/// The title is updated at the end regardless, even after a branch has called
	/// LeaveTournamentMatch.
	/// </summary>
	private void BindData()
	{
		if (isEnabled && hubController != null)
		{
			// Tournament Not Started Yet
			if (hubController.Status == TournamentHubStatus.REGISTRATION_FILLING
				|| hubController.Status == TournamentHubStatus.REGISTRATION_FULL
				|| hubController.Status == TournamentHubStatus.REGISTRATION_CLOSED
				|| hubController.Status == TournamentHubStatus.TOURNAMENT_READY
				|| hubController.Status == TournamentHubStatus.TOURNAMENT_STARTING
				|| hubController.Status == TournamentHubStatus.TOURNAMENT_STARTED
				)
			{
				if (contentContainer != null)
				{
					contentContainer.SetActive(false);
				}

				if (loadingIndicator != null)
				{
					loadingIndicator.SetActive(true);
				}

				if (loadingIndicatorStatus != null)
				{
					loadingIndicatorStatus.text = "Waiting for tournament to start.";
				}
			}
			// Tournament Is In Progress
			else if (hubController.Status == TournamentHubStatus.TOURNAMENT_IN_PROGRESS)
			{
				// Manage opened match by current status
				if (hubController.IsMatchHandlerInitialized)
				{
					if (contentContainer != null)
					{
						contentContainer.SetActive(true);
					}

					if (loadingIndicator != null)
					{
						loadingIndicator.SetActive(false);
					}
				}
				else
				{
					if (contentContainer != null)
					{
						contentContainer.SetActive(false);
					}

					if (loadingIndicator != null)
					{
						loadingIndicator.SetActive(true);
					}

					if (loadingIndicatorStatus != null)
					{
						loadingIndicatorStatus.text = "No match loaded.";
					}
				}
			}
			// Match Loaded / Match In Progress
			else if (hubController.Status == TournamentHubStatus.MATCH_LOADED || hubController.Status == TournamentHubStatus.MATCH_IN_PROGRESS)
			{
				if (hubController.Tournament.UserActiveMatch != null)
				{
					// Check if match handler has been already initialized to current user
					if (!hubController.IsMatchHandlerInitialized || match == null || match.Id != hubController.Tournament.UserActiveMatch.Id)
					{
						match = hubController.Tournament.UserActiveMatch;

						// Join missing match, since all info has been pulled to active match
						hubController.JoinTournamentMatch(hubController.Tournament.UserActiveMatch, matchHandler);

						if (contentContainer != null)
						{
							contentContainer.SetActive(false);
						}

						if (loadingIndicator != null)
						{
							loadingIndicator.SetActive(true);
						}

						if (loadingIndicatorStatus != null)
						{
							loadingIndicatorStatus.text = "Joining tournament match...";
						}
					}
				}
			}
			// Match Pairing Overdue - Pairing Time Exhausted
			else if (hubController.Status == TournamentHubStatus.MATCH_PAIRING_TIME_EXHAUSTED)
			{
				// Suggestion - Leave Match, we are locked out
				hubController.LeaveTournamentMatch();

				// Force Reload UI
				if (contentContainer != null)
				{
					contentContainer.SetActive(false);
				}

				if (loadingIndicator != null)
				{
					loadingIndicator.SetActive(true);
				}

				if (loadingIndicatorStatus != null)
				{
					loadingIndicatorStatus.text = "Current match is overdue and will be closed shortly, wait for next match.";
				}
			}
			// Kicked Out - Force Exit
			else if (hubController.Status == TournamentHubStatus.KICKED_OUT)
			{
				// Suggestion - Leave Match, we are locked out
				LeaveTournamentMatch();
			}
			// Match Ready - Loading next match
			else if (hubController.Status == TournamentHubStatus.MATCH_READY)
			{
				if (contentContainer != null)
				{
					contentContainer.SetActive(false);
				}

				if (loadingIndicator != null)
				{
					loadingIndicator.SetActive(true);
				}

				if (hubController.Tournament.Party.IsPartyLeader)
				{
					if (loadingIndicatorStatus != null)
					{
						loadingIndicatorStatus.text = "Loading next match...";
					}
				}
				else
				{
					if (loadingIndicatorStatus != null)
					{
						loadingIndicatorStatus.text = "Loading next match... (Waiting for captain)";
					}
				}

				// Called on every BindData pass in this status, for the leader and members alike.
				hubController.SetUserReady();
			}
			// Phase is about to finish
			else if (hubController.Status == TournamentHubStatus.TOURNAMENT_IN_PROGRESS_PHASE_ENDING)
			{
				if (contentContainer != null)
				{
					contentContainer.SetActive(false);
				}

				if (loadingIndicator != null)
				{
					loadingIndicator.SetActive(true);
				}

				if (loadingIndicatorStatus != null)
				{
					loadingIndicatorStatus.text = "Current phase is about to finish, next phase will start shortly.";
				}

				if (loadingIndicatorTimer != null)
				{
					// The plain text set just above is what shows when loadingIndicatorTimer is
					// unassigned.
					loadingIndicatorTimer.StartCountdown("Current phase is about to finish, next phase will start shortly.\r\nRemaining time {0}", hubController.Tournament.NextPhase, loadingIndicatorStatus);
				}
			}
			// Tournament End
			else if (hubController.Status == TournamentHubStatus.TOURNAMENT_FINISHED || hubController.Status == TournamentHubStatus.TOURNAMENT_DESTRUCTING || hubController.Status == TournamentHubStatus.TOURNAMENT_DESTRUCTED)
			{
				// Suggestion - Leave Match, tournament is done
				LeaveTournamentMatch();
			}

			if (match != null)
			{
				// Update Tournament Match Info
				if (titleStatus != null)
				{
					// For example, RoundId 3 gives "| Round 3".
					titleStatus.text = string.Format("| Round {0}", match.RoundId);
				}
			}
			else
			{
				// Reset match info
				if (titleStatus != null)
				{
					titleStatus.text = string.Empty;
				}
			}
		}
	}

	/// <summary>
	/// The tournament argument is not used; everything is read from hubController, the same as in
	/// OnHubStatusChanged.
	/// </summary>
	public override void BindData(Tournament tournament)
	{
		// Handle button
		BindDataPlayButton();

		// Handle rest
		BindData();
	}

	/// <summary>
	/// All setup comes through OnHubInitialized instead.
	/// </summary>
	public override void Initialize(Tournament tournament)
	{
		// noop
	}

	public override void OnHubInitialized(ITournamentHubController controller)
	{
		hubController = controller;
	}

	/// <summary>
	/// newStatus is not used; both binders read hubController.Status.
	/// </summary>
	public override void OnHubStatusChanged(TournamentHubStatus newStatus)
	{
		// Handle button
		BindDataPlayButton();

		// Handle rest
		BindData();
	}

	/// <summary>
	/// Each case sets the content panel, loading indicator and status indicator for its phase of
	/// the match; the cases that show match details end by rebuilding the team list. The
	/// MATCH_SEARCHING case runs the team-count check itself, and BindDataTournamentMatch repeats
	/// it because lastMatchStatus is already MATCH_SEARCHING; both give the same result.
	/// </summary>
	public override void OnHubMatchStatusChanged(TournamentHubMatchStatus newStatus)
	{
		if (hubController != null)
		{
			// This is stored before the switch so RefreshBindedData can replay the last status and
			// BindDataTournamentMatch, called from the cases, can tell whether the match is
			// searching now. Statuses with no case are still recorded.
			lastMatchStatus = newStatus;

			switch (newStatus)
			{
				// Only the countdown is stopped; the panels stay as they were.
				case TournamentHubMatchStatus.MATCH_NOT_READY:
					{
						if (matchTimer != null)
						{
							matchTimer.StopCountdown();
						}
					}
					break;
				case TournamentHubMatchStatus.MATCH_SERVER_CONNECTING:
					{
						if (contentContainer != null)
						{
							contentContainer.SetActive(false);
						}

						if (loadingIndicator != null)
						{
							loadingIndicator.SetActive(true);
						}

						if (loadingIndicatorStatus != null)
						{
							loadingIndicatorStatus.text = "Connecting to game server network...";
						}
					}
					break;
				case TournamentHubMatchStatus.MATCH_CONNECTING:
					{
						if (contentContainer != null)
						{
							contentContainer.SetActive(false);
						}

						if (loadingIndicator != null)
						{
							loadingIndicator.SetActive(true);
						}

						if (loadingIndicatorStatus != null)
						{
							loadingIndicatorStatus.text = "Connecting to match...";
						}
					}
					break;
				case TournamentHubMatchStatus.MATCH_FILLING:
					{
						if (contentContainer != null)
						{
							contentContainer.SetActive(true);
						}

						if (loadingIndicator != null)
						{
							loadingIndicator.SetActive(false);
						}

						if (matchStatusIndicator != null)
						{
							matchStatusIndicator.SetActive(true);
						}

						// The countdown starts only when matchStatus is also assigned; with a
						// timer but no matchStatus, no text is written.
						if (matchTimer != null)
						{
							if (matchStatus != null)
							{
								matchTimer.StartCountdown("Waiting for your team to check in... | {0}", hubController.Tournament.GetMatchStartDeadline(match), matchStatus);
							}
						}
						else
						{
							if (matchStatus != null)
							{
								matchStatus.text = "Waiting for your team to check in...";
							}
						}

						// Bind match data
						BindDataTournamentMatch();
					}
					break;
				case TournamentHubMatchStatus.MATCH_SEARCHING:
					{
						var phase = hubController.Tournament.GetTournamentPhaseById(match.PhaseId);

						if (contentContainer != null)
						{
							contentContainer.SetActive(true);
						}

						if (loadingIndicator != null)
						{
							loadingIndicator.SetActive(false);
						}

						if (matchStatusIndicator != null)
						{
							matchStatusIndicator.SetActive(true);
						}

						// PAIRING_COMPLETED picks the searching text over waiting-for-opponents;
						// both count down to the match start deadline.
						if (match.Status == TournamentMatchStatus.PAIRING_COMPLETED)
						{
							if (matchTimer != null)
							{
								if (matchStatus != null)
								{
									matchTimer.StartCountdown("Searching opponents... | {0}", hubController.Tournament.GetMatchStartDeadline(match), matchStatus);
								}
							}
							else
							{
								if (matchStatus != null)
								{
									matchStatus.text = "Searching opponents...";
								}
							}
						}
						else
						{
							if (matchTimer != null)
							{
								if (matchStatus != null)
								{
									matchTimer.StartCountdown("Waiting for opponents to join... | {0}", hubController.Tournament.GetMatchStartDeadline(match), matchStatus);
								}
							}
							else
							{
								if (matchStatus != null)
								{
									matchStatus.text = "Waiting for opponents to join...";
								}
							}
						}

						// Check teams
						if (phase.MinTeamsPerMatch > 2 && match.PartiallyCheckedInTeamCount < phase.MinTeamsPerMatch)
						{
							if (hubController.Tournament.PartySize > 1)
							{
								if (warning != null)
								{
									warning.ShowWarning($"{phase.MinTeamsPerMatch} teams are required for match to start.");
								}
							}
							else
							{
								if (warning != null)
								{
									warning.ShowWarning($"{phase.MinTeamsPerMatch} players are required for match to start.");
								}
							}
						}
						else
						{
							if (warning != null)
							{
								warning.HideWarning();
							}
						}

						// Bind match data
						BindDataTournamentMatch();
					}
					break;
				case TournamentHubMatchStatus.MATCH_PREPARED:
					{
						if (contentContainer != null)
						{
							contentContainer.SetActive(true);
						}

						if (loadingIndicator != null)
						{
							loadingIndicator.SetActive(false);
						}

						if (matchStatusIndicator != null)
						{
							matchStatusIndicator.SetActive(true);
						}

						if (matchTimer != null)
						{
							// The default value is always replaced by one of the two branches
							// below.
							var start = new System.DateTime();

							// Use different timer display

							// First Game - Pairing Time
							if (match.CurrentGameCount == 0)
							{
								start = hubController.Tournament.GetMatchStartDeadline(match);
							}
							// Subsequent Game - Calculate Backwards
							else
							{
								start = hubController.Tournament.GetMatchNextGameDeadline(match).AddMinutes(-hubController.Tournament.GetTournamentPhaseById(match.PhaseId).GetRoundById(match.RoundId).MinGameLength);
							}

							if (matchStatus != null)
							{
								matchTimer.StartCountdown("Waiting for players to get ready... | {0}", start, matchStatus);
							}
						}
						else
						{
							if (matchStatus != null)
							{
								matchStatus.text = "Waiting for players to get ready...";
							}
						}

						// Bind match data
						BindDataTournamentMatch();
					}
					break;
				// Both statuses show the same loading state.
				case TournamentHubMatchStatus.MATCH_LOADING:
				case TournamentHubMatchStatus.MATCH_INITIALIZING:
					{
						if (contentContainer != null)
						{
							contentContainer.SetActive(false);
						}

						if (loadingIndicator != null)
						{
							loadingIndicator.SetActive(true);
						}

						if (loadingIndicatorStatus != null)
						{
							loadingIndicatorStatus.text = "Starting match...";
						}
					}
					break;
				// The match is under way, so the status indicator and any team warning are
				// cleared.
				case TournamentHubMatchStatus.MATCH_READY:
					{
						if (contentContainer != null)
						{
							contentContainer.SetActive(true);
						}

						if (loadingIndicator != null)
						{
							loadingIndicator.SetActive(false);
						}

						if (matchStatusIndicator != null)
						{
							matchStatusIndicator.SetActive(false);
						}

						if (warning != null)
						{
							warning.HideWarning();
						}

						// Bind match data
						BindDataTournamentMatch();
					}
					break;
				case TournamentHubMatchStatus.MATCH_COMPLETED:
					{
						if (contentContainer != null)
						{
							contentContainer.SetActive(true);
						}

						if (loadingIndicator != null)
						{
							loadingIndicator.SetActive(false);
						}

						if (matchStatusIndicator != null)
						{
							matchStatusIndicator.SetActive(false);
						}

						// This status always shows the not-ready warning; only the wording changes
						// with party size.
						if (hubController.Tournament.PartySize == 1)
						{
							if (warning != null)
							{
								warning.ShowWarning("You were not ready in time for this match.");
							}
						}
						else
						{
							if (warning != null)
							{
								warning.ShowWarning("Your party was not ready in time for this match.");
							}
						}

						// Bind match data
						BindDataTournamentMatch();
					}
					break;
			}
		}
	}

	/// <summary>
	/// Rebuilds the team list and, while searching, the team-count warning; it does nothing when no
	/// match is held.
	/// </summary>
	public override void OnHubMatchUpdate()
	{
		// Bind match data
		BindDataTournamentMatch();
	}

	/// <summary>
	/// Replays the last match status through its handler, redoing that case's panels, countdown and
	/// warning; lastMatchStatus is set again to the same value.
	/// </summary>
	public void RefreshBindedData()
	{
		OnHubMatchStatusChanged(lastMatchStatus);
	}
}
