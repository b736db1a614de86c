/*
 * One row in a game session list. It shows the game number and play time, and offers download or
 * watch buttons based on the replay's upload state and whether the replay is already loaded.
 * BindData rebuilds every widget from ListItem. It runs on initialize, on refresh and when a
 * replay download finishes. Watching passes the session to the assigned match handler.
 */
using Nornevia.Backbone;
using Nornevia.Backbone.Core;
using Nornevia.Backbone.GameSessions;
using TMPro;
using UnityEngine;

public class GUIGameSessionListItem : GUIGroupListItemController<GUIGameSessionListItem.GameSessionItem>
{
    public struct GameSessionItem
    {
        /// <summary>
        /// Zero-based position in the list. It is displayed one-based.
        /// </summary>
        public int index;
        public GameSession session;
    }

    [SerializeField]
    private TMP_Text info;
    [SerializeField]
    private GameObject downloadReplayButton;
    [SerializeField]
    private GameObject watchReplayButton;
    [SerializeField]
    private GameObject downloadIndicator;
    [SerializeField]
    private TMP_Text status;

    [SerializeField]
    private TournamentMatchCallbackHandler matchHandler;

    private void BindData()
    {
        // Example: index 0 with PlayTime 125 gives "Game 1 (time | 2m:05s)". Fractions of a second
        // are dropped by the int casts.
        if (info != null)
            info.text = string.Format("<b>Game {0}</b> <size=12>({1} | {2}m:{3:00}s)</size>", ListItem.index + 1, ListItem.session.PlayDate.ToShortTimeString(), (int)ListItem.session.PlayTime / 60, (int)ListItem.session.PlayTime % 60);

        if (downloadReplayButton != null)
            downloadReplayButton.SetActive(ListItem.session.Replay.Status == ReplayStatus.Uploaded && !ListItem.session.Replay.IsLoaded);

        if (watchReplayButton != null)
            watchReplayButton.SetActive(ListItem.session.Replay.Status == ReplayStatus.Uploaded && ListItem.session.Replay.IsLoaded);

        if (downloadIndicator != null)
            downloadIndicator.SetActive(false);

        if (status != null)
        {
            switch (ListItem.session.Replay.Status)
            {
                case ReplayStatus.NoReplay: status.text = "Replay not available"; break;
                case ReplayStatus.Processing: status.text = "Processing replay"; break;
                // An uploaded replay shows no status text because one of the two buttons covers
                // it.
                case ReplayStatus.Uploaded: status.text = string.Empty; break;
                case ReplayStatus.Expired: status.text = "Replay expired"; break;
                default: status.text = string.Empty; break;
            }
        }
    }

    protected override void OnInitializeItem(GameSessionItem item)
    {
        BindData();
    }

    protected override void OnRefreshItem(GameSessionItem item)
    {
        BindData();
    }

    public void DownloadReplay()
    {
        // Both buttons are hidden and the indicator shown until the download finishes, which
        // blocks repeat clicks.
        if (downloadReplayButton != null)
            downloadReplayButton.SetActive(false);
        if (watchReplayButton != null)
            watchReplayButton.SetActive(false);
        if (downloadIndicator != null)
            downloadIndicator.SetActive(true);

        BackboneManager.Client.DownloadGameSessionReplay(ListItem.session)
                .FinishCallback(BindData)
                .Run(this);
    }

    public void WatchReplay()
    {
        if (matchHandler != null)
            matchHandler.ReplayGameSession(ListItem.session);
        else
            Debug.LogError("Tournament match handler is not set.");
    }
}
