/*
 * Drives a tournament registration panel by binding a Tournament to the status text, warnings,
 * sign-up button, entry fee, party slots, party invites, progress state and party code widgets.
 * BindData is the single refresh point. The sign-up, party-code and member-removal coroutines and
 * the invite accept and decline callbacks all call it again after their server round-trip, and
 * some also call it before, so the panel shows transitional states. The tournament, the party code
 * and the set of member ids being removed are shared across these paths, and Initialize resets the
 * last two. OnEnable reloads notifications and then binds whatever tournament was last given.
 */
using Nornevia.Backbone.Core;
using Nornevia.Backbone.Notifications;
using Nornevia.Backbone.Tournaments;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUITournamentRegistration : GUITournamentComponent
{
    /// <summary>
    /// Set by Initialize and BindData and cleared on disable; every public action except JoinParty
    /// and SharePartyCode does nothing while it is null.
    /// </summary>
    private Tournament tournament;
    private ITournamentHubController tournamentHubController;
    /// <summary>
    /// Null when there is no code, "Loading..." while a create request is in flight, and otherwise
    /// the server's code. Any non-empty value also counts toward isInTournamentParty, so a
    /// one-member party with a code still gets the party UI.
    /// </summary>
    private string partyCode;

    [SerializeField]
    private TMP_Text registrationStatus;
    [SerializeField]
    private Color successTextColor;
    [SerializeField]
    private Color failTextColor;
    [SerializeField]
    private Button signupButton;
    [SerializeField]
    private GameObject signupIndicator;
    [SerializeField]
    private GameObject entryFeeContainer;
    [SerializeField]
    private TMP_Text entryFeeGemAmount;
    [SerializeField]
    private string gemId;
    [SerializeField]
    private GUITournamentPartyList partyList;
    private List<GUITournamentPartyListItem.PartyMemeber> partyMembers = new List<GUITournamentPartyListItem.PartyMemeber>();
    /// <summary>
    /// User ids with a removal request in flight. Party slots are built with isProcessing set when
    /// their id is in here. Empty slots use id 0.
    /// </summary>
    private HashSet<long> processingPartyMembers = new HashSet<long>();
    [SerializeField]
    private GUITournamentPartyInviteList partyInviteList;
    /// <summary>
    /// Rebuilt from scratch on every bind, from the hub controller when one is set and otherwise
    /// from client notifications.
    /// </summary>
    private List<TournamentPartyInviteNotification> partyInvites = new List<TournamentPartyInviteNotification>();
    [SerializeField]
    private GUIWarningController warning;
    [SerializeField]
    private GUIErrorController error;
    [SerializeField]
    private GUIProgressHandlerComponent progressHandler;
    [SerializeField]
    private GameObject joinOrCreateContainer;
    [SerializeField]
    private GameObject partyCodeContainer;
    [SerializeField]
    private TMP_Text partyCodeText;
    /// <summary>
    /// Used only to put the party code on the system clipboard through SelectAll and Copy.
    /// </summary>
    TextEditor copyHelper = new TextEditor();
    [SerializeField]
    private GUITimer registrationOpensTimer;
    [SerializeField]
    private bool enablePartyCodeInvite;
    [SerializeField]
    private bool enablePartySlotInvite;

    [SerializeField]
    private JoinPartyEvent onJoinParty;
    [SerializeField]
    private JoinPartyChatEvent onJoinPartyChat;
    [SerializeField]
    private LeavePartyChatEvent onLeavePartyChat;
    [SerializeField]
    private SharePartyCodeEvent onSharePartyCode;

    private void OnEnable()
    {
        // Guarantees at least one way of inviting party members; with both flags off, code invites
        // are switched on.
        if (!enablePartyCodeInvite && !enablePartySlotInvite)
        {
            enablePartyCodeInvite = true;
        }

        // Notifications are loaded first so that the invite list fallback in BindData sees current
        // party invites.
        BackboneManager.Client.LoadNotifications().FinishCallback(() =>
        {
            BindData(tournament);
        }).Run(this);
    }

    private void OnDisable()
    {
        // Leaves the current party's chat before the references are dropped.
        if (tournament != null && tournament.Party != null)
        {
            onLeavePartyChat.Invoke(tournament.Party.PartyId);
        }

        tournament = null;
        tournamentHubController = null;
    }

    /// <summary>
    /// Gives the first half of the status line. Any status other than Pending or Active reads as
    /// closed.
    /// </summary>
    private string GetTournamentRegistrationStatus()
    {
        switch (tournament.Status)
        {
            case TournamentStatus.Pending:
                return "not yet open";
            case TournamentStatus.Active:
                return "open";
            default:
                return "closed";
        }
    }

    /// <summary>
    /// Gives the second half of the status line. Colored states wrap the text in a TMP rich-text
    /// tag built from the serialized colors with alpha dropped; for example, a success color of
    /// pure green gives "&lt;color=#00FF00&gt;Signed up&lt;/color&gt;".
    /// </summary>
    private string GetUserRegistrationStatus()
    {
        if (tournament.Invite != null)
        {
            switch (tournament.Invite.Status)
            {
                case TournamentUserStatus.Uninvited:
                    return "-";
                case TournamentUserStatus.Invited:
                    return "Not signed up";
                case TournamentUserStatus.Enrolled:
                    return string.Format("<color=#{0}>Signed up</color>", ColorUtility.ToHtmlStringRGB(this.successTextColor));
                case TournamentUserStatus.Withdrawn:
                    return string.Format("<color=#{0}>Signed out</color>", ColorUtility.ToHtmlStringRGB(this.failTextColor));
                case TournamentUserStatus.PartyNotFull:
                    return string.Format("<color=#{0}>Party not full</color>", ColorUtility.ToHtmlStringRGB(this.failTextColor));
                case TournamentUserStatus.Enrolling:
                case TournamentUserStatus.Registering:
                    return "Processing...";
                case TournamentUserStatus.EnrollmentFailed:
                case TournamentUserStatus.RegistrationFailed:
                    return string.Format("<color=#{0}>Failed</color>", ColorUtility.ToHtmlStringRGB(this.failTextColor));
                case TournamentUserStatus.Removed:
                    return string.Format("<color=#{0}>Removed by admin</color>", ColorUtility.ToHtmlStringRGB(this.failTextColor));
                default:
                    return "-";
            }
        }
        else
        {
            // With no invite record, an invitation-only tournament means the user cannot sign up
            // at all.
            if (tournament.IsInvitationOnly)
            {
                return "Not invited";
            }
            else
            {
                return "Not signed up";
            }
        }
    }

    /// <summary>
    /// Hides the button and shows the indicator while working, checks the gem fee against the
    /// balance, calls the server only if the balance suffices, then rebinds.
    /// </summary>
    private IEnumerator SignUpRoutine()
    {

        // Show progress
        if (signupButton != null)
        {
            signupButton.gameObject.SetActive(false);
        }

        if (signupIndicator != null)
        {
            signupIndicator.SetActive(true);
        }

        if (error != null)
        {
            error.HideError();
        }

        // The fee is the sum of entry fee items whose ExternalId equals gemId, compared with the
        // balance stored under "gems". For example, gem items of 50 and 25 need a balance of at
        // least 75. A fee with no gem items sums to 0 and always passes.
        if (tournament.EntryFee.Items.Where(item => item.ExternalId == gemId).Sum(item => item.Amount) <= User.Me.GetBalance("gems"))
        {
            var signUpOperation = BackboneManager.Client.SignupForTournament(tournament.Id);
            yield return signUpOperation;

            // Only errors produce a message; on success the rebind below shows the new status.
            if (signUpOperation.ReturnValue.HasError)
            {
                if (error != null)
                {
                    error.ShowError(string.Format("Registration failed with error: {0}", signUpOperation.ReturnValue.ErrorMessage));
                }
            }
        }
        else
        {
            if (error != null)
            {
                error.ShowError(string.Format("Registration failed with error: {0}", "Not enough gems"));
            }
        }

        // The button was hidden at the start, so this rebind decides whether it comes back.
        BindData(tournament);

        if (signupIndicator != null)
        {
            signupIndicator.SetActive(false);
        }
    }

    /// <summary>
    /// While registration is pending, clicking shows an info popup with the time left instead of
    /// signing up.
    /// </summary>
    public void SignUp()
    {
        if (isActiveAndEnabled && tournament != null)
        {
            if (tournament.Status == TournamentStatus.Pending)
            {
                // get popup
                PopupController popup = PopupManager.Instance.OpenPopup("InfoPopup");

                // Both texts come from localization keys, and the timer's current countdown text
                // is inserted into the content's format placeholder.
                popup.SetHeaderAndContent(LocalizationManager.GetTranslation("REGISTRATION_NOT_YET_OPEN"),
                    string.Format(LocalizationManager.GetTranslation("TOURNAMENT_NOT_YET_OPEN"), registrationOpensTimer.GetCountdownText()));
            }
            else
            {
                // Sign up
                StartCoroutine(SignUpRoutine());
            }
        }

    }

    /// <summary>
    /// Stores the tournament and refreshes every optional widget in turn. Each block is skipped
    /// when its serialized reference is null.
    /// </summary>
    public override void BindData(Tournament tournament)
    {
        this.tournament = tournament;

        // Counts as participating only with an Enrolled invite.
        bool isParticipatingInTournament = (this.tournament.Invite != null && this.tournament.Invite.Status == TournamentUserStatus.Enrolled);
        // True only when enrolled, the party size is above 1, a party exists, and it has another
        // member or a code. For example, a party size of 3 with one member and no code gives
        // false; once a code arrives it gives true.
        bool isInTournamentParty = isParticipatingInTournament && this.tournament.PartySize > 1 && this.tournament.Party != null && (this.tournament.Party.PartyUsers.Count > 1 || !string.IsNullOrEmpty(partyCode));

        if (warning != null)
        {
            if (this.tournament.Status == TournamentStatus.Pending)
            {
                // The open time is shown in local time, with the date as "dd. MMM" and the time in
                // the culture's short time pattern.
                var openDate = this.tournament.InvitationOpenTime.ToLocalTime().ToString("dd. MMM");
                var openTime = this.tournament.InvitationOpenTime.ToLocalTime().ToString("t");
                warning.ShowWarning(string.Format("Registration will open on <b>{0}</b> at <b>{1}</b>.", openDate, openTime));
            }
            else
            {
                if (this.tournament.Invite != null)
                {
                    // An enrolled user whose party count differs from the party size is warned
                    // with the count; for example, 2 of 4 members gives "(2/4)".
                    if (this.tournament.Invite.Status == TournamentUserStatus.Enrolled && this.tournament.PartySize != this.tournament.Party.PartyUsers.Count)
                    {
                        warning.ShowWarning(string.Format("({0}/{1}) Your party is not filled. Form a full party before tournament starts.", this.tournament.Party.PartyUsers.Count, this.tournament.PartySize));
                    }
                    else
                    {
                        warning.HideWarning();
                    }
                }
                else
                {
                    if (this.tournament.IsInvitationOnly)
                    {
                        warning.ShowWarning("This tournament is only for invited players.");
                    }
                    else
                    {
                        // The tournament counts as full once current invites reach the maximum,
                        // and only while it is Active.
                        if (this.tournament.Status == TournamentStatus.Active && this.tournament.MaxInvites <= this.tournament.CurrentInvites)
                        {
                            warning.ShowWarning("This tournament is FULL.");
                        }
                        else
                        {
                            warning.HideWarning();
                        }
                    }
                }

            }
        }

        if (registrationStatus != null)
        {
            if (this.tournament.Status == TournamentStatus.Pending && registrationOpensTimer != null)
            {
                // The doubled braces escape the placeholder, so the timer gets "not yet open |
                // {0}" and fills {0} with the countdown.
                registrationOpensTimer.StartCountdown(string.Format("{0} | {{0}}", GetTournamentRegistrationStatus()), this.tournament.InvitationOpenTime, registrationStatus);
            }
            else
            {
                if (registrationOpensTimer != null)
                {
                    // Stops any countdown left running from an earlier bind while the tournament
                    // was pending.
                    registrationOpensTimer.StopCountdown();
                }

                registrationStatus.text = string.Format("{0} | {1}", GetTournamentRegistrationStatus(), GetUserRegistrationStatus());
            }
        }

        if (signupButton != null)
        {
            // Pending shows an interactable button, whose click leads to the popup. Active hides
            // it when the tournament is full, checked before enrollment, or when the user is
            // enrolled. An invitation-only tournament shows the button but enables it only for an
            // Invited or EnrollmentFailed invite. An open tournament enables it with no invite or
            // with those two states, and shows it disabled for others such as Enrolling or
            // Withdrawn. Any other status hides it.
            switch (this.tournament.Status)
            {
                case TournamentStatus.Pending:
                    signupButton.interactable = true;
                    signupButton.gameObject.SetActive(true);
                    break;
                case TournamentStatus.Active:
                    if (this.tournament.MaxInvites <= this.tournament.CurrentInvites)
                    {
                        signupButton.gameObject.SetActive(false);
                    }
                    else if (this.tournament.Invite != null && this.tournament.Invite.Status == TournamentUserStatus.Enrolled)
                    {
                        signupButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        if (this.tournament.IsInvitationOnly)
                        {
                            signupButton.interactable = false;
                            signupButton.gameObject.SetActive(true);

                            if (this.tournament.Invite != null && (this.tournament.Invite.Status == TournamentUserStatus.Invited || this.tournament.Invite.Status == TournamentUserStatus.EnrollmentFailed))
                            {
                                signupButton.interactable = true;
                            }
                        }
                        else
                        {
                            if (!this.tournament.IsInvitationOnly)
                            {
                                if (this.tournament.Invite == null || this.tournament.Invite.Status == TournamentUserStatus.Invited || this.tournament.Invite.Status == TournamentUserStatus.EnrollmentFailed)
                                {
                                    signupButton.interactable = true;
                                    signupButton.gameObject.SetActive(true);
                                }
                                else
                                {
                                    signupButton.gameObject.SetActive(true);
                                    signupButton.interactable = false;
                                }
                            }
                        }
                    }

                    break;
                default:
                    signupButton.gameObject.SetActive(false);
                    break;
            }
        }

        if (entryFeeContainer != null)
        {
            // The fee row appears only if at least one gem item exists. The amount shown is the
            // same sum used by the sign-up check.
            entryFeeContainer.SetActive(this.tournament.EntryFee.Items.Any(entryFee => entryFee.ExternalId == gemId));

            if (entryFeeGemAmount != null)
            {
                entryFeeGemAmount.text = this.tournament.EntryFee.Items.Where(item => item.ExternalId == gemId).Sum(item => item.Amount).ToString();
            }
        }

        if (partyList != null)
        {
            // The slot list shows while in a party, or when slot invites are enabled and a party
            // of size above 1 exists.
            if (isInTournamentParty || (enablePartySlotInvite && this.tournament.PartySize > 1 && this.tournament.Party != null))
            {
                partyList.gameObject.SetActive(true);

                partyMembers.Clear();
                // Builds exactly PartySize slots. Slots past the member count get a null user and
                // id 0, and members beyond PartySize are not shown.
                for (int i = 0; i < this.tournament.PartySize; i++)
                {
                    long userId = 0;
                    TournamentParty.User user = null;

                    if (i < this.tournament.Party.PartyUsers.Count)
                    {
                        user = this.tournament.Party.PartyUsers[i];
                        userId = user.UserId;
                    }

                    partyMembers.Add(new GUITournamentPartyListItem.PartyMemeber()
                    {
                        tournamentId = this.tournament.Id,
                        userId = userId,
                        user = user,
                        isProcessing = processingPartyMembers.Contains(userId),
                        showInviteButton = enablePartySlotInvite
                    });
                }

                partyList.InitializeList(partyMembers);
            }
            else
            {
                partyList.gameObject.SetActive(false);
            }
        }

        if (partyInviteList != null)
        {
            if (this.tournament.PartySize > 1 && enablePartySlotInvite)
            {
                partyInvites.Clear();
                if (tournamentHubController != null)
                {
                    partyInvites.AddRange(tournamentHubController.PartyInvites);
                }
                else
                {
                    // Falls back to the client's notifications and casts each one to the party
                    // invite type.
                    partyInvites.AddRange(BackboneManager.Client.Notifications.GetNotificationByType(NotificationType.TournamentPartyInvite).ConvertAll(notification => (TournamentPartyInviteNotification)notification));
                }
                // Keeps only invites that are not dismissed and belong to this tournament. The
                // list is visible only when enrolled with at least one invite left, but it is
                // initialized either way.
                partyInvites.RemoveAll(invite => invite.IsDismissed || invite.TournamentId != this.tournament.Id);
                partyInviteList.gameObject.SetActive(isParticipatingInTournament && partyInvites.Count > 0);

                partyInviteList.InitializeList(partyInvites);
            }
            else
            {
                partyInviteList.gameObject.SetActive(false);
            }
        }

        // Maps Pending, Active and any other status to the pre, in and post progress states.
        if (progressHandler != null)
        {
            switch (this.tournament.Status)
            {
                case TournamentStatus.Pending:
                    progressHandler.OnPreProgress();
                    break;
                case TournamentStatus.Active:
                    progressHandler.OnInProgress();
                    break;
                default:
                    progressHandler.OnPostProgress();
                    break;
            }
        }

        if (joinOrCreateContainer != null)
        {
            // The join-or-create choice shows only for an enrolled user who is not yet in a party,
            // with code invites on and a party size above 1.
            if (isInTournamentParty || isParticipatingInTournament == false || enablePartyCodeInvite == false || this.tournament.PartySize == 1)
            {
                joinOrCreateContainer.SetActive(false);
            }
            else
            {
                joinOrCreateContainer.SetActive(true);
            }
        }

        if (partyCodeContainer != null)
        {
            if (isInTournamentParty && this.tournament.Status == TournamentStatus.Active && enablePartyCodeInvite)
            {
                partyCodeContainer.SetActive(true);

                // Can show the "Loading..." placeholder while the code request is in flight.
                partyCodeText.text = this.partyCode;
            }
            else
            {
                partyCodeContainer.SetActive(false);
            }
        }

        // Requests a code automatically for a party without one. Because the routine sets the
        // placeholder before it binds, that nested bind does not start a second request.
        if (isInTournamentParty && string.IsNullOrEmpty(partyCode) && this.tournament.Status == TournamentStatus.Active && enablePartyCodeInvite)
        {
            CreatePartyCode();
        }

        if (isInTournamentParty)
        {
            // Fires on every bind while in a party, so repeated binds invoke the chat join
            // repeatedly.
            onJoinPartyChat.Invoke(this.tournament.Party.PartyId);
        }
    }

    public void CreatePartyCode()
    {
        if (isActiveAndEnabled && tournament != null)
        {
            StartCoroutine(CreatePartyCodeRoutine());
        }
    }

    private IEnumerator CreatePartyCodeRoutine()
    {
        // The non-empty placeholder keeps isInTournamentParty true and stops BindData from
        // starting another request during the wait.
        partyCode = "Loading...";
        BindData(tournament);
        var request = BackboneManager.Client.CreatePartyCodeForTournament(tournament.Id);
        yield return request;

        switch (request.ReturnValue.Status)
        {
            case TournamentCreatePartyCodeStatus.Success:
                partyCode = request.ReturnValue.PartyCode;

                if (error != null)
                {
                    error.HideError();
                }
                break;
            default:
                // Clears the placeholder on any non-success status.
                partyCode = null;
                if (error != null)
                {
                    error.ShowError("Could not create tournament party due to error.");
                }
                break;
        }

        BindData(tournament);
    }

    public void JoinParty()
    {
        // Only forwards the tournament id to the event; the join flow itself is handled by the
        // listeners.
        onJoinParty.Invoke(this.tournament.Id);
    }

    public void RemovePartyUser(long userId)
    {
        if (isActiveAndEnabled && tournament != null)
        {
            StartCoroutine(RemovePartyUserRoutine(userId));
        }
    }

    private IEnumerator RemovePartyUserRoutine(long userId)
    {
        // Marks the member as processing and rebinds so the slot reflects it before the request.
        processingPartyMembers.Add(userId);
        BindData(tournament);
        // Captured before the request so that the chat left afterwards is the party the member was
        // removed from.
        var partyId = this.tournament.Party.PartyId;
        var request = BackboneManager.Client.RemovePartyUser(tournament.Id, userId);
        yield return request;

        switch (request.ReturnValue)
        {
            case TournamentRemoveUserStatus.Success:
                // Removing yourself clears the code, so the join-or-create option can appear
                // again.
                if (userId == BackboneManager.Client.User.UserId)
                {
                    this.partyCode = null;
                }
                // Invoked for every successful removal, including the removal of another member.
                onLeavePartyChat.Invoke(partyId);

                if (this.error != null)
                {
                    this.error.HideError();
                }
                break;
            case TournamentRemoveUserStatus.NotLeader:
                if (this.error != null)
                {
                    this.error.ShowError("Only party leader can remove players.");
                }
                break;
            case TournamentRemoveUserStatus.NotYetOpen:
                if (this.error != null)
                {
                    this.error.ShowError("Cannot modify party after registration closes.");
                }
                break;
            case TournamentRemoveUserStatus.UnknownEntry:
                if (this.error != null)
                {
                    this.error.ShowError("Could not remove player that is not signed up.");
                }
                break;
            default:
                if (this.error != null)
                {
                    this.error.ShowError("Could not remove player from party due to error.");
                }
                break;
        }

        // Cleared after every outcome so the slot stops showing as processing.
        processingPartyMembers.Remove(userId);
        BindData(tournament);
    }

    /// <summary>
    /// Sends the accept or decline and rebinds when it finishes. The invite list is refreshed right
    /// away, without waiting for the response.
    /// </summary>
    public void ProcessPartyInvite(TournamentPartyInviteNotification partyInvite, bool isAccepted)
    {
        if (isActiveAndEnabled && tournament != null)
        {
            if (isAccepted)
            {
                BackboneManager.Client.AcceptPartyInvite(partyInvite.TournamentId, partyInvite.PartyInviteId).FinishCallback(() =>
                {
                    BindData(tournament);
                }).Run(this);
            }
            else
            {
                BackboneManager.Client.DeclinePartyInvite(partyInvite.PartyInviteId).FinishCallback(() =>
                {
                    BindData(tournament);
                }).Run(this);
            }

            if (partyInviteList != null)
            {
                partyInviteList.RefreshList();
            }
        }
    }

    public void SharePartyCode()
    {
        // Listeners get the tournament and code first; the code is then copied, and it may be null
        // or the placeholder.
        onSharePartyCode.Invoke(tournament, partyCode);

        copyHelper.text = partyCode;
        copyHelper.SelectAll();
        copyHelper.Copy();
    }

    #region implemented abstract members of GUITournamentComponent

    /// <summary>
    /// Takes the party code from the tournament's party, clears removals in flight and hides
    /// errors, but does not bind.
    /// </summary>
    public override void Initialize(Tournament tournament)
    {
        this.tournament = tournament;

        if (tournament.Party != null)
        {
            this.partyCode = tournament.Party.PartyCode;
        }
        else
        {
            this.partyCode = null;
        }

        this.processingPartyMembers.Clear();

        if (error != null)
        {
            error.HideError();
        }
    }

    public override void OnHubInitialized(ITournamentHubController controller)
    {
        // While set, BindData reads party invites from this controller instead of notifications;
        // it is cleared on disable.
        this.tournamentHubController = controller;
    }

    #endregion
}
