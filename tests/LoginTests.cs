/*
 * Checks the login path, from the loading window to the lobby, against World's HTTP server. The
 * tests cover the forced and suggested version checks and a run with no server reachable. They
 * also check how an HTTP request is encoded into its URL and how JSONObject reads numbers and
 * numeric strings.
 */
using System;
using System.Linq;
using Assets.Target.App.Game.Systems.Net;
using Assets.Target.App.Game.Systems.Session;
using SC.Basic.Json;
using Xunit;

public class LoginTests
{
    public LoginTests()
    {
        World.Server.MinVersion = new Version(0, 0);
        World.Server.LatestVersion = new Version(0, 0);
    }

    [Fact]
    public void StartLogsInWithTheDeviceAndOpensTheLobby()
    {
        // StartGame runs one frame; by then the loading window already shows the client version.
        var main = World.StartGame();
        Assert.Equal("ver:1.0.0", World.TextOf("loadingwindow", "txt_version"));

        Assert.True(World.RunUntil(() => World.Window("gamelobbywindow") != null));

        Assert.Null(World.Window("loadingwindow"));
        Assert.NotNull(World.Control<UnityEngine.UI.Button>("gamelobbywindow", "layer_matchMap/btn_fight"));
        // The user panel starts hidden on a fresh login.
        Assert.False(World.Window("gamelobbywindow").transform.Find("layer_user").gameObject.activeSelf);
        var user = main.Systems.Acquire<SessionSystem>().User;
        // A new device gets an id above 10000, a "Player…" nickname, 1000 score, one map and the
        // single role 1.
        Assert.True(user.UserID > 10000);
        Assert.StartsWith("Player", user.Nickname);
        Assert.Equal(1000f, user.Score);
        Assert.Single(user.UserMaps);
        Assert.Equal(1, user.UserRoles.Values.Single().Roleid);
    }

    [Fact]
    public void WithoutAServerTheGameStaysOnLoading()
    {
        // Points the HTTP proxy at a port nothing listens on, so every request fails. The finally
        // block restores the server port even if an assert throws; otherwise every later test
        // would lose the server.
        World.ProxyTo(World.FreePort());
        try
        {
            World.StartGame();
            // Expected to time out: within 1500 ms the lobby never opens, yet the progress bar
            // reads 100%.
            Assert.False(World.RunUntil(() => World.Window("gamelobbywindow") != null, 1500));
            Assert.Equal("100%", World.TextOf("loadingwindow", "slider_progress/Text"));
        }
        finally
        {
            World.ProxyTo(int.Parse(World.ServerPort));
        }
    }

    [Fact]
    public void AForcedUpgradeBlocksTheLoginWithAnAlert()
    {
        // A minimum of 2.0 is above the client's 1.0.0, so the alert includes the server's upgrade
        // URL and the lobby stays closed.
        World.Server.MinVersion = new Version(2, 0);
        World.StartGame();

        Assert.True(World.RunUntil(() => World.Window("alertwindow") != null));
        Assert.Equal("A new version is required to play. Please upgrade: " + World.Server.UpgradeUrl, World.TextOf("alertwindow", "txt_content"));
        Assert.False(World.RunUntil(() => World.Window("gamelobbywindow") != null, 1000));
    }

    [Fact]
    public void ASuggestedUpgradeAlertsAndTheLoginGoesOn()
    {
        // Only the latest version is above the client, so StartInLobby still reaches the lobby
        // with the alert on top.
        World.Server.LatestVersion = new Version(2, 0);
        World.StartInLobby();

        Assert.StartsWith("A new version is available", World.TextOf("alertwindow", "txt_content"));
        World.Click("alertwindow", "btn_positive");
        Assert.Null(World.Window("alertwindow"));
    }

    [Fact]
    public void TheRequestCarriesTheCommandAndTheDevice()
    {
        var main = World.StartGame();
        var request = main.Systems.Acquire<NetSystem>().HTTP.Request("ul");
        request.Params["deviceId"] = "device-1";

        // makeWebRequest puts everything in the query string: _cs holds the parameters as a JSON
        // array with deviceId before cmd, _v the client version and _cv the device identifier.
        var url = new Uri(request.makeWebRequest().url);

        var query = System.Web.HttpUtility.ParseQueryString(url.Query);
        Assert.Equal("http://game-server.example/www/json.php", url.GetLeftPart(UriPartial.Path));
        Assert.Equal("[{\"deviceId\":\"device-1\",\"cmd\":\"ul\"}]", query["_cs"]);
        Assert.Equal("1.0.0", query["_v"]);
        Assert.Equal(UnityEngine.SystemInfo.deviceUniqueIdentifier, query["_cv"]);
    }

    [Fact]
    public void AnHttpErrorAnswersWithAnErrorResponse()
    {
        var main = World.StartGame();
        HttpResponse response = null;

        // Subscribe is called statically, and the request must complete on a later frame, hence
        // RunUntil. An unknown command comes back as an HTTP error with null Data.
        UniRx.ObservableExtensions.Subscribe(main.Systems.Acquire<NetSystem>().HTTP.Request("unknown").AsObservable(), r => response = r);

        Assert.True(World.RunUntil(() => response != null));
        Assert.True(response.IsHttpError);
        Assert.Null(response.Data);
    }

    [Fact]
    public void JsonNumbersAndNumericStringsReadAlike()
    {
        // A string such as "12.5" stays a string, but reads as the same float as the number 12.5
        // and truncates to 12 as a long. The string "0" reads as false, and a missing key gives
        // null.
        var data = JSONObject.Create("{\"a\":\"12.5\",\"b\":12.5,\"c\":\"0\",\"d\":[1,2],\"e\":56}", -2, false, false);

        Assert.True(data["a"].IsString && !data["a"].IsNumber);
        Assert.Equal(data["a"].ValueAsFloat(), data["b"].ValueAsFloat());
        Assert.Equal(12L, data["a"].ValueAsLong());
        Assert.False(data["c"].ValueAsBool());
        Assert.True(data["d"].IsArray);
        Assert.Equal(2, data["d"].Count);
        Assert.Equal("56", data["e"].ToString());
        Assert.Null(data["missing"]);
    }
}
