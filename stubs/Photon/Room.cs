// Stand-in for Photon Realtime's Room and Player: one client's view of a room on the in-process server.
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public class Room
    {
        private readonly LoadBalancingClient client;
        private bool isOpen;
        private bool isVisible;

        internal Room(LoadBalancingClient client, ServerRoom room)
        {
            this.client = client;
            Name = room.Name;
            MaxPlayers = room.MaxPlayers;
            isOpen = room.IsOpen;
            isVisible = room.IsVisible;
            MasterClientId = room.MasterClientId;
            CustomProperties = InProcessServer.Copy(room.Properties);
            Players = new Dictionary<int, Player>();
        }

        public string Name { get; private set; }
        public int MaxPlayers { get; private set; }
        public int MasterClientId { get; internal set; }
        public Dictionary<int, Player> Players { get; private set; }
        public Hashtable CustomProperties { get; private set; }

        public int PlayerCount
        {
            get { return Players.Count; }
        }

        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                isOpen = value;
                InProcessServer.SetRoomFlags(client, value, isVisible);
            }
        }

        internal void SetFlags(bool open, bool visible)
        {
            isOpen = open;
            isVisible = visible;
        }

        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            return client.CurrentRoom == this && InProcessServer.SetRoomProperties(client, propertiesToSet);
        }

        public bool SetMasterClient(Player masterClientPlayer)
        {
            return client.CurrentRoom == this && InProcessServer.SetMasterClient(client, masterClientPlayer.ActorNumber);
        }
    }

    public class Player
    {
        private readonly LoadBalancingClient client;

        internal Player(LoadBalancingClient client, int actorNumber, bool isLocal)
        {
            this.client = client;
            ActorNumber = actorNumber;
            IsLocal = isLocal;
            CustomProperties = new Hashtable();
        }

        public int ActorNumber { get; internal set; }
        public bool IsLocal { get; private set; }
        public string NickName { get; set; }
        public string UserId { get; internal set; }
        public Hashtable CustomProperties { get; internal set; }

        public bool IsMasterClient
        {
            get { return client.CurrentRoom != null && client.CurrentRoom.MasterClientId == ActorNumber; }
        }

        // Off the server the local player's properties change at once and go with the next join;
        // in a room every client (this one too) gets the change on its next Service().
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            if (IsLocal)
            {
                if (client.ServerRoom == null)
                {
                    InProcessServer.Merge(CustomProperties, propertiesToSet);
                    return true;
                }
                return InProcessServer.SetPlayerProperties(client, client.ServerActorNumber, propertiesToSet);
            }

            Player known;
            if (client.CurrentRoom == null || !client.CurrentRoom.Players.TryGetValue(ActorNumber, out known) || known != this)
            {
                return false;
            }
            return InProcessServer.SetPlayerProperties(client, ActorNumber, propertiesToSet);
        }

        public override string ToString()
        {
            return "#" + ActorNumber + " '" + NickName + "'";
        }
    }
}
