/*
 * Draws one match box of a bracket and the connector that joins it to the next round. BindData
 * resolves the match, or builds a TBD placeholder when the id is 0. It then derives a stage label
 * from the rounds left, writes the status title, chooses whether a connector shows, fills the team
 * list and sizes the team grid. It keeps the tournament, phase and match in fields for
 * SetMatchConnectorHeight. That method runs on refresh, after layout, and sizes connector rects
 * from the measured item rect and the round number. So binding must happen before refreshing.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Nornevia.Backbone.Tournaments;

public class GUITournamentBracketMatchListItem : GUIGroupListItemController<GUITournamentBracketMatchListItem.TournamentMatchItem>
{
	public struct TournamentMatchItem
	{
		public long tournamentId;
		public int tournamentPhaseId;
		public int tournamentRoundId;
		public long tournamentMatchId;
		public int tournamentMatchIdInRound;
	}

	/// <summary>
	/// Captured in Awake before any resizing, so every refresh computes line widths from the
	/// original width and repeated refreshes do not make them longer.
	/// </summary>
	private float matchConnectorRectLineBaseWidth;
	private int matchRoundId;

	/// <summary>
	/// Set by BindData and read by SetMatchConnectorHeight; while any is null, refreshing changes
	/// nothing.
	/// </summary>
	private Tournament tournament;
	private TournamentPhase phase;
	private TournamentMatch match;

	[SerializeField]
	private TMP_Text matchTitle;
	[SerializeField]
	private GameObject matchConnector;
	[SerializeField]
	private RectTransform matchConnectorRect;
	[SerializeField]
	private RectTransform matchConnectorLineRect;
	[SerializeField]
	private RectTransform matchListItemRect;
	[SerializeField]
	private GUITournamentMatchTeamList matchTeamList;

	[SerializeField]
	private GridLayoutGroup gridLayoutGroup;

	private List<GUITournamentMatchTeamListItem.TournamentMatchTeamItem> teams = new List<GUITournamentMatchTeamListItem.TournamentMatchTeamItem>();

	[SerializeField]
	private TournamentMatchActionEvent onShowDetail;

	void Awake()
	{
		if (matchConnectorLineRect != null) {
			matchConnectorRectLineBaseWidth = matchConnectorLineRect.rect.width;
		}
	}

	protected override void OnInitializeItem(TournamentMatchItem item)
	{
		BindData(item);
	}

	protected override void OnRefreshItem(TournamentMatchItem item)
	{
		SetMatchConnectorHeight();
	}

	private void BindData(TournamentMatchItem item)
	{
		tournament = BackboneManager.Client.Tournaments.GetTournamentById(item.tournamentId);
		if (tournament != null) {
			match = tournament.GetTournamentMatchById(item.tournamentMatchId);

			// Id 0 means no real match exists yet; a TBD placeholder is built so the box still
			// shows, using its position in the round as MatchId for the parity checks.
			if (item.tournamentMatchId == 0) {
				match = new TournamentMatch {
					MatchId = item.tournamentMatchIdInRound,
					PhaseId = item.tournamentPhaseId,
					RoundId = item.tournamentRoundId,
					Status = TournamentMatchStatus.TBD
				};
			}

			if (match != null) {
				matchRoundId = match.RoundId;

				phase = tournament.GetTournamentPhaseById(match.PhaseId);
				if (phase != null) {
					string stageRound = string.Empty;
					switch (phase.Type)
					{
						case TournamentPhaseType.Elimination:
						case TournamentPhaseType.Swiss:
						{
							// Keyed on rounds remaining: with 5 rounds, round 5 gives 0 (Final),
							// round 4 Semifinals, round 3 Quarterfinals, and earlier rounds get no
							// label.
							switch (phase.Rounds.Count - match.RoundId)
							{
								case 0:
									stageRound = "Final |";
									break;
								case 1:
									stageRound = "Semifinals |";
									break;
								case 2:
									stageRound = "Quarterfinals |";
									break;
							}
							break;
						}
					}

					switch (phase.Type)
					{
						case TournamentPhaseType.DoubleElimination:
						{
							// With 8 rounds, round 8 is the Grand Final and round 7 the LB Final.
							// Rounds 6, 4, 3 and 2 get labels only for winner bracket matches, and
							// round 5 (3 remaining) never gets one.
							switch (phase.Rounds.Count - match.RoundId)
							{
								case 0:
									stageRound = "Grand Final |";
									break;
								case 1:
									stageRound = "LB Final |";
									break;
								case 2:
									if (tournament.IsMatchInWinnerBracket(match)) {
										stageRound = "WB Final |";
									}
									break;
								case 4:
									if (tournament.IsMatchInWinnerBracket(match)) {
										stageRound = "WB Semifinals |";
									}
									break;
								case 5:
								case 6:
									if (tournament.IsMatchInWinnerBracket(match)) {
										stageRound = "WB Quarterfinals |";
									}
									break;
							}
							break;
						}
					}

					if (matchTitle != null) {
						// The stage label is a prefix; when it is empty the title starts with a
						// space, e.g. " TBD".
						switch (match.Status)
						{
							case TournamentMatchStatus.TBD:
								matchTitle.text = string.Format("{0} TBD", stageRound);
								break;
							case TournamentMatchStatus.Scheduled:
							case TournamentMatchStatus.CheckedIn:
								matchTitle.text = string.Format("{0} Not started", stageRound);
								break;
							case TournamentMatchStatus.HeadToHead:
							case TournamentMatchStatus.Equalized:
							case TournamentMatchStatus.AwaitingResult:
								matchTitle.text = string.Format("{0} In progress", stageRound);
								break;
							case TournamentMatchStatus.AwaitingConfirmation:
							case TournamentMatchStatus.Done:
								matchTitle.text = string.Format("{0} Finished", stageRound);
								break;
						}
					}

					if (phase.Type == TournamentPhaseType.Elimination || phase.Type == TournamentPhaseType.Swiss) {
						if (matchConnector != null) {
							// Only even-numbered matches show a connector, e.g. of matches 1 to 4
							// only 2 and 4.
							matchConnector.SetActive(match.MatchId % 2 == 0);
						}
					} else if (phase.Type == TournamentPhaseType.DoubleElimination) {
						if (tournament.IsMatchInWinnerBracket(match)) {
							if (matchConnector != null) {
								// The winner bracket final, two rounds from the end, shows its
								// connector whatever its number.
								matchConnector.SetActive(match.MatchId % 2 == 0 || phase.Rounds.Count - match.RoundId == 2);
							}
						} else if (tournament.IsMatchMergingInLoserBracket(match)) {
							if (matchConnector != null) {
								matchConnector.SetActive(match.MatchId % 2 == 0);
							}
						} else {
							// Loser bracket matches that do not merge always show a connector.
							if (matchConnector != null) {
								matchConnector.SetActive(true);
							}
						}
					}

					if (matchTeamList != null) {
						teams.Clear();
						for (int i = 0; i < phase.MaxTeamsPerMatch; i++) {
							teams.Add(new GUITournamentMatchTeamListItem.TournamentMatchTeamItem {
								tournamentId = item.tournamentId,
								tournamentMatchId = item.tournamentMatchId,
								teamId = (byte)(i + 1)
							});
						}
						matchTeamList.InitializeList(teams);
					}
					if (gridLayoutGroup != null) {
						gridLayoutGroup.cellSize = new Vector2(gridLayoutGroup.cellSize.x, tournament.PartySize * 30);
						// At most 4 columns: MaxTeamsPerMatch 8 gives 4 columns, 2 gives 2.
						gridLayoutGroup.constraintCount = Mathf.Min(4, phase.MaxTeamsPerMatch);
					}
				}
			}
		}
	}

	private void SetMatchConnectorHeight()
	{
		if (tournament != null && phase != null && match != null) {	
			if (phase.Type == TournamentPhaseType.Elimination || phase.Type == TournamentPhaseType.Swiss) {
				if (matchConnectorRect != null) {
					// The connector height doubles each round: round 1 spans one item height,
					// round 3 spans four.
					matchConnectorRect.sizeDelta = new Vector2(matchConnectorRect.sizeDelta.x, Mathf.Pow(2, matchRoundId - 1) * matchListItemRect.rect.height);
				}
				if (matchConnectorLineRect != null) {
					matchConnectorLineRect.sizeDelta = new Vector2(matchConnectorRectLineBaseWidth, matchConnectorLineRect.sizeDelta.y);
				}
			} else if (phase.Type == TournamentPhaseType.DoubleElimination) {
				if (tournament.IsMatchInWinnerBracket(match)) {
					if (match.MatchId % 2 == 0) {
						if (matchConnectorRect != null) {
							// Integer division pairs rounds: rounds 2 and 3 span 2 item heights,
							// rounds 4 and 5 span 4, round 1 spans 1.
							matchConnectorRect.sizeDelta = new Vector2(matchConnectorRect.sizeDelta.x, Mathf.Pow(2, matchRoundId / 2) * matchListItemRect.rect.height);
						}

						// With an unseeded loser bracket, round 1 winner matches keep the base
						// line. Other even matches get a line of twice the base width plus the
						// item and connector widths.
						if (!phase.IsLoserBracketSeeded && match.RoundId == 1 ) {
							if (matchConnectorLineRect != null) {
								matchConnectorLineRect.sizeDelta = new Vector2(matchConnectorRectLineBaseWidth, matchConnectorLineRect.sizeDelta.y);
							}
						} else {
							if (matchConnectorLineRect != null) {
								matchConnectorLineRect.sizeDelta = new Vector2(matchConnectorRectLineBaseWidth * 2 + matchListItemRect.rect.width + matchConnectorRect.rect.width, matchConnectorLineRect.sizeDelta.y);
							}
						}
					} else  {
						// Odd winner bracket matches get a flat connector, and their line is
						// extended by one item width.
						if (matchConnectorRect != null) {
							matchConnectorRect.sizeDelta = new Vector2(matchConnectorRect.sizeDelta.x, 0);
						}
						if (matchConnectorLineRect != null) {
							matchConnectorLineRect.sizeDelta = new Vector2(matchConnectorRectLineBaseWidth + matchListItemRect.rect.width, matchConnectorLineRect.sizeDelta.y);
						}
					}
				} else if (tournament.IsMatchMergingInLoserBracket(match)) {
					if (phase.IsLoserBracketSeeded) {
						if (matchConnectorRect != null) {
							// A seeded bracket uses (round - 1) / 2 and an unseeded one uses round
							// / 2. For round 4 that gives 2 and 4 item heights; for round 3 both
							// give 2.
							matchConnectorRect.sizeDelta = new Vector2(matchConnectorRect.sizeDelta.x, Mathf.Pow(2, (matchRoundId - 1) / 2) * matchListItemRect.rect.height);
						}
					} else {
						if (matchConnectorRect != null) {
							matchConnectorRect.sizeDelta = new Vector2(matchConnectorRect.sizeDelta.x, Mathf.Pow(2, matchRoundId / 2) * matchListItemRect.rect.height);
						}
					}
					if (matchConnectorLineRect != null) {
						matchConnectorLineRect.sizeDelta = new Vector2(matchConnectorRectLineBaseWidth, matchConnectorLineRect.sizeDelta.y);
					}
				} else {
					// Loser bracket matches that do not merge get a flat connector and the base
					// line width.
					if (matchConnectorRect != null) {
						matchConnectorRect.sizeDelta = new Vector2(matchConnectorRect.sizeDelta.x, 0);
					}
					if (matchConnectorLineRect != null) {
						matchConnectorLineRect.sizeDelta = new Vector2(matchConnectorRectLineBaseWidth, matchConnectorLineRect.sizeDelta.y);
					}
				}
			}
		}	
	}

	public RectTransform GetMatchListItemRect()
	{
		// Returns the rect whose measured height and width drive the connector sizes above.
		return matchListItemRect;
	}

	public void ShowDetail()
	{
		// Looks the match up by the stored id, so for a TBD placeholder the lookup uses id 0, not
		// the placeholder built in BindData.
		Tournament tournament = BackboneManager.Client.Tournaments.GetTournamentById(ListItem.tournamentId);
		TournamentMatch match = null;
		if (tournament != null) {
			match = tournament.GetTournamentMatchById(ListItem.tournamentMatchId);
		}
		onShowDetail.Invoke(tournament, match);
	}
}
