/*
 * Drives the tournament list button through the unlock, login and upcoming-tournament states. On
 * enable, a coroutine shows the button locked and non-interactive and polls once per second until
 * the feature unlocks. Early-access users without access then get the button at once. Everyone
 * else waits for login, refreshes the tournament list if it is stale, and starts a timer. Once per
 * second, the timer swaps the list button for an active tournament panel whenever the regional
 * upcoming tournament starts within minutesBeforeStart.
 */
using Nornevia.Backbone.Core;
using Nornevia.Backbone.Tournaments;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUITournamentButtonController : MonoBehaviour
{
    [SerializeField]
    Button tournamentListButton;
    [SerializeField]
    GameObject buttonLockContainer;
    [SerializeField]
    GameObject activeTournamentContainer;
    [SerializeField]
    GUITournamentInfo activeTournamentInfo;
    WaitForSeconds waitOneSec = new WaitForSeconds(1);
    [SerializeField]
    int minutesBeforeStart = 15;
    [SerializeField]
    TMP_Text unlockText;

    private void OnEnable()
    {
        StartCoroutine(Initialize());
    }

    IEnumerator Initialize()
    {
        tournamentListButton.gameObject.SetActive(true);
        tournamentListButton.interactable = false;

        buttonLockContainer.SetActive(true);
        activeTournamentContainer.SetActive(false);
        
        // The localized format string receives the required level as its only argument.
        unlockText.text = string.Format(I2.Loc.LocalizationManager.GetTranslation("REACH_LEVEL_TO_UNLOCK", true), BackboneIntegration.requiredLevel);

        while (BackboneIntegration.IsLocked) 
        {
            yield return waitOneSec;
        }

        buttonLockContainer.SetActive(false);

        // Users in this branch get an interactive button but skip the login wait, the list refresh
        // and the timer, so the active tournament panel stays hidden.
        if (BackboneIntegration.IsEarlyAccessEnabled && !BackboneIntegration.HasEarlyAccess)
        {
            tournamentListButton.interactable = true;
        }
        else 
        {
            while (!BackboneManager.IsUserLoggedIn)
            {
                yield return waitOneSec;
            }

            tournamentListButton.interactable = true;

            // Reloads only when the last update is more than 30 minutes old and no regional
            // upcoming tournament is cached; yielding the load lets the timer start on the
            // refreshed list.
            if (BackboneManager.Client.Tournaments.LastTournamentListUpdate.AddMinutes(30) < ServerTime.UtcNow && BackboneManager.Client.Tournaments.GetRegionalUpcomingTournament() == null) 
            {
                yield return BackboneManager.Client.LoadTournamentList();
            }

            StartCoroutine(Timer());
        }
    }

    IEnumerator Timer()
    {
        while (isActiveAndEnabled) 
        {
            var upcomingTournament = BackboneManager.Client.Tournaments.GetRegionalUpcomingTournament() ;
            // With minutesBeforeStart at 15, a tournament starting in 10 minutes replaces the list
            // button with the panel, while one 20 minutes away keeps the list button. A tournament
            // whose start time has already passed also meets this check.
            if (upcomingTournament != null && upcomingTournament.Time < ServerTime.UtcNow.AddMinutes(minutesBeforeStart)) 
            {
                if (tournamentListButton != null) 
                {
                    tournamentListButton.gameObject.SetActive(false);
                }

                if (activeTournamentContainer != null) 
                {
                    activeTournamentContainer.SetActive(true);
                }

                activeTournamentInfo.BindData(upcomingTournament);
            }
            else 
            {
                if (tournamentListButton != null)
                {
                    tournamentListButton.gameObject.SetActive(true);
                }

                if (activeTournamentContainer != null)
                {
                    activeTournamentContainer.SetActive(false);
                }
            }

            yield return waitOneSec;
        }
    }

    public void OpenUpcomingTournamentHubScreen() 
    {
        var upcomingTournament = BackboneManager.Client.Tournaments.GetRegionalUpcomingTournament();

        if (upcomingTournament != null) 
        {
            // The hub screen receives the tournament id before the menu state switch opens it.
            GUITournamentHubScreen.PreInitialize(upcomingTournament.Id);
            MonoSingleton<MenuStateController>.Instance.OpenState("TOURNAMENT_HUB_VIEW");
        }
    }
}
