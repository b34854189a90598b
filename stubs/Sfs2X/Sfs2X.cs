// Stand-in for the SmartFoxServer 2X C# client API (Sfs2X.*): the members the game's SFSClient calls.
// Requests go to the in-process battle server (BattleServer.cs); its answers are queued as events and
// ProcessEvents delivers them to the listeners, as the real client does in ThreadSafeMode.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Server;
using Sfs2X.Util;

namespace Sfs2X
{
    public class SmartFox
    {
        private readonly Dictionary<string, List<EventListenerDelegate>> mListeners = new Dictionary<string, List<EventListenerDelegate>>();
        private readonly Queue<BaseEvent> mEvents = new Queue<BaseEvent>();
        private readonly Stopwatch mLagClock = new Stopwatch();
        private int mLagInterval;

        /// <summary>
        /// The debug flag is ignored in this stub, while the real client uses it to turn on its
        /// debug logging.
        /// </summary>
        public SmartFox(bool debug)
        {
        }

        /// <summary>
        /// ThreadSafeMode is stored but never read here, so events always wait in the queue for
        /// ProcessEvents; the real client with ThreadSafeMode off dispatches each event at once on
        /// its own socket thread.
        /// </summary>
        public bool ThreadSafeMode { get; set; }
        public string Version { get { return "stand-in"; } }
        /// <summary>
        /// Always reports socket here, whereas the real client can report http when it has fallen
        /// back to its HTTP tunnelling mode.
        /// </summary>
        public string ConnectionMode { get { return "socket"; } }
        public bool IsConnected { get; internal set; }
        public User MySelf { get; internal set; }
        public List<Room> JoinedRooms { get; } = new List<Room>();

        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            if (!mListeners.TryGetValue(eventType, out var list))
            {
                mListeners[eventType] = list = new List<EventListenerDelegate>();
            }
            list.Add(listener);
        }

        public void RemoveEventListener(string eventType, EventListenerDelegate listener)
        {
            if (mListeners.TryGetValue(eventType, out var list))
            {
                list.Remove(listener);
            }
        }

        public void RemoveAllEventListeners()
        {
            mListeners.Clear();
        }

        public void Connect(ConfigData cfg)
        {
            BattleServer.Instance.Connect(this, cfg);
        }

        public void Disconnect()
        {
            BattleServer.Instance.Disconnect(this, ClientDisconnectionReason.MANUAL);
        }

        public void Send(IRequest request)
        {
            BattleServer.Instance.Handle(this, request);
        }

        public void InitUDP()
        {
            Post(SFSEvent.UDP_INIT, "success", BattleServer.Instance.UdpEnabled);
        }

        public void EnableLagMonitor(bool enabled, int interval)
        {
            mLagInterval = enabled ? interval : 0;
            mLagClock.Restart();
        }

        public void ProcessEvents()
        {
            BattleServer.Instance.Tick();
            if (mLagInterval > 0 && IsConnected && mLagClock.Elapsed.TotalSeconds >= mLagInterval)
            {
                mLagClock.Restart();
                // The in-process server answers a ping at once.
                Post(SFSEvent.PING_PONG, "lagValue", 0);
            }
            // What the server answers meanwhile arrives with the next call, as over a network.
            for (int pending = mEvents.Count; pending > 0; pending--)
            {
                var evt = mEvents.Dequeue();
                if (mListeners.TryGetValue(evt.Type, out var list))
                {
                    foreach (var listener in list.ToArray())
                    {
                        listener(evt);
                    }
                }
            }
        }

        internal void Post(string type, params object[] keyValues)
        {
            var evt = new BaseEvent(type);
            for (int i = 0; i < keyValues.Length; i += 2)
            {
                evt.Params[keyValues[i]] = keyValues[i + 1];
            }
            mEvents.Enqueue(evt);
        }
    }
}

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        public BaseEvent(string type)
        {
            Type = type;
        }

        public string Type { get; private set; }
        public IDictionary Params { get; } = new Hashtable();

        public override string ToString()
        {
            return Type;
        }
    }

    public static class SFSEvent
    {
        public static readonly string CONNECTION = "connection";
        public static readonly string CONNECTION_LOST = "connectionLost";
        public static readonly string LOGIN = "login";
        public static readonly string LOGOUT = "logout";
        public static readonly string LOGIN_ERROR = "loginError";
        public static readonly string ROOM_JOIN = "roomJoin";
        public static readonly string ROOM_JOIN_ERROR = "roomJoinError";
        public static readonly string USER_EXIT_ROOM = "userExitRoom";
        public static readonly string PROXIMITY_LIST_UPDATE = "proximityListUpdate";
        public static readonly string USER_VARIABLES_UPDATE = "userVariablesUpdate";
        public static readonly string MMOITEM_VARIABLES_UPDATE = "mmoItemVariablesUpdate";
        public static readonly string EXTENSION_RESPONSE = "extensionResponse";
        public static readonly string PUBLIC_MESSAGE = "publicMessage";
        public static readonly string PING_PONG = "pingPong";
        public static readonly string UDP_INIT = "udpInit";
    }
}

namespace Sfs2X.Entities
{
    public interface IMMOItem
    {
        int Id { get; }
    }

    public class MMOItem : IMMOItem
    {
        public MMOItem(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }
    }

    public class User
    {
        public User(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; private set; }
        public string Name { get; private set; }
    }

    public class Room
    {
        public Room(string name, int capacity)
        {
            Name = name;
            Capacity = capacity;
        }

        public string Name { get; private set; }
        public int Capacity { get; private set; }
        public List<User> UserList { get; } = new List<User>();
        public int UserCount { get { return UserList.Count; } }
    }
}

namespace Sfs2X.Entities.Data
{
    public interface ISFSObject
    {
        string GetDump();
        string[] GetKeys();
        bool ContainsKey(string key);
        string GetUtfString(string key);
        int GetInt(string key);
        long GetLong(string key);
        float GetFloat(string key);
        ISFSObject GetSFSObject(string key);
        void PutUtfString(string key, string val);
        void PutInt(string key, int val);
        void PutLong(string key, long val);
        void PutFloat(string key, float val);
        void PutSFSObject(string key, ISFSObject val);
    }

    public class SFSObject : ISFSObject
    {
        private readonly Dictionary<string, object> mData = new Dictionary<string, object>();

        public string[] GetKeys()
        {
            return mData.Keys.ToArray();
        }

        public bool ContainsKey(string key)
        {
            return mData.ContainsKey(key);
        }

        public string GetUtfString(string key)
        {
            return mData.TryGetValue(key, out var value) ? value as string : null;
        }

        public int GetInt(string key)
        {
            return mData.TryGetValue(key, out var value) ? Convert.ToInt32(value) : 0;
        }

        public long GetLong(string key)
        {
            return mData.TryGetValue(key, out var value) ? Convert.ToInt64(value) : 0L;
        }

        public float GetFloat(string key)
        {
            return mData.TryGetValue(key, out var value) ? Convert.ToSingle(value) : 0f;
        }

        public void PutFloat(string key, float val)
        {
            mData[key] = val;
        }

        public ISFSObject GetSFSObject(string key)
        {
            return mData.TryGetValue(key, out var value) ? value as ISFSObject : null;
        }

        public void PutUtfString(string key, string val)
        {
            mData[key] = val;
        }

        public void PutInt(string key, int val)
        {
            mData[key] = val;
        }

        public void PutLong(string key, long val)
        {
            mData[key] = val;
        }

        public void PutSFSObject(string key, ISFSObject val)
        {
            mData[key] = val;
        }

        public string GetDump()
        {
            var builder = new StringBuilder("{");
            foreach (var pair in mData.OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                var value = pair.Value is ISFSObject child ? child.GetDump() : Convert.ToString(pair.Value, System.Globalization.CultureInfo.InvariantCulture);
                builder.AppendFormat(" {0}: {1};", pair.Key, value);
            }
            return builder.Append(" }").ToString();
        }
    }
}

namespace Sfs2X.Requests
{
    public interface IRequest
    {
    }

    public class LoginRequest : IRequest
    {
        /// <summary>
        /// The password and the parameters object are dropped here, while the real request sends
        /// both to the server with the login.
        /// </summary>
        public LoginRequest(string userName, string password, string zoneName, ISFSObject parameters)
        {
            UserName = userName;
            ZoneName = zoneName;
        }

        public string UserName { get; private set; }
        public string ZoneName { get; private set; }
    }

    public class LogoutRequest : IRequest
    {
    }

    public class JoinRoomRequest : IRequest
    {
        /// <summary>
        /// The argument is always kept as a room name; the real request also accepts a numeric room
        /// id or a Room object, and takes an optional password and a room to leave.
        /// </summary>
        public JoinRoomRequest(string id)
        {
            RoomName = id;
        }

        public string RoomName { get; private set; }
    }

    public class LeaveRoomRequest : IRequest
    {
    }

    public class ExtensionRequest : IRequest
    {
        /// <summary>
        /// The room and useUDP arguments are ignored in this stub, while the real request targets
        /// that room and goes over UDP when asked.
        /// </summary>
        public ExtensionRequest(string extCmd, ISFSObject parameters, Room room, bool useUDP)
        {
            Command = extCmd;
            Parameters = parameters;
        }

        public string Command { get; private set; }
        public ISFSObject Parameters { get; private set; }
    }
}

namespace Sfs2X.Util
{
    public class ClientDisconnectionReason
    {
        public static readonly string IDLE = "idle";
        public static readonly string KICK = "kick";
        public static readonly string BAN = "ban";
        public static readonly string MANUAL = "manual";
    }

    public class ConfigData
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public string UdpHost { get; set; }
        public int UdpPort { get; set; }
        public bool Debug { get; set; }
        public bool TcpNoDelay { get; set; }
    }
}
