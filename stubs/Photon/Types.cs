// Stand-in for Photon Realtime's small types: states, causes, error codes, room options, callback interfaces, regions and settings.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public enum ClientState
    {
        PeerCreated,
        ConnectingToMasterServer,
        ConnectedToMasterServer,
        Joining,
        Joined,
        Disconnecting,
        Disconnected
    }

    public enum ServerConnection
    {
        MasterServer,
        GameServer
    }

    public enum DisconnectCause
    {
        None,
        DisconnectByClientLogic,
        InvalidRegion,
        ClientTimeout
    }

    public enum MatchmakingMode
    {
        FillRoom,
        RandomMatching
    }

    public enum LobbyType
    {
        Default
    }

    public static class ErrorCode
    {
        public const short Ok = 0;
        public const short GameIdAlreadyExists = 32766;
        public const short GameFull = 32765;
        public const short GameClosed = 32764;
        public const short NoRandomMatchFound = 32760;
        public const short GameDoesNotExist = 32758;
    }

    public class TypedLobby
    {
        public string Name;
        public LobbyType Type;

        public TypedLobby()
        {
            Name = string.Empty;
        }

        public TypedLobby(string name, LobbyType type)
        {
            Name = name;
            Type = type;
        }
    }

    public class RoomOptions
    {
        public int MaxPlayers;
        public bool IsVisible = true;
        public bool IsOpen = true;
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby;
        public bool PublishUserId;
    }

    public class EnterRoomParams
    {
        public string RoomName;
        public RoomOptions RoomOptions;
        public TypedLobby Lobby;
        public Hashtable PlayerProperties;
    }

    // Expected properties match only the room properties that the room lists for the lobby.
    public class OpJoinRandomRoomParams
    {
        public Hashtable ExpectedCustomRoomProperties;
        public int ExpectedMaxPlayers;
        public MatchmakingMode MatchingType;
        public TypedLobby TypedLobby;
    }

    public class AuthenticationValues
    {
        public string UserId { get; set; }
    }

    public class LoadBalancingPeer
    {
        // Loopback in one process: a small fixed round trip.
        public int RoundTripTime
        {
            get { return InProcessServer.RoundTripTime; }
        }
    }

    public class FriendInfo
    {
    }

    public class Region
    {
        public string Code { get; internal set; }
        public int Ping { get; internal set; }
    }

    public class RegionHandler
    {
        public List<Region> EnabledRegions { get; private set; }

        public Region BestRegion
        {
            get { return EnabledRegions.OrderBy(r => r.Ping).First(); }
        }

        internal RegionHandler()
        {
            EnabledRegions = InProcessServer.Regions.Select(code => new Region { Code = code, Ping = InProcessServer.RoundTripTime }).ToList();
        }
    }

    public class AppSettings
    {
        public string AppIdRealtime;
        public string AppVersion;
        public string FixedRegion;
        public ConnectionProtocol Protocol = ConnectionProtocol.Udp;
    }

    public class PhotonServerSettings
    {
        public static PhotonServerSettings Instance { get; } = new PhotonServerSettings();
        public AppSettings AppSettings = new AppSettings();
    }

    public interface IConnectionCallbacks
    {
        void OnConnected();
        void OnConnectedToMaster();
        void OnDisconnected(DisconnectCause cause);
        void OnRegionListReceived(RegionHandler regionHandler);
        void OnCustomAuthenticationResponse(Dictionary<string, object> data);
        void OnCustomAuthenticationFailed(string debugMessage);
    }

    public interface IMatchmakingCallbacks
    {
        void OnFriendListUpdate(List<FriendInfo> friendList);
        void OnCreatedRoom();
        void OnCreateRoomFailed(short returnCode, string message);
        void OnJoinedRoom();
        void OnJoinRoomFailed(short returnCode, string message);
        void OnJoinRandomFailed(short returnCode, string message);
        void OnLeftRoom();
    }

    public interface IInRoomCallbacks
    {
        void OnPlayerEnteredRoom(Player newPlayer);
        void OnPlayerLeftRoom(Player otherPlayer);
        void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged);
        void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps);
        void OnMasterClientSwitched(Player newMasterClient);
    }
}
