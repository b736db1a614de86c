using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using Photon.Realtime;
using Quantum;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The joint between the menu, Photon and Quantum: connects to the player's region, joins or
/// creates the matchmaking or party room, starts each round when the room is ready and, after a
/// round, goes on to the next one or back to the menu.
/// </summary>
public class MultiplayerRoomManager : MonoSingleton<MultiplayerRoomManager>, IConnectionCallbacks, IMatchmakingCallbacks, IInRoomCallbacks
{
    enum EnterMode { Matchmaking, Create, Join, JoinOrCreate }

    const string PartyRoomPrefix = "PARTY_ROOM";
    const string MenuScene = "menu";
    const int RoomSize = 32;
    const int MaxRounds = 3;
    const float MatchWaitSeconds = 15f;
    const float RejoinDelay = 2f;

    // Room properties: MODE marks matchmaking rooms, COUNTDOWN is the master's matchmaking wait,
    // PARTYSTART starts a party or tournament room, ROUND and LEVEL are published by the master for
    // each round.
    const string ModeKey = "MODE";
    const string MatchMode = "MATCH";
    const string CountdownKey = "COUNTDOWN";
    const string PartyStartKey = "PARTYSTART";
    const string PartyMasterKey = "PARTYMASTER";
    const string RoundKey = "ROUND";
    const string LevelKey = "LEVEL";

    public static bool displayDisconnectPopup;

    public UnityEvent OnJoinRoomFailedEvent = new UnityEvent();

    LoadBalancingClient client;
    EnterMode enterMode;
    bool joining;
    bool rejoinParty;
    float rejoinTimer;
    string nickname;
    Hashtable playerProperties;
    RoomOptions partyOptions;
    TypedLobby partyLobby;

    string partyCode;
    string partyMaster;
    bool partyNext;

    // nextRound is the round this client waits to start in the room (0: none); playingRound the
    // round it plays (0: none).
    int nextRound;
    int playingRound;
    int publishedRound;
    int wonRounds;
    float countdown = -1;
    int shownCountdown = -1;
    string loadingScene;

    public static string GetVersion()
    {
        return Application.version;
    }

    public static LoadBalancingClient GetPhotonClient()
    {
        return Instance != null ? Instance.client : null;
    }

    public override void OnAwake()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        if (client != null)
        {
            client.Disconnect();
        }
    }

    void Update()
    {
        if (client == null)
        {
            return;
        }
        client.Service();

        if (rejoinTimer > 0 && (rejoinTimer -= Time.deltaTime) <= 0)
        {
            EnterRoom();
        }
        if (!client.InRoom || nextRound == 0)
        {
            return;
        }

        Room room = client.CurrentRoom;
        if (client.LocalPlayer.IsMasterClient && publishedRound < nextRound && !(room.CustomProperties[RoundKey] is int published && published >= nextRound) && RoomReady(room))
        {
            string level = PickLevel();
            if (level != null)
            {
                publishedRound = nextRound;
                room.IsOpen = false;
                room.SetCustomProperties(new Hashtable { { RoundKey, nextRound }, { LevelKey, level } });
            }
        }

        if (nextRound == 1 && InPartyRoom() && Equals(room.CustomProperties[PartyStartKey], true) && !TournamentMatchHandler.IsInTournamentRoom() && !partyNext)
        {
            // The party's players wait on the matchmaking screen until the level is published.
            partyNext = true;
            if (MenuStateController.Instance != null)
            {
                MatchmakingMenuController.fromParty = true;
                MenuStateController.Instance.OpenState("MATCHMAKING");
            }
        }

        bool menuOpening = MenuStateController.Instance != null && MenuStateController.Instance.IsOpeningState;
        if (Equals(room.CustomProperties[RoundKey], nextRound) && room.CustomProperties[LevelKey] is string roundLevel && !menuOpening)
        {
            StartRound(roundLevel);
        }
    }

    // Round 1 starts on PARTYSTART, or in a matchmaking room when it is full or its countdown ends;
    // a later round starts as soon as the master has qualified for it.
    bool RoomReady(Room room)
    {
        if (nextRound > 1 || Equals(room.CustomProperties[PartyStartKey], true))
        {
            return true;
        }
        if (!Equals(room.CustomProperties[ModeKey], MatchMode))
        {
            return false;
        }

        if (countdown < 0)
        {
            countdown = room.CustomProperties[CountdownKey] is int left ? left : MatchWaitSeconds;
        }
        countdown = room.PlayerCount >= room.MaxPlayers ? 0 : countdown - Time.deltaTime;
        int shown = Mathf.CeilToInt(Mathf.Max(countdown, 0));
        if (shown != shownCountdown)
        {
            shownCountdown = shown;
            room.SetCustomProperties(new Hashtable { { CountdownKey, shown } });
        }
        return countdown <= 0;
    }

    // Tournament rooms may name the levels to play or to leave out; a level is not played twice in a row.
    string PickLevel()
    {
        if (TournamentMatchHandler.IsOverridingLevelId())
        {
            return TournamentMatchHandler.GetOverrideLevelId();
        }

        List<string> excluded = TournamentMatchHandler.GetExcludeLevelIds().ToList();
        object last = client.CurrentRoom.CustomProperties[LevelKey];
        List<string> all = LevelManager.Instance.levels.Select(l => l.sceneName).Where(s => !excluded.Contains(s)).ToList();
        List<string> levels = all.Where(s => s != (string)last).ToList();
        if (levels.Count == 0)
        {
            levels = all;
        }
        if (levels.Count == 0)
        {
            Debug.LogError("No level to play");
            return null;
        }
        return levels[Random.Range(0, levels.Count)];
    }

    void StartRound(string level)
    {
        playingRound = nextRound;
        nextRound = 0;
        if (playingRound == 1)
        {
            wonRounds = 0;
        }
        loadingScene = level;
        Debug.Log("Starting round " + playingRound + " on " + level);

        if (MenuStateController.Instance != null)
        {
            MenuStateController.Instance.LoadGameScene(level);
        }
        else
        {
            SceneManager.LoadScene(level);
        }
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != loadingScene)
        {
            return;
        }
        loadingScene = null;
        if (client == null || !client.InRoom)
        {
            return;
        }

        if (playingRound == 1)
        {
            GameTargetManager.Instance.Init();
        }
        QuantumRunner.ShutdownAll();
        MapData map = FindObjectOfType<MapData>();
        QuantumRunner.StartParameters parameters = new QuantumRunner.StartParameters
        {
            RuntimeConfig = new RuntimeConfig { Map = new AssetRef { Id = map.Asset.Settings.Guid } },
            PlayerCount = client.CurrentRoom.MaxPlayers,
            LocalPlayerCount = 1,
            NetworkClient = client
        };
        QuantumRunner.StartGame(client.UserId, parameters).Game.SendPlayerData(0, CreateRuntimePlayer());
    }

    RuntimePlayer CreateRuntimePlayer()
    {
        RuntimePlayer player = new RuntimePlayer();
        player.Nickname = nickname;
        player.SkinID = PlayerPrefs.GetString("USER_SKIN", "SKIN1");
        player.colorID = PlayerPrefs.GetString("USER_COLOR", "COLOR1");
        player.AnimationID = PlayerPrefs.GetString("USER_ANIMATION", "animation1");
        player.FootstepID = PlayerPrefs.GetString("USER_FOOTSTEPS", "footsteps_smoke");
        string[] defaultEmotes = { "emote_happy", "emote_cry", "emote_hi", "emote_gg" };
        for (int i = 0; i < defaultEmotes.Length; i++)
        {
            player.Emotes[i] = SkinManager.Instance.GetEmote(PlayerPrefs.GetString("USER_EMOTE" + i, defaultEmotes[i])).ID;
        }
        if (TournamentMatchHandler.IsInTournamentRoom())
        {
            player.BackboneUserId = TournamentMatchHandler.BackboneUserId;
            player.BackboneTeamId = TournamentMatchHandler.BackboneTeamId;
        }
        return player;
    }

    /// <summary>
    /// A qualified player goes on to the next round in the same room while rounds remain; everyone
    /// else, and every tournament player (each tournament game has its own room), goes back to the menu.
    /// </summary>
    public unsafe void OnRoundFinished(int round)
    {
        bool qualified = false;
        QuantumGame game = QuantumRunner.Default != null ? QuantumRunner.Default.Game : null;
        if (game != null)
        {
            Frame f = game.Frames.Verified;
            foreach (PlayerRef winner in f.ResolveList(f.Global->Winners))
            {
                qualified |= game.PlayerIsLocal(winner);
            }
        }
        if (qualified)
        {
            wonRounds++;
        }

        bool tournament = TournamentMatchHandler.IsInTournamentRoom();
        if (tournament)
        {
            TournamentMatchHandler.SubmitResults(round);
        }

        QuantumRunner.ShutdownAll();
        if (qualified && !tournament && playingRound < MaxRounds && client != null && client.InRoom)
        {
            nextRound = playingRound + 1;
            playingRound = 0;
        }
        else
        {
            BackToMenu();
        }
    }

    public int GetWonRounds()
    {
        return wonRounds;
    }

    public void ManualLeave()
    {
        BackToMenu();
    }

    void BackToMenu()
    {
        QuantumRunner.ShutdownAll();
        Disconnect();
        SceneManager.LoadScene(MenuScene);
    }

    public void ConnectToMatchmaking(string nickname, Hashtable playerProperties)
    {
        enterMode = EnterMode.Matchmaking;
        Connect(nickname, playerProperties);
    }

    public void CreateParty()
    {
        CreateParty(Random.Range(10000, 100000).ToString(), false, null, false, true, null, 0, 0, null);
    }

    /// <summary>
    /// Tournament rooms come with their own code and lobby, are joined if they exist already, and
    /// keep the match settings as room properties.
    /// </summary>
    public void CreateParty(string code, bool joinIfExists, string lobbyName, bool isVisible, bool isOpen, Hashtable playerProperties, int maxQualifiedCount, int mapRoundTime, int[] disabledEmotes)
    {
        partyCode = code;
        partyMaster = User.Me.Username;
        partyNext = false;
        partyOptions = new RoomOptions
        {
            MaxPlayers = RoomSize,
            IsVisible = isVisible,
            IsOpen = isOpen,
            CustomRoomProperties = new Hashtable { { PartyMasterKey, partyMaster }, { "MAXQUALIFIED", maxQualifiedCount }, { "MAPROUNDTIME", mapRoundTime } }
        };
        if (disabledEmotes != null)
        {
            partyOptions.CustomRoomProperties["DISABLEDEMOTES"] = disabledEmotes;
        }
        partyLobby = string.IsNullOrEmpty(lobbyName) ? null : new TypedLobby(lobbyName, LobbyType.Default);
        enterMode = joinIfExists ? EnterMode.JoinOrCreate : EnterMode.Create;
        Connect(User.Me.Username, playerProperties);
    }

    public void JoinParty(string code)
    {
        partyCode = code;
        partyMaster = null;
        partyNext = false;
        partyOptions = null;
        partyLobby = null;
        enterMode = EnterMode.Join;
        Connect(User.Me.Username, null);
    }

    public bool CheckPartyNext()
    {
        return partyNext;
    }

    public void CreatePartyNext()
    {
        partyNext = false;
        ReconnectToParty();
    }

    /// <summary>
    /// Joins the party room again, or makes it anew with the recorded party master; while the room
    /// is still closed by a running game it is tried again every few seconds.
    /// </summary>
    public void ReconnectToParty()
    {
        if (string.IsNullOrEmpty(partyCode))
        {
            return;
        }
        partyOptions = new RoomOptions
        {
            MaxPlayers = RoomSize,
            IsVisible = false,
            CustomRoomProperties = new Hashtable { { PartyMasterKey, partyMaster ?? User.Me.Username } }
        };
        partyLobby = null;
        enterMode = EnterMode.JoinOrCreate;
        Connect(User.Me.Username, null);
        rejoinParty = true;
    }

    public bool InPartyRoom()
    {
        return client != null && client.InRoom && !string.IsNullOrEmpty(partyCode) && client.CurrentRoom.Name == PartyRoomPrefix + partyCode;
    }

    public string GetPartyCode()
    {
        return partyCode;
    }

    public string GetPartyMaster()
    {
        return partyMaster;
    }

    public void MasterStartParty()
    {
        if (client != null && client.InRoom && client.LocalPlayer.IsMasterClient)
        {
            client.CurrentRoom.SetCustomProperties(new Hashtable { { PartyStartKey, true } });
        }
    }

    public void ClearParty()
    {
        partyCode = null;
        partyMaster = null;
        partyNext = false;
    }

    public void Disconnect()
    {
        joining = false;
        rejoinParty = false;
        rejoinTimer = 0;
        nextRound = 0;
        playingRound = 0;
        loadingScene = null;
        if (client != null)
        {
            client.Disconnect();
        }
    }

    // Every connection gets a new client in the player's region; the room is entered once the
    // client reaches the master server.
    void Connect(string nickname, Hashtable playerProperties)
    {
        Disconnect();
        if (client != null)
        {
            client.RemoveCallbackTarget(this);
        }

        this.nickname = nickname;
        this.playerProperties = playerProperties;
        joining = true;
        AppSettings settings = new AppSettings
        {
            AppIdRealtime = PhotonServerSettings.Instance.AppSettings.AppIdRealtime,
            AppVersion = GetVersion(),
            FixedRegion = PlayerPrefs.GetString("PHOTON_REGION", "EU"),
            Protocol = PhotonServerSettings.Instance.AppSettings.Protocol
        };
        client = new LoadBalancingClient(settings.Protocol);
        client.NickName = nickname;
        client.AddCallbackTarget(this);
        client.ConnectUsingSettings(settings);
    }

    void EnterRoom()
    {
        if (enterMode == EnterMode.Matchmaking)
        {
            Hashtable match = new Hashtable { { ModeKey, MatchMode } };
            RoomOptions options = new RoomOptions
            {
                MaxPlayers = RoomSize,
                CustomRoomProperties = new Hashtable { { ModeKey, MatchMode }, { CountdownKey, (int)MatchWaitSeconds } },
                CustomRoomPropertiesForLobby = new[] { ModeKey }
            };
            client.OpJoinRandomOrCreateRoom(new OpJoinRandomRoomParams { ExpectedCustomRoomProperties = match },
                new EnterRoomParams { RoomOptions = options, PlayerProperties = playerProperties });
            return;
        }

        EnterRoomParams enter = new EnterRoomParams { RoomName = PartyRoomPrefix + partyCode, RoomOptions = partyOptions, Lobby = partyLobby, PlayerProperties = playerProperties };
        if (enterMode == EnterMode.Create)
        {
            client.OpCreateRoom(enter);
        }
        else if (enterMode == EnterMode.Join)
        {
            client.OpJoinRoom(enter);
        }
        else
        {
            client.OpJoinOrCreateRoom(enter);
        }
    }

    void EnterFailed(short returnCode, string message)
    {
        Debug.LogWarning("Entering room failed: " + returnCode + " " + message);
        if (rejoinParty)
        {
            rejoinTimer = RejoinDelay;
            return;
        }
        if (enterMode == EnterMode.Create && returnCode == ErrorCode.GameIdAlreadyExists && partyLobby == null)
        {
            partyCode = Random.Range(10000, 100000).ToString();
            EnterRoom();
            return;
        }
        Failed();
    }

    void Failed()
    {
        bool wasMatchmaking = enterMode == EnterMode.Matchmaking;
        Disconnect();
        if (wasMatchmaking)
        {
            MatchmakingMenuController matchmaking = FindObjectOfType<MatchmakingMenuController>();
            if (matchmaking != null)
            {
                matchmaking.SomethingFailed(LocalizationManager.GetTranslation("CANT_CONNECT_SERVER"));
            }
        }
        else
        {
            OnJoinRoomFailedEvent.Invoke();
        }
    }

    public string GetStatus()
    {
        if (client == null || client.State == ClientState.PeerCreated || client.State == ClientState.ConnectingToMasterServer)
        {
            return "Connecting...";
        }
        if (!client.IsConnected)
        {
            return "Disconnected";
        }
        if (!client.InRoom)
        {
            return "Searching for players...";
        }
        Room room = client.CurrentRoom;
        if (nextRound == 1 && room.CustomProperties[RoundKey] == null && room.CustomProperties[PartyStartKey] == null)
        {
            string players = "Players " + room.PlayerCount + "/" + room.MaxPlayers;
            return room.CustomProperties[CountdownKey] is int left ? players + " - starting in " + left + "s" : players;
        }
        return "Starting...";
    }

    public int GetPing()
    {
        return client != null && client.IsConnected ? client.LoadBalancingPeer.RoundTripTime : 0;
    }

    public void OnConnected()
    {
    }

    public void OnConnectedToMaster()
    {
        if (joining && !client.InRoom)
        {
            EnterRoom();
        }
    }

    // A disconnect that this client did not ask for ends a running game with the disconnect popup
    // in the play view, and fails matchmaking or a party join still in progress.
    public void OnDisconnected(DisconnectCause cause)
    {
        if (cause == DisconnectCause.DisconnectByClientLogic)
        {
            return;
        }
        Debug.LogWarning("Disconnected: " + cause);
        if (playingRound > 0 || nextRound > 1)
        {
            displayDisconnectPopup = true;
            MenuStateController.defaultMenuState = "PLAY_VIEW";
            BackToMenu();
        }
        else if (joining)
        {
            Failed();
        }
    }

    public void OnRegionListReceived(RegionHandler regionHandler)
    {
    }

    public void OnCustomAuthenticationResponse(Dictionary<string, object> data)
    {
    }

    public void OnCustomAuthenticationFailed(string debugMessage)
    {
    }

    public void OnFriendListUpdate(List<FriendInfo> friendList)
    {
    }

    public void OnCreatedRoom()
    {
    }

    public void OnCreateRoomFailed(short returnCode, string message)
    {
        EnterFailed(returnCode, message);
    }

    public void OnJoinedRoom()
    {
        joining = false;
        rejoinParty = false;
        nextRound = 1;
        playingRound = 0;
        publishedRound = 0;
        countdown = -1;
        shownCountdown = -1;
        if (InPartyRoom() && client.CurrentRoom.CustomProperties[PartyMasterKey] is string master)
        {
            partyMaster = master;
        }
    }

    public void OnJoinRoomFailed(short returnCode, string message)
    {
        EnterFailed(returnCode, message);
    }

    public void OnJoinRandomFailed(short returnCode, string message)
    {
        EnterFailed(returnCode, message);
    }

    public void OnLeftRoom()
    {
    }

    public void OnPlayerEnteredRoom(Player newPlayer)
    {
    }

    public void OnPlayerLeftRoom(Player otherPlayer)
    {
    }

    public void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
    {
    }

    public void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
    {
    }

    // A new master goes on with the matchmaking countdown from the room's last published value.
    public void OnMasterClientSwitched(Player newMasterClient)
    {
        countdown = -1;
        shownCountdown = -1;
    }
}
