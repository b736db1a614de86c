/*
 * Runs a mocked game flow for a tournament match. Initialize stores the tournament, match and
 * session and binds the UI. While the match is unfinished, a countdown to the next-game deadline
 * runs, and Update submits automatically when it reaches zero. SubmitResultRoutine assigns random
 * places, submits the session with fixed replay bytes, reloads the tournament, and creates the
 * next session if the match still has games left. BindData runs before and after each submission
 * so the buttons and status reflect the current state, and LeaveMatch hands the tournament ID back
 * to the hub screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Nornevia.Backbone.GameSessions;
using Nornevia.Backbone.Tournaments;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GUISubmitResultScreen : MonoBehaviour
{
    private Tournament tournament;
    private TournamentMatch match;
    private GameSession gameSession;

    /// <summary>
    /// Set while a submission coroutine runs; a SubmitResult call during that time fails the guard
    /// in SubmitResultRoutine and does nothing.
    /// </summary>
    private bool isSubmitting;
    /// <summary>
    /// Update submits only while this is set; BindData sets it whenever it starts the countdown.
    /// </summary>
    private bool enableAutoSubmit;
    
    [SerializeField] private Text titleStatus;

    [SerializeField] private GameObject progressIndicator;
    
    [SerializeField] private Text progressIndicatoStatus;
    
    [SerializeField] private Button submitButton;
    
    [SerializeField] private Button leaveButton;

    [SerializeField] private TMP_Text buttonStatus;

    [SerializeField] private GUITimer autoSubmitTimer;

    [SerializeField] private GUITournamentHubScreen tournamentHubScreen;

    private void OnDisable()
    {
        tournament = null;
        match = null;
        gameSession = null;
        // Hiding stops a submission in progress, so it no longer holds the button.
        isSubmitting = false;
    }

    private void Update()
    {
        // StartCoroutine runs the routine up to its first yield at once, so the flags are changed
        // in this same frame and later frames do not start another submission.
        if (enableAutoSubmit && autoSubmitTimer.Countdown == TimeSpan.Zero)
        {
            SubmitResult();
        }
    }

    public void Initialize(Tournament tournament, TournamentMatch match, GameSession gameSession)
    {
        this.tournament = tournament;
        this.match = match;
        this.gameSession = gameSession;
        
        // BindData reads match and tournament, so both must be non-null here.
        BindData();
    }

    private void BindData()
    {
        // A match counts as finished on normal completion or on a walkover, and every branch below
        // depends on this.
        bool matchInFinishedStatus = match.Status == TournamentMatchStatus.MATCH_FINISHED ||
                                     match.Status == TournamentMatchStatus.WALKOVER_OCCURED;
        if (titleStatus != null)
        {
            if (matchInFinishedStatus)
            {
                titleStatus.text = $"<b>Match</b> <color=#57C2F2>| BO{match.MaxGameCount} series | Finished</color>";
            }
            else
            {
                // The shown game number is CurrentGameCount + 1: with CurrentGameCount 2 and
                // MaxGameCount 5 the title reads "BO5 series | Game 3".
                titleStatus.text = $"<b>Match</b> <color=#57C2F2>| BO{match.MaxGameCount} series | Game {match.CurrentGameCount + 1}</color>";
            }
        }

        if (progressIndicator != null)
        {
            progressIndicator.SetActive(!matchInFinishedStatus);
        }

        if (progressIndicatoStatus != null)
        {
            progressIndicatoStatus.text = "Simulating mocked game session, pew pew pew...";
        }

        if (submitButton != null)
        {
            submitButton.gameObject.SetActive(!matchInFinishedStatus);
            // Because BindData runs at the start and end of a submission, this follows
            // isSubmitting and blocks clicks during the request.
            submitButton.interactable = !isSubmitting;
        }

        if (leaveButton != null)
        {
            leaveButton.gameObject.SetActive(matchInFinishedStatus);
        }

        // The countdown and auto-submit are set up only when both the label and the timer are
        // assigned.
        if (buttonStatus != null && autoSubmitTimer != null)
        {
            if (!matchInFinishedStatus)
            {
                Debug.Log("Match Start: " + tournament.GetMatchStartDeadline(match));
                Debug.Log("Match NextGame Deadline: " + tournament.GetMatchNextGameDeadline(match));
                Debug.Log("Match Deadline: " + match.Deadline);
                // The countdown targets the match's next-game deadline and writes its text into
                // buttonStatus through the format string.
                autoSubmitTimer.StartCountdown("Auto submit in {0}", tournament.GetMatchNextGameDeadline(match), buttonStatus);
                enableAutoSubmit = true;
            }
            else
            {
                buttonStatus.text = "Match is finished, you can leave.";
                autoSubmitTimer.StopCountdown();
            }
        }
    }

    public void SubmitResult()
    {
        StartCoroutine(SubmitResultRoutine());
    }
    
    public void LeaveMatch()
    {
        if (tournamentHubScreen != null)
        {
            // The hub's static tournament ID is set before activation, because the hub's OnEnable
            // looks the tournament up by that ID.
            GUITournamentHubScreen.PreInitialize(tournament.Id);
            tournamentHubScreen.gameObject.SetActive(true);
            gameObject.SetActive(false);            
        }
    }

    private IEnumerator SubmitResultRoutine()
    {
        // With no session, after a submit that created none or after OnDisable cleared it, the
        // call does nothing.
        if (!isSubmitting && gameSession != null)
        {
            enableAutoSubmit = false;
            isSubmitting = true;
            // Rebinds with isSubmitting set, so the submit button is disabled while the request
            // runs.
            BindData();

            AssignRandomPlaces(gameSession);
            gameSession.PlayDate = DateTime.UtcNow;
            // A fixed mock duration of 73 seconds, expressed as a decimal count of seconds.
            gameSession.PlayTime = (decimal) TimeSpan.FromSeconds(73).TotalSeconds;
            
            byte[] replayData = Encoding.UTF8.GetBytes("This represents dummy replay data.");

            if (progressIndicatoStatus != null)
            {
                progressIndicatoStatus.text = "Submitting game session result...";
            }
            // Submission and reload are awaited in order, so the tournament is reloaded only after
            // the result is sent.
            yield return BackboneManager.Client.SubmitGameSession(gameSession, replayData);
            // Cleared right after submitting, so the same session cannot be sent twice; a new one
            // is assigned only if another game follows.
            gameSession = null;
            
            if (progressIndicatoStatus != null)
            {
                progressIndicatoStatus.text = "Updating tournament status...";
            }
            yield return BackboneManager.Client.LoadTournament(tournament);
            // Read after the reload: in a BO3 with status not finished and CurrentGameCount 1, 3 >
            // 1 holds, so a new session is created.
            if (match.Status != TournamentMatchStatus.MATCH_FINISHED &&
                match.Status != TournamentMatchStatus.WALKOVER_OCCURED && 
                match.MaxGameCount > match.CurrentGameCount)
            {
                if (progressIndicatoStatus != null)
                {
                    progressIndicatoStatus.text = "Creating next game session...";
                }
                var createGameSessionOperation =
                    BackboneManager.Client.CreateGameSession(match.GetCheckInTeamUsers(), match.Id, 0);
                yield return createGameSessionOperation;
                gameSession = createGameSessionOperation.ReturnValue;
                // Auto-submit resumes only when a timer is assigned.
                enableAutoSubmit = autoSubmitTimer != null;
            }

            isSubmitting = false;
            BindData();
        }
    }

    /// <summary>
    /// Gives each user a distinct place from 1 to the user count by drawing without replacement.
    /// </summary>
    private void AssignRandomPlaces(GameSession gameSession)
    {
        var possiblePlaces = new List<int>(gameSession.Users.Count);
        for (int i = 0; i < gameSession.Users.Count; i++)
        {
            possiblePlaces.Add(i+1);
        }
        
        //Initialize random generator with fixed seed so we choose from same assignments.
        Random.InitState((int) gameSession.Id);
        // The InitState call above also resets UnityEngine.Random's shared sequence for every
        // other caller, and the ID is cast to int to serve as the seed.
        for (int i = 0; i < gameSession.Users.Count; i++)
        {
            // Range with ints excludes its upper bound. With 3 users the list is [1,2,3]; drawing
            // index 1 gives this user place 2 and leaves [1,3].
            var placeRange = Random.Range(0, possiblePlaces.Count);
            gameSession.SetPlace(gameSession.Users[i].UserId, possiblePlaces[placeRange]);
            possiblePlaces.RemoveAt(placeRange);
        }
    }
}
