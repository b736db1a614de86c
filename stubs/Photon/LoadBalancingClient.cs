// Stand-in for Photon Realtime's LoadBalancingClient: talks to the in-process server; every answer and event is
// queued and delivered to the callback targets on Service(), never inside the call that caused it.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public class LoadBalancingClient
    {
        internal enum JoinKind { Create, Join, Random }

        private readonly List<object> callbackTargets = new List<object>();
        private List<Action> pending = new List<Action>();
        private int generation;

        internal ServerRoom ServerRoom;
        internal int ServerActorNumber;

        public LoadBalancingClient(ConnectionProtocol protocol = ConnectionProtocol.Udp)
        {
            LoadBalancingPeer = new LoadBalancingPeer();
            LocalPlayer = new Player(this, -1, true);
            State = ClientState.PeerCreated;
        }

        public string AppId { get; set; }
        public string AppVersion { get; set; }
        public AuthenticationValues AuthValues { get; set; }
        public ClientState State { get; private set; }
        public ServerConnection Server { get; private set; }
        public DisconnectCause DisconnectedCause { get; private set; }
        public string CloudRegion { get; private set; }
        public RegionHandler RegionHandler { get; private set; }
        public LoadBalancingPeer LoadBalancingPeer { get; private set; }
        public Room CurrentRoom { get; private set; }
        public Player LocalPlayer { get; private set; }

        public string UserId
        {
            get { return AuthValues == null ? null : AuthValues.UserId; }
            set
            {
                if (AuthValues == null)
                {
                    AuthValues = new AuthenticationValues();
                }
                AuthValues.UserId = value;
            }
        }

        public string NickName
        {
            get { return LocalPlayer.NickName; }
            set { LocalPlayer.NickName = value; }
        }

        public bool IsConnected
        {
            get { return State != ClientState.PeerCreated && State != ClientState.Disconnected; }
        }

        public bool IsConnectedAndReady
        {
            get { return State == ClientState.ConnectedToMasterServer || State == ClientState.Joined; }
        }

        public bool InRoom
        {
            get { return State == ClientState.Joined && CurrentRoom != null; }
        }

        public void AddCallbackTarget(object target)
        {
            if (!callbackTargets.Contains(target))
            {
                callbackTargets.Add(target);
            }
        }

        public void RemoveCallbackTarget(object target)
        {
            callbackTargets.Remove(target);
        }

        // Without a fixed region the client takes the best region from the region list.
        public bool ConnectUsingSettings(AppSettings settings)
        {
            if (IsConnected)
            {
                return false;
            }
            AppId = settings.AppIdRealtime;
            AppVersion = settings.AppVersion;
            if (!string.IsNullOrEmpty(settings.FixedRegion))
            {
                return Connect(settings.FixedRegion, false);
            }
            RegionHandler = new RegionHandler();
            return Connect(RegionHandler.BestRegion.Code, true);
        }

        private bool Connect(string region, bool withRegionList)
        {
            if (string.IsNullOrEmpty(UserId))
            {
                UserId = Guid.NewGuid().ToString();
            }
            LocalPlayer.UserId = UserId;
            DisconnectedCause = DisconnectCause.None;
            State = ClientState.ConnectingToMasterServer;
            string code = (region ?? string.Empty).ToLowerInvariant();
            Enqueue(() =>
            {
                if (!InProcessServer.Regions.Contains(code))
                {
                    ApplyDisconnected(DisconnectCause.InvalidRegion);
                    return;
                }
                CloudRegion = code;
                Server = ServerConnection.MasterServer;
                State = ClientState.ConnectedToMasterServer;
                Raise<IConnectionCallbacks>(t => t.OnConnected());
                if (withRegionList)
                {
                    Raise<IConnectionCallbacks>(t => t.OnRegionListReceived(RegionHandler));
                }
                Raise<IConnectionCallbacks>(t => t.OnConnectedToMaster());
            });
            return true;
        }

        public void Disconnect()
        {
            if (!IsConnected)
            {
                return;
            }
            DropPending();
            InProcessServer.Leave(this);
            State = ClientState.Disconnecting;
            Enqueue(() => ApplyDisconnected(DisconnectCause.DisconnectByClientLogic));
        }

        // The connection drops as a lost network would: the server lets the player go and the client learns of it
        // on its next Service().
        public void SimulateConnectionLoss(bool simulateTimeout)
        {
            if (!IsConnected)
            {
                return;
            }
            DropPending();
            InProcessServer.Leave(this);
            Enqueue(() => ApplyDisconnected(DisconnectCause.ClientTimeout));
        }

        public bool OpCreateRoom(EnterRoomParams enterRoomParams)
        {
            if (!BeginJoin())
            {
                return false;
            }
            InProcessServer.CreateRoom(this, enterRoomParams);
            return true;
        }

        public bool OpJoinRoom(EnterRoomParams enterRoomParams)
        {
            if (!BeginJoin())
            {
                return false;
            }
            InProcessServer.JoinRoom(this, enterRoomParams, false);
            return true;
        }

        public bool OpJoinOrCreateRoom(EnterRoomParams enterRoomParams)
        {
            if (!BeginJoin())
            {
                return false;
            }
            InProcessServer.JoinRoom(this, enterRoomParams, true);
            return true;
        }

        public bool OpJoinRandomOrCreateRoom(OpJoinRandomRoomParams opJoinRandomRoomParams, EnterRoomParams createRoomParams)
        {
            if (!BeginJoin())
            {
                return false;
            }
            InProcessServer.JoinRandomRoom(this, opJoinRandomRoomParams, createRoomParams ?? new EnterRoomParams());
            return true;
        }

        public void Service()
        {
            List<Action> batch = pending;
            pending = new List<Action>();
            int started = generation;
            foreach (Action action in batch)
            {
                if (generation != started)
                {
                    break;
                }
                action();
            }
        }

        private bool BeginJoin()
        {
            if (State != ClientState.ConnectedToMasterServer)
            {
                return false;
            }
            State = ClientState.Joining;
            return true;
        }

        private void DropPending()
        {
            pending.Clear();
            generation++;
        }

        internal void Enqueue(Action action)
        {
            pending.Add(action);
        }

        private void Raise<T>(Action<T> call) where T : class
        {
            foreach (object target in callbackTargets.ToArray())
            {
                T typed = target as T;
                if (typed != null)
                {
                    call(typed);
                }
            }
        }

        private void LeaveRoomView()
        {
            CurrentRoom = null;
            LocalPlayer.ActorNumber = -1;
        }

        private void ApplyDisconnected(DisconnectCause cause)
        {
            LeaveRoomView();
            State = ClientState.Disconnected;
            DisconnectedCause = cause;
            Raise<IConnectionCallbacks>(t => t.OnDisconnected(cause));
        }

        internal void ApplyJoinFailed(JoinKind kind, short code, string message)
        {
            State = ClientState.ConnectedToMasterServer;
            if (kind == JoinKind.Create)
            {
                Raise<IMatchmakingCallbacks>(t => t.OnCreateRoomFailed(code, message));
            }
            else if (kind == JoinKind.Join)
            {
                Raise<IMatchmakingCallbacks>(t => t.OnJoinRoomFailed(code, message));
            }
            else
            {
                Raise<IMatchmakingCallbacks>(t => t.OnJoinRandomFailed(code, message));
            }
        }

        internal void ApplyJoined(Room room, int actorNumber, bool created)
        {
            LocalPlayer.ActorNumber = actorNumber;
            room.Players[actorNumber] = LocalPlayer;
            CurrentRoom = room;
            Server = ServerConnection.GameServer;
            State = ClientState.Joined;
            if (created)
            {
                Raise<IMatchmakingCallbacks>(t => t.OnCreatedRoom());
            }
            Raise<IMatchmakingCallbacks>(t => t.OnJoinedRoom());
        }

        internal void ApplyPlayerEntered(Player player)
        {
            if (CurrentRoom != null)
            {
                CurrentRoom.Players[player.ActorNumber] = player;
                Raise<IInRoomCallbacks>(t => t.OnPlayerEnteredRoom(player));
            }
        }

        internal void ApplyPlayerLeft(int actorNumber, int newMaster)
        {
            Player player;
            if (CurrentRoom == null || !CurrentRoom.Players.TryGetValue(actorNumber, out player))
            {
                return;
            }
            CurrentRoom.Players.Remove(actorNumber);
            if (newMaster > 0)
            {
                CurrentRoom.MasterClientId = newMaster;
            }
            Raise<IInRoomCallbacks>(t => t.OnPlayerLeftRoom(player));
            if (newMaster > 0)
            {
                ApplyMasterClient(newMaster);
            }
        }

        internal void ApplyRoomProperties(Hashtable changes)
        {
            if (CurrentRoom != null)
            {
                InProcessServer.Merge(CurrentRoom.CustomProperties, changes);
                Raise<IInRoomCallbacks>(t => t.OnRoomPropertiesUpdate(changes));
            }
        }

        internal void ApplyPlayerProperties(int actorNumber, Hashtable changes)
        {
            Player player;
            if (CurrentRoom != null && CurrentRoom.Players.TryGetValue(actorNumber, out player))
            {
                InProcessServer.Merge(player.CustomProperties, changes);
                Raise<IInRoomCallbacks>(t => t.OnPlayerPropertiesUpdate(player, changes));
            }
        }

        internal void ApplyMasterClient(int actorNumber)
        {
            Player player;
            if (CurrentRoom != null && CurrentRoom.Players.TryGetValue(actorNumber, out player))
            {
                CurrentRoom.MasterClientId = actorNumber;
                Raise<IInRoomCallbacks>(t => t.OnMasterClientSwitched(player));
            }
        }

        internal void ApplyRoomFlags(bool open, bool visible)
        {
            if (CurrentRoom != null)
            {
                CurrentRoom.SetFlags(open, visible);
            }
        }
    }
}
