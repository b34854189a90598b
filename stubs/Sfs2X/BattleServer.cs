// Stand-in for the game's SmartFoxServer 2X battle zone: a plain in-process server shared by every SmartFox
// client in the process. Nothing listens on a socket: it takes the clients whose host is this machine and whose
// port is Port (the SFS_PORT setting, 9933 by default), names the room a user is to join at login (`room_id`),
// keeps the rooms, and takes extension requests.
using System;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Sfs2X.Server
{
    public class BattleServer
    {
        private static readonly string[] sLoopback = { "127.0.0.1", "localhost", "::1" };
        private readonly List<SmartFox> mClients = new List<SmartFox>();
        private readonly Dictionary<SmartFox, Room> mRoomOf = new Dictionary<SmartFox, Room>();
        private readonly List<Room> mRooms = new List<Room>();
        private readonly Dictionary<Room, Battle> mBattles = new Dictionary<Room, Battle>();
        private int mNextUserId = 1;

        // A room's battle: it starts once every user in the room has sent c2c_BattleLoaded, then a turn
        // carrying the inputs the server holds goes to the room every logic frame.
        private class Battle
        {
            public readonly HashSet<User> Loaded = new HashSet<User>();
            public readonly Dictionary<User, ISFSObject> Inputs = new Dictionary<User, ISFSObject>();
            public readonly System.Diagnostics.Stopwatch Clock = new System.Diagnostics.Stopwatch();
            public int Frame;
        }

        public const int LOGIC_FRAMES_PER_SECOND = 15;

        public static BattleServer Instance { get; private set; } = new BattleServer();

        public static void Reset()
        {
            Instance = new BattleServer();
        }

        public int Port { get; } = int.TryParse(Environment.GetEnvironmentVariable("SFS_PORT"), out var port) ? port : 9933;
        public int RoomCapacity { get; } = 2;
        public bool UdpEnabled { get; set; } = true;

        // Every extension request the server took: (user, command, parameters).
        public List<Tuple<User, string, ISFSObject>> Received { get; } = new List<Tuple<User, string, ISFSObject>>();

        public Room RoomOf(User user)
        {
            return mRooms.FirstOrDefault(room => room.UserList.Contains(user));
        }

        internal void Connect(SmartFox client, ConfigData cfg)
        {
            bool success = sLoopback.Contains(cfg.Host) && cfg.Port == Port;
            if (success)
            {
                mClients.Add(client);
                client.IsConnected = true;
            }
            client.Post(SFSEvent.CONNECTION, "success", success);
        }

        public void Disconnect(SmartFox client, string reason)
        {
            if (!mClients.Remove(client))
            {
                return;
            }
            leave(client);
            client.IsConnected = false;
            client.MySelf = null;
            // Only the disconnecting client gets an event. SmartFox also tells the other users of
            // the room that the user left.
            client.Post(SFSEvent.CONNECTION_LOST, "reason", reason);
        }

        internal void Handle(SmartFox client, IRequest request)
        {
            if (!mClients.Contains(client))
            {
                return;
            }
            switch (request)
            {
                case LoginRequest login:
                    this.login(client, login);
                    break;
                case LogoutRequest _:
                    leave(client);
                    client.MySelf = null;
                    client.Post(SFSEvent.LOGOUT);
                    break;
                case JoinRoomRequest join:
                    this.join(client, join.RoomName);
                    break;
                case LeaveRoomRequest _:
                    var user = client.MySelf;
                    var room = leave(client);
                    if (room != null)
                    {
                        // Only the leaving client gets USER_EXIT_ROOM. SmartFox sends it to the
                        // other users in the room as well.
                        client.Post(SFSEvent.USER_EXIT_ROOM, "user", user, "room", room);
                    }
                    break;
                case ExtensionRequest ext:
                    Received.Add(Tuple.Create(client.MySelf, ext.Command, ext.Parameters));
                    if (mRoomOf.TryGetValue(client, out var extRoom) && ext.Command == "c2c_BattleLoaded")
                    {
                        battleOf(extRoom).Loaded.Add(client.MySelf);
                    }
                    break;
            }
        }

        private void login(SmartFox client, LoginRequest request)
        {
            if (string.IsNullOrEmpty(request.UserName) || client.MySelf != null)
            {
                client.Post(SFSEvent.LOGIN_ERROR, "errorMessage", "login refused", "errorCode", (short)1);
                return;
            }
            var room = mRooms.FirstOrDefault(r => r.UserCount < r.Capacity);
            if (room == null)
            {
                room = new Room("battle_" + (mRooms.Count + 1), RoomCapacity);
                mRooms.Add(room);
            }
            client.MySelf = new User(mNextUserId++, request.UserName);
            var data = new SFSObject();
            data.PutUtfString("room_id", room.Name);
            client.Post(SFSEvent.LOGIN, "user", client.MySelf, "zone", request.ZoneName, "data", data);
        }

        private void join(SmartFox client, string roomName)
        {
            var room = mRooms.FirstOrDefault(r => r.Name == roomName);
            if (client.MySelf == null || room == null || room.UserCount >= room.Capacity)
            {
                client.Post(SFSEvent.ROOM_JOIN_ERROR, "errorMessage", "cannot join " + roomName, "errorCode", (short)2);
                return;
            }
            room.UserList.Add(client.MySelf);
            mRoomOf[client] = room;
            client.JoinedRooms.Add(room);
            // Only the joining client hears of the join. SmartFox also sends USER_ENTER_ROOM to
            // the users already in the room.
            client.Post(SFSEvent.ROOM_JOIN, "room", room);
        }

        private Room leave(SmartFox client)
        {
            if (!mRoomOf.TryGetValue(client, out var room))
            {
                return null;
            }
            mRoomOf.Remove(client);
            room.UserList.Remove(client.MySelf);
            client.JoinedRooms.Remove(room);
            return room;
        }

        private Battle battleOf(Room room)
        {
            if (!mBattles.TryGetValue(room, out var battle))
            {
                mBattles[room] = battle = new Battle();
            }
            return battle;
        }

        public bool IsBattleStarted(Room room)
        {
            return mBattles.TryGetValue(room, out var battle) && battle.Clock.IsRunning;
        }

        // The input the server holds for a user: sent with every turn until it changes.
        public void SetInput(User user, ISFSObject input)
        {
            battleOf(RoomOf(user)).Inputs[user] = input;
        }

        // Sends the turns that are due: {inputs: {user id: input}}.
        internal void Tick()
        {
            foreach (var pair in mBattles.ToList())
            {
                var battle = pair.Value;
                if (!battle.Clock.IsRunning && pair.Key.UserCount > 0 && pair.Key.UserList.All(battle.Loaded.Contains))
                {
                    battle.Clock.Start();
                }
                while (battle.Clock.IsRunning && battle.Frame * 1000L / LOGIC_FRAMES_PER_SECOND <= battle.Clock.ElapsedMilliseconds)
                {
                    var inputs = new SFSObject();
                    foreach (var input in battle.Inputs.Where(i => pair.Key.UserList.Contains(i.Key)))
                    {
                        inputs.PutSFSObject(input.Key.Id.ToString(), input.Value);
                    }
                    battle.Frame++;
                    var turn = new SFSObject();
                    turn.PutSFSObject("inputs", inputs);
                    SendExtensionResponse(pair.Key, "turn", turn);
                }
            }
        }

        private IEnumerable<SmartFox> clientsIn(Room room)
        {
            return mRoomOf.Where(pair => pair.Value == room).Select(pair => pair.Key).ToList();
        }

        // The server's own messages to the users of a room.
        public void SendExtensionResponse(Room room, string cmd, ISFSObject data)
        {
            foreach (var client in clientsIn(room))
            {
                client.Post(SFSEvent.EXTENSION_RESPONSE, "cmd", cmd, "params", data);
            }
        }

        public void SendPublicMessage(Room room, User sender, string message, ISFSObject data)
        {
            foreach (var client in clientsIn(room))
            {
                client.Post(SFSEvent.PUBLIC_MESSAGE, "sender", sender, "message", message, "params", data);
            }
        }

        public void SendProximityUpdate(Room room, List<User> added, List<User> removed, List<IMMOItem> addedItems, List<IMMOItem> removedItems)
        {
            foreach (var client in clientsIn(room))
            {
                client.Post(SFSEvent.PROXIMITY_LIST_UPDATE, "addedUsers", added, "removedUsers", removed, "addedItems", addedItems, "removedItems", removedItems);
            }
        }

        public void SendUserVariablesUpdate(Room room, User user)
        {
            foreach (var client in clientsIn(room))
            {
                // changedVars is always empty here, while SmartFox lists the names of the
                // variables that changed.
                client.Post(SFSEvent.USER_VARIABLES_UPDATE, "user", user, "changedVars", new List<string>());
            }
        }

        public void SendItemVariablesUpdate(Room room, MMOItem item)
        {
            foreach (var client in clientsIn(room))
            {
                // The same empty changedVars list is sent for item variables, unlike SmartFox.
                client.Post(SFSEvent.MMOITEM_VARIABLES_UPDATE, "mmoItem", item, "changedVars", new List<string>());
            }
        }
    }
}
