/*
 * Connects a tournament match from the backbone service to a Photon room and keeps the two in
 * step. OnJoinTournamentMatch starts a coroutine that, on each pass, joins, leaves or switches the
 * room named after the match secret and game count. It also publishes the tournament and match ids
 * as room properties, keeps the local player's ready flag current and syncs the match deadline
 * through a room property. StartGameSession creates or picks up a game session id and writes it
 * into the room, while room and player events are passed to the match controller. Static helpers
 * read and write custom properties under the shared keys, and let game code query level lists and
 * round counts and submit placements. connectingToRoom is set before a room request and cleared by
 * the connection and matchmaking callbacks, so a pending request is never repeated.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Photon.Realtime;
using Nornevia.Backbone;
using Nornevia.Backbone.Tournaments;
using Nornevia.Backbone.Core;
using Nornevia.Backbone.GameSessions;
using Photon.Deterministic;
using Quantum;
using ExitGames.Client.Photon;
using BrivoBex.Utilities;
using I2.Loc;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class TournamentMatchHandler :
    TournamentMatchCallbackHandler,
    IInRoomCallbacks,
    IConnectionCallbacks,
    IMatchmakingCallbacks
{
    /// <summary>
    /// Player custom-property key for the backbone user id; GetPhotonPlayerByBackboneUserId and the
    /// join and leave callbacks identify room players by it.
    /// </summary>
    public static readonly string BBUSER_KEY = "BBUSERID";

    public static readonly string BBTEAM_KEY = "BBTEAMID";

    public static readonly string TOURNAMENTSTARTTIME_KEY = "t_st";

    public static readonly string TOURNAMENTID_KEY = "t_id";

    public static readonly string TOURNAMENTMATCHID_KEY = "t_mid";

    /// <summary>
    /// Room key for the game session id; LoadGameSession writes it, and a value above 0 tells
    /// non-member clients that a session exists.
    /// </summary>
    public static readonly string TOURNAMENTSESSIONID_KEY = "t_sid";

    public static readonly string SPECTATOR_KEY = "t_is";

    /// <summary>
    /// Player key for the ready flag, written by JoinRoomRoutine only when the stored value is
    /// missing or differs from IsUserReadyForMatch.
    /// </summary>
    public static readonly string USER_READY_KEY = "t_urdy";

    public static readonly string TOURNAMENTOVERRIDELEVELID_KEY = "t_olid";

    public static readonly string TOURNAMENTEXCLUDELEVELID_KEY = "t_elid";

    /// <summary>
    /// Room key for the match deadline, stored as DateTime ticks (long) and read back as a UTC
    /// DateTime.
    /// </summary>
    public static readonly string TOURNAMENTMATCHDEADLINE_KEY = "t_mdl";

    private Tournament tournament;

    private TournamentMatch tournamentMatch;

    private TournamentPhase tournamentPhase;

    private ITournamentMatchController tournamentMatchController;

    /// <summary>
    /// Makes StartGameSession a no-op after a session has been written to the room; reset on each
    /// OnJoinTournamentMatch.
    /// </summary>
    private bool sessionStarted = false;

    /// <summary>
    /// True while a CreateGameSession request is pending, so repeated StartGameSession calls send
    /// only one request.
    /// </summary>
    private bool creatingSession = false;

    /// <summary>
    /// True from the room request in JoinRoomRoutine until a create, join, leave, failure or
    /// disconnect callback clears it.
    /// </summary>
    private bool connectingToRoom = false;

    /// <summary>
    /// Rebuilt on every loop pass, so a higher CurrentGameCount yields a new name and the old room
    /// counts as stale.
    /// </summary>
    private string roomName;

    private bool allPlayerPropertiesSet;

    /// <summary>
    /// Picks which reload runs before connecting, but it is only set from match membership after
    /// that reload, so the first connection uses the value left from the last attempt (false at
    /// start).
    /// </summary>
    private bool isSpectator;

    /// <summary>
    /// nextGameStartDeadline is this finish deadline minus the round's MinGameLength in minutes;
    /// e.g. a 12:30 finish with MinGameLength 10 gives a 12:20 start deadline.
    /// </summary>
    private System.DateTime nextGameFinishDeadline;

    private System.DateTime nextGameStartDeadline;

    /// <summary>
    /// Upper bound on how far away the start deadline may be once the room is full; larger gaps
    /// pull the deadline in.
    /// </summary>
    private System.TimeSpan maxWaitTime;

    [SerializeField]
    private GUITournamentActiveMatch activeMatch;

    /// <summary>
    /// Reused by every loop pass so the one-second wait allocates nothing new.
    /// </summary>
    private WaitForSeconds waitOneSec = new WaitForSeconds(1.0f);

    /// <summary>
    /// One-element buffer reused to pass the current match id to LoadTournamentMatches.
    /// </summary>
    private long[] matchIds = new long[1];

    /// <summary>
    /// Static so game code can read the ids without a handler instance.
    /// </summary>
    public static long RecentPlayedTournament { get; set; }
    public static ulong BackboneUserId { get; private set; }
    /// <summary>
    /// 0 when the local user has no entry in the match, as for a spectator.
    /// </summary>
    public static byte BackboneTeamId { get; private set; }

    /// <summary>
    /// Drops the callback registration that JoinRoomRoutine adds after CreateParty.
    /// </summary>
    private void OnDisable()
    {
        var photonClient = MultiplayerRoomManager.GetPhotonClient();
        if (photonClient != null)
        {
            photonClient.RemoveCallbackTarget(this);
        }
    }

    /// <summary>
    /// Caches the match context, resets the session flags and publishes the static ids. It then
    /// starts the room loop, but only on the required client version; otherwise it returns to
    /// PLAY_VIEW with an update popup.
    /// </summary>
    public override void OnJoinTournamentMatch(Tournament tournament, TournamentMatch match, ITournamentMatchController controller)
    {
        this.tournament = tournament;
        this.tournamentMatch = match;
        this.tournamentMatchController = controller;
        this.tournamentPhase = this.tournament.GetTournamentPhaseById(this.tournamentMatch.PhaseId);

        this.sessionStarted = false;
        this.creatingSession = false;
        TournamentMatchHandler.RecentPlayedTournament = this.tournament.Id;
        TournamentMatchHandler.BackboneUserId = (ulong)BackboneManager.Client.User.UserId;
        var matchUser = match.GetMatchUserById(BackboneManager.Client.User.UserId);
        TournamentMatchHandler.BackboneTeamId = matchUser != null ? matchUser.TeamId : (byte)0;

        var tournamentRound = this.tournamentPhase.GetRoundById(tournamentMatch.RoundId);
        this.maxWaitTime = this.tournament.GetMatchMaxWaitTime(this.tournamentMatch);

        if (BackboneManager.Client.IsClientOnRequiredVersion())
        {
            StartCoroutine(this.JoinRoomRoutine());
        }
        else
        {
            // go back to PLAY_VIEW
            this.ClearRecentPlayedTournament();
            MonoSingleton<MenuStateController>.Instance.OpenState("PLAY_VIEW");

            MonoSingleton<PopupManager>.Instance.OpenPopup("InfoPopup").SetHeaderAndContent(LocalizationManager.GetTranslation("UPDATE_REQUIRED_HEADER"), LocalizationManager.GetTranslation("UPDATE_REQUIRED_CONTENT"));
        }
    }

    /// <summary>
    /// Runs until tournamentMatch is null; OnLeaveTournamentMatch also stops it. Each pass decides
    /// on connection, publishes room data, sets the ready flag and syncs deadlines, then waits one
    /// second.
    /// </summary>
    private IEnumerator JoinRoomRoutine()
    {
        while (this.tournamentMatch != null)
        {
            // E.g. secret "abc" at game count 2 gives "PARTY_ROOMabc_2"; comparing this with the
            // current room name detects a room from an earlier game.
            this.roomName = string.Format("PARTY_ROOM{0}_{1}", this.tournamentMatch.Secret, this.tournamentMatch.CurrentGameCount);

            var photonClient = MultiplayerRoomManager.GetPhotonClient();

            // A finished or canceled match only leaves its own room and never reconnects.
            if (this.tournamentMatch.Status == TournamentMatchStatus.Finished || this.tournamentMatch.Status == TournamentMatchStatus.Canceled)
            {
                if (photonClient != null && photonClient.InRoom &&
                    photonClient.CurrentRoom.Name == this.roomName)
                {
                    MonoSingleton<MultiplayerRoomManager>.Instance.Disconnect();
                    this.connectingToRoom = false;
                }
            }
            else
            {
                // Connects when there is no client, or when the client is outside a room with no
                // request pending.
                if (photonClient == null || (!photonClient.InRoom && !this.connectingToRoom))
                {
                    Debug.Log("Connecting to tournament room...");
                    this.connectingToRoom = true;

                    if (this.isSpectator)
                    {
                        matchIds[0] = this.tournamentMatch.Id;

                        // the tournament re-load is required so the spectator download contestant player info
                        yield return BackboneManager.Client.LoadTournamentMatches(this.tournament.Id, this.matchIds);
                    }
                    else
                    {
                        // the tournament re-load is required so the API will update the round matches
                        yield return BackboneManager.Client.LoadTournament(this.tournament.Id);
                    }

                    // Deadlines are recomputed from the freshly loaded data before the room is
                    // created.
                    this.nextGameFinishDeadline = this.tournament.GetMatchNextGameDeadline(tournamentMatch);

                    // Patch: tournament match starting earlier for too many players
                    var matchRound = this.tournament.GetTournamentPhaseById(this.tournamentMatch.PhaseId).GetRoundById(this.tournamentMatch.RoundId);                    
                    this.nextGameStartDeadline = this.nextGameFinishDeadline.AddMinutes(-matchRound.MinGameLength);

                    this.roomName = string.Format("PARTY_ROOM{0}_{1}", this.tournamentMatch.Secret, this.tournamentMatch.CurrentGameCount);
                    var properties = new Hashtable {
                        { BBUSER_KEY, BackboneManager.Client.User.UserId }
                    };

                    // Match membership decides the role: participants publish their team id,
                    // everyone else is flagged as a spectator.
                    if (this.tournamentMatch.GetMatchUserById(BackboneManager.Client.User.UserId) != null)
                    {
                        this.isSpectator = false;
                        properties.Add(SPECTATOR_KEY, false);
                        properties.Add(BBTEAM_KEY, (this.tournamentMatch.GetMatchUserById(BackboneManager.Client.User.UserId).TeamId));
                    }
                    else
                    {
                        this.isSpectator = true;
                        properties.Add(SPECTATOR_KEY, true);
                    }

                    // Multi-round matches pass 0 here; single-round matches pass the tournament's
                    // qualified limit.
                    var maxQualifiedCount = this.tournament.GetMatchGameRoundCount(this.tournamentMatch) > 1 ? 0 : this.tournament.GetMaxQualifiedForMatch(this.tournamentMatch);
                    var mapRoundTime = this.tournament.GeMapRoundTime(this.tournamentMatch);
                    var disabledEmotes = this.tournament.GetDisabledEmotes(tournamentMatch);

                    PlayerPrefs.SetString("PHOTON_REGION", this.tournament.GetRegionServer());

                    MonoSingleton<MultiplayerRoomManager>.Instance.CreateParty(
                            this.tournamentMatch.Secret + "_" + this.tournamentMatch.CurrentGameCount,
                            true,
                            "t" + this.tournament.Id,
                            false,
                            true,
                            properties,
                            maxQualifiedCount,
                            mapRoundTime,
                            disabledEmotes);

                    // Fetched again because CreateParty may have created the client; registering
                    // makes the callbacks below clear connectingToRoom.
                    photonClient = MultiplayerRoomManager.GetPhotonClient();
                    if (photonClient != null)
                    {
                        photonClient.AddCallbackTarget(this);
                    }
                }
                else if (photonClient != null && photonClient.InRoom &&
                         photonClient.CurrentRoom.Name != this.roomName)
                {
                    MonoSingleton<MultiplayerRoomManager>.Instance.Disconnect();
                    this.connectingToRoom = false;
                }
            }

            // Once a room player carries the local user id, ids and level lists are published.
            // SetRoomProperty skips unchanged values, so repeating this every second sends nothing
            // new.
            if (this.IsUserConnectedToMatch(BackboneManager.Client.User.UserId))
            {
                SetRoomProperty(TOURNAMENTID_KEY, this.tournament.Id);
                SetRoomProperty(TOURNAMENTMATCHID_KEY, this.tournamentMatch.Id);

                if (this.tournament.IsOverridingLevelIds(tournamentMatch))
                {
                    // A single string that GetOverrideLevelIds splits on commas; exclude ids are
                    // read the same way.
                    SetRoomProperty(TOURNAMENTOVERRIDELEVELID_KEY, this.tournament.GetOverrideLevelIds(tournamentMatch));
                }
                if (this.tournament.IsExcludingLevelIds(tournamentMatch))
                {
                    SetRoomProperty(TOURNAMENTEXCLUDELEVELID_KEY, this.tournament.ExcludeLevelIds(tournamentMatch));
                }
            }

            var userReady = false;
            if (this.IsUserReadyForMatch(BackboneManager.Client.User.UserId))
            {
                if (!TryGetPlayerProperty<bool>(USER_READY_KEY, out userReady) || !userReady)
                {
                    Debug.Log("Setting user ready to true...");
                    SetPlayerProperty(USER_READY_KEY, true);
                }
            }
            else
            {
                if (!TryGetPlayerProperty<bool>(USER_READY_KEY, out userReady) || userReady)
                {
                    Debug.Log("Setting user ready to false...");
                    SetPlayerProperty(USER_READY_KEY, false);
                }
            }

            // Deadline sync starts only in the right room with a full roster: Users.Count must
            // equal MaxTeamsPerMatch × PartySize, e.g. 4 teams × 2 = 8 users.
            if (photonClient != null && photonClient.InRoom && photonClient.CurrentRoom.Name == this.roomName &&
                this.tournamentMatch.Users.Count == this.tournamentPhase.MaxTeamsPerMatch * this.tournament.PartySize)
            {

                // sync match deadlines
                long roomMatchDeadline;
                // A deadline already in the room wins: the local match adopts it and recomputes
                // both deadlines, so every client counts down to the same time.
                if (TryGetRoomProperty<long>(TOURNAMENTMATCHDEADLINE_KEY, out roomMatchDeadline))
                {
                    if (roomMatchDeadline != this.tournamentMatch.Deadline.Ticks)
                    {
                        tournamentMatch.Deadline = new System.DateTime(roomMatchDeadline, System.DateTimeKind.Utc);

                        this.nextGameFinishDeadline = this.tournament.GetMatchNextGameDeadline(tournamentMatch);
                        this.nextGameStartDeadline = this.nextGameFinishDeadline.AddMinutes(-this.tournament.GetTournamentPhaseById(this.tournamentMatch.PhaseId).GetRoundById(this.tournamentMatch.RoundId).MinGameLength);

                        activeMatch.RefreshBindedData();
                    }
                }
                else
                {
                    // With no shared deadline yet, a start deadline beyond maxWaitTime is pulled
                    // in by the excess and published. E.g. 30 minutes away with a 10-minute limit
                    // gives diff 20, and Deadline moves 20 minutes earlier.
                    if (this.nextGameStartDeadline - ServerTime.UtcNow > this.maxWaitTime)
                    {
                        // patch tournament editor bad config
                        var diff = this.nextGameStartDeadline - ServerTime.UtcNow - this.maxWaitTime;
                        this.tournamentMatch.Deadline = this.tournamentMatch.Deadline.Add(-diff);
                        this.nextGameFinishDeadline = this.tournament.GetMatchNextGameDeadline(tournamentMatch);
                        this.nextGameStartDeadline = this.nextGameFinishDeadline.AddMinutes(-this.tournament.GetTournamentPhaseById(this.tournamentMatch.PhaseId).GetRoundById(this.tournamentMatch.RoundId).MinGameLength);

                        SetRoomProperty(TOURNAMENTMATCHDEADLINE_KEY, this.tournamentMatch.Deadline.Ticks);

                        activeMatch.RefreshBindedData();
                    }
                }

            }

            yield return waitOneSec;
        }
    }

    /// <summary>
    /// Counts only a live connection; being in a room is not required.
    /// </summary>
    public override bool IsConnectedToGameServerNetwork()
    {
        var photonClient = MultiplayerRoomManager.GetPhotonClient();
        return photonClient != null && photonClient.IsConnected;
    }

    public override bool IsGameSessionInProgress()
    {
        return this.sessionStarted;
    }

    /// <summary>
    /// True only while in a room where a player's BBUSERID property equals userId.
    /// </summary>
    public override bool IsUserConnectedToMatch(long userId)
    {
        return GetPhotonPlayerByBackboneUserId(userId) != null;
    }

    /// <summary>
    /// Members count as ready when present in the room, and the local member must also see room ids
    /// matching this match. Non-members are ready once the room holds a session id above 0.
    /// </summary>
    public override bool IsUserReadyForMatch(long userId)
    {
        if (this.tournamentMatch.GetMatchUserById(userId) != null)
        {
            if (BackboneManager.Client.User.UserId == userId)
            {
                var tournamentId = 0L;
                var tournamentMatchId = 0L;
                if (!TryGetRoomProperty<long>(TOURNAMENTID_KEY, out tournamentId) ||
                    !TryGetRoomProperty<long>(TOURNAMENTMATCHID_KEY, out tournamentMatchId) ||
                    this.tournament.Id != tournamentId || this.tournamentMatch.Id != tournamentMatchId)
                {
                    return false;
                }
            }

            return IsUserConnectedToMatch(userId);
        }
        else
        {
            long roomGameSessionId = 0L;
            TryGetRoomProperty<long>(TOURNAMENTSESSIONID_KEY, out roomGameSessionId);

            return roomGameSessionId > 0;
        }
    }

    /// <summary>
    /// Clearing tournamentMatch and stopping coroutines ends the room loop before disconnecting.
    /// RecentPlayedTournament is left as it was.
    /// </summary>
    public override void OnLeaveTournamentMatch()
    {
        this.tournament = null;
        this.tournamentMatch = null;
        this.tournamentMatchController = null;
        this.StopAllCoroutines();
        MonoSingleton<MultiplayerRoomManager>.Instance.Disconnect();
        this.connectingToRoom = false;
    }

    /// <summary>
    /// Requires a ready client in a room whose tournament and match ids equal the current ones. A
    /// checked-in local user creates the session; others only load a session id another client
    /// already wrote.
    /// </summary>
    public override void StartGameSession(IEnumerable<TournamentMatch.User> checkedInUsers)
    {
        if (this.sessionStarted)
        {
            return;
        }

        var photonClient = MultiplayerRoomManager.GetPhotonClient();
        if (photonClient == null || !photonClient.IsConnectedAndReady || !photonClient.InRoom)
        {
            Debug.LogError("Terminating invalid tournament game session start (network not ready).");
            return;
        }

        long tournamentId;
        long tournamentMatchId;
        if (!TryGetRoomProperty<long>(TOURNAMENTID_KEY, out tournamentId) ||
            !TryGetRoomProperty<long>(TOURNAMENTMATCHID_KEY, out tournamentMatchId) ||
            this.tournament.Id != tournamentId || this.tournamentMatch.Id != tournamentMatchId)
        {
            Debug.LogError("Terminating invalid tournament game session start (properties not found or invalid).");
            return;
        }

        // The local user must be among the checked-in users to create the session.
        var canStart = checkedInUsers.Any(user => user.UserId == BackboneManager.Client.User.UserId);

        if (canStart)
        {
            if (!this.creatingSession)
            {
                Debug.Log("Creating tournament game session...");
                this.creatingSession = true;

                // A null session means creation failed. The tournament is reloaded and
                // creatingSession is cleared only after that, which allows a later retry.
                BackboneManager.Client.CreateGameSession(checkedInUsers, this.tournamentMatch.Id)
                    .ResultCallback(gameSession =>
                    {
                        if (gameSession != null)
                        {
                            this.creatingSession = false;
                            this.LoadGameSession(gameSession.Id);
                        }
                        else
                        {
                            BackboneManager.Client.LoadTournament(this.tournament.Id).FinishCallback(
                                () =>
                                {
                                    this.creatingSession = false;
                                }).Run(this);
                        }
                    }).Run(this);
            }
        }
        else
        {
            long roomGameSessionId = 0L;
            TryGetRoomProperty<long>(TOURNAMENTSESSIONID_KEY, out roomGameSessionId);

            if (roomGameSessionId > 0)
            {
                this.LoadGameSession(roomGameSessionId);
            }
        }
    }

    /// <summary>
    /// Sends PARTYSTART and the session id in a single property update. Outside a room nothing is
    /// written and sessionStarted stays false, so StartGameSession can retry.
    /// </summary>
    private void LoadGameSession(long gameSessionId)
    {
        var photonClient = MultiplayerRoomManager.GetPhotonClient();
        if (photonClient != null && photonClient.InRoom)
        {
            this.sessionStarted = true;
            var properties = new Hashtable {
                { "PARTYSTART", true },
                { TOURNAMENTSESSIONID_KEY, gameSessionId }
            };
            photonClient.CurrentRoom.SetCustomProperties(properties);
        }
    }

    /// <summary>
    /// Falls back to 1 outside a tournament room or when the tournament or match is not in the
    /// local cache.
    /// </summary>
    public static int GetMatchGameRoundCount()
    {
        if (IsInTournamentRoom())
        {
            var tournament = GetRoomTournament();
            var tournamentMatch = GetRoomTournamentMatch();

            if (tournament != null && tournamentMatch != null)
            {
                return tournament.GetMatchGameRoundCount(tournamentMatch);
            }
        }

        return 1;
    }

    /// <summary>
    /// E.g. with 3 game rounds, round 3 returns true and round 2 returns false.
    /// </summary>
    public static bool IsLastMatchGameRound(int roundNumber)
    {
        return TournamentMatchHandler.GetMatchGameRoundCount() <= roundNumber;
    }

    /// <summary>
    /// Only non-spectators submit, judged by the local player's t_is property.
    /// </summary>
    public static void SubmitResults(int roundNumber)
    {
        if (!TournamentMatchHandler.IsSpectator())
        {
            TournamentMatchHandler.SubmitTournamentResults();
        }
    }

    /// <summary>
    /// Nothing is sent when the room lacks any required id; the submit outcome is only logged.
    /// </summary>
    private static void SubmitTournamentResults()
    {
        var gameSession = TournamentMatchHandler.CreateTournamentSession();
        if (gameSession != null)
        {
            BackboneManager.Client.SubmitGameSession(gameSession, null).ResultCallback(
                (bool result) => 
                {
                    if (result)
                    {
                        Debug.Log("Tournament results were submitted.");
                    }
                    else
                    {
                        Debug.LogError("Failed to submit tournament results.");
                    }                    
                }).Run(BackboneManager.Instance);
        }        
    }

    /// <summary>
    /// Builds the result from the verified Quantum frame, so placements come from confirmed input.
    /// It needs the tournament, match and session ids in the room, otherwise it returns null.
    /// </summary>
    private unsafe static GameSession CreateTournamentSession()
    {
        var tournamentId = 0L;
        var tournamentMatchId = 0L;
        var tournamentSessionId = 0L;
        if (TournamentMatchHandler.TryGetRoomProperty<long>(TOURNAMENTID_KEY, out tournamentId) &&
            TournamentMatchHandler.TryGetRoomProperty<long>(TOURNAMENTMATCHID_KEY, out tournamentMatchId) &&
            TournamentMatchHandler.TryGetRoomProperty<long>(TOURNAMENTSESSIONID_KEY, out tournamentSessionId))
        {
            var gameUsers = new List<GameSession.User>();

            QuantumGame game = QuantumRunner.Default.Game;
            var frame = game.Frames.Verified;
            foreach (var place in frame.ResolveDictionary(frame.Global->Placement))
            {
                var player = frame.GetRunTimePlayer(place.Key);
                // Bots and players without a backbone user id are left out of the report.
                if (player != null && !player.IsBot && player.BackboneUserId > 0ul)
                {
                    var gameUser = new GameSession.User((long)player.BackboneUserId, (byte)player.BackboneTeamId);
                    // A place of 0 or less is reported as last: with 8 players, an unplaced user
                    // gets place 8.
                    gameUser.Place = place.Value > 0 ? place.Value : frame.Global->GamePlayerCount;

                    Debug.LogFormat("Tournament user {0} reporting placement {1}", gameUser.UserId, gameUser.Place);

                    gameUsers.Add(gameUser);
                }
            }

            // PlayTime is frames since GameStartFrame times DeltaTime, e.g. 3600 frames × 1/60 =
            // 60.
            return new GameSession(tournamentSessionId, 0, gameUsers, tournamentMatchId)
            {
                PlayDate = System.DateTime.UtcNow,
                PlayTime = (long)((frame.Global->FrameTimer - frame.RuntimeConfig.GameStartFrame) * frame.DeltaTime)
            };
        }
        else
        {
            Debug.LogError("Tournament match result were requested, but some specific room properties are missing");
            return null;
        }
    }

    /// <summary>
    /// Scans the room's players and returns the first whose BBUSERID equals userId; null outside a
    /// room or when none matches.
    /// </summary>
    public static Player GetPhotonPlayerByBackboneUserId(long userId)
    {
        var photonClient = MultiplayerRoomManager.GetPhotonClient();
        if (photonClient != null && photonClient.InRoom)
        {
            foreach (var item in photonClient.CurrentRoom.Players)
            {
                long playerUserId;
                if (TournamentMatchHandler.TryGetPlayerProperty<long>(item.Value, TournamentMatchHandler.BBUSER_KEY, out playerUserId) &&
                    userId == playerUserId)
                {
                    return item.Value;
                }
            }
        }

        return null;
    }

    public static bool TryGetPlayerBackboneUserId(Player player, out long userId)
    {
        return TournamentMatchHandler.TryGetPlayerProperty<long>(player, BBUSER_KEY, out userId);
    }

    /// <summary>
    /// Reads from the local player; without a client it returns false and default(T).
    /// </summary>
    public static bool TryGetPlayerProperty<T>(string key, out T value)
    {
        var photonClient = MultiplayerRoomManager.GetPhotonClient();
        if (photonClient != null)
        {
            return TournamentMatchHandler.TryGetPlayerProperty(photonClient.LocalPlayer, key, out value);
        }
        else
        {
            value = default(T);
            return false;
        }
    }

    /// <summary>
    /// The stored value must be exactly of type T: a key holding an int read as long returns false.
    /// </summary>
    public static bool TryGetPlayerProperty<T>(Player player, string key, out T value)
    {
        object objectValue;
        if (player.CustomProperties.TryGetValue(key, out objectValue) && objectValue is T)
        {
            value = (T)objectValue;
            return true;
        }
        else
        {
            value = default(T);
            return false;
        }
    }

    /// <summary>
    /// Always sends, even when the value is unchanged, so callers check the current value first.
    /// </summary>
    public static void SetPlayerProperty<T>(string key, T value)
    {
        var photonClient = MultiplayerRoomManager.GetPhotonClient();
        if (photonClient == null)
        {
            return;
        }

        var properties = new Hashtable();
        properties[key] = value;

        photonClient.LocalPlayer.SetCustomProperties(properties);
    }

    /// <summary>
    /// False with default(T) when there is no client, no room, no key or a value of another type.
    /// </summary>
    public static bool TryGetRoomProperty<T>(string key, out T value)
    {
        object objectValue;
        var photonClient = MultiplayerRoomManager.GetPhotonClient();
        if (photonClient != null && photonClient.InRoom && photonClient.CurrentRoom.CustomProperties.TryGetValue(key, out objectValue) && objectValue is T)
        {
            value = (T)objectValue;
            return true;
        }
        else
        {
            value = default(T);
            return false;
        }
    }

    /// <summary>
    /// Skips the network update when the key already holds an equal value, which keeps the
    /// once-a-second loop from resending.
    /// </summary>
    public static void SetRoomProperty<T>(string key, T value)
    {
        var photonClient = MultiplayerRoomManager.GetPhotonClient();
        if (photonClient != null && photonClient.InRoom)
        {
            if (!photonClient.CurrentRoom.CustomProperties.ContainsKey(key) || !photonClient.CurrentRoom.CustomProperties[key].Equals(value))
            {
                var properties = new Hashtable();
                properties[key] = value;

                photonClient.CurrentRoom.SetCustomProperties(properties);
            }
        }
    }

    /// <summary>
    /// Needs both room ids above 0 and the tournament in the client's local cache; otherwise null.
    /// </summary>
    public static TournamentMatch GetRoomTournamentMatch()
    {
        var tournamentId = TournamentMatchHandler.GetRoomTournamentId();
        var tournamentMatchId = TournamentMatchHandler.GetRoomTournamentMatchId();
        if (tournamentId > 0 && tournamentMatchId > 0)
        {
            var tournament = BackboneManager.Client.Tournaments.GetTournamentById(tournamentId);
            if (tournament != null)
            {
                return tournament.GetTournamentMatchById(tournamentMatchId);
            }
        }

        return null;
    }

    public static Tournament GetRoomTournament()
    {
        var tournamentId = TournamentMatchHandler.GetRoomTournamentId();
        if (tournamentId > 0)
        {
            return BackboneManager.Client.Tournaments.GetTournamentById(tournamentId);
        }

        return null;
    }

    /// <summary>
    /// Returns 0 when the room property is missing or not a long.
    /// </summary>
    public static long GetRoomTournamentMatchId()
    {
        var tournamentMatchId = 0L;
        if (TournamentMatchHandler.TryGetRoomProperty<long>(TOURNAMENTMATCHID_KEY, out tournamentMatchId))
        {
            return tournamentMatchId;
        }

        return tournamentMatchId;
    }

    public static long GetRoomTournamentId()
    {
        var tournamentId = 0L;
        if (TournamentMatchHandler.TryGetRoomProperty<long>(TOURNAMENTID_KEY, out tournamentId))
        {
            return tournamentId;
        }

        return tournamentId;
    }

    /// <summary>
    /// A room counts as a tournament room whenever it holds a tournament id above 0.
    /// </summary>
    public static bool IsInTournamentRoom()
    {
        return TournamentMatchHandler.GetRoomTournamentId() > 0;
    }

    /// <summary>
    /// False when the local player has no spectator flag yet.
    /// </summary>
    public static bool IsSpectator()
    {
        var isSpectator = false;
        if (TournamentMatchHandler.TryGetPlayerProperty<bool>(SPECTATOR_KEY, out isSpectator))
        {
            return isSpectator;
        }

        return false;
    }

    public static bool IsOverridingLevelId()
    {
        return GetOverrideLevelIds().Count() > 0;
    }

    /// <summary>
    /// Shuffles a copy and returns its first entry, so each call may pick a different level; null
    /// when the room lists none.
    /// </summary>
    public static string GetOverrideLevelId()
    {
        var overrideLevelIds = GetOverrideLevelIds().ToList();
        overrideLevelIds.Shuffle();

        if (overrideLevelIds.Count > 0)
        {
            return overrideLevelIds[0];
        }

        return null;
    }

    /// <summary>
    /// Splits the room's string on commas with no trimming, e.g. "a,b" gives "a" and "b"; empty
    /// when the property is absent.
    /// </summary>
    public static System.Collections.Generic.IEnumerable<string> GetOverrideLevelIds()
    {
        string levelIdString = null;
        if (TournamentMatchHandler.TryGetRoomProperty<string>(TOURNAMENTOVERRIDELEVELID_KEY, out levelIdString))
        {
            return levelIdString.Split(',');
        }

        return Enumerable.Empty<string>();
    }

    public static bool IsExcludingLevelId()
    {
        return GetExcludeLevelIds().Count() > 0;
    }

    public static System.Collections.Generic.IEnumerable<string> GetExcludeLevelIds()
    {
        string levelIdString = null;
        if (TournamentMatchHandler.TryGetRoomProperty<string>(TOURNAMENTEXCLUDELEVELID_KEY, out levelIdString))
        {
            return levelIdString.Split(',');
        }

        return Enumerable.Empty<string>();
    }

    public void ClearRecentPlayedTournament()
    {
        TournamentMatchHandler.RecentPlayedTournament = 0;
    }

    /// <summary>
    /// Users are reported only when a controller is set and the player carries a backbone user id.
    /// </summary>
    public void OnPlayerEnteredRoom(Player newPlayer)
    {
        long playerUserId;
        if (this.tournamentMatchController != null && TryGetPlayerBackboneUserId(newPlayer, out playerUserId))
        {
            this.tournamentMatchController.ReportJoinedUser(playerUserId);
        }
    }

    public void OnPlayerLeftRoom(Player otherPlayer)
    {
        long playerUserId;
        if (this.tournamentMatchController != null && TryGetPlayerBackboneUserId(otherPlayer, out playerUserId))
        {
            this.tournamentMatchController.ReportDisconnectedUser(playerUserId);
        }
    }

    /// <summary>
    /// Every room or player property change is reported as a status change, so the controller
    /// re-reads state such as readiness.
    /// </summary>
    public void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
    {
        if (this.tournamentMatchController != null)
        {
            this.tournamentMatchController.ReportStatusChange();
        }
    }

    public void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
    {
        if (this.tournamentMatchController != null)
        {
            this.tournamentMatchController.ReportStatusChange();
        }
    }

    public void OnMasterClientSwitched(Player newMasterClient)
    {
        // do nothing
    }

    public void OnConnected()
    {
        // do nothing
    }

    public void OnConnectedToMaster()
    {
        // do nothing
    }

    /// <summary>
    /// Clearing the flag here and in the room callbacks below lets the next loop pass issue a new
    /// room request.
    /// </summary>
    public void OnDisconnected(DisconnectCause cause)
    {
        this.connectingToRoom = false;
    }

    public void OnRegionListReceived(RegionHandler regionHandler)
    {
        // do nothing
    }

    public void OnCustomAuthenticationResponse(System.Collections.Generic.Dictionary<string, object> data)
    {
        // do nothing
    }

    public void OnCustomAuthenticationFailed(string debugMessage)
    {
        // do nothing
    }

    public void OnFriendListUpdate(System.Collections.Generic.List<FriendInfo> friendList)
    {
        // do nothing
    }

    public void OnCreatedRoom()
    {
        this.connectingToRoom = false;
    }

    public void OnCreateRoomFailed(short returnCode, string message)
    {
        this.connectingToRoom = false;
    }

    public void OnJoinedRoom()
    {
        this.connectingToRoom = false;
    }

    public void OnJoinRoomFailed(short returnCode, string message)
    {
        this.connectingToRoom = false;
    }

    public void OnJoinRandomFailed(short returnCode, string message)
    {
        // do nothing
    }

    public void OnLeftRoom()
    {
        this.connectingToRoom = false;
    }
}
