/*
 * Fills one team slot of a match. The item names a tournament, a match and a team number. BindData
 * looks up the tournament and match in the client's tournament cache and turns the match users
 * with that team number into member rows. It also shows the team's points and winner flag. A team
 * with no users yet gets PartySize placeholder rows with points "0". Initializing and refreshing
 * the item both rebind it. If the tournament is not cached, nothing is changed.
 */
using System.Collections.Generic;
using System.Linq;
using Nornevia.Backbone;
using Nornevia.Backbone.Tournaments;
using TMPro;
using UnityEngine;

public class GUITournamentMatchTeamListItem : GUIGroupListItemController<GUITournamentMatchTeamListItem.TournamentMatchTeamItem> {
  private readonly List<GUITournamentMatchTeamMemberListItem.TournamentMatchTeamMemberItem> teamMembers = new List<GUITournamentMatchTeamMemberListItem.TournamentMatchTeamMemberItem>();

	[SerializeField] private GameObject winIndicator;
	[SerializeField] private TMP_Text teamPoints;
  [SerializeField] private GUITournamentMatchTeamMemberList teamMemberList;

  /// <summary>
  /// Identifies a team slot by ids rather than holding match data, so each bind reads the current
  /// cached match.
  /// </summary>
  public struct TournamentMatchTeamItem {
    public ITournamentHubController controller;
    public long tournamentId;
    public long tournamentMatchId;
    public byte teamId;
  }
  
  private void OnDisable() {
    this.teamMembers.Clear();
  }

  public void BindData(TournamentMatchTeamItem item) {
    var tournament = BackboneManager.Client.Tournaments.GetTournamentById(item.tournamentId);
    if (tournament != null) {
      var match = tournament.GetTournamentMatchById(item.tournamentMatchId);
      // Because of the Any check, the list below has at least one member, so teamMembers[0] is
      // safe to read.
      if (match != null && match.Users.Any(user => user.TeamId == item.teamId)) {
        this.teamMembers.Clear();
        this.teamMembers.AddRange(match.Users.Where(user => user.TeamId == item.teamId).Select(user => new GUITournamentMatchTeamMemberListItem.TournamentMatchTeamMemberItem {
          user = user,
          isConnected = item.controller == null ? true : item.controller.IsUserConnectedToMatch(user.UserId),
          isReady = item.controller == null ? false : item.controller.IsUserReadyForMatch(user.UserId),
          showPoints = tournament.PartySize > 1,
        }));

				if (this.teamPoints != null) {
					// Team points and the winner flag are read from the first member of the team.
					this.teamPoints.text = this.teamMembers[0].user.TeamPoints.ToString();
				}

				if (this.winIndicator != null) {
					this.winIndicator.SetActive(this.teamMembers[0].user.IsWinner);
				}

        if (this.teamMemberList != null) {
          this.teamMemberList.InitializeList(this.teamMembers);
        }
      }
      else {
        this.teamMembers.Clear();
        // The placeholder count matches the party size; for example PartySize 2 gives two "TBD"
        // rows.
        for (var i = 0; i < tournament.PartySize; i++) {
          this.teamMembers.Add(new GUITournamentMatchTeamMemberListItem.TournamentMatchTeamMemberItem {
            user = null,
            isConnected = true,
            isReady = false,
            showPoints = false,
          });
        }

				if (this.teamPoints != null) {
					this.teamPoints.text = "0";
				}

				if (this.winIndicator != null) {
					this.winIndicator.SetActive(false);
				}
				
        if (this.teamMemberList != null) {
          this.teamMemberList.InitializeList(this.teamMembers);
        }
      }
    }
  }

  protected override void OnInitializeItem(TournamentMatchTeamItem item) {
    this.BindData(item);
  }

  protected override void OnRefreshItem(TournamentMatchTeamItem item) {
    this.BindData(item);
  }
}
