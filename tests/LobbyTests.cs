/*
 * Tests for renaming the player and unpacking boxes. Each test starts the game in the lobby
 * through World, then drives window controls or module calls the way a player or the game would.
 * It checks the session user, the lobby labels and the alert text. Each constructor sets the
 * server's minimum and latest versions to 0.0 before starting, so the upgrade alerts tested in
 * LoginTests do not get in the way.
 */
using System.Linq;
using Assets.Target.App.Game.Systems.GameLobby;
using Assets.Target.App.Game.Systems.Session;
using Target.App.Game.SCGenerated;
using UT_Modules;
using UnityEngine.UI;
using Xunit;

public class ChangeNicknameTests
{
    private const string ERROR_ALERT = "The name you entered contains an illegal character or exceeds the limit. Please enter again.";
    private readonly Assets.target.app.main.GameMain mMain;

    public ChangeNicknameTests()
    {
        // The chained assignment sets both versions to the same 0.0. It has to come before
        // StartInLobby, because the versions are read when the game logs in.
        World.Server.MinVersion = World.Server.LatestVersion = new System.Version(0, 0);
        mMain = World.StartInLobby();
        // Opens the change-name window, so every test in this class begins with it on screen.
        mMain.Systems.Acquire<GameLobbySystem>().ShowChangeName();
    }

    /// <summary>
    /// Read from SessionSystem on each access, so it reflects whatever the latest server answer
    /// wrote into the session.
    /// </summary>
    private UserSession user
    {
        get { return mMain.Systems.Acquire<SessionSystem>().User; }
    }

    /// <summary>
    /// Types into the input field and then clicks OK, the same path a player takes; the window must
    /// be open or Control throws.
    /// </summary>
    private void submit(string name)
    {
        World.Control<InputField>("changenicknamewindow", "input_name").text = name;
        World.Click("changenicknamewindow", "btn_ok");
    }

    [Fact]
    public void AGoodNameChangesTheSessionAndTheLobby()
    {
        // The user id keeps the name distinct between runs: user 10001 gives "Neo10001".
        var name = "Neo" + user.UserID;
        submit(name);

        // The window closing is the sign that the change went through; RunUntil gives up after its
        // default 5000 ms.
        Assert.True(World.RunUntil(() => World.Window("changenicknamewindow") == null));
        Assert.Equal(name, user.Nickname);
        Assert.Equal(name, World.Window("gamelobbywindow").transform.Find("layer_user/txt_name").gameObject.GetComponent<Text>().text);
    }

    /// <summary>
    /// Empty, thirteen characters, and a space plus "!". The alert is read right after the click
    /// without RunUntil, so it must appear within that call.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("abcdefghijklm")]
    [InlineData("a b!")]
    public void ABadNameAlertsAndTheControlsComeBack(string name)
    {
        submit(name);

        Assert.Equal(ERROR_ALERT, World.TextOf("alertwindow", "txt_content"));
        World.Click("alertwindow", "btn_positive");
        // Once the alert is dismissed the OK button must be usable again; otherwise the player
        // could not retry.
        Assert.True(World.Control<Button>("changenicknamewindow", "btn_ok").interactable);
    }

    [Fact]
    public void ServerCodesGiveTheirAlerts()
    {
        // Two user-login calls for the same other device; the nickname in the second answer is the
        // one submitted below.
        World.Server.Answer("[{\"cmd\":\"ul\",\"deviceId\":\"other-device\"}]", "1.0.0", out _);
        var taken = World.Server.Answer("[{\"cmd\":\"ul\",\"deviceId\":\"other-device\"}]", "1.0.0", out _)["nickname"].ToString();

        submit(taken);
        Assert.True(World.RunUntil(() => World.Window("alertwindow") != null));
        Assert.Equal(ERROR_ALERT, World.TextOf("alertwindow", "txt_content"));
        // Unlike the client-side case, the OK button stays disabled while the server's alert is
        // showing.
        Assert.False(World.Control<Button>("changenicknamewindow", "btn_ok").interactable);
        World.Click("alertwindow", "btn_positive");

        // Setting the session to user id 1 makes the server answer with code 404, which the alert
        // shows as "server error code:404".
        user.UserID = 1;
        submit("Morpheus");
        Assert.True(World.RunUntil(() => World.Window("alertwindow") != null));
        Assert.Equal("server error code:404", World.TextOf("alertwindow", "txt_content"));
    }

    [Fact]
    public void CancelCloses()
    {
        World.Click("changenicknamewindow", "btn_cancel");

        Assert.Null(World.Window("changenicknamewindow"));
    }
}

public class UnpackBoxTests
{
    private readonly Assets.target.app.main.GameMain mMain;
    /// <summary>
    /// The callback fills these fields; mAnswered is cleared before each request so RunUntil waits
    /// for the new answer.
    /// </summary>
    private UnpackBoxModule.HitData mHit;
    private UnpackBoxModule.AddData mAdd;
    private bool mAnswered;

    public UnpackBoxTests()
    {
        World.Server.MinVersion = World.Server.LatestVersion = new System.Version(0, 0);
        mMain = World.StartInLobby();
    }

    /// <summary>
    /// Calls the static request with an explicit uid and blocks until the callback runs or 5000 ms
    /// pass.
    /// </summary>
    private void unpack(long uid)
    {
        mAnswered = false;
        UnpackBoxModule.HttpRequestUnpackBox(uid, (hit, add) => { mHit = hit; mAdd = add; mAnswered = true; });
        Assert.True(World.RunUntil(() => mAnswered));
    }

    private UserSession user
    {
        get { return mMain.Systems.Acquire<SessionSystem>().User; }
    }

    [Fact]
    public void ABoxCostsTheScoreAndGivesItsPrizeThenARole()
    {
        float score = user.Score;
        // The instance request passes no uid. The first box costs 100 score and gives 50 score;
        // unpacking again then gives role 2 to this user.
        new UnpackBoxModule().RequestUnpackBox((hit, add) => { mHit = hit; mAdd = add; mAnswered = true; });
        Assert.True(World.RunUntil(() => mAnswered));

        Assert.Equal(score - 100, user.Score);
        Assert.Equal(UT_Data.DItem.ItemType.score, mAdd.type);
        Assert.Equal(50, mHit.item_count);

        unpack(user.UserID);
        Assert.Equal(UT_Data.DItem.ItemType.role, mAdd.type);
        Assert.Equal(2, mAdd.userRole.Roleid);
        Assert.Equal(user.UserID, mAdd.userRole.Uid);
    }

    [Fact]
    public void AnUnknownUserOrTooLittleScoreAlerts()
    {
        // With uid 1 the callback gets a null hit and the ID_38 alert shows.
        unpack(1);
        Assert.Null(mHit);
        Assert.Equal(Strings.ID_38, World.TextOf("alertwindow", "txt_content"));
        World.Click("alertwindow", "btn_positive");

        string cs = "[{\"cmd\":\"l\",\"uid\":" + user.UserID + "}]";
        // Sends the command again for as long as the answer has no "code" entry. After that,
        // unpacking for this user yields no add data and the ID_34 alert.
        while (World.Server.Answer(cs, "1.0.0", out _)["code"] == null)
        {
        }
        unpack(user.UserID);
        Assert.Null(mAdd);
        Assert.Equal(Strings.ID_34, World.TextOf("alertwindow", "txt_content"));
    }
}
