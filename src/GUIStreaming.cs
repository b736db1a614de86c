/*
 * Shows a stream link button for a bound tournament shortly before it starts, and picks a platform
 * icon from the tournament's stream URL. A coroutine started on enable checks once per second the
 * tournament's status, its start time against server time, and its URL, then toggles the button.
 * BindData and Initialize set the shared tournament field, and OnDisable clears it. WatchStream
 * opens the URL through the application.
 */
using Nornevia.Backbone.Tournaments;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GUIStreaming : GUITournamentComponent
{
    WaitForSeconds waitOneSec = new WaitForSeconds(1);
    [SerializeField]
    int minutesBeforeStart = 5;
    Tournament tournament;
    [SerializeField]
    GameObject streamLinkButton;
    [SerializeField]
    Image streamLinkButtonPlatformImage;
    [SerializeField]
    Sprite twitchImage;
    [SerializeField]
    Sprite youtubeImage;

    private void OnEnable()
    {
        StartCoroutine(Timer());
    }

    IEnumerator Timer()
    {
        while (isActiveAndEnabled)
        {
            // Shown only while the tournament is neither ended nor in process, has a stream URL,
            // and starts before now plus minutesBeforeStart. With 5 minutes, a start 4 minutes
            // away shows the button and one 6 minutes away hides it.
            if (tournament != null && tournament.Status != TournamentStatus.Ended && tournament.Status != TournamentStatus.InProcess && tournament.Time < Nornevia.Backbone.Core.ServerTime.UtcNow.AddMinutes(minutesBeforeStart) && !string.IsNullOrEmpty(tournament.StreamUrl)) 
            {
                
                if (streamLinkButton != null) 
                {
                    streamLinkButton.SetActive(true);
                }
            }
            else 
            {
                if (streamLinkButton != null) 
                {
                    streamLinkButton.SetActive(false);
                }
            }

            yield return waitOneSec;
        }
    }

    private void OnDisable()
    {
        tournament = null;
    }

    public override void BindData(Tournament tournament)
    {
        this.tournament = tournament;
        if (this.tournament != null)
        {
            // Lowercased so the Twitch and YouTube host checks ignore case; a null URL becomes
            // empty and clears the override sprite.
            string streamUrl = (this.tournament.StreamUrl ?? "").ToLower();
            if (streamUrl.Contains("twitch.tv")) 
            {
                streamLinkButtonPlatformImage.overrideSprite = twitchImage;
            }
            else if (streamUrl.Contains("youtube.com"))
            {
                streamLinkButtonPlatformImage.overrideSprite = youtubeImage;
            }
            else 
            {
                streamLinkButtonPlatformImage.overrideSprite = null;

            }
        }
    }

    public override void Initialize(Tournament tournament)
    {
        this.tournament = tournament;
    }

    public void WatchStream() 
    {
        if (tournament != null && !string.IsNullOrEmpty(tournament.StreamUrl)) 
        {
            Application.OpenURL(tournament.StreamUrl);
        }
    }
}
