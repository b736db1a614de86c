/*
 * Shows one row of a tournament's round list for the signed-in user. The row looks up the
 * tournament, phase and round from the ids it holds, then writes the round label and a status
 * string. That status comes from the user's own match in that round. Initialize and refresh both
 * call the same binding, so each refresh reads the client's current tournament state again.
 * Coloured results are TextMesh Pro rich-text color tags, built from the two inspector colors as
 * hex RGB.
 */
using UnityEngine;
using UnityEngine.UI;
using Nornevia.Backbone.Core;
using Nornevia.Backbone.Tournaments;
using TMPro;
using Nornevia.Backbone;
using System.Linq;

public class GUITournamentRoundListItem : GUIGroupListItemController<GUITournamentRoundListItem.TournamentRoundItem>
{
    [SerializeField] private TMP_Text roundInfo;
    [SerializeField] private TMP_Text matchStatus;
    [SerializeField] private Color winColor;
    [SerializeField] private Color loseColor;
    /// <summary>
    /// Holds only ids, so everything shown is looked up again from the client's tournament data
    /// each time the row is bound.
    /// </summary>
    public struct TournamentRoundItem
    {
        public long tournamentId;
        public int phaseId;
        public int roundId;
    }

    /// <summary>
    /// If the tournament, phase or round cannot be found, neither text is touched and they keep
    /// whatever they showed before.
    /// </summary>
    public void BindData(TournamentRoundItem item)
    {
        Tournament tournament = BackboneManager.Client.Tournaments.GetTournamentById(item.tournamentId);
        if (tournament != null)
        {
            TournamentPhase phase = tournament.GetTournamentPhaseById(item.phaseId);
            if (phase != null)
            {
                TournamentRound round = phase.GetRoundById(item.roundId);
                if (round != null)
                {
                    if (roundInfo != null)
                    {
                        roundInfo.text = string.Format("Round {0}", round.Id);
                    }

                    if (matchStatus != null)
                    {
                        matchStatus.text = GetMatchStatus(tournament, phase, round);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Returns an empty string when the user is not in this phase. It also returns an empty string
    /// when the user's match has a status the switch does not list.
    /// </summary>
    private string GetMatchStatus(Tournament tournament, TournamentPhase phase, TournamentRound round)
    {
        if (phase.UserIsParticipating)
        {         
            // Takes the first of the user's matches with the same phase and round id. This is null
            // when the user has no match in this round.
            TournamentMatch match = tournament.UserMatches.Where(match => match.PhaseId == phase.Id && match.RoundId == round.Id).FirstOrDefault();
            if (match != null)
            {
                switch (match.Status)
                {
                    case TournamentMatchStatus.CREATED:
                    case TournamentMatchStatus.QUEUEING:
                    case TournamentMatchStatus.SEARCHING:
                    case TournamentMatchStatus.STARTED:
                    case TournamentMatchStatus.PROGRESSING:
                        return "in progress";
                    case TournamentMatchStatus.WEBERRORSTRIKE:
                    case TournamentMatchStatus.FINISHED:
                        // Looks up the signed-in user's own entry in the match to read their win
                        // flag and match points.
                        TournamentMatch.User user = match.GetMatchUserById(BackboneManager.Client.User.UserId);
                        // A finished match with no winner among its users counts as a draw.
                        // Otherwise the user's own IsWinner flag chooses qualified or eliminated.
                        if (match.Users.Any(user => user.IsWinner))
                        {
                            // Knockout-style phases show only the outcome. Other phase types add
                            // the user's points, e.g. "qualified | 3pts".
                            if (phase.Type == TournamentPhaseType.KNOCKOUT || phase.Type == TournamentPhaseType.ROUND_ROBIN_KNOCKOUT)
                            {
                                if (user.IsWinner)
                                {
                                    return string.Format("<color=#{0}>qualified</color>", ColorUtility.ToHtmlStringRGB(winColor));
                                }
                                else
                                {
                                return string.Format("<color=#{0}>eliminated</color>", ColorUtility.ToHtmlStringRGB(loseColor));
                                }
                            }
                            else
                            {
                                if (user.IsWinner)
                                {
                                    return string.Format("<color=#{0}>qualified</color> | {1}pts", ColorUtility.ToHtmlStringRGB(winColor), user.MatchPoints);
                                }
                                else
                                {
                                return string.Format("<color=#{0}>eliminated</color> | {1}pts", ColorUtility.ToHtmlStringRGB(loseColor), user.MatchPoints);
                            }
                        }
                        }
                        else
                        {
                        // The format uses only placeholder {1}, so the text has no color, e.g.
                        // "draw | 1pts".
                        return string.Format("draw | {1}pts", ColorUtility.ToHtmlStringRGB(loseColor), user.MatchPoints);
                        }
                    case TournamentMatchStatus.RETRY:
                    case TournamentMatchStatus.ERROR:
                        return "-";
                }
            }
            else
            {
                // With no match, round ids are compared as 1-based counts. For example, with
                // UserPlayedRoundCount 3, round 2 shows "skipped" in ROUND_ROBIN_KNOCKOUT and a
                // coloured "not played" otherwise, while round 4 shows "TBD".
                if (phase.UserPlayedRoundCount >= round.Id)
                {
                    if (phase.Type == TournamentPhaseType.ROUND_ROBIN_KNOCKOUT)
                    {
                        return "skipped";
                    }
                    else
                    {
                        return string.Format("<color=#{0}>not played</color>", ColorUtility.ToHtmlStringRGB(loseColor));
                    }
                }
                else
                {
                    return "TBD";
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Initial binding and refresh do the same full lookup.
    /// </summary>
    protected override void OnInitializeItem(TournamentRoundItem item)
    {
        BindData(item);
    }

    protected override void OnRefreshItem(TournamentRoundItem item)
    {
        BindData(item);
    }
}
