using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Assets.target.app.main;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the game as Unity and the player would: the frame loop, clicks, and the stand-in game server.
public static class World
{
    private static GameServer sServer;

    public static string ServerPort { get; private set; }

    public static GameServer Server
    {
        get
        {
            if (sServer == null)
            {
                sServer = new GameServer();
                int port = FreePort();
                sServer.Start(port);
                ServerPort = port.ToString();
                ProxyTo(port);
            }
            return sServer;
        }
    }

    public static int FreePort()
    {
        // Port 0 lets the OS choose a free port, and the listener is stopped so the server can
        // bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // The http_proxy setting, as the game process would take it from its environment.
    public static void ProxyTo(int port)
    {
        System.Net.Http.HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // A fixed 1/30 s step keeps game timing independent of how fast the test runs.
            PlayerLoop.Tick(1f / 30f);
        }
    }

    public static bool RunUntil(Func<bool> done, int millis = 5000)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // The condition is checked before any frame, so one already true returns at once. False
        // means millis of wall time passed.
        while (!done())
        {
            if (clock.ElapsedMilliseconds > millis)
            {
                return false;
            }
            PlayerLoop.Tick(1f / 30f);
            Thread.Sleep(2);
        }
        return true;
    }

    // Starts the game as Unity does: the start object on a GameObject, then the frame loop.
    // Each game starts on a device of its own, so the server makes it a new user.
    public static GameMain StartGame()
    {
        NewScene();
        // Set before the game object exists, so the new game starts with this id.
        Environment.SetEnvironmentVariable("DEVICE_ID", Guid.NewGuid().ToString());
        var main = new GameObject("Main").AddComponent<GameMain>();
        Frames(1);
        return main;
    }

    // What a new scene leaves of the last one: nothing in the scene, and no preloader of the last game.
    public static void NewScene()
    {
        GameObject.SceneRoots().ForEach(UnityEngine.Object.Destroy);
        var statics = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
        // These statics outlive the scene. Clearing them makes the next game build its own.
        typeof(Assets.Target.App.Game.Controllors.AssetBundlePreloader).GetField("sSingleton", statics).SetValue(null, null);
        typeof(Target.App.Game.Views.MatchWindow).GetField("m_instance", statics).SetValue(null, null);
    }

    public static GameMain StartInLobby()
    {
        var main = StartGame();
        Assert.True(RunUntil(() => Window("gamelobbywindow") != null), "the lobby did not open");
        return main;
    }

    public static GameObject Window(string name)
    {
        // Only active roots count, and of several matches the last is taken.
        return GameObject.SceneRoots().LastOrDefault(go => go.name == name + "(Clone)" && go.activeSelf);
    }

    public static T Control<T>(string window, string path)
    {
        return Window(window).transform.Find(path).gameObject.GetComponent<T>();
    }

    public static string TextOf(string window, string path)
    {
        return Control<Text>(window, path).text;
    }

    public static void Click(string window, string path)
    {
        // Calls the listeners directly, without checking whether the button is interactable.
        Control<Button>(window, path).onClick.Invoke();
    }
}
