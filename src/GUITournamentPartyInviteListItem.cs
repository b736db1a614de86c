/*
 * Shows one incoming party invite notification with accept and decline buttons. The choice is
 * forwarded through an inspector-wired event with the notification and a flag.
 */
using Nornevia.Backbone;
using Nornevia.Backbone.Core;
using Nornevia.Backbone.Notifications;
using Nornevia.Backbone.Tournaments;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Carries the invite being resolved and true for accept or false for decline.
/// </summary>
[System.Serializable]
public class PartyInviteResolveEvent : UnityEvent<TournamentPartyInviteNotification, bool> {}

public class GUITournamentPartyInviteListItem : GUIGroupListItemController<TournamentPartyInviteNotification> {
  [SerializeField] private TMP_Text messageText;
  [SerializeField] private Color nickNameColor;
  [SerializeField] private Button acceptButton;
  [SerializeField] private Button declineButton;
  [SerializeField] private GameObject processingIndicator;
  [SerializeField] private GUITournamentInfo tournamentInfo;
  [SerializeField] private PartyInviteResolveEvent onPartyInviteResolve;

  protected override void OnInitializeItem(TournamentPartyInviteNotification item) {
    this.BindData(item);
  }

  protected override void OnRefreshItem(TournamentPartyInviteNotification item) {
    this.BindData(item);
  }

  /// <summary>
  /// Tournament info is bound only when the tournament is in the client's cache. Otherwise the info
  /// view keeps its previous content.
  /// </summary>
  public void BindData(TournamentPartyInviteNotification item) {
    if (this.tournamentInfo != null) {
      var tournament = BackboneManager.Client.Tournaments.GetTournamentById(item.TournamentId);
      if (tournament != null) {
        this.tournamentInfo.BindData(tournament);
      }
    }
    
    // While the invite is processing, both buttons are hidden and the indicator is shown instead.
    this.acceptButton.gameObject.SetActive(!item.Processing);
    this.declineButton.gameObject.SetActive(!item.Processing);
    this.processingIndicator.SetActive(item.Processing);
    // The colour is written as RGB hex, so its alpha is not used in the rich-text tag.
    this.messageText.text = $"User <color=#{ColorUtility.ToHtmlStringRGB(this.nickNameColor)}>{item.Message}</color> would like to party up!"; 
  }
  
  public void AcceptInvite() {
    // Passes the notification this row is bound to, not a copy built here.
    this.onPartyInviteResolve.Invoke(this.ListItem, true);
  }
  
  public void DeclineInvite() {
    this.onPartyInviteResolve.Invoke(this.ListItem, false);
  }
}
