/*
 * Simulates the readiness checks of a tournament match with timers counted from the moment the
 * match is joined, and starts a game session when asked. Joining stores the tournament, match and
 * controller, stamps joinedTime and schedules a joined-user report four seconds later. While a
 * controller is set, a repeating invoke reports status every ten seconds. A created session hides
 * the hub screen and opens the submit-result screen. Leaving clears the stored state and cancels
 * the pending report.
 */
using System.Collections.Generic;
using Nornevia.Backbone;
using Nornevia.Backbone.Core;
using Nornevia.Backbone.GameSessions;
using Nornevia.Backbone.Tournaments;
using UnityEngine;

public class ExampleMatchCallbackHandler : TournamentMatchCallbackHandler
{
    [SerializeField]
    private GUITournamentHubScreen tournamentHubScreen;
    [SerializeField]
    private GUISubmitResultScreen submitResultScreen;

    private Tournament tournament;
    private TournamentMatch match;
    private ITournamentMatchController controller;
    private System.DateTime joinedTime;
    private GameSession gameSession;
    private bool isLoadingGameSession;
    private bool isSpectator;

    private void OnEnable()
    {
        // The first call comes after 1 second, then one every 10 seconds. The string must match
        // the StatusChange method name.
        InvokeRepeating("StatusChange", 1, 10);
    }

    private void OnDisable()
    {
        CancelInvoke("StatusChange");
    }

    private void StatusChange()
    {
        if (controller != null)
            controller.ReportStatusChange();
    }

    public override bool IsConnectedToGameServerNetwork()
    {
        // Turns true 2 seconds after joining. Before any join, joinedTime holds DateTime's default
        // value, so this check and the two below already return true.
        return joinedTime.AddSeconds(2) < System.DateTime.UtcNow;
    }

    public override bool IsUserConnectedToMatch(long userId)
    {
        // userId is not read, so every user gets the same answer. It turns true 4 seconds after
        // joining.
        return joinedTime.AddSeconds(4) < System.DateTime.UtcNow;
    }

    public override bool IsGameSessionInProgress()
    {
        return gameSession != null;
    }


    public override bool IsUserReadyForMatch(long userId)
    {
        // Turns true 10 seconds after joining, later than both connection checks.
        return joinedTime.AddSeconds(10) < System.DateTime.UtcNow;
    }

    public override void OnJoinTournamentMatch(Tournament tournament, TournamentMatch match, ITournamentMatchController controller)
    {
        this.tournament = tournament;
        this.match = match;
        this.controller = controller;

        joinedTime = System.DateTime.UtcNow;
        gameSession = null;

        // The local user is a spectator when not listed among the match users. Spectators never
        // create a game session.
        isSpectator = match.GetMatchUserById(BackboneManager.Client.User.UserId) == null;

        // The 4-second delay matches the point at which IsUserConnectedToMatch starts returning
        // true.
        Invoke("UserJoined", 4f);
    }

    private void UserJoined()
    {
        controller.ReportJoinedUser(BackboneManager.Client.User.UserId);
    }

    public override void OnLeaveTournamentMatch()
    {
        this.tournament = null;
        this.match = null;
        this.controller = null;
        gameSession = null;
        // Cancelling stops a pending UserJoined from calling through the controller field that was
        // just set to null.
        CancelInvoke("UserJoined");
    }

    public override void StartGameSession(IEnumerable<TournamentMatch.User> checkedInUsers)
    {
        // The flag blocks a second create request while one is still running.
        if (isLoadingGameSession || isSpectator)
            return;

        isLoadingGameSession = true;
        BackboneManager.Client.CreateGameSession(checkedInUsers, match.Id, 0)
                              .FinishCallback(delegate ()
                              {
                                  // Clears the guard when the request finishes, so a later
                                  // StartGameSession call can run again.
                                  isLoadingGameSession = false;
                              })
                              .ResultCallback(delegate (GameSession gameSession)
                              {
                                  // Storing the session makes IsGameSessionInProgress return true
                                  // until the match is left or joined again.
                                  this.gameSession = gameSession;

                                  if (tournamentHubScreen != null)
                                      tournamentHubScreen.gameObject.SetActive(false);

                                  if (submitResultScreen != null)
                                  {
                                      submitResultScreen.Initialize(tournament, match, this.gameSession);
                                      submitResultScreen.gameObject.SetActive(true);
                                  }
                              })
                              .Run(this);
    }
}
