/*
 * Declares serializable UnityEvent types that carry an id, or a tournament with a string, for
 * callbacks wired in the Inspector.
 */
using Nornevia.Backbone.Tournaments;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class JoinPartyEvent : UnityEvent<long> { }

[System.Serializable]
public class JoinPartyChatEvent : UnityEvent<long> { }

[System.Serializable]
public class LeavePartyChatEvent : UnityEvent<long> { }

[System.Serializable]
public class SharePartyCodeEvent : UnityEvent<Tournament, string> { }
