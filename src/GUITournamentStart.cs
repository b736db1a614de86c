/*
 * Drives the tournament start header from hub status changes. It shows the tournament's local date
 * and time, runs or stops a countdown, and moves the progress handler between pre, in and post
 * progress. BindData and Initialize only store the tournament, and OnHubStatusChanged does all of
 * the display work. Status changes are ignored until one of those two methods has run. OnDisable
 * clears the reference, so after it changes are ignored again until the tournament is stored anew.
 */
using Nornevia.Backbone.Tournaments;
using TMPro;
using UnityEngine;

public class GUITournamentStart : GUITournamentComponent
{
    [SerializeField]
    private GUITimer timer;
    [SerializeField]
    private TMP_Text status;
    [SerializeField]
    private GUIProgressHandlerComponent progressHandler;

    /// <summary>
    /// Set by BindData or Initialize and cleared on disable; while null, status changes do nothing.
    /// </summary>
    private Tournament tournament;

    void OnDisable() {
        tournament = null;
    }

    public override void BindData(Tournament tournament) {
        this.tournament = tournament;
    }

    public override void Initialize(Tournament tournament) {
        this.tournament = tournament;
    }
    
    public override void OnHubStatusChanged(TournamentHubStatus newStatus) {
        if( null != tournament) {
            // "dd. MMM" gives a two-digit day, a dot and the abbreviated month name, and "t" is
            // the current culture's short time pattern, both taken from local time.
            string date = tournament.Time.ToLocalTime().ToString("dd. MMM");
            string time = tournament.Time.ToLocalTime().ToString("t");
            switch (newStatus) {
                case TournamentHubStatus.CheckInStart:
                case TournamentHubStatus.Seeding:
                case TournamentHubStatus.SeedingEnd:
                case TournamentHubStatus.ResultsUsers:
                    if (null != timer) {
                        // The escaped {{0}} survives this Format as {0}, a placeholder left for
                        // the timer to fill; the countdown targets 15 seconds after the tournament
                        // time and writes into status.
                        timer.StartCountdown(string.Format("| <b>{0}</b> {1} | {{0}}", date, time), tournament.Time.AddSeconds(15), status);
                    }
                    if (null != progressHandler) {
                        progressHandler.OnPreProgress();
                    }
                    break;
                // First round seeding keeps the same countdown but switches progress to in
                // progress.
                case TournamentHubStatus.FirstRoundSeeding:
                    if (null != timer) {
                        timer.StartCountdown(string.Format("| <b>{0}</b> {1} | {{0}}", date, time), tournament.Time.AddSeconds(15), status);
                    }
                    if (null != progressHandler) {
                        progressHandler.OnInProgress();
                    }
                    break;
                // Start stops the countdown and replaces it with a fixed "Starting..." text.
                case TournamentHubStatus.Start:
                    if (null != timer) {
                        timer.StopCountdown();
                    }
                    if (null != status) {
                        status.text = string.Format("| <b>{0}</b> {1} | Starting...", date, time);
                    }
                    if (null != progressHandler) {
                        progressHandler.OnInProgress();
                    }
                    break;
                // Any other status drops the countdown, shows only the date and time, and marks
                // progress as finished.
                default:
                    if (null != timer) {
                        timer.StopCountdown();
                    }
                    if (null != status) {
                        status.text = string.Format("| <b>{0}</b> {1}", date, time);
                    }
                    if (null != progressHandler) {
                        progressHandler.OnPostProgress();
                    }
                    break;
            }
        }
    }
}
