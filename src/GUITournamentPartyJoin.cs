/*
 * Joins a tournament party with a six-character code. JoinParty checks the code's length and runs
 * JoinPartyRoutine as a coroutine. The routine hides the join button, shows a processing indicator
 * and waits for the accept request. It then maps the returned status to an error message. On
 * success it instead closes the join container and raises onPartyJoined. Initialize must run first
 * to set the tournament id and clear the form.
 */
using System.Collections;
using Nornevia.Backbone;
using Nornevia.Backbone.Tournaments;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GUITournamentPartyJoin : MonoBehaviour {
    /// <summary>
    /// Set by Initialize and sent with every accept request.
    /// </summary>
    private long tournamentId;
    
    [SerializeField] private TMP_InputField partyCodeInput;
    [SerializeField] private Button joinButton;
    [SerializeField] private GUIErrorController error;
    [SerializeField] private GameObject processingIndicator;
    [SerializeField] private GameObject joinPartyContainer;
    [SerializeField] private UnityEvent onPartyJoined;

    private IEnumerator JoinPartyRoutine(string partyCode) {
        if (joinButton != null) {
            this.joinButton.gameObject.SetActive(false);
        }

        if (processingIndicator != null) {
            this.processingIndicator.gameObject.SetActive(true);
        }
        
        var accept = BackboneManager.Client.AcceptPartyInvite(this.tournamentId, partyCode);
        yield return accept;
        // Unlike the invite flow, the return value is the status itself, with no separate error
        // check.
        switch (accept.ReturnValue) {
            case TournamentAcceptPartyStatus.Failed:
                if (this.error != null) {
                    this.error.ShowError("Could not join the party due to an error.");
                }
                break;
            case TournamentAcceptPartyStatus.Succeeded:
                if (this.joinPartyContainer != null) {
                    this.joinPartyContainer.gameObject.SetActive(false);
                }  
                // Raised only on success, after the container is hidden, so listeners see the form
                // closed.
                this.onPartyJoined.Invoke();
                break;
            // An expired code and an unknown code get the same message.
            case TournamentAcceptPartyStatus.Expired:
            case TournamentAcceptPartyStatus.NotFound:
                if (this.error != null) {
                    this.error.ShowError("Could not join the party because it no longer exists.");
                }
                break;
            case TournamentAcceptPartyStatus.MalformedInvite:
                if (this.error != null) {
                    this.error.ShowError("Could not join the party because invite is malformed.");
                }
                break;
            case TournamentAcceptPartyStatus.PartyFull:
                if (this.error != null) {
                    this.error.ShowError("Could not join the party because it is full.");
                }
                break;
            case TournamentAcceptPartyStatus.RegistrationClosed:
                if (this.error != null) {
                    this.error.ShowError("Could not join the party because registration is already closed.");
                }
                break;
            case TournamentAcceptPartyStatus.NotSignedUp:
                if (this.error != null) {
                    this.error.ShowError("Could not join the party because you are not signed up.");
                }
                break;
            // Any status not listed gets the same message as Failed.
            default:
                if (this.error != null) {
                    this.error.ShowError("Could not join the party due to an error.");
                }
                break;
        }
        
        // The button and indicator are restored after every outcome so the user can try again.
        if (this.joinButton != null) {
            this.joinButton.gameObject.SetActive(true);
        }

        if (processingIndicator != null) {
            this.processingIndicator.gameObject.SetActive(false);
        }
    }

    public void JoinParty() {
        if (error != null) {
            this.error.HideError();
        }

        if (this.partyCodeInput != null) {
            var code = this.partyCodeInput.text;
            if (string.IsNullOrEmpty(code)) {
                if (this.error != null) {
                    this.error.ShowError("Code cannot be empty.");
                    return;
                }
            }
            else {
                // Only the length is checked: "AB12CD" is sent, while "AB12C" is rejected as
                // invalid format. The characters are left to the server.
                if (code.Length == 6) {
                    this.StartCoroutine(this.JoinPartyRoutine(code));
                    return;
                }
                if (this.error != null) {
                    this.error.ShowError("Entered code has invalid format.");
                }
            }
        }
    }

    /// <summary>
    /// Clears the previous code and error so a reopened form starts empty.
    /// </summary>
    public void Initialize(long tournamentId) {
        this.tournamentId = tournamentId;
        
        if (this.joinPartyContainer != null) {
            this.joinPartyContainer.gameObject.SetActive(true);
        }

        if (this.partyCodeInput != null) {
            this.partyCodeInput.text = string.Empty;
        }
        
        if (this.error != null) {
            this.error.HideError();
        }
    }
}
