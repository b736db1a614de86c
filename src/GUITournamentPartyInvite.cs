/*
 * Sends a tournament party invite to a player entered as "nick#tag". Invite checks the input and
 * splits it at the last '#', which must be followed by an integer tag. It then runs InviteRoutine
 * as a coroutine. The routine hides the invite button, shows a processing indicator and waits for
 * the invite request. It then shows an error or, on success, closes the invite container.
 * Initialize must run first to set the tournament id and reset the form.
 */
using System.Collections;
using Nornevia.Backbone;
using Nornevia.Backbone.Tournaments;
using UnityEngine;
using UnityEngine.UI;

public class GUITournamentPartyInvite : MonoBehaviour {
    /// <summary>
    /// Set by Initialize and sent with every invite request.
    /// </summary>
    private long tournamentId;

    [SerializeField] private Text infoText;
    [SerializeField] private InputField nicknameInput;
    [SerializeField] private Button inviteButton;
    [SerializeField] private GUIErrorController error;
    [SerializeField] private GameObject processingIndicator;
    [SerializeField] private GameObject inviteToPartyContainer;
    
    /// <summary>
    /// The button and indicator are swapped back after every outcome, so the form is usable again.
    /// </summary>
    private IEnumerator InviteRoutine(string nick, int hash) {
        // Disable UI components.
        if (this.inviteButton != null) {
            this.inviteButton.gameObject.SetActive(false);
        }

        // Processing UI.
        if (this.processingIndicator != null) {
            this.processingIndicator.gameObject.SetActive(true);
        }

        var result = BackboneManager.Client.CreatePartyInviteForTournament(this.tournamentId, nick, hash);
        // Waits for the request to finish before reading its return value.
        yield return result;

        // A transport or server error is shown before the status is looked at.
        if (result.ReturnValue.HasError) {
            if (error != null) {
                error.ShowError(result.ReturnValue.ErrorMessage);
            }
        } else {
            switch (result.ReturnValue.Status) {
                case TournamentCreatePartyInviteStatus.Succeeded:
                    if (this.inviteToPartyContainer != null) {
                        this.inviteToPartyContainer.gameObject.SetActive(false);
                    }
                    break;
                // Statuses not listed here fall to the default generic message.
                case TournamentCreatePartyInviteStatus.InvalidParameters:
                    if (this.error != null) {
                        this.error.ShowError("Could not invite player to party due to invalid tournament id.");
                    }
                    break;
                default:
                    if (this.error != null) {
                        this.error.ShowError("Could not invite player to party due to error.");
                    }
                    break;
            }
        }

        // Enable UI components.
        if (this.inviteButton != null) {
            this.inviteButton.gameObject.SetActive(true);
        }

        // Processing UI.
        if (this.processingIndicator != null) {
            this.processingIndicator.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Clears any earlier error first so only the current check's message shows.
    /// </summary>
    public void Invite() {
        if (this.error != null) {
            this.error.HideError();
        }

        if (this.nicknameInput != null) {
            if (string.IsNullOrEmpty(this.nicknameInput.text)) {
                if (error != null) {
                    this.error.ShowError("Nickname cannot be empty.");
                    return;
                }
            }
            else {
                // Example: "Ann#Lee#1234" splits into three parts. The tag is 1234 and the nick is
                // rebuilt as "Ann#Lee", so '#' inside a nick is kept.
                var split = this.nicknameInput.text.Split('#');
                // Input with no '#' at all, such as "Ann", is rejected as invalid format.
                if (split.Length > 1) {
                    // Try parsing tag.
                    if (int.TryParse(split[split.Length-1], out var hash)) {
                        var nick = split[0];
                        for(var i=1; i<split.Length-1; i++) {
                            nick = nick + "#" + split[i];
                        }
                            
                        this.StartCoroutine(this.InviteRoutine(nick, hash));
                        return;
                    }
                    else {
                        if (this.error != null) {
                            this.error.ShowError("Entered nickname has invalid format.");
                            return;
                        }
                    }
                }
                else {
                    if (this.error != null) {
                        this.error.ShowError("Entered nickname has invalid format.");
                        return;
                    }
                }
            }
        }
    }

    public void Initialize(long tournamentId) {
        this.tournamentId = tournamentId;

        if (this.inviteToPartyContainer != null) {
            this.inviteToPartyContainer.gameObject.SetActive(true);
        }
        
        if (this.nicknameInput != null) {
            this.nicknameInput.text = string.Empty;
        }
        
        if (this.error != null) {
            this.error.HideError();
        }
        
        if (this.infoText != null) {
            // Shows the user's own nick and hash joined as stored, so they can share the value
            // others must enter.
            this.infoText.text = $"Your nick is <color=#57C2F2>{BackboneManager.Client.User.UserNick}{BackboneManager.Client.User.UserNickHash}</color>. Share it with person you want to play with.";
        }

    }
}
