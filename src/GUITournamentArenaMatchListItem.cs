/*
 * Shows one arena match: BindData resolves the match and its phase from the client's cached
 * tournament by id, writes a status title and fills a team list with one slot per possible team.
 * OnRefreshItem runs after layout and matches the grid cell height to the match rect. ShowDetail
 * looks the match up again and raises onShowDetail with the tournament and match.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Nornevia.Backbone.Tournaments;

public class GUITournamentArenaMatchListItem : GUIGroupListItemController<GUITournamentArenaMatchListItem.TournamentMatchItem>
{
	/// <summary>
	/// Carries only ids; everything shown is looked up from the client's cached tournament at bind
	/// time.
	/// </summary>
	public struct TournamentMatchItem
	{
		public long tournamentId;
		public long tournamentMatchId;
	}

	private int matchRoundId;
	[SerializeField]
	private TMP_Text matchTitle;
	[SerializeField]
	private GUITournamentMatchTeamList matchTeamList;
	[SerializeField]
	private RectTransform matchRect;
	[SerializeField]
	private GridLayoutGroup matchGrid;

	[SerializeField]
	private GridLayoutGroup gridLayoutGroup;

	private List<GUITournamentMatchTeamListItem.TournamentMatchTeamItem> teams = new List<GUITournamentMatchTeamListItem.TournamentMatchTeamItem>();

	[SerializeField]
	private TournamentMatchActionEvent onShowDetail;

	protected override void OnInitializeItem(TournamentMatchItem item)
	{
		BindData(item);
	}

	protected override void OnRefreshItem(TournamentMatchItem item)
	{
		if (matchGrid != null && matchRect != null) {
			// The rect height is only known after layout, so the grid row is resized here rather
			// than in BindData.
			if (matchGrid.cellSize.y != matchRect.rect.height) {
				matchGrid.cellSize = new Vector2(matchGrid.cellSize.x, matchRect.rect.height);
			}
		}
	}

	private void BindData(TournamentMatchItem item)
	{
		Tournament tournament = BackboneManager.Client.Tournaments.GetTournamentById(item.tournamentId);
		if (tournament != null) {
			TournamentMatch match = tournament.GetTournamentMatchById(item.tournamentMatchId);
			if (match != null) {
				matchRoundId = match.RoundId;
				TournamentPhase phase = tournament.GetTournamentPhaseById(match.PhaseId);
				if (phase != null) {
					if (matchTitle != null) {
						// Statuses are grouped into three labels; any status not listed leaves the
						// previous title text in place.
						switch (match.Status)
						{
							case TournamentMatchStatus.TBD:
							case TournamentMatchStatus.Scheduled:
							case TournamentMatchStatus.CheckedIn:
								matchTitle.text = string.Format("Not started", 0);
								break;
							case TournamentMatchStatus.HeadToHead:
							case TournamentMatchStatus.Equalized:
							case TournamentMatchStatus.AwaitingResult:
								matchTitle.text = string.Format("In progress", 0);
								break;
							case TournamentMatchStatus.AwaitingConfirmation:
							case TournamentMatchStatus.Done:
								matchTitle.text = string.Format("Finished", 0);
								break;
						}
					}

					if (matchTeamList != null) {
						teams.Clear();
						// Team ids are 1-based: a phase with MaxTeamsPerMatch 2 yields team ids 1
						// and 2, stored as bytes.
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
						// Each party member gets 30 units of height, so a PartySize of 5 gives
						// cells 150 tall.
						gridLayoutGroup.cellSize = new Vector2(gridLayoutGroup.cellSize.x, tournament.PartySize * 30);
					}
				}
			}
		}
	}

	public void ShowDetail()
	{
		// If the tournament is not found, the event is raised with both tournament and match null.
		Tournament tournament = BackboneManager.Client.Tournaments.GetTournamentById(ListItem.tournamentId);
		TournamentMatch match = null;
		if (tournament != null) {
			match = tournament.GetTournamentMatchById(ListItem.tournamentMatchId);
		}
		onShowDetail.Invoke(tournament, match);
	}
}
