/*
 * Renders one party slot in a tournament: a member or a free slot. BindData reads the tournament
 * from the client's cache and marks the captain. During sign-up it chooses one action for the
 * slot: invite on a free slot, leave on the user's own row, or kick for the party leader viewing
 * others. RemoveUser and InviteToParty raise inspector-wired events with the slot's user id or
 * tournament id.
 */
using Nornevia.Backbone.Tournaments;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class GUITournamentPartyListItem : GUIGroupListItemController<GUITournamentPartyListItem.PartyMemeber>
{
    /// <summary>
    /// A null user marks a free slot; showInviteButton is honoured only for such slots.
    /// </summary>
    public struct PartyMemeber
    {
        public long tournamentId;
        public long userId;
        public TournamentParty.User user;
        public bool isProcessing;
        public bool showInviteButton;
    }

    [SerializeField]
    private GameObject signupConfirmIndicator;
    [SerializeField]
    private TMP_Text nickName;
    [SerializeField]
    private Button leavePartyButton;
    [SerializeField]
    private Button kickUserButton;
    [SerializeField]
    private Button inviteToPartyButton;
    [SerializeField]
    private GameObject processingIndicator;
    [SerializeField]
    private RemovePartyMemberEvent onRemovePartyMember;
    [SerializeField]
    private RemovePartyMemberEvent onInvitePartyMember;

    protected override void OnInitializeItem(PartyMemeber item)
    {
        BindData(item);
    }

    protected override void OnRefreshItem(PartyMemeber item)
    {
        BindData(item);
    }

    public void BindData(PartyMemeber item)
    {
        bool isCurrentUser = false;
        bool showKickButton = false;
        bool showInviteButton = false;

        Tournament tournament = BackboneManager.Client.Tournaments.GetTournamentById(item.tournamentId);

        // The party must contain a leader, or First throws. The captain tag compares this item's
        // userId, not the user object.
        bool isPartyLeader = tournament.Party.PartyUsers.First(user => user.IsPartyLeader).UserId == item.userId;
        // Outside the sign-up phase, no invite, leave or kick button is shown.
        if (tournament.Status == TournamentStatus.SignUp)
        {
            if (item.user == null)
            {
                showInviteButton = item.showInviteButton;
            }
            else if (item.user.UserId == BackboneManager.Client.User.UserId)
            {
                isCurrentUser = true;
            }
            else
            {
                // Only the party leader may kick other members.
                showKickButton = tournament.Party.IsPartyLeader;
            }
        }

        signupConfirmIndicator.SetActive(item.user != null && item.user.Status == TournamentUserStatus.PartySignUpConfirmed);
        // Example: the leader Ann shows as "<b>Ann</b> <size=12>(Captain)</size>", and an empty
        // slot shows as "<b>Free slot</b>".
        nickName.text = string.Format("<b>{0}</b>{1}", item.user != null ? item.user.Nick : "Free slot", isPartyLeader ? " <size=12>(Captain)</size>" : string.Empty);
        inviteToPartyButton.gameObject.SetActive(showInviteButton);
        // While a request is processing, leave and kick are hidden and the indicator is shown.
        leavePartyButton.gameObject.SetActive(isCurrentUser && !item.isProcessing);
        kickUserButton.gameObject.SetActive(showKickButton && !item.isProcessing);
        processingIndicator.gameObject.SetActive(item.isProcessing);
    }

    public void RemoveUser()
    {
        // Sends the user id of the slot this row is bound to.
        onRemovePartyMember.Invoke(ListItem.userId);
    }

    public void InviteToParty()
    {
        // Sends the tournament id, not a user id.
        onInvitePartyMember.Invoke(ListItem.tournamentId);
    }
}
