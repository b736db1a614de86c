/*
 * Hosts the tournament hub view. A static tournament ID, set through PreInitialize, decides which
 * tournament OnEnable loads, and Initialize shows a loading state and connects to the hub with
 * this object as callback handler. When the hub calls OnInitialized, each child component is
 * initialized, shown and given the controller, the loading state is cleared, and isInitialized is
 * set; later callbacks forward updates to the components. OnDisable drops the controller, clears
 * the flag and disconnects.
 */
using Nornevia.Backbone.Tournaments;
using UnityEngine;

public class GUITournamentHubScreen : GUIScreen, ITournamentHubCallbackHandler
{
    /// <summary>
    /// Being static, it survives disabling and is shared by all instances; PreInitialize sets it
    /// before the screen is enabled, and Initialize stores the tournament actually connected.
    /// </summary>
    private static long initializedTournamentId;

    /// <summary>
    /// False from Initialize until OnInitialized finishes; the Reinitialize methods and the scroll
    /// reset in OnDisable check it.
    /// </summary>
    private bool isInitialized;

    private ITournamentHubController tournamentHubController;

    [SerializeField] private GUITournamentComponent[] hubGuiComponents;

    [SerializeField] private GameObject loadingIndicator;

    [SerializeField] private GameObject[] disableWhileLoading;

    [SerializeField] private GUIScrollRectInitializer timelineScrollInitializer;

    public bool IsInitialized => isInitialized;

    private void OnEnable()
    {
        // When no tournament is found for the stored ID, nothing is initialized and no hub
        // connection is made.
        var tournament = BackboneManager.Client.Tournaments.GetTournamentById(initializedTournamentId);
        if (tournament != null)
        {
            Initialize(tournament);

            // Running or finished tournaments open the timeline at the bottom; others keep the
            // initializer's current start position, which OnDisable sets back to the top.
            if (tournament.Status == TournamentStatus.RUNNING || tournament.Status == TournamentStatus.FINISHED)
            {
                timelineScrollInitializer.ChangeVerticalStartPosition(GUIScrollRectInitializer
                    .VerticalScrollPosition.Bottom);
                timelineScrollInitializer.SetScrollPosition();
            }
        }
    }

    private void OnDisable()
    {
        // The reset to top applies only to a screen that finished initializing while its
        // tournament is still known.
        if (isInitialized && BackboneManager.Client.Tournaments.GetTournamentById(initializedTournamentId) != null)
        {
            timelineScrollInitializer.ChangeVerticalStartPosition(GUIScrollRectInitializer.VerticalScrollPosition
                .Top);
        }

        tournamentHubController = null;
        isInitialized = false;

        // Disconnecting is skipped when the backend is not initialized.
        if (BackboneManager.IsInitialized)
        {
            BackboneManager.Client.DisconnectTournamentHub();
        }
    }

    public static void PreInitialize(long tournamentId)
    {
        // Reset first, so an unknown ID leaves 0 instead of the previous tournament's ID.
        initializedTournamentId = 0;
        if (BackboneManager.Client.Tournaments.GetTournamentById(tournamentId) != null)
        {
            initializedTournamentId = tournamentId;
        }
    }

    private void Initialize(Tournament tournament)
    {
        initializedTournamentId = tournament.Id;
        // Cleared here because the hub answers later through OnInitialized, which sets it again.
        isInitialized = false;
        if (loadingIndicator != null)
        {
            loadingIndicator.SetActive(true);
        }

        // Components and the listed objects stay hidden until OnInitialized reactivates them.
        for (int i = 0; i < hubGuiComponents.Length; i++)
        {
            if (hubGuiComponents[i] != null)
            {
                hubGuiComponents[i].gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < disableWhileLoading.Length; i++)
        {
            if (disableWhileLoading[i] != null)
            {
                disableWhileLoading[i].SetActive(false);
            }
        }

        //Connect to tournament hub
        BackboneManager.Client.ConnectTournamentHub(this, tournament);
    }

    private void BindData(Tournament tournament)
    {
        for (int i = 0; i < hubGuiComponents.Length; i++)
        {
            if (hubGuiComponents[i] != null)
            {
                hubGuiComponents[i].BindData(tournament);
            }
        }
    }

    #region ITournamentHubCallbackHandler

    public void OnHubStatusChanged(TournamentHubStatus newStatus)
    {
        for (int i = 0; i < hubGuiComponents.Length; i++)
        {
            if (hubGuiComponents[i] != null)
            {
                hubGuiComponents[i].OnHubStatusChanged(newStatus);
            }
        }
    }

    /// <summary>
    /// Each component gets Initialize before it is activated and OnHubInitialized after. The
    /// current status and tournament data are pushed only once every component is set up, and
    /// isInitialized is set last.
    /// </summary>
    public void OnInitialized(ITournamentHubController controller)
    {
        tournamentHubController = controller;

        for (int i = 0; i < hubGuiComponents.Length; i++)
        {
            if (hubGuiComponents[i] != null)
            {
                hubGuiComponents[i].Initialize(tournamentHubController.Tournament);
                hubGuiComponents[i].gameObject.SetActive(true);
                hubGuiComponents[i].OnHubInitialized(controller);
            }
        }

        for (int i = 0; i < disableWhileLoading.Length; i++)
        {
            if (disableWhileLoading[i] != null)
            {
                disableWhileLoading[i].SetActive(true);
            }
        }

        if (loadingIndicator != null)
        {
            loadingIndicator.SetActive(false);
        }

        // Replays the hub's current status through the same path as live status changes.
        OnHubStatusChanged(tournamentHubController.Status);

        BindData(tournamentHubController.Tournament);

        isInitialized = true;
    }

    /// <summary>
    /// Reads tournamentHubController, which OnInitialized sets and OnDisable clears.
    /// </summary>
    public void OnTournamentUpdate()
    {
        BindData(tournamentHubController.Tournament);
    }

    public void OnHubMatchStatusChanged(TournamentHubMatchStatus newStatus)
    {
        for (int i = 0; i < hubGuiComponents.Length; i++)
        {
            if (hubGuiComponents[i] != null)
            {
                hubGuiComponents[i].OnHubMatchStatusChanged(newStatus);
            }
        }
    }

    public void OnHubMatchUpdate()
    {
        for (int i = 0; i < hubGuiComponents.Length; i++)
        {
            if (hubGuiComponents[i] != null)
            {
                hubGuiComponents[i].OnHubMatchUpdate();
            }
        }
    }

    #endregion

    public void ReinitializeAllComponents()
    {
        if (isInitialized && tournamentHubController != null)
        {
            for (int i = 0; i < hubGuiComponents.Length; i++)
            {
                ReinitializeComponent(i);
            }
        }
    }

    /// <summary>
    /// Finds the component's index by reference and reinitializes only the first match.
    /// </summary>
    public void ReinitializeComponent(GUITournamentComponent component)
    {
        if (isInitialized && tournamentHubController != null && component != null)
        {
            for (int i = 0; i < hubGuiComponents.Length; i++)
            {
                if (hubGuiComponents[i] == component)
                {
                    ReinitializeComponent(i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Repeats the per-component steps of OnInitialized without pushing status or tournament data
    /// again; out-of-range indices and empty slots are ignored.
    /// </summary>
    public void ReinitializeComponent(int index)
    {
        if (isInitialized && tournamentHubController != null && index >= 0 &&
            index < hubGuiComponents.Length && hubGuiComponents[index] != null)
        {
            hubGuiComponents[index].Initialize(tournamentHubController.Tournament);
            hubGuiComponents[index].gameObject.SetActive(true);
            hubGuiComponents[index].OnHubInitialized(tournamentHubController);
        }
    }
}
