/*
 * Builds the tournament browser: a short list of upcoming premium tournaments, then upcoming
 * regular ones, then finished ones, all filtered to the player's stored server region. Loading
 * runs as a coroutine on each enable. It can stop early behind an early-access code gate, waits
 * until the backend is initialized and the user is logged in, resyncs the user when stale, and
 * fetches the tournament list before binding. Entering the right code grants access and restarts
 * the same coroutine.
 */
using Nornevia.Backbone;
using Nornevia.Backbone.Core;
using Nornevia.Backbone.Tournaments;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Linq;
using TMPro;
using NORDERIO;
using System;
using AppleAuth;

public class GUITournamentListScreen : GUIScreen {

    [SerializeField]
    private GUITournamentList tournamentList;
    [SerializeField]
    private GameObject tournamentListContainer;
    [SerializeField]
    private GameObject loadingIndicator;
    [SerializeField]
    private int showMaxFinished = 4;
    [SerializeField]
    private int showMaxUpcoming = 4;
    [SerializeField]
    private int showMaxPremium = 1;
    [SerializeField]
    private GUITournamentHubScreen tournamentHubScreen;
    [SerializeField]
    private GameObject premiumSeperator;
    [SerializeField]
    private GUIScrollRectInitializer scrollInitializer;
    [SerializeField]
    GameObject earlyAccessContainer;
    [SerializeField]
    TMP_InputField earlyAccessCode;
    [SerializeField]
    GameObject noTournamentsStatus;
    /// <summary>
    /// Compared against the upper-cased input, so typing the code in any letter case matches only
    /// if this constant is itself upper case.
    /// </summary>
    static readonly string EARLY_ACCESS_CODE = "EARLY_ACCESS_CODE_PLACEHOLDER";

    List<Tournament> list = new List<Tournament>();
    

    void OnEnable() {
        StartCoroutine(LoadTournamentList());
    }

    IEnumerator LoadTournamentList() {

        if(noTournamentsStatus != null) {
            noTournamentsStatus.SetActive(false);
        }

        if(BackboneIntegration.IsEarlyAccessEnabled) {
            earlyAccessContainer.SetActive(!BackboneIntegration.HasEarlyAccess);
            if(!BackboneIntegration.HasEarlyAccess) {
                yield break;
            }
        } else {
            earlyAccessContainer.SetActive(false);
        }

        tournamentListContainer.SetActive(false);
        loadingIndicator.SetActive(true);
        // Polls once per frame with no timeout; the loading indicator stays up until the backend
        // is ready and a user is logged in.
        while(!BackboneManager.IsInitialized || !BackboneManager.IsUserLoggedIn) {
            yield return null;
        }

        // User data older than six hours is resynced first, e.g. a last update at 10:00 triggers a
        // sync at 16:00 or later.
        if(BackboneManager.Client.User.LastUpdate.AddHours(6) <= ServerTime.UtcNow) {
            yield return BackboneManager.Client.SynchUser(true);
        }
        yield return BackboneManager.Client.LoadTournamentList();
        // The region key defaults to EU and is lower-cased before the IsForRegion checks.
        string region = PlayerPrefs.GetString("PHOTON_REGION", "EU").ToLower();
        tournamentListContainer.SetActive(true);
        loadingIndicator.SetActive(false);
        list.Clear();
        // Premium block: tournaments that are neither active nor finished, earliest first, capped
        // at showMaxPremium (1 by default). The separator is shown only if at least one was found.
        list.AddRange(BackboneManager.Client.Tournaments.TournamentList.Where(tournament=>tournament.IsForRegion(region) && tournament.Status != TournamentStatus.Active && tournament.Status != TournamentStatus.Finished && tournament.IsPremium()).OrderBy(t=>t.Time ).Take(showMaxPremium).OrderBy(t=> t.Time));
        premiumSeperator.SetActive(list.Count > 0);
        list.AddRange(BackboneManager.Client.Tournaments.TournamentList.Where(tournament => tournament.IsForRegion(region) && tournament.Status != TournamentStatus.Active && tournament.Status != TournamentStatus.Finished && !tournament.IsPremium()).OrderBy(t => t.Time).Take(showMaxUpcoming).OrderBy(t => t.Time));
        // Finished tournaments are capped in the order the client list holds them and only then
        // sorted newest first, so with showMaxFinished 4 the first four finished entries in that
        // list are shown.
        list.AddRange(BackboneManager.Client.Tournaments.TournamentList.Where(tournament => tournament.IsForRegion(region) && tournament.Status == TournamentStatus.Finished).Take(showMaxFinished).OrderByDescending(t => t.Time));

        tournamentList.InitializeList(list);
        tournamentList.RefreshList();

        // Places the separator after the premium rows, at sibling index showMaxPremium + 1; with
        // the default of 1 that is index 2.
        if(premiumSeperator.activeSelf) {
            premiumSeperator.transform.SetSiblingIndex(showMaxPremium + 1);
        }

        if(noTournamentsStatus != null) {
            noTournamentsStatus.SetActive(list.Count == 0);
        }

        // Defers setting the scroll position until the end of the frame in which the list was
        // rebuilt.
        yield return new WaitForEndOfFrame();
        scrollInitializer.SetScrollPosition();


    }

	public void OpenTournamentHubScreen(Tournament tournament)
    {
        // The hub screen is primed with the tournament id before the menu state switches to it.
        GUITournamentHubScreen.PreInitialize(tournament.Id);
        MonoSingleton<MenuStateController>.Instance.OpenState("TOURNAMENT_HUB_VIEW", false, true);
	}

    public void OnDiscordButton() {
        Application.OpenURL("https://community.example/invite");
    }

    public void OnEarlyAccessCodeInputTextChange() {
        if(earlyAccessCode.text.ToUpper()== EARLY_ACCESS_CODE) {
            BackboneIntegration.GiveEarlyAccess();
            StartCoroutine(LoadTournamentList());
        }
    }
}
