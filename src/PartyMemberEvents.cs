/*
 * Declares serializable UnityEvent types carrying one long id for inspector-wired handlers.
 */
using Nornevia.Backbone;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public class RemovePartyMemberEvent : UnityEvent<long> { }

[System.Serializable]
public class InvitePartyMemberEvent : UnityEvent<long> { }
