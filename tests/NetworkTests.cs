/*
 * Tests for the battle network client and the match flow, against the in-process BattleServer,
 * which each constructor resets. SmartFoxClientTests drives SFSClient directly and logs every
 * state callback into mLog. Each step is followed by pump, so ordering and intermediate states can
 * be checked. MatchTests goes through the lobby's fight button and BattleRoomAgent.singleton. It
 * then reads what the server received.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Assets.Target.App.Game.Systems.Battle;
using Assets.Target.App.Game.Systems.Net;
using com.chameleon.moba.entitys;
using SC.Network;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Server;
using Sfs2X.Util;
using Xunit;

public class SmartFoxClientTests
{
    private readonly SFSClient mClient = new SFSClient();
    private readonly List<string> mLog = new List<string>();

    public SmartFoxClientTests()
    {
        BattleServer.Reset();
        // Each callback gets the old and the new state; only the new one is logged, as in
        // "net:Connected".
        mClient.NetworkClientStateChanged = (o, n) => mLog.Add("net:" + n);
        mClient.LoginStateChanged = (o, n) => mLog.Add("login:" + n);
        mClient.RoomStateChanged = (o, n) => mLog.Add("room:" + n);
    }

    private void pump()
    {
        // Three client updates of 0.1 s each, enough in these tests for a request and its answer
        // to be handled.
        for (int i = 0; i < 3; i++)
        {
            mClient.Update(0.1f);
        }
    }

    /// <summary>
    /// Connects, logs in and joins, pumping after each step. Returns the server's room for this
    /// client's user, or null if the join failed.
    /// </summary>
    private Room joined(bool udp = false)
    {
        mClient.connect("127.0.0.1", 9933, udp);
        pump();
        mClient.login(BattleRoomAgent.ZONE, "1", "neo", new SFSObject());
        pump();
        mClient.joinRoom();
        pump();
        return BattleServer.Instance.RoomOf(roomUser());
    }

    private User roomUser()
    {
        return smartFox().MySelf;
    }

    private SmartFox smartFox()
    {
        // Reads the private mSmartFoxClient field by reflection, so renaming that field breaks
        // these tests.
        return (SmartFox)typeof(SFSClient).GetField("mSmartFoxClient", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mClient);
    }

    [Fact]
    public void ConnectLoginJoinLeaveLogoutDisconnect()
    {
        mClient.connect("127.0.0.1", 9933);
        // Right after each call the pending state is visible before any pump: Connecting,
        // LoginPending, Joining, Leaving.
        Assert.Equal(NetworkClientState.Connecting, mClient.ClientState);
        pump();
        mClient.login(BattleRoomAgent.ZONE, "1", "neo", new SFSObject());
        Assert.Equal(UserLoginState.LoginPending, mClient.LoginState);
        pump();
        mClient.joinRoom();
        Assert.Equal(RoomState.Joining, mClient.RoomState);
        pump();
        Assert.True(mClient.IsInRoom);
        Assert.Equal(1, mClient.UserCount);

        mClient.leaveRoom();
        Assert.Equal(RoomState.Leaving, mClient.RoomState);
        pump();
        mClient.logout();
        pump();
        mClient.disconnect();
        Assert.False(smartFox().IsConnected);
        pump();
        mClient.connect("127.0.0.1", 9933);
        pump();

        // LoginPending, Joining and Leaving are never logged, so the callbacks fire for the other
        // transitions only. Disconnect logs Disconnecting, and None follows on the next pump.
        Assert.Equal(new[] { "net:Connecting", "net:Connected", "login:Logined", "room:Joined", "room:None", "login:None", "net:Disconnecting", "net:None", "net:Connecting", "net:Connected" }, mLog);
    }

    [Fact]
    public void JoinOverUdpFallsBackToTcpWhenUdpFails()
    {
        // With UDP refused on the server, a join that asks for UDP must still end Joined over TCP.
        BattleServer.Instance.UdpEnabled = false;
        Assert.NotNull(joined(udp: true));
        Assert.Equal(RoomState.Joined, mClient.RoomState);
    }

    [Fact]
    public void ErrorsTakeTheirPaths()
    {
        // Logging in before connecting changes nothing and logs nothing; port 1 refuses, so
        // Connecting is followed by None.
        mClient.login(BattleRoomAgent.ZONE, "1", "neo", new SFSObject());
        Assert.Equal(UserLoginState.None, mClient.LoginState);
        mClient.connect("127.0.0.1", 1);
        pump();
        Assert.Equal(new[] { "net:Connecting", "net:None" }, mLog);

        mClient.connect("127.0.0.1", 9933);
        pump();
        // An empty user name leaves login at None, and joining without a login logs "room:None".
        mClient.login(BattleRoomAgent.ZONE, "1", string.Empty, new SFSObject());
        pump();
        Assert.Equal(UserLoginState.None, mClient.LoginState);

        mClient.joinRoom();
        pump();
        Assert.Equal(RoomState.None, mClient.RoomState);
        Assert.Equal("room:None", mLog.Last());

        mClient.login(BattleRoomAgent.ZONE, "1", "neo", new SFSObject());
        pump();
        // A server kick resets both the connection and login states to None.
        BattleServer.Instance.Disconnect(smartFox(), ClientDisconnectionReason.KICK);
        pump();
        Assert.Equal(NetworkClientState.None, mClient.ClientState);
        Assert.Equal(UserLoginState.None, mClient.LoginState);
    }

    [Fact]
    public void PostQuestSendsTheDataWithAnIncreasingSeqAndCountsIt()
    {
        joined();
        var first = new c2c_BattleLoaded();
        first.setPlayerid(7);
        mClient.postQuest(first);
        mClient.postQuest(new c2c_BattleLoaded());

        var received = BattleServer.Instance.Received;
        Assert.Equal(new[] { "c2c_BattleLoaded", "c2c_BattleLoaded" }, received.Select(r => r.Item2));
        // Seq starts at 0 and rises by one for each postQuest. The message fields sit under
        // "data", and Sent counts messages by command name.
        Assert.Equal(new long[] { 0, 1 }, received.Select(r => r.Item3.GetLong("seq")));
        Assert.Equal(7, received[0].Item3.GetSFSObject("data").GetInt("playerid"));
        Assert.Equal(2, mClient.Statistic.Sent["c2c_BattleLoaded"]);
    }

    [Fact]
    public void ServerMessagesReachTheirHandlers()
    {
        var room = joined();
        var got = new List<string>();
        mClient.ExtensionResponseEvent = (cmd, data) => got.Add(cmd + ":" + data.GetInt("n"));
        mClient.UserEvent = (evt, user) => got.Add(evt + ":" + user.Name);
        mClient.ItemEvent = (evt, item) => got.Add(evt + ":item" + item.Id);
        var data = new SFSObject();
        data.PutInt("n", 3);
        var other = new User(99, "trinity");

        BattleServer.Instance.SendExtensionResponse(room, "turn", data);
        BattleServer.Instance.SendPublicMessage(room, other, "chat", data);
        BattleServer.Instance.SendProximityUpdate(room, new List<User> { other }, new List<User>(), new List<IMMOItem> { new MMOItem(5) }, new List<IMMOItem>());
        BattleServer.Instance.SendUserVariablesUpdate(room, other);
        BattleServer.Instance.SendItemVariablesUpdate(room, new MMOItem(5));
        pump();

        // Handlers run in the order the server sent to them. A proximity update reports the added
        // user before the added item.
        Assert.Equal(new[] { "turn:3", "chat:3", "Added:trinity", "Added:item5", "Changed:trinity", "Changed:item5" }, got);
        Assert.Equal(1, mClient.Statistic.Received["turn"]);
    }

    [Fact]
    public void PingsUpdateTheLagStatistic()
    {
        joined();
        // Waiting a little over a second and then pumping yields exactly one delay sample.
        Thread.Sleep(1100);
        pump();

        Assert.Equal(1, mClient.Statistic.DelayStatistic.Count);
    }
}

public class MatchTests
{
    public MatchTests()
    {
        BattleServer.Reset();
        World.Server.MinVersion = World.Server.LatestVersion = new System.Version(0, 0);
    }

    [Fact]
    public void FightMatchesIntoTheRoomTheServerNames()
    {
        World.StartInLobby();
        World.Click("gamelobbywindow", "layer_matchMap/btn_fight");

        Assert.Equal("Quick Matching", World.TextOf("matchwindow", "txt_tip"));
        // The match window closes once the room is joined, with this client as its only user.
        Assert.True(World.RunUntil(() => World.Window("matchwindow") == null));
        Assert.Equal(RoomState.Joined, BattleRoomAgent.singleton.RoomState);
        Assert.Equal(1, BattleRoomAgent.singleton.UserCount);
    }

    [Fact]
    public void QuitLeavesDisconnectsAndHides()
    {
        var main = World.StartInLobby();
        main.Systems.Acquire<Assets.Target.App.Game.Systems.GameLobby.GameLobbySystem>().Match();
        var agent = BattleRoomAgent.singleton;
        // Quits while the join is still pending.
        World.RunUntil(() => agent.RoomState == RoomState.Joining);

        var window = World.Window("matchwindow");
        World.Click("matchwindow", "btn_quit");

        // The window is hidden rather than destroyed. The agent is disconnecting and the singleton
        // has been replaced, so the next match starts with a fresh agent.
        Assert.False(window.activeSelf);
        Assert.Equal(NetworkClientState.Disconnecting, agent.ClientState);
        Assert.NotSame(agent, BattleRoomAgent.singleton);
    }

    [Fact]
    public void BattleMessagesReachTheServerWithTheLag()
    {
        World.StartInLobby();
        World.Click("gamelobbywindow", "layer_matchMap/btn_fight");
        World.RunUntil(() => World.Window("matchwindow") == null);
        // Delays 20 and 40 give min 20, max 40 and average (20+40)/2 = 30, sent as ints.
        BattleRoomAgent.singleton.Statistic.UpdateDelay(20);
        BattleRoomAgent.singleton.Statistic.UpdateDelay(40);

        RequestHelper.ReportBattle(7, 3f, 1f);
        World.Frames(1);

        var received = BattleServer.Instance.Received.Select(r => r.Item3.GetSFSObject("data")).ToList();
        // The first message carries this client's own id and marks the battle as started on the
        // server. The second carries the lag figures and owner 3.
        Assert.Equal(BattleRoomAgent.singleton.MySelf.Id, received[0].GetInt("playerid"));
        Assert.True(BattleServer.Instance.IsBattleStarted(BattleServer.Instance.RoomOf(BattleRoomAgent.singleton.MySelf)));
        Assert.Equal(new[] { 20, 40, 30 }, new[] { "netmin", "netmax", "netavg" }.Select(received[1].GetInt));
        Assert.Equal(3f, received[1].GetFloat("owner"));
    }
}
