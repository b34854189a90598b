/*
 * Wraps one SmartFox connection as three small state machines, for the connection, the login and
 * the room. Each public entry point that changes state acts only from one starting state, and the
 * SmartFox event handlers then move the state onward and call the matching changed delegate.
 * connect stores host and port and opens the socket, and login sends a LoginRequest only if the
 * socket is already connected. postQuest encodes an AbsMessage into an extension request stamped
 * with a running sequence number. With ThreadSafeMode on, SmartFox queues its events, and they
 * reach these handlers only when Update calls ProcessEvents.
 */
using System;
using UnityEngine;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Requests;
using Sfs2X.Core;
using Sfs2X.Util;
using SC.Basic.Logging;
using SC.Network;
using com.chameleon.moba.data;
using Assets.Target.Common.Tools;

namespace Assets.Target.App.Game.Systems.Net
{
    public partial class SFSClient 
    {
        /// <summary>
        /// Connection state, starting at None. reconnect opens a socket only while it is None, so
        /// it must return to None through onDisconnected before another connect attempt.
        /// </summary>
        private NetworkClientState mClientState = NetworkClientState.None;
        /// <summary>
        /// Login state. LoginPending and LogoutPending are written straight to this field, so
        /// LoginStateChanged fires only when the LoginState property sets Logined or None, and the
        /// old state it reports may then be a pending one.
        /// </summary>
        private UserLoginState mLoginState = UserLoginState.None;

        public delegate void NetworkClientStateChangedHandler(NetworkClientState oldState, NetworkClientState newState);
        public delegate void LoginStateChangedHandler(UserLoginState oldState, UserLoginState newState);

        /// <summary>
        /// Null until the first connect and replaced by every doConnect, so listeners registered on
        /// an earlier instance do not carry over.
        /// </summary>
        private SmartFox mSmartFoxClient = null;

        private ConfigData mConnectConfig;
        /// <summary>
        /// Decides whether extension requests go over UDP and whether joining a room first
        /// initialises UDP; OnUdpInit clears it when UDP setup fails.
        /// </summary>
        private bool mUseUDP = false;
        /// <summary>
        /// Stamped into every outgoing extension request as seq; nothing here resets it, so
        /// numbering continues across reconnects.
        /// </summary>
        private int mOutMessageSeq = 0;

        
        public string Zone
        {
            get;
            private set;
        }
        public string UserID
        {
            get;
            private set;
        }
        public string UserName
        {
            get;
            private set;
        }
        /// <summary>
        /// Starts as an empty SFSObject and is replaced by the extra argument of login even when no
        /// login request is sent.
        /// </summary>
        public SFSObject LoginData
        {
            get;
            private set;
        }
        public NetworkStatistic Statistic
        {
            get;
            private set;
        }
        /// <summary>
        /// Called by the LoginState setter with the old and new values; assigning with = replaces
        /// any earlier subscriber.
        /// </summary>
        public LoginStateChangedHandler LoginStateChanged
        {
            set;
            get;
        }
        public NetworkClientStateChangedHandler NetworkClientStateChanged
        {
            set;
            get;
        }
        /// <summary>
        /// Formats and writes only when DebugToggles.NetLogEnabled is set, so with logging off the
        /// string.Format call is skipped too.
        /// </summary>
        protected void Log(string format, params object[] para)
        {
            if (DebugToggles.NetLogEnabled)
            {
                SCLogger.Log("<color=#00FFFF>SmartFoxNetClient:{0}</color>",string.Format(format, para));
            }
        }
        /// <summary>
        /// Same as Log but gated by NetDataLogEnabled; used for dumps of message payloads.
        /// </summary>
        protected void LogData(string format, params object[] para)
        {
            if (DebugToggles.NetDataLogEnabled)
            {
                SCLogger.Log("<color=#00FFFF>SmartFoxNetClient:{0}</color>",string.Format(format, para));
            }
        }
        public bool IsConnected
        {
            get {  return mClientState == NetworkClientState.Connected; }
        }
        public bool IsLogined
        {
            get {  return mLoginState == UserLoginState.Logined; }
        }
        /// <summary>
        /// TcpNoDelay turns off Nagle batching, so small messages go out without waiting; connect
        /// fills in the host and port later.
        /// </summary>
        public SFSClient()
        {
            mConnectConfig = new ConfigData();
            mConnectConfig.Debug = false;
            mConnectConfig.TcpNoDelay = true;

            Statistic = new NetworkStatistic();

            LoginData = new SFSObject();
        }

        /// <summary>
        /// The UDP endpoint gets the same host and port as TCP. Outside the None state this only
        /// updates the stored config, because reconnect ignores every other state.
        /// </summary>
        public void connect(string host, int port,bool useUDP = false)
        {
            mConnectConfig.Host = host;
            mConnectConfig.Port = port;
            mConnectConfig.UdpHost = host;
            mConnectConfig.UdpPort = port;
            this.mUseUDP = useUDP;

            reconnect();
        }
        /// <summary>
        /// Connects only from None and does nothing in any other state. doConnect runs before the
        /// state becomes Connecting; the connection event it causes is queued until ProcessEvents,
        /// so Connected cannot be set before Connecting.
        /// </summary>
        public void reconnect()
        {
            switch (mClientState)
            {
                case NetworkClientState.None:
                    {
                        this.doConnect();
                        this.ClientState = NetworkClientState.Connecting;
                    }
                    break;
                default:
                    {
                    }
                    break;
            }
        }
        /// <summary>
        /// Acts only while Connected, so a socket still in Connecting is not closed by this call.
        /// The state stays Disconnecting until the CONNECTION_LOST listener re-added in
        /// doDisconnect sets None.
        /// </summary>
        public void disconnect()
        {
            switch (mClientState)
            {
                case NetworkClientState.Connected:
                    {
                        this.doDisconnect();
                        this.ClientState = NetworkClientState.Disconnecting;
                    }
                    break;
                default:
                    {
                    }
                    break;
            }
        }
        /// <summary>
        /// Acts only from None. doLogin always records zone, uid, name and extra but sends nothing
        /// unless connected, and only in that case does the state become LoginPending; a login made
        /// before the connection completes leaves None and can be repeated.
        /// </summary>
        public void login(string zone,string uid, string uname,SFSObject extra)
        {
            switch (mLoginState)
            {
                case UserLoginState.None:
                    {
                        this.doLogin(zone,uid,uname, extra);
                        if (IsConnected)
                        {
                            mLoginState = UserLoginState.LoginPending;
                        }
                    }
                    break;
                default:
                    {

                    }
                    break;
            }
        }
        /// <summary>
        /// Acts only from Logined; LogoutPending is set without a callback, and onLogout later sets
        /// None through the property.
        /// </summary>
        public void logout()
        {
            switch (mLoginState)
            {
                case UserLoginState.Logined:
                    {
                        this.doLogout();
                        mLoginState = UserLoginState.LogoutPending;
                    }
                    break;
                default:
                    {

                    }
                    break;
            }
        }


        /// <summary>
        /// A null request is dropped without notice. Otherwise the request is encoded, sent and
        /// recycled, so the caller must not use it after this call.
        /// </summary>
        public void postQuest(AbsMessage request)
        {
            if(request!= null)
            {
                doSendRequest(request);
            }
        }

        /// <summary>
        /// The setter calls onClientStateChanged only when the value actually changes, so setting
        /// the same state twice gives one callback.
        /// </summary>
        public NetworkClientState ClientState
        {
            get
            {
                return mClientState;
            }
            protected set
            {
                if (mClientState != value)
                {
                    NetworkClientState state_old = mClientState;
                    mClientState = value;
                    onClientStateChanged(state_old, mClientState);
                }
            }
        }
        /// <summary>
        /// Has the same change-only notification as ClientState, through onLoginStateChanged.
        /// </summary>
        public UserLoginState LoginState
        {
            get
            {
                return mLoginState;
            }
            protected set
            {
                if(mLoginState!= value)
                {
                    UserLoginState state_old = mLoginState;
                    mLoginState = value;
                    onLoginStateChanged(state_old, mLoginState);
                }
            }
        }

        /// <summary>
        /// Creates a new SmartFox instance and registers every handler before Connect, so no early
        /// event is missed. With ThreadSafeMode, the handlers run on whichever thread calls
        /// ProcessEvents.
        /// </summary>
        private void doConnect()
        {

           
            CriticalEvent.Trace(CriticalEventType.SFSClient, "doConnect.begin");

            mSmartFoxClient = new SmartFox(true);

            mSmartFoxClient.ThreadSafeMode = true;


            // Register callback delegate for CONNECTION event
            mSmartFoxClient.AddEventListener(SFSEvent.CONNECTION, this.onSmartFoxConnected);
            mSmartFoxClient.AddEventListener(SFSEvent.CONNECTION_LOST, this.onSmartFoxDisconnected);

            // Register callback delegate for LOGIN event
            mSmartFoxClient.AddEventListener(SFSEvent.LOGIN, this.onSmartFoxLogin);
            mSmartFoxClient.AddEventListener(SFSEvent.LOGOUT, this.onSmartFoxLogout);
            // Register callback delegate for LOGIN_ERROR event
            mSmartFoxClient.AddEventListener(SFSEvent.LOGIN_ERROR, this.onSmartFoxLoginError);

            mSmartFoxClient.AddEventListener(SFSEvent.ROOM_JOIN, this.OnSmartFoxRoomJoin);
            mSmartFoxClient.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, this.OnSmartFoxRoomJoinError);
            mSmartFoxClient.AddEventListener(SFSEvent.USER_EXIT_ROOM, this.OnSmartFoxUserExitRoom);
            mSmartFoxClient.AddEventListener(SFSEvent.PROXIMITY_LIST_UPDATE, this.OnSmartFoxProximityListUpdate);
            
            mSmartFoxClient.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, this.OnSmartFoxUserVarsUpdate);

            mSmartFoxClient.AddEventListener(SFSEvent.MMOITEM_VARIABLES_UPDATE, this.OnSmartFoxItemVarListUpdate);

            mSmartFoxClient.AddEventListener(SFSEvent.EXTENSION_RESPONSE, this.onSmartFoxExtensionResponse);
            mSmartFoxClient.AddEventListener(SFSEvent.PUBLIC_MESSAGE, this.onSmartFoxPublicMessage);
            mSmartFoxClient.AddEventListener(SFSEvent.PING_PONG, this.onPingPongMessage);

            // Attempt connection
            mSmartFoxClient.Connect(mConnectConfig);


            Log("SFS2X API version: " + mSmartFoxClient.Version);
            Log("Connection mode is: " + mSmartFoxClient.ConnectionMode);
            
           
            CriticalEvent.Trace(CriticalEventType.SFSClient, "doConnect.end");
        }

        /// <summary>
        /// Removing all listeners keeps room, message and login events away during shutdown.
        /// CONNECTION_LOST is added back so that onSmartFoxDisconnected still runs and resets room,
        /// login and client state to None.
        /// </summary>
        private void doDisconnect()
        {

            CriticalEvent.Trace(CriticalEventType.SFSClient, "doDisconnect:");

            if (mSmartFoxClient != null)
            {
                mSmartFoxClient.RemoveAllEventListeners();
                mSmartFoxClient.AddEventListener(SFSEvent.CONNECTION_LOST, this.onSmartFoxDisconnected);
                mSmartFoxClient.Disconnect();
            }
        }

        /// <summary>
        /// The credentials are stored first so they are kept even when a guard below returns early.
        /// The request is sent with an empty password, and LoginData goes as its parameters.
        /// </summary>
        private void doLogin(string zone,string uid, string uname, SFSObject extra)
        {
            CriticalEvent.Trace(CriticalEventType.SFSClient, "doLogin:");

            Zone = zone;
            UserID = uid;
            UserName = uname;
            LoginData = extra;

            if (mSmartFoxClient == null) {
                return; }
            
            if (!IsConnected) { 
                return; }
            
            if (IsLogined) {
                return;
            }
            
            LoginRequest request = new LoginRequest(UserName,String.Empty,Zone,LoginData);
            mSmartFoxClient.Send(request);
      
        }
        /// <summary>
        /// Sends a LogoutRequest only when a client exists, is connected and is logged in;
        /// otherwise it returns without touching state.
        /// </summary>
        private void doLogout()
        {
            CriticalEvent.Trace(CriticalEventType.SFSClient, "doLogout:");

            if (mSmartFoxClient == null) {
                return; }
            
            if (!IsConnected) { 
                return; }

            if (!IsLogined) {
                return;
            }
           
            LogoutRequest request = new LogoutRequest();
            mSmartFoxClient.Send(request);

        }

        /// <summary>
        /// Wraps the encoded message as data plus seq in an extension request named by
        /// request.getName(), with a null room and over UDP when mUseUDP is set. encode must return
        /// an ISFSObject, or the cast throws. With no client, the request is neither sent, counted
        /// nor recycled.
        /// </summary>
        private void doSendRequest(AbsMessage request)
        {
            CriticalEvent.Trace(CriticalEventType.SFSClient, string.Format("doSendRequest:{0}", request.getName()));

            if (mSmartFoxClient == null) { return; }
            SmartProfiler.Instance.BeginSample(SmartProfiler.Category.Network, "sfs");

            object data = request.encode();



            SFSObject paramData = new SFSObject();
           
            paramData.PutSFSObject("data", (ISFSObject)data);
            // Post-increment gives this request the current value; for example, it sends 5 and the
            // next request sends 6.
            paramData.PutLong("seq",mOutMessageSeq++);



            ExtensionRequest extReq = new ExtensionRequest(request.getName(), paramData, null,mUseUDP);

            if (DebugToggles.NetDataLogEnabled)
            {
                LogData("doSend:{0}", paramData.GetDump());
            }
            mSmartFoxClient.Send(extReq);

            SmartProfiler.Instance.EndSample(SmartProfiler.Category.Network, "sfs");
            // Recycle comes last, after getName has been read for the statistics.
            Statistic.SendMsg(request.getName());
            request.Recycle();
        }



        /// <summary>
        /// A subclass override that skips the state assignment leaves ClientState unchanged, and
        /// reconnect then never sees None again.
        /// </summary>
        protected virtual void onConnected()
        {
            this.ClientState = NetworkClientState.Connected;

        }
        protected virtual void onDisconnected()
        {
            this.ClientState = NetworkClientState.None;

        }


        protected virtual void onLogin()
        {
            this.LoginState = UserLoginState.Logined;
        }
        protected virtual void onLogout()
        {
            this.LoginState = UserLoginState.None;
            
        }
  
        /// <summary>
        /// Calls NetworkClientStateChanged if one is set; being virtual, a subclass can replace
        /// this behaviour.
        /// </summary>
        protected virtual void onClientStateChanged(NetworkClientState oldState,NetworkClientState newState)
        {
            if(NetworkClientStateChanged != null)
            {
                NetworkClientStateChanged(oldState, newState);
            }
        }
        protected virtual void onLoginStateChanged(UserLoginState oldState, UserLoginState newState)
        {
            if (LoginStateChanged != null)
            {
                LoginStateChanged(oldState, newState);
            }
        }
        protected virtual void onErrorEvent()
        {

        }
        /// <summary>
        /// success false means the connect attempt failed. It is handled as a disconnect with no
        /// event, which yields an empty reason and returns every state to None so that reconnect
        /// can try again.
        /// </summary>
        protected void onSmartFoxConnected(BaseEvent evt)
        {
            CriticalEvent.Trace(CriticalEventType.SFSClient, string.Format("onSmartFoxConnected:{0}", evt.ToString()));

            bool success = (bool)evt.Params["success"];
            if (success)
            {
                Log("SFS2X API version: " + mSmartFoxClient.Version);
                Log("Connection mode is: " + mSmartFoxClient.ConnectionMode);
                this.onConnected();
            }
            else
            {

                this.onSmartFoxDisconnected(null);
                Log("Connection failed!, ConnectionMode: " + mSmartFoxClient.ConnectionMode);
            }
        }
        /// <summary>
        /// evt is null when called from the failure paths, and reason then stays empty. Listeners
        /// see RoomStateChanged first, then LoginStateChanged, then NetworkClientStateChanged with
        /// None.
        /// </summary>
        protected void onSmartFoxDisconnected(BaseEvent evt)
        {
            CriticalEvent.Trace(CriticalEventType.SFSClient, "onSmartFoxDisconnected");

            string reason = string.Empty;
            if (evt != null && evt.Params.Contains("reason"))
            {
                reason = (evt.Params["reason"] as string);
            }

            if (reason != ClientDisconnectionReason.MANUAL)
            {
                if (reason == ClientDisconnectionReason.IDLE)
                {

                }
                else if (reason == ClientDisconnectionReason.KICK)
                {

                }
                else if (reason == ClientDisconnectionReason.BAN)
                {

                }
            }

            this.RoomState = RoomState.None;
            this.LoginState = UserLoginState.None;
            this.onDisconnected();
        }
        /// <summary>
        /// A login event without a user is treated like a logout. room_id in the response data
        /// becomes mRoomName for the next joinRoom; if it is absent, the previous name stays.
        /// </summary>
        protected void onSmartFoxLogin(BaseEvent evt)
        {
            CriticalEvent.Trace(CriticalEventType.SFSClient, string.Format("onSmartFoxLogin:{0}", evt.ToString()));

            User user = evt.Params["user"] as User;

            if (user != null)
            {
                string username = user.Name;
                SFSObject data = (SFSObject)evt.Params["data"];
                if (data != null && data.ContainsKey("room_id"))
                {
                    this.mRoomName = data.GetUtfString("room_id");
                }
                Log("onSmartFoxLogin: username:{0} roomid:{1}", username,mRoomName);
                this.onLogin();
            }
            else
            {
                this.onSmartFoxLogout(null);
            }
       	}
        /// <summary>
        /// LoginState changes before RoomState here, the reverse of the disconnect order.
        /// </summary>
        protected void onSmartFoxLogout(BaseEvent evt)
        {
            CriticalEvent.Trace(CriticalEventType.SFSClient, "onSmartFoxLogout");
            this.onLogout();

            this.RoomState = RoomState.None;
        }
        /// <summary>
        /// A rejected login returns LoginState to None through the logout path, so login can be
        /// called again.
        /// </summary>
        protected void onSmartFoxLoginError(BaseEvent evt)
        {
            CriticalEvent.Trace(CriticalEventType.Error, string.Format("onSmartFoxLoginError"));

            // Login failed
            this.onSmartFoxLogout(null);
        }
        protected void OnSmartFoxRoomJoin(BaseEvent evt)
        {
            CriticalEvent.Trace(CriticalEventType.SFSClient, "OnSmartFoxRoomJoin");

            this.RoomState = RoomState.Joined;

        }
        /// <summary>
        /// With no errorMessage, an empty string is traced. The room then returns to None through
        /// the exit handler, so joinRoom can be retried.
        /// </summary>
        protected void OnSmartFoxRoomJoinError(BaseEvent evt)
        {
            string reason = string.Empty;
            if (evt.Params.Contains("errorMessage"))
            {
                reason = string.Format("OnSmartFoxRoomJoinError:{0}", evt.Params["errorMessage"] as string);
            }
            CriticalEvent.Trace(CriticalEventType.Error, reason);

            this.OnSmartFoxUserExitRoom(null);
        }

        /// <summary>
        /// The event is not inspected, so evt may be null as it is when called from
        /// OnSmartFoxRoomJoinError; every exit event received sets None.
        /// </summary>
        protected void OnSmartFoxUserExitRoom(BaseEvent evt)
        {
            CriticalEvent.Begin(CriticalEventType.SFSClient, "OnSmartFoxUserExitRoom");
            RoomState = RoomState.None;
            CriticalEvent.End(CriticalEventType.SFSClient, "OnSmartFoxUserExitRoom");
        }
        /// <summary>
        /// Reports removed users, then added users, then removed items, then added items. Each list
        /// is reported only when present and a handler is set, and the hard casts throw if a
        /// parameter holds another type.
        /// </summary>
        protected void OnSmartFoxProximityListUpdate(BaseEvent evt)
        {
            Log("OnSmartFoxProximityListUpdate");
            List<User> removedUsers = (List<User>)evt.Params["removedUsers"];
            if (removedUsers != null && UserEvent != null)
            {
                foreach (User user in removedUsers)
                {
                    UserEvent(EntityChangedEventType.Removed, user);
                }
            }

            List<User> addedUsers = (List<User>)evt.Params["addedUsers"];
            if (addedUsers != null && UserEvent != null)
            {
                foreach (User user in addedUsers)
                {
                    UserEvent(EntityChangedEventType.Added, user);
                }
            }
 
            List<IMMOItem> removedItems = (List<IMMOItem>)evt.Params["removedItems"];
            if (removedItems != null && ItemEvent != null)
            {
                foreach (IMMOItem item in removedItems)
                {  
                    ItemEvent(EntityChangedEventType.Removed, item);
                }
            }

            List<IMMOItem> addedItems = (List<IMMOItem>)evt.Params["addedItems"];
            if (addedItems != null && ItemEvent != null)
            {
                foreach (IMMOItem item in addedItems)
                {  
                    ItemEvent(EntityChangedEventType.Added, item);
                }
            }
        }
        /// <summary>
        /// A change to a user's variables becomes a Changed UserEvent; nothing is raised without a
        /// user or a subscriber.
        /// </summary>
        protected void OnSmartFoxUserVarsUpdate(BaseEvent evt)
        {
            Log("OnSmartFoxUserVarsUpdate");
            
            User user = evt.Params["user"] as User;
            if (user != null && UserEvent != null)
            {
                UserEvent(EntityChangedEventType.Changed, user);
            }
        }
        /// <summary>
        /// as MMOItem gives null for other IMMOItem implementations, and those are then not
        /// reported.
        /// </summary>
        protected void OnSmartFoxItemVarListUpdate(BaseEvent evt)
        {
            Log("OnSmartFoxItemVarListUpdate");
            MMOItem item = evt.Params["mmoItem"] as MMOItem;
            if (item != null && ItemEvent != null)
            {
                ItemEvent(EntityChangedEventType.Changed, item);
            }
        }


        public delegate void ExtensionResponseEventHandler(string cmd, ISFSObject data);
        public delegate void UserEventHandler(EntityChangedEventType evt, User user);
        public delegate void ItemEventHandler(EntityChangedEventType evt, IMMOItem item);

        /// <summary>
        /// Each handler property holds only what was last assigned with =.
        /// </summary>
        public ExtensionResponseEventHandler ExtensionResponseEvent
        {
            get;
            set;
        }
        public UserEventHandler UserEvent
        {
            get;
            set;
        }
        public ItemEventHandler ItemEvent
        {
            get;
            set;
        }

        /// <summary>
        /// The command is counted in Statistic even when no handler is set. Payloads are dumped
        /// only with NetDataLogEnabled, and data must then be non-null.
        /// </summary>
        protected void onSmartFoxExtensionResponse(BaseEvent evt)
        {
            string cmd = (evt.Params["cmd"] as string);
            ISFSObject data = evt.Params["params"] as ISFSObject;
            Log("onSmartFoxExtensionResponse.cmd = " + cmd);
            if (DebugToggles.NetDataLogEnabled)
            {
                LogData("onSmartFoxExtensionResponse:{0}", data.GetDump());
            }
            Statistic.RecieveMsg(cmd);
            if (ExtensionResponseEvent != null)
            {
                ExtensionResponseEvent(cmd, data);
            }
        }
        /// <summary>
        /// Public room messages reuse ExtensionResponseEvent with the message text as the command,
        /// so one subscriber receives both kinds.
        /// </summary>
        protected void onSmartFoxPublicMessage(BaseEvent evt)
        {
            string cmd = (evt.Params["message"] as string);
            ISFSObject data = evt.Params["params"] as ISFSObject;
            Log("onSmartFoxPublicMessage.cmd = " + cmd);

            Statistic.RecieveMsg(cmd);

            if (DebugToggles.NetDataLogEnabled)
            {
                LogData("onSmartFoxPublicMessage:{0}", data.GetDump());
            }
            if (ExtensionResponseEvent != null)
            {
                ExtensionResponseEvent(cmd, data);
            }
        }
    }
}
