/*
 * Adds the room state machine. joinRoom moves None to Joining and sends a JoinRoomRequest for the
 * room named at login, first initialising UDP when requested, and leaveRoom moves Joined to
 * Leaving; the SmartFox join and exit handlers complete these moves. Update must be called
 * regularly, because it pumps SmartFox's queued events into every handler of the class.
 */
using UnityEngine;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Requests;
using Sfs2X.Core;
using Sfs2X.Util;
using com.chameleon.moba.data;
using SC.Basic.Logging;
using SC.Network;

namespace Assets.Target.App.Game.Systems.Net
{
    public partial class SFSClient 
    {
        public bool IsInRoom
        {
            get { return mRoomState == RoomState.Joined; }
        }
        /// <summary>
        /// Counts only the users of the first joined room; returns 0 when not in a room or when no
        /// room is listed.
        /// </summary>
        public int UserCount
        {
            get
            {
                if (IsInRoom)
                {
                    List<Room> rooms = mSmartFoxClient.JoinedRooms;
                    if (rooms != null)
                    {
                        if(rooms.Count>0)
                        {
                            return rooms[0].UserCount;
                        }
                    }
                }
                return 0;
            }
        }
        /// <summary>
        /// When not in a room, each call returns a new empty list, so changes to it affect nothing;
        /// when joined, it returns the user list of the first joined room.
        /// </summary>
        public List<User> RoomUsers
        {
            get { return IsInRoom ? mSmartFoxClient.JoinedRooms[0].UserList : new List<User>(); }
        }
        /// <summary>
        /// Null when no client has been created.
        /// </summary>
        public User MySelf
        {
            get { return mSmartFoxClient?.MySelf; }
        }
        public delegate void RoomStateChangedHandler(RoomState oldState, RoomState newState);
        /// <summary>
        /// Called by the RoomState setter; whether it is set also decides whether
        /// onRoomStateChanged enables the lag monitor.
        /// </summary>
        public RoomStateChangedHandler RoomStateChanged
        {
            set;
            get;
        }

        /// <summary>
        /// Taken from room_id in the login response; both join paths send it.
        /// </summary>
        private string mRoomName;
        private RoomState mRoomState = RoomState.None;


        /// <summary>
        /// Notifies only on real changes. joinRoom and leaveRoom write Joining and Leaving straight
        /// to the field, so those states reach RoomStateChanged only as the old state of the next
        /// change.
        /// </summary>
        public RoomState RoomState
        {
            get
            {
                return mRoomState;
            }
            protected set
            {
                if (mRoomState != value)
                {
                    RoomState state_old = mRoomState;
                    mRoomState = value;
                    onRoomStateChanged(state_old, mRoomState);
                }
            }
        }

        /// <summary>
        /// Acts only from None and ignores the call in any other state. OnSmartFoxRoomJoin later
        /// sets Joined, or the join-error path sets None.
        /// </summary>
        public void joinRoom()
        {
            switch (mRoomState)
            {
                case RoomState.None:
                    {
                        this.doJoinRoom();

                        this.mRoomState = RoomState.Joining;
                    }
                    break;
                default:
                    {

                    }
                    break;
            }
        }

        /// <summary>
        /// Handles one UDP initialisation. Both outcomes send the join request; a failure also
        /// turns mUseUDP off, so later joins skip UDP setup and extension requests go over TCP. The
        /// listener then removes itself.
        /// </summary>
        private void OnUdpInit(BaseEvent evt)
        {
            bool success = (bool)evt.Params["success"];
            if (success)
            {
                mSmartFoxClient.Send(new JoinRoomRequest(mRoomName));
            }
            else
            {
                mUseUDP = false;
                CriticalEvent.Trace(CriticalEventType.SFSClient, "SFSClient.doJoinRoom.TCP");
                mSmartFoxClient.Send(new JoinRoomRequest(mRoomName));
            }
            mSmartFoxClient.RemoveEventListener(SFSEvent.UDP_INIT, this.OnUdpInit);
        }


        /// <summary>
        /// Statistics are reset before every join attempt. With UDP, the join waits until the
        /// UDP_INIT event reaches OnUdpInit.
        /// </summary>
        protected void doJoinRoom()
        {
            Statistic.Reset();

            if(this.mUseUDP)
            {
                CriticalEvent.Trace(CriticalEventType.SFSClient, "SFSClient.doJoinRoom.UDP");
                mSmartFoxClient.AddEventListener(SFSEvent.UDP_INIT, this.OnUdpInit);
                mSmartFoxClient.InitUDP();
            }
            else
            {
                mSmartFoxClient.Send(new JoinRoomRequest(mRoomName));
            }


        }

       
        /// <summary>
        /// Acts only from Joined. Leaving is set without a callback, and the exit handler later
        /// sets None.
        /// </summary>
        public void leaveRoom()
        {
            switch (mRoomState)
            {
                case RoomState.Joined:
                    {
                        this.doLeaveRoom();

                        this.mRoomState = RoomState.Leaving;
                    }
                    break;
                default:
                    {

                    }
                    break;
            }
        }
        protected void doLeaveRoom()
        {
            CriticalEvent.Trace(CriticalEventType.SFSClient, "SFSClient.doLeaveRoom");

            mSmartFoxClient.Send(new LeaveRoomRequest());
            
        }

        /// <summary>
        /// The lag monitor is enabled with interval 1 only when the new state is Joined, a
        /// RoomStateChanged handler is set and the client is connected. Any exception from enabling
        /// it is discarded, so the end trace still runs.
        /// </summary>
        protected void onRoomStateChanged(RoomState oldState, RoomState newState)
        {
            CriticalEvent.Begin(CriticalEventType.SFSClient, "onRoomStateChanged");
            if (RoomStateChanged != null)
            {
                RoomStateChanged(oldState, newState);

                if (newState == RoomState.Joined && mSmartFoxClient != null)
                {
                    try
                    {
                        if (mSmartFoxClient.IsConnected)
                        {
                            mSmartFoxClient.EnableLagMonitor(true, 1);
                        }
                    }
                    catch (System.Exception)
                    {
                        // ignored
                    }
                }
            }
            CriticalEvent.End(CriticalEventType.SFSClient, "onRoomStateChanged");
        }

        /// <summary>
        /// Does nothing until a client exists. An exception from ProcessEvents, including one
        /// thrown by an event handler, is logged instead of propagating to the caller's update
        /// loop.
        /// </summary>
        public void Update(float delta)
        {
            if(mSmartFoxClient!= null)
            {
                Statistic.Update(delta);
                try
                {
                    mSmartFoxClient.ProcessEvents();
                }
                catch(System.Exception e)
                {
                    SCLogger.LogError(e);
                }
            }
        }
    }
}
