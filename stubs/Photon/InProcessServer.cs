// Stand-in for the Photon cloud: one in-memory server shared by every LoadBalancingClient in the process. It changes
// its rooms at once and queues each client's view of the change, which the client applies on its next Service().
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    internal class ServerMember
    {
        public LoadBalancingClient Client;
        public int ActorNumber;
        public string NickName;
        public string UserId;
        public Hashtable Properties;
    }

    internal class ServerRoom
    {
        public string Scope;
        public string Name;
        public string Lobby;
        public int MaxPlayers;
        public bool IsOpen;
        public bool IsVisible;
        public bool PublishUserId;
        public Hashtable Properties;
        public string[] PropertiesListedInLobby;
        public int MasterClientId;
        public int NextActorNumber = 1;
        public List<ServerMember> Members = new List<ServerMember>();
    }

    internal static class InProcessServer
    {
        public const int RoundTripTime = 30;
        public static readonly string[] Regions = { "eu", "us", "asia", "sa", "in" };

        private static readonly List<ServerRoom> rooms = new List<ServerRoom>();
        private static readonly Random random = new Random();

        private static string ScopeOf(LoadBalancingClient client)
        {
            return client.CloudRegion + "/" + client.AppVersion;
        }

        public static IEnumerable<ServerRoom> RoomsOf(LoadBalancingClient client)
        {
            string scope = ScopeOf(client);
            return rooms.Where(r => r.Scope == scope);
        }

        private static ServerRoom Find(LoadBalancingClient client, string name)
        {
            return RoomsOf(client).FirstOrDefault(r => r.Name == name);
        }

        private static string LobbyName(TypedLobby lobby)
        {
            return lobby == null || lobby.Name == null ? string.Empty : lobby.Name;
        }

        public static void CreateRoom(LoadBalancingClient client, EnterRoomParams enter)
        {
            string name = string.IsNullOrEmpty(enter.RoomName) ? Guid.NewGuid().ToString() : enter.RoomName;
            if (Find(client, name) != null)
            {
                client.Enqueue(() => client.ApplyJoinFailed(LoadBalancingClient.JoinKind.Create, ErrorCode.GameIdAlreadyExists, "A room with this name exists already."));
                return;
            }

            RoomOptions options = enter.RoomOptions ?? new RoomOptions();
            ServerRoom room = new ServerRoom
            {
                Scope = ScopeOf(client),
                Name = name,
                Lobby = LobbyName(enter.Lobby),
                MaxPlayers = options.MaxPlayers,
                IsOpen = options.IsOpen,
                IsVisible = options.IsVisible,
                PublishUserId = options.PublishUserId,
                Properties = Copy(options.CustomRoomProperties),
                PropertiesListedInLobby = options.CustomRoomPropertiesForLobby ?? new string[0]
            };
            rooms.Add(room);
            Join(client, room, enter, true);
        }

        public static void JoinRoom(LoadBalancingClient client, EnterRoomParams enter, bool createIfMissing)
        {
            ServerRoom room = Find(client, enter.RoomName);
            if (room == null && createIfMissing)
            {
                CreateRoom(client, enter);
                return;
            }

            short code = room == null ? ErrorCode.GameDoesNotExist
                : !room.IsOpen ? ErrorCode.GameClosed
                : IsFull(room) ? ErrorCode.GameFull
                : ErrorCode.Ok;
            if (code != ErrorCode.Ok)
            {
                client.Enqueue(() => client.ApplyJoinFailed(LoadBalancingClient.JoinKind.Join, code, "Cannot join room: " + code));
                return;
            }
            Join(client, room, enter, false);
        }

        public static void JoinRandomRoom(LoadBalancingClient client, OpJoinRandomRoomParams random, EnterRoomParams createIfNone)
        {
            random = random ?? new OpJoinRandomRoomParams();
            string lobby = LobbyName(random.TypedLobby);
            List<ServerRoom> candidates = RoomsOf(client).Where(r =>
                r.IsOpen && r.IsVisible && !IsFull(r) && r.Lobby == lobby &&
                (random.ExpectedMaxPlayers == 0 || r.MaxPlayers == random.ExpectedMaxPlayers) &&
                Matches(r, random.ExpectedCustomRoomProperties)).ToList();

            if (candidates.Count == 0)
            {
                if (createIfNone != null)
                {
                    CreateRoom(client, createIfNone);
                }
                else
                {
                    client.Enqueue(() => client.ApplyJoinFailed(LoadBalancingClient.JoinKind.Random, ErrorCode.NoRandomMatchFound, "No match found"));
                }
                return;
            }

            ServerRoom room = random.MatchingType == MatchmakingMode.RandomMatching
                ? candidates[InProcessServer.random.Next(candidates.Count)]
                : candidates[0];
            Join(client, room, null, false);
        }

        private static bool IsFull(ServerRoom room)
        {
            return room.MaxPlayers > 0 && room.Members.Count >= room.MaxPlayers;
        }

        private static bool Matches(ServerRoom room, Hashtable expected)
        {
            if (expected == null)
            {
                return true;
            }
            foreach (KeyValuePair<object, object> pair in expected)
            {
                if (!room.PropertiesListedInLobby.Contains(pair.Key as string) || !Equals(room.Properties[pair.Key], pair.Value))
                {
                    return false;
                }
            }
            return true;
        }

        private static void Join(LoadBalancingClient client, ServerRoom room, EnterRoomParams enter, bool created)
        {
            if (enter != null && enter.PlayerProperties != null)
            {
                Merge(client.LocalPlayer.CustomProperties, enter.PlayerProperties);
            }

            ServerMember member = new ServerMember
            {
                Client = client,
                ActorNumber = room.NextActorNumber++,
                NickName = client.LocalPlayer.NickName,
                UserId = client.UserId,
                Properties = Copy(client.LocalPlayer.CustomProperties)
            };
            if (room.Members.Count == 0)
            {
                room.MasterClientId = member.ActorNumber;
            }
            room.Members.Add(member);
            client.ServerRoom = room;
            client.ServerActorNumber = member.ActorNumber;

            Room view = new Room(client, room);
            foreach (ServerMember other in room.Members)
            {
                if (other != member)
                {
                    view.Players[other.ActorNumber] = PlayerFor(client, room, other);
                }
            }
            client.Enqueue(() => client.ApplyJoined(view, member.ActorNumber, created));

            foreach (ServerMember other in room.Members)
            {
                if (other != member)
                {
                    Player entered = PlayerFor(other.Client, room, member);
                    other.Client.Enqueue(() => other.Client.ApplyPlayerEntered(entered));
                }
            }
        }

        private static Player PlayerFor(LoadBalancingClient viewer, ServerRoom room, ServerMember member)
        {
            return new Player(viewer, member.ActorNumber, false)
            {
                NickName = member.NickName,
                UserId = room.PublishUserId ? member.UserId : null,
                CustomProperties = Copy(member.Properties)
            };
        }

        public static void Leave(LoadBalancingClient client)
        {
            ServerRoom room = client.ServerRoom;
            if (room == null)
            {
                return;
            }
            client.ServerRoom = null;
            ServerMember member = room.Members.First(m => m.Client == client);
            room.Members.Remove(member);

            if (room.Members.Count == 0)
            {
                rooms.Remove(room);
                return;
            }

            int newMaster = 0;
            if (room.MasterClientId == member.ActorNumber)
            {
                room.MasterClientId = newMaster = room.Members.Min(m => m.ActorNumber);
            }
            foreach (ServerMember other in room.Members)
            {
                other.Client.Enqueue(() => other.Client.ApplyPlayerLeft(member.ActorNumber, newMaster));
            }
        }

        public static bool SetRoomProperties(LoadBalancingClient client, Hashtable properties)
        {
            ServerRoom room = client.ServerRoom;
            if (room == null || properties == null)
            {
                return false;
            }
            Merge(room.Properties, properties);
            foreach (ServerMember member in room.Members)
            {
                Hashtable changes = Copy(properties);
                member.Client.Enqueue(() => member.Client.ApplyRoomProperties(changes));
            }
            return true;
        }

        public static bool SetPlayerProperties(LoadBalancingClient client, int actorNumber, Hashtable properties)
        {
            ServerRoom room = client.ServerRoom;
            ServerMember target = room == null ? null : room.Members.FirstOrDefault(m => m.ActorNumber == actorNumber);
            if (target == null || properties == null)
            {
                return false;
            }
            Merge(target.Properties, properties);
            foreach (ServerMember member in room.Members)
            {
                Hashtable changes = Copy(properties);
                member.Client.Enqueue(() => member.Client.ApplyPlayerProperties(actorNumber, changes));
            }
            return true;
        }

        public static bool SetMasterClient(LoadBalancingClient client, int actorNumber)
        {
            ServerRoom room = client.ServerRoom;
            if (room == null || !room.Members.Any(m => m.ActorNumber == actorNumber))
            {
                return false;
            }
            room.MasterClientId = actorNumber;
            foreach (ServerMember member in room.Members)
            {
                member.Client.Enqueue(() => member.Client.ApplyMasterClient(actorNumber));
            }
            return true;
        }

        public static void SetRoomFlags(LoadBalancingClient client, bool open, bool visible)
        {
            ServerRoom room = client.ServerRoom;
            if (room == null)
            {
                return;
            }
            room.IsOpen = open;
            room.IsVisible = visible;
            foreach (ServerMember member in room.Members)
            {
                if (member.Client != client)
                {
                    member.Client.Enqueue(() => member.Client.ApplyRoomFlags(open, visible));
                }
            }
        }

        public static Hashtable Copy(Hashtable source)
        {
            Hashtable copy = new Hashtable();
            if (source != null)
            {
                foreach (KeyValuePair<object, object> pair in source)
                {
                    copy[pair.Key] = pair.Value;
                }
            }
            return copy;
        }

        // A null value removes the key.
        public static void Merge(Hashtable target, Hashtable changes)
        {
            if (changes == null)
            {
                return;
            }
            foreach (KeyValuePair<object, object> pair in changes.ToList())
            {
                if (pair.Value == null)
                {
                    target.Remove(pair.Key);
                }
                else
                {
                    target[pair.Key] = pair.Value;
                }
            }
        }
    }
}
