/*
 * Renders one team member row in a match view. It shows the nick, a colour for the member's state,
 * disconnect and ready indicators and optional points. When the item holds no user, the row
 * becomes a "TBD" placeholder with every indicator off. Initializing and refreshing the item both
 * rebind it.
 */
using Nornevia.Backbone;
using Nornevia.Backbone.Tournaments;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUITournamentMatchTeamMemberListItem : GUIGroupListItemController<GUITournamentMatchTeamMemberListItem.TournamentMatchTeamMemberItem> {
  /// <summary>
  /// A null user marks an empty slot; the flags are ignored in that case.
  /// </summary>
  public struct TournamentMatchTeamMemberItem {
    public TournamentMatch.User user;
    public bool isConnected;
    public bool isReady;
    public bool showPoints;
  }

	[SerializeField] private GameObject disconnectIndicator;
	[SerializeField] private GameObject readyIndicator;
	[SerializeField] private TMP_Text nick;
	[SerializeField] private TMP_Text points;
  [SerializeField] private Color connectedTextColor;
  [SerializeField] private Color disconnectedTextColor;
  [SerializeField] private Color notCheckedInTextColor;
  [SerializeField] private Color userHighlightTextColor;

  public void BindData(TournamentMatchTeamMemberItem item) {
    if (item.user != null) {
      if (this.disconnectIndicator != null) {
        // The disconnect indicator appears only for users who checked in and are not connected.
        this.disconnectIndicator.SetActive(item.user.IsCheckedIn && !item.isConnected);
      }

      if (this.readyIndicator != null) {
        // Ready needs all three: checked in, connected and ready.
        this.readyIndicator.SetActive(item.user.IsCheckedIn && item.isConnected && item.isReady);
      }

      if (this.nick != null) {
        this.nick.text = item.user.Nick;
        // The signed-in user's own row always uses the highlight colour, before any state colour
        // is considered.
        if (item.user.UserId == BackboneManager.Client.User.UserId) {
          this.nick.color = this.userHighlightTextColor;
        }
        else {
          // For other users: not checked in gives the not-checked-in colour, checked in and
          // connected gives the connected colour, and otherwise the disconnected colour is used.
          if (item.user.IsCheckedIn) {
            if (item.isConnected) {
              this.nick.color = this.connectedTextColor;
            }
            else {
              this.nick.color = this.disconnectedTextColor;
            }
          }
          else {
            this.nick.color = this.notCheckedInTextColor;
          }
        }
      }

      if (this.points != null) {
        // When points are hidden, the text is set to an empty string so values from a reused row
        // do not remain.
        this.points.text = item.showPoints ? item.user.UserPoints.ToString() : string.Empty;
      }
    }
    else {
      if (this.disconnectIndicator != null) {
        this.disconnectIndicator.SetActive(false);
      }

      if (this.readyIndicator != null) {
        this.readyIndicator.SetActive(false);
      }

      if (this.nick != null) {
        this.nick.text = "TBD";
        this.nick.color = this.notCheckedInTextColor;
      }

      if (this.points != null) {
        this.points.text = string.Empty;
      }
    }
  }

  protected override void OnInitializeItem(TournamentMatchTeamMemberItem item) {
    this.BindData(item);
  }

  protected override void OnRefreshItem(TournamentMatchTeamMemberItem item) {
    this.BindData(item);
  }
}
