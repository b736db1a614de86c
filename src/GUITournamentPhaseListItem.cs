/*
 * Draws one tournament phase as a list row. BindData looks up the tournament and phase from the
 * ids in the item and works out whether the user is knocked out. It then sets the title, the type
 * label, which view button shows, the round sub-list, the countdown to the next phase, the user's
 * stats, an advancement hint, the progress states and the finish panel. OnInitializeItem and
 * OnRefreshItem both call BindData, so every refresh rebuilds the whole row from current
 * tournament data. The three Open methods look the tournament up again through ListItem and pass
 * it, with the phase id, to serialized events.
 */
using Nornevia.Backbone.Tournaments;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUITournamentPhaseListItem : GUIGroupListItemController<GUITournamentPhaseListItem.TournamentPhaseItem>
{
    /// <summary>
    /// Key of one row: a tournament id and a phase id within it. BindData resolves both against the
    /// client's tournament data on every bind instead of holding phase objects.
    /// </summary>
    public struct TournamentPhaseItem
    {
        public long tournamentId;
        public int phaseId;
    }

    [SerializeField]
    private TMP_Text title;
    [SerializeField]
    private TMP_Text status;
    [SerializeField]
    private Button showArenaButton;
    [SerializeField]
    private Button showBracketButton;
    [SerializeField]
    private Button showRoundRobinButton;
    [SerializeField]
    private GameObject statsContainer;
    [SerializeField]
    private TMP_Text currentPosition;
    [SerializeField]
    private TMP_Text totalPoints;
    [SerializeField]
    GUITournamentRoundList roundList;
    [SerializeField]
    private GUIWarningController phaseWarning;
    [SerializeField]
    private GUITimelineProgressHandler phaseProgressHandler;
    [SerializeField]
    private GameObject finishContainer;
    [SerializeField]
    private TMP_Text finishTitle;
    [SerializeField]
    private TMP_Text finishStatus;
    [SerializeField]
    private GUIWarningController finishWarning;
    [SerializeField]
    private GUITimelineProgressHandler finishProgressHandler;
    [SerializeField]
    private CanvasGroup contentCanvasGroup;
    [SerializeField]
    private GameObject phaseTimeContainer;
    [SerializeField]
    private GUITimer phaseFinishTimer;
    [SerializeField]
    private TMP_Text phaseFinishTimerText;
    [SerializeField]
    private TournamentPhaseActionEvent onOpenBracket;
    [SerializeField]
    private TournamentPhaseActionEvent onOpenArena;
    [SerializeField]
    private TournamentPhaseActionEvent onOpenRoundRobin;

    /// <summary>
    /// Reused buffer of round keys, cleared and refilled on each bind before it is handed to
    /// roundList.
    /// </summary>
    List<GUITournamentRoundListItem.TournamentRoundItem> rounds = new List<GUITournamentRoundListItem.TournamentRoundItem>();

    /// <summary>
    /// If either the tournament or the phase cannot be found, nothing is written, so the row keeps
    /// whatever a previous bind showed.
    /// </summary>
    public void BindData(TournamentPhaseItem item)
    {
        Tournament tournament = BackboneManager.Client.Tournaments.GetTournamentById(item.tournamentId);
        if (tournament != null)
        {
            TournamentPhase phase = tournament.GetTournamentPhaseById(item.phaseId);
            if (phase != null)
            {
                // Is user knocked out / eliminated?
                bool knockedOut = IsUserKnockedOut(tournament, phase);

                // Content is expanded once the user is knocked out or has played all rounds
                bool isContentExpanded = knockedOut || phase.UserPlayedRoundCount >= phase.Rounds.Count;

                if (title != null)
                {
                    // Phase ids are shown as they are, so a phase with Id 2 reads "Phase 2".
                    title.text = string.Format("Phase {0}", phase.Id);
                }
                if (status != null)
                {
                    status.text = string.Format("| {0}", GetPhaseType(phase));
                }
                // All three view buttons are hidden first so a reused row never keeps a button
                // from an earlier phase. The switch below then turns on at most one of them.
                if (showArenaButton != null)
                {
                    showArenaButton.gameObject.SetActive(false);
                }
                if (showBracketButton != null)
                {
                    showBracketButton.gameObject.SetActive(false);
                }
                if (showRoundRobinButton != null)
                {
                    showRoundRobinButton.gameObject.SetActive(false);
                }

                // A button appears only for the current or an earlier phase (Id <=
                // CurrentPhaseId). For example, with CurrentPhaseId 2, phase 3 shows no button.
                switch (phase.Type)
                {
                    case TournamentPhaseType.Arena:
                        if (showArenaButton != null && phase.Id <= tournament.CurrentPhaseId)
                        {
                            showArenaButton.gameObject.SetActive(true);
                        }
                        break;
                    case TournamentPhaseType.SingleEliminationBracket:
                    case TournamentPhaseType.DoubleEliminationBracket:
                        if (showBracketButton != null && phase.Id <= tournament.CurrentPhaseId)
                        {
                            showBracketButton.gameObject.SetActive(true);
                        }
                        break;
                    // Head-to-head reuses the bracket button but also requires the user to take
                    // part in the phase.
                    case TournamentPhaseType.HeadToHeadBattle:
                        if (showBracketButton != null && phase.Id <= tournament.CurrentPhaseId && phase.UserIsParticipating)
                        {
                            showBracketButton.gameObject.SetActive(true);
                        }
                        break;
                    case TournamentPhaseType.RoundRobinGroups:
                        if (showRoundRobinButton != null && phase.Id <= tournament.CurrentPhaseId)
                        {
                            showRoundRobinButton.gameObject.SetActive(true);
                        }
                        break;
                    default:
                        break;
                }

                if (roundList != null)
                {
                    // The buffer is cleared so that keys from an earlier bind of this row are not
                    // listed again.
                    rounds.Clear();
                    for (int i = 0; i < phase.Rounds.Count; i++)
                    {
                        TournamentRound roundData = phase.Rounds[i];
                        // Rounds are filtered only once the user is knocked out, keeping rounds
                        // whose Id is at most UserPlayedRoundCount. For example, 5 rounds with 2
                        // played keeps rounds 1 and 2. Otherwise every round is listed.
                        if (!knockedOut || phase.UserPlayedRoundCount >= roundData.Id)
                        {
                            rounds.Add(new GUITournamentRoundListItem.TournamentRoundItem
                            {
                                tournamentId = item.tournamentId,
                                phaseId = item.phaseId,
                                roundId = roundData.Id,
                            });
                        }
                    }
                    roundList.InitializeList(rounds);
                }

                if (phaseTimeContainer != null)
                {
                    // The countdown runs only on the current phase when PhaseCount is above its
                    // Id. In the last phase, or any other phase, the container is hidden and any
                    // running countdown is stopped.
                    if (tournament.CurrentPhaseId == phase.Id && tournament.PhaseCount > phase.Id)
                    {
                        phaseTimeContainer.SetActive(true);
                        if (phaseFinishTimer != null)
                        {
                            // Counts down to tournament.NextPhase, writing into
                            // phaseFinishTimerText with a plain "{0}" format.
                            phaseFinishTimer.StartCountdown("{0}", tournament.NextPhase, phaseFinishTimerText);
                        }
                    }
                    else
                    {
                        phaseTimeContainer.SetActive(false);
                        if (phaseFinishTimer != null)
                        {
                            phaseFinishTimer.StopCountdown();
                        }
                    }
                }

                if (statsContainer != null)
                {
                    // Stats are visible only for phases the user takes part in. When the user does
                    // not take part, the position and points texts are not updated.
                    statsContainer.gameObject.SetActive(phase.UserIsParticipating);
                }

                if (phase.UserIsParticipating)
                {
                    if (currentPosition != null)
                    {
                        currentPosition.text = GetUserPosition(phase);
                    }
                    if (totalPoints != null)
                    {
                        // Single and double elimination brackets clear the points text. Arena,
                        // round robin and head-to-head show UserPoints.
                        if (phase.Type == TournamentPhaseType.SingleEliminationBracket || phase.Type == TournamentPhaseType.DoubleEliminationBracket)
                        {
                            totalPoints.text = string.Empty;
                        }
                        else
                        {
                            totalPoints.text = string.Format("<b>Total points</b> | {0}pts", phase.UserPoints);
                        }
                    }
                }

                // The advancement hint needs all of these: the current phase, participation, not
                // knocked out, every round played (isContentExpanded reduces to that once
                // knockedOut is false), and no final place yet (FinalPlace 0).
                if (phase.UserIsParticipating && !knockedOut && isContentExpanded && phase.Id == tournament.CurrentPhaseId && tournament.Invite.FinalPlace == 0)
                {
                    // An Id below PhaseCount is treated as having a next phase, which is fetched
                    // by Id + 1. The last phase gets the final-placement message instead.
                    if (phase.Id < tournament.PhaseCount)
                    {
                        TournamentPhase nextPhase = tournament.GetTournamentPhaseById(item.phaseId + 1);
                        // A position range shows as "top-bottom", so top 3 and bottom 5 give
                        // "3-5". Equal values give a single number.
                        string position = phase.UserPositionTop == phase.UserPositionBottom ? phase.UserPositionTop.ToString() : string.Format("{0}-{1}", phase.UserPositionTop, phase.UserPositionBottom);

                        if (phase.HasGroups)
                        {
                            // Group phases split the next phase's capacity evenly across groups.
                            // For example, MaxPlayers 16 over 4 groups quotes top 4 per group, and
                            // integer division drops any remainder. A party size of 1 counts
                            // players; any other size counts teams.
                            if (tournament.PartySize == 1)
                            {
                                if (phaseWarning != null)
                                {
                                    phaseWarning.ShowWarning(string.Format("Top {0} players from the group move to next phase, your current position is #{1}.",
                                        nextPhase.MaxPlayers / phase.GroupCount, position));
                                }
                            }
                            else if (phaseWarning != null)
                            {
                                phaseWarning.ShowWarning(string.Format("Top {0} teams from the group move to next phase, your current position is #{1}.",
                                    nextPhase.MaxTeams / phase.GroupCount, position));
                            }
                        }
                        else
                        {
                            // Without groups, the whole capacity of the next phase is quoted, in
                            // players for party size 1 and in teams otherwise.
                            if (tournament.PartySize == 1)
                            {
                                if (phaseWarning != null)
                                {
                                    phaseWarning.ShowWarning(string.Format("Top {0} players move to next phase, your current position is #{1}.",
                                        nextPhase.MaxPlayers, position));
                                }
                            }
                            else if (phaseWarning != null)
                            {
                                phaseWarning.ShowWarning(string.Format("Top {0} teams move to next phase, your current position is #{1}.",
                                    nextPhase.MaxTeams, position));
                            }
                        }
                    }
                    else if (phaseWarning != null)
                    {
                        phaseWarning.ShowWarning("Your final placement will be calculated after all matches are finished.");
                    }
                }
                else if (phaseWarning != null)
                {
                    // Every other case hides the warning, clearing one that an earlier bind of
                    // this row may have shown.
                    phaseWarning.HideWarning();
                }

                // For a finished or failed tournament, both this phase and the finish stage are
                // marked done whatever the phase's position. The content CanvasGroup is disabled,
                // so its alpha and interaction settings stop applying.
                if (tournament.Status == TournamentStatus.Finished || tournament.Status == TournamentStatus.Failed)
                {
                    if (contentCanvasGroup != null)
                    {
                        contentCanvasGroup.enabled = false;
                    }
                    if (phaseProgressHandler != null)
                    {
                        phaseProgressHandler.OnPostProgress();
                    }
                    if (finishProgressHandler != null)
                    {
                        finishProgressHandler.OnPostProgress();
                    }
                }
                else
                {
                    if (contentCanvasGroup != null)
                    {
                        contentCanvasGroup.enabled = true;
                    }
                    // While the tournament runs, the progress state follows the phase's position:
                    // later phases are pending, the current one is in progress, and earlier ones
                    // are done.
                    if (phase.Id > tournament.CurrentPhaseId)
                    {
                        if (phaseProgressHandler != null)
                        {
                            phaseProgressHandler.OnPreProgress();
                        }
                    }
                    else if (phase.Id == tournament.CurrentPhaseId)
                    {
                        // For a knocked-out user, the current phase is shown as done and the
                        // finish stage as in progress.
                        if (knockedOut)
                        {
                            if (phaseProgressHandler != null)
                            {
                                phaseProgressHandler.OnPostProgress();
                            }
                            if (finishProgressHandler != null)
                            {
                                finishProgressHandler.OnInProgress();
                            }
                        }
                        else
                        {
                            if (phaseProgressHandler != null)
                            {
                                phaseProgressHandler.OnInProgress();
                            }
                        }
                    }
                    else
                    {
                        if (phaseProgressHandler != null)
                        {
                            phaseProgressHandler.OnPostProgress();
                        }
                        if (finishProgressHandler != null)
                        {
                            finishProgressHandler.OnPostProgress();
                        }
                    }
                }

                // Any decided final place, the winner's too, shows in the "Your place" panel.
                if (phase.UserIsParticipating &&
                    !knockedOut &&
                    tournament.Status == TournamentStatus.Finished &&
                    phase.Id == tournament.PhaseCount &&
                    tournament.Invite.FinalPlace > 0)
                {
                    // This branch needs the last phase (Id equal to PhaseCount), a finished
                    // tournament, participation and no knock-out. The finish warning is then
                    // hidden.
                    if (finishContainer != null)
                    {
                        finishContainer.gameObject.SetActive(true);
                    }
                    if (finishTitle != null)
                    {
                        finishTitle.text = "Your place";
                    }
                    if (finishStatus != null)
                    {
                        finishStatus.text = GetUserFinalPlace(tournament);
                    }
                    if (finishWarning != null)
                    {
                        finishWarning.HideWarning();
                    }
                }
                else
                {
                    if (finishContainer != null)
                    {
                        // Otherwise the finish panel is shown only when the user is knocked out in
                        // this phase. When the panel is hidden, its texts are left as they were.
                        finishContainer.gameObject.SetActive(knockedOut);
                    }
                    if (knockedOut)
                    {
                        if (finishTitle != null)
                        {
                            finishTitle.text = "Knocked out";
                        }

                        if (finishStatus != null)
                        {
                            // Shows the place once it is decided, or a waiting text while
                            // FinalPlace is 0.
                            finishStatus.text = GetUserFinalPlace(tournament);
                        }

                        // The "You are out" notice stays until the invite reports the prize as
                        // delivered.
                        if (tournament.Invite.PrizeDelivered)
                        {
                            if (finishWarning != null)
                            {
                                finishWarning.HideWarning();
                            }
                        }
                        else
                        {
                            if (finishWarning != null)
                            {
                                finishWarning.ShowWarning("You are out ;(. Any prizes will be delivered after tournament is finished.");
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Non-participants are never knocked out. For arena and round robin, the user is out at
    /// MaxLoses losses when MaxLoses is positive, so 3 losses with MaxLoses 3 is out and MaxLoses 0
    /// sets no limit. Single elimination and head-to-head knock out on the first loss, double
    /// elimination on the second.
    /// </summary>
    bool IsUserKnockedOut(Tournament tournament, TournamentPhase phase)
    {
        if (phase.UserIsParticipating)
        {
            switch (phase.Type)
            {
                case TournamentPhaseType.Arena:
                case TournamentPhaseType.RoundRobinGroups:
                    if (phase.MaxLoses > 0 && phase.UserLoses >= phase.MaxLoses)
                    {
                        return true;
                    }
                    break;
                case TournamentPhaseType.SingleEliminationBracket:
                case TournamentPhaseType.HeadToHeadBattle:
                    if (phase.UserLoses > 0)
                    {
                        return true;
                    }
                    break;
                case TournamentPhaseType.DoubleEliminationBracket:
                    if (phase.UserLoses > 1)
                    {
                        return true;
                    }
                    break;
            }

            // Without enough losses, a user in an already passed phase that has a following phase
            // counts as out when not participating in phase Id + 1. The current and last phases
            // skip this check.
            if (phase.Id < tournament.PhaseCount && phase.Id < tournament.CurrentPhaseId)
            {
                TournamentPhase nextPhase = tournament.GetTournamentPhaseById(phase.Id + 1);
                return !nextPhase.UserIsParticipating;
            }
        }

        return false;
    }

    /// <summary>
    /// A FinalPlace of 0 or less is treated as undecided.
    /// </summary>
    string GetUserFinalPlace(Tournament tournament)
    {
        if (tournament.Invite.FinalPlace > 0)
        {
            return string.Format("| You finished <b>#{0}</b>", tournament.Invite.FinalPlace);
        }
        return "| Waiting for final placement...";
    }

    /// <summary>
    /// The total is GroupSize for grouped phases and MaxTeams otherwise. For example, top and
    /// bottom 2 with GroupSize 8 gives "&lt;b&gt;Position&lt;/b&gt; 2/8".
    /// </summary>
    string GetUserPosition(TournamentPhase phase)
    {
        string position = phase.UserPositionTop == phase.UserPositionBottom ? phase.UserPositionTop.ToString() : string.Format("{0}-{1}", phase.UserPositionTop, phase.UserPositionBottom);
        return string.Format("<b>Position</b> {0}/{1}", position, phase.HasGroups ? phase.GroupSize : phase.MaxTeams);
    }

    /// <summary>
    /// For arena and round robin, MaxLoses above 1 adds the limit, exactly 1 reads as deathmatch,
    /// and 0 or less adds nothing. Head-to-head shares the SE label, and any other type gives "-".
    /// </summary>
    private string GetPhaseType(TournamentPhase phase)
    {
        switch (phase.Type)
        {
            case TournamentPhaseType.Arena:
                if (phase.MaxLoses > 1)
                {
                    return string.Format("Arena | Max {0} loses", phase.MaxLoses);
                }
                else if (phase.MaxLoses == 1)
                {
                    return "Arena | Deathmatch";
                }
                return "Arena";
            case TournamentPhaseType.SingleEliminationBracket:
            case TournamentPhaseType.HeadToHeadBattle:
                return "SE bracket";
            case TournamentPhaseType.DoubleEliminationBracket:
                return "DE bracket";
            case TournamentPhaseType.RoundRobinGroups:
                if (phase.MaxLoses > 1)
                {
                    return string.Format("RR Group | Max {0} loses", phase.MaxLoses);
                }
                else if (phase.MaxLoses == 1)
                {
                    return "RR Group | Deathmatch";
                }
                return "RR Group";
        }
        return "-";
    }

    /// <summary>
    /// Initialization and refresh share BindData, so both fully rebuild the row.
    /// </summary>
    protected override void OnInitializeItem(TournamentPhaseItem item)
    {
        BindData(item);
    }

    protected override void OnRefreshItem(TournamentPhaseItem item)
    {
        BindData(item);
    }

    /// <summary>
    /// Button handler that looks the tournament up again from the bound ListItem at click time and
    /// does nothing if it is gone. The event receives the tournament and the phase id.
    /// </summary>
    public void OpenBracket()
    {
        Tournament tournament = BackboneManager.Client.Tournaments.GetTournamentById(ListItem.tournamentId);
        if (tournament != null)
        {
            onOpenBracket.Invoke(tournament, ListItem.phaseId);
        }
    }

    /// <summary>
    /// Same lookup as OpenBracket, passed to the arena event.
    /// </summary>
    public void OpenArena()
    {
        Tournament tournament = BackboneManager.Client.Tournaments.GetTournamentById(ListItem.tournamentId);
        if (tournament != null)
        {
            onOpenArena.Invoke(tournament, ListItem.phaseId);
        }
    }

    /// <summary>
    /// Same lookup as OpenBracket, passed to the round robin event.
    /// </summary>
    public void OpenRoundRobin()
    {
        Tournament tournament = BackboneManager.Client.Tournaments.GetTournamentById(ListItem.tournamentId);
        if (tournament != null)
        {
            onOpenRoundRobin.Invoke(tournament, ListItem.phaseId);
        }
    }
}
