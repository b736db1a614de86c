/*
 * Serializable UnityEvent types carrying a tournament plus, as needed, a phase index, a group id
 * or a match, so handlers can be assigned in the inspector.
 */
using System;
using Nornevia.Backbone.Tournaments;
using UnityEngine.Events;

[Serializable]
public class TournamentActionEvent : UnityEvent<Tournament> { }
[Serializable]
public class TournamentPhaseActionEvent : UnityEvent<Tournament, int> { } // phaseIndex
[Serializable]
public class TournamentPhaseGroupActionEvent : UnityEvent<Tournament, int, int> { } // phaseIndex, groupId
[Serializable]
public class TournamentMatchActionEvent : UnityEvent<Tournament, TournamentMatch> { }
