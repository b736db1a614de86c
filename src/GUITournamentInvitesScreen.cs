/*
 * Shows the player's pending tournament party invites and lets them accept or decline each one.
 * Every time the screen is enabled it hides the list behind a loading indicator, reloads
 * tournaments and notifications from the backend client, then rebuilds the list from the loaded
 * notifications. Accepting or declining sends a request and rebuilds the list again once that
 * request finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NORDERIO;
using Nornevia.Backbone;
using Nornevia.Backbone.Core;
using Nornevia.Backbone.Notifications;

public class GUITournamentInvitesScreen :GUIScreen {

    [SerializeField]
    GUITournamentPartyInviteList partyInviteList;
    [SerializeField]
    GameObject tournamentInvitesContainer;
    [SerializeField]
    GameObject loadingIndicator;

    /// <summary>
    /// Reused buffer handed to the list widget; BindData clears and refills it rather than
    /// allocating a new list.
    /// </summary>
    List<TournamentPartyInviteNotification> partyInvites = new List<TournamentPartyInviteNotification>();

    void OnEnable() {
        StartCoroutine(LoadTournamentInvites());
    }

    IEnumerator LoadTournamentInvites() {
        tournamentInvitesContainer.SetActive(false);
        loadingIndicator.SetActive(true);
        yield return BackboneManager.Client.LoadTournamentList();
        yield return BackboneManager.Client.LoadNotifications();
        tournamentInvitesContainer.SetActive(true);
        loadingIndicator.SetActive(false);
        BindData();
    }

    public void BindData() {
        if(partyInviteList != null) {
            partyInvites.Clear();
            partyInvites.AddRange(BackboneManager.Client.Notifications.GetNotificationByType(NotificationType.TournamentPartyInvite).ConvertAll(notification => (TournamentPartyInviteNotification)notification));
            // Drops invites already marked dismissed, so only open ones reach the widget.
            partyInvites.RemoveAll(invite => invite.IsDismissed);
            partyInviteList.InitializeList(partyInvites);
            partyInviteList.RefreshList();
        }
    }

    public void ProcessPartyInvite(TournamentPartyInviteNotification partyInvite, bool isAccepted) {
        if(isAccepted) {
            BackboneManager.Client.AcceptPartyInvite(partyInvite.TournamentId, partyInvite.PartyInviteId).FinishCallback(() => BindData()).Run(this);
        } else {
            BackboneManager.Client.DeclinePartyInvite(partyInvite.PartyInviteId).FinishCallback(() => BindData()).Run(this);
        }
        // Refreshes right away, before the request above completes; the FinishCallback then
        // rebuilds the list from the reloaded notifications.
        if(partyInviteList != null) {
            partyInviteList.RefreshList();
        }
    }
}
