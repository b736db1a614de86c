/*
 * Shows the logged-in user's stats for the current season. Each enable hides the stats behind a
 * loading indicator, loads the user's season profile for the client's current season, then fills
 * the text fields and the winnings list from the client's cached profile.
 */
using Nornevia.Backbone;
using Nornevia.Backbone.Season;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GUITournamentSeasonStatsScreen : GUIScreen {
    [SerializeField]
    GameObject statsContainer;
    [SerializeField]
    Text statTournamentsPlayed;
    [SerializeField]
    Text statTournamentsWon;
    [SerializeField]
    Text statGameSessionPlayed;
    [SerializeField]
    GUITournamentSeasonWinningsList seasonWinningsList;
    [SerializeField]
    GameObject loadingIndicator;

    void OnEnable() {
        StartCoroutine(LoadUserSeasonProfile());
    }

    IEnumerator LoadUserSeasonProfile() {
        statsContainer.SetActive(false);
        loadingIndicator.SetActive(true);
        yield return BackboneManager.Client.LoadUserSeasonProfile(BackboneManager.Client.User.UserId, BackboneManager.Client.Season.Season);
        statsContainer.SetActive(true);
        loadingIndicator.SetActive(false);
        BindData();
    }

    void BindData() {
        // If loading left no profile, the fields keep whatever text they already had.
        if(BackboneManager.Client.Season.UserSeasonProfile != null) {
            UserSeasonProfile profile = BackboneManager.Client.Season.UserSeasonProfile;
            // Each UI reference is tested through Unity's implicit bool, so unassigned or
            // destroyed fields are skipped.
            if(statTournamentsPlayed ) {
                statTournamentsPlayed.text = string.Format("Tournaments played: <b>{0}</b>", profile.TournamentsPlayedCount);
            }
            if(statTournamentsWon ) {
                statTournamentsWon.text = string.Format("Tournaments won: <b>{0}</b>", profile.TournamentsWinCount);
            }
            if(statGameSessionPlayed ) {
                // Games played comes only from the first entry of the per-type stats; an empty
                // list shows 0.
                statGameSessionPlayed.text = string.Format("Games played: <b>{0}</b>", profile.GameSessionTypeCountStats.Count == 0 ? 0 : profile.GameSessionTypeCountStats[0].TotalGames);
            }
            if(seasonWinningsList) {
                seasonWinningsList.InitializeList(profile.TournamentWinnings);
            }
        }
    }

}
