/*
 * Abstract Unity component implementing ITournamentMatchCallbackHandler; subclasses answer
 * connection and readiness queries and handle joining, leaving and starting tournament matches.
 */
using Nornevia.Backbone.GameSessions;
using Nornevia.Backbone.Tournaments;
using System.Collections.Generic;
using UnityEngine;

public abstract class TournamentMatchCallbackHandler : MonoBehaviour, ITournamentMatchCallbackHandler {

    public abstract bool IsConnectedToGameServerNetwork();
    public abstract bool IsGameSessionInProgress();
    public abstract bool IsUserConnectedToMatch(long userId);
    public abstract bool IsUserReadyForMatch(long userId);
    public abstract void OnJoinTournamentMatch(Tournament tournament, TournamentMatch match, ITournamentMatchController controller);
    public abstract void OnLeaveTournamentMatch();
    /// <summary>
    /// The only optional callback; replay does nothing unless a subclass overrides it.
    /// </summary>
    public virtual void ReplayGameSession(GameSession session) { }
    public abstract void StartGameSession(IEnumerable<TournamentMatch.User> checkedInUsers);
}
