/*
 * Checks the online layer against P, PlayFabServer, which keeps accounts, statistics, user data
 * and title data and records each request name in Calls. SignIn builds a fresh title scene for the
 * Oculus platform. SignedIn then sets the platform identity and runs five frames, in which
 * PlayFabManager logs in and sets its id, session ticket and display name. The tests drive the
 * stats, player data, title data and leaderboard managers directly or through DebugController
 * buttons clicked with Click. They then read back what P stored, the requests it recorded and the
 * flags each manager leaves.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.Storage;
using PlayFab;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Host;
using P = PlayFab.PlayFabServer;
using Pos = SharedPlayerLogOffPosition.PlayerLogOffPosition;

public class OnlineTests : GameTest
{
    static PlayFabManager Fab => PlayFabManager.Instance;

    // A fresh title scene whose platform gives this identity; PlayFabManager signs in with it.
    static void SignIn(string id, string name)
    {
        Engine.Reset("Title");
        // P.Logout drops the previous session, so the sign-in that follows starts without one.
        P.Logout();
        TitleScene.BuildManagersAndMenus(PlatformManager.PlatformType.Oculus);
        SignedIn(id, name);
    }

    static void SignedIn(string id, string name)
    {
        PlatformManager.instance.playerID = id;
        PlatformManager.instance.playerName = name;
        // Five frames give the sign-in time to finish.
        Frames(5);
    }

    static void Click(string button) { GUI.Click(button); Frames(); }

    /// <summary>The four board requests: monthly and all-time, top and around the player.</summary>
    static void RequestBoards(LeaderBoardManager b)
    {
        // Monthly requests use the MonthlyScore statistic and all-time requests use AllScore, the
        // names the scores are stored under.
        b.GetMonthlyTopLeaderboard("MonthlyScore");
        b.GetMonthlyLeaderboardAroundPlayer("MonthlyScore");
        b.GetAllTopLeaderboard("AllScore");
        b.GetAllTopLeaderboardAroundPlayer("AllScore");
    }

    /// <summary>
    /// True while any of the four board requests is still pending.
    /// </summary>
    static bool Requesting(LeaderBoardManager b) { return b.isRequestingMonthlyTopBoard || b.isRequestingMonthlyAroundBoard || b.isRequestingAllTopBoard || b.isRequestingAllAroundBoard; }

    [Fact]
    public void SignInCreatesTheAccountAndSetsTheDisplayName()
    {
        TitleScene.BuildManagersAndMenus(PlatformManager.PlatformType.Oculus);
        // With enableDebug, the sign-in uses the custom id 1234567890 and the machine name, as the
        // assertions below read.
        PlatformManager.instance.enableDebug = true;
        Frames(5);
        string id = P.GetPlayFabId("1234567890");
        Assert.NotNull(id);
        Assert.Equal(id, (string)Fab.playfabID);
        // The session ticket begins with the PlayFab id.
        Assert.StartsWith(id, (string)Fab.sessionTicket);
        Assert.Equal(System.Environment.MachineName, P.GetDisplayName(id));
        Assert.Equal(System.Environment.MachineName, Fab.displayName);
        Assert.False(Fab.isError);

        // After logout the next request fails, sets isError and logs NotAuthenticated.
        P.Logout();
        Fab.GetDisplayName();
        Assert.True(Fab.isError);
        Assert.True(Logged("Got an error PlayFab : NotAuthenticated"));
    }

    [Fact]
    public void TheDebugButtonStoresTheLogOffTimeAndPosition()
    {
        GameScene s = GameScene.Load();
        Add<DebugController>(Obj("Debug"));
        SignedIn("p1", "Ann");
        s.player.transform.SetPositionAndRotation(new Vector3(3f, 1f, -7f), Quaternion.Euler(0f, 90f, 0f));
        // The button label includes its newline, as the debug GUI draws it.
        Click("Update\nUserLogoffData");

        string id = Fab.playfabID;
        // LastLoginTime must fall within 2 of GetLogOffTime, allowing for time passing between the
        // click and the check.
        Assert.InRange(P.GetStatistic(id, "LastLoginTime").Value, GameDefines.GetLogOffTime() - 2, GameDefines.GetLogOffTime());
        Assert.Equal(PlayFab.ClientModels.UserDataPermission.Public, P.GetUserDataPermission(id, "PlayerLogOffPosition"));
        // The stored position is JSON that PlayerLogOffPosition parses, with the message "debug
        // test".
        var pos = JsonUtility.FromJson<Pos>(P.GetUserData(id, "PlayerLogOffPosition"));
        Assert.Equal((id, "Ann", "debug test"), (pos.playFabId, pos.displayName, pos.message));
        Assert.Equal(new Vector3(3f, 1f, -7f), pos.GetPosition());
        Assert.Equal(s.player.transform.rotation, pos.GetRotation());
        Assert.False(PlayFabPlayerData.Instance.isUpdating);
        Assert.False(PlayFabStatsManager.Instance.isUpdating);
    }

    [Fact]
    public void TheFourBoardsShowTheStoredScores()
    {
        // Four players sign in in turn, each storing a monthly and an all-time score.
        foreach (var (id, name, month, all) in new[] { ("a", "Ann", -1200, 300), ("b", "Bob", 0, 0), ("c", "Cid", 500, -900), ("d", "Me", 800, 100) })
        {
            SignIn(id, name);
            PlayFabStatsManager.Instance.UpdatePlayerStats(month, "MonthlyScore");
            PlayFabStatsManager.Instance.UpdatePlayerStats(all, "AllScore");
        }
        var b = Add<LeaderBoardManager>(Obj("LeaderBoardManager"));
        RequestBoards(b);

        string Rows(List<LeaderBoardManager.LeaderboardItem> l) =>
            string.Join(" ", l.Select(r => r.rank + r.name + r.value + (r.isMe ? "*" : "")));
        // Each row is rank, name, value and a star for the signed-in player, Me. Monthly, Me 800
        // and Cid 500 take ranks 1 and 2, Bob's 0 has no row, and Ann's -1200 shows as rank 4 with
        // 1200. All-time orders Ann 300, Me 100 and Cid -900 the same way.
        Assert.Equal("1Me800* 2Cid500 4Ann1200", Rows(b.monthlyTopLeaderboardItems));
        Assert.Equal("1Me800* 2Cid500 4Ann1200", Rows(b.monthlyAroundLeaderboardItems));
        Assert.Equal("1Ann300 2Me100* 4Cid900", Rows(b.allTopLeaderboardItems));
        Assert.Equal("1Ann300 2Me100* 4Cid900", Rows(b.allAroundLeaderboardItems));
        Assert.False(Requesting(b));
    }

    [Fact]
    public void SharedObjectsPlaceOneDamagedForkliftPerLoggedOffPlayer()
    {
        // J builds one logged-off player entry at (x, 0, 2) with the quaternion (0, 1, 0, 0). That
        // is a half turn about y, so each placed forklift faces 180 degrees.
        string J(string n, int x) => $"{{\"displayName\":\"{n}\",\"message\":\"hi {n}\",\"position\":{{\"x\":{x},\"y\":0,\"z\":2}},\"rotation\":{{\"x\":0,\"y\":1,\"z\":0,\"w\":0}}}}";
        // Title data is read from this temp file, which the test rewrites between requests.
        P.TitleDataPath = Path.GetTempFileName();
        File.WriteAllText(P.TitleDataPath, "{\"ObjectPositions\":{}}");
        SignIn("me", "Me");
        GameObject prefab = Engine.Asset("PlayerDamagedForklift");
        Add<PlayerDamagedForklift>(prefab);
        Add<SharedObjectManager>(Obj("SharedObjectManager"), new { playerDamagedPfs = prefab });
        Add<DebugController>(Obj("Debug"));
        Click("Get\nSharedObj");
        Assert.True(PlayFabTitleData.Instance.isReady);
        // With no logged-off players in the title data, nothing is placed.
        Assert.Empty(Object.FindObjectsOfType<PlayerDamagedForklift>());

        File.WriteAllText(P.TitleDataPath, $"{{\"ObjectPositions\":{{}},\"PlayerLogoffPositions\":{{\"playerLogoffPosition\":[{J("Ann", 4)},{J("Bob", -6)}]}}}}");
        Click("Get\nTitleData");
        Assert.True(PlayFabTitleData.Instance.isReady);
        Assert.Equal(2, PlayFabTitleData.Instance.sharedPlayerLogOffPosition.playerLogoffPosition.Length);
        Click("Get\nSharedObj");

        var placed = Object.FindObjectsOfType<PlayerDamagedForklift>();
        // Ann at x 4 and Bob at x -6 each get one forklift carrying their name and message.
        Assert.Equal("Ann hi Ann (4.00, 0.00, 2.00) 180;Bob hi Bob (-6.00, 0.00, 2.00) 180", string.Join(";", placed.Select(f =>
            $"{Get(f, "playerName")} {Get(f, "message")} {f.transform.position} {Mathf.RoundToInt(f.transform.eulerAngles.y)}")));
        File.Delete(P.TitleDataPath);
    }

    [Fact]
    public void SteamGivesTheIdentityStoresTheAchievementPausesAndRefusesTheLicence()
    {
        GameScene s = GameScene.Load();
        PlatformManager.instance.platformType = PlatformManager.PlatformType.Steam;
        // SteamPlatform with an app id sets the platform identity to the Steam persona name and
        // id.
        Add<SteamPlatform>(Obj("SteamPlatform"), new { appId = 1000000u, dontDestroyOnLoad = true });
        GameObject root = Obj("EndingObjects"), canvas = Obj("EndrollCanvas"), center = Obj("CenterText");
        Add<Text>(center);
        Add<EndingManager>(Obj("EndingManager"), new
        {
            endrollCanvas = canvas, endrollCanvasGroup = Add<CanvasGroup>(canvas), centerText = Add<EndrollCenterText>(center),
            endrollTextRectTf = Add<RectTransform>(Obj("EndrollText")), objectRoot = root, impactSound = AudioClip.Create("Impact", 1, 1, 44100, false),
        });
        Add<DebugController>(Obj("Debug"));
        Frames(2);
        Assert.Equal(SteamFriends.GetPersonaName(), PlatformManager.instance.playerName);
        Assert.Equal(SteamUser.GetSteamID().ToString(), PlatformManager.instance.playerID);

        // The first two stores fail, so the achievement is stored only on the third frame after
        // the ending starts.
        SteamUserStats.failStores = 2;
        Click("Start\nEnding");
        Assert.True(root.activeSelf);
        Frames(2);
        Assert.False(SteamUserStats.IsStored("CompleteMission16"));
        Frames();
        Assert.True(SteamUserStats.IsStored("CompleteMission16"));

        // Only an overlay turning active pauses the game, opening the pause canvas and setting
        // time scale 0.
        Callback<GameOverlayActivated_t>.Raise(new GameOverlayActivated_t { m_bActive = 0 });
        Assert.False(PauseManager.Instance.isPause);
        Callback<GameOverlayActivated_t>.Raise(new GameOverlayActivated_t { m_bActive = 1 });
        Assert.True(s.pauseCanvas.activeSelf);
        Assert.Equal(0f, Time.timeScale);

        // Without a licence, the check logs the result and quits.
        Click("Steam\nOwnerCheck");
        Assert.True(Logged("Entitlement result:k_EUserHasLicenseResultDoesNotHaveLicense"));
        Assert.True(Application.hasQuit);
    }

    [Fact]
    public void TheDebugButtonsSaveTheirChangesAndTheLabelsShowTheAxes()
    {
        GameScene s = GameScene.Load();
        Material red = new Material("Red"), plain = new Material("Plain");
        var tank = Add<MeshRenderer>(Obj("Tank", s.player));
        var wheel = Add<MeshRenderer>(Obj("Wheel", s.player));
        var car = Add<ForkliftCarControl>(s.player);
        Add<ForkliftJump>(s.player);
        Add<ForkliftCustomizer>(s.player, new { normalTankMat = plain, redTankMat = red, tankMeshRenderer = tank, normalWheelMat = plain, redWheelMat = red, wheelRenderers = new[] { wheel } });
        Add<DebugController>(Obj("Debug"));
        // These axis values appear in the debug labels as X:0.5 and Y:-1.
        Input.SetAxis("Horizontal", 0.5f);
        Input.SetAxis("Vertical", -1f);
        Frames(2);
        Assert.Equal(new[] { "X:0.5", "Y:-1" }, GUI.Labels);
        Assert.Equal(plain, tank.material);

        int t = GameDefines.GetLogOffTime();
        Click("Check\nTime");
        // The logged time may be one more than t if a second ticks over.
        Assert.True(Logged("Time:" + t) || Logged("Time:" + (t + 1)));
        // The four buttons mark all notes found, all missions cleared, the true end cleared and
        // both power-ups. The power-ups also swap both materials to red and set maxForwardVelocity
        // to 8.
        foreach (string b in new[] { "GetAll\nArchive", "Clear\nAllMission", "Clear\nTrueEnd", "PowerUp\nTankJump" }) Click(b);
        string[] keys = { "FoundArchiveNum_1", "FoundArchiveNum_2", "Mission001_Cleared", "Mission003_Cleared", "IsClearTrueEnd_", "PowerUpTank", "PowerUpJump" };
        Assert.All(keys, k => Assert.True(ObscuredPrefs.GetBool(k)));
        Assert.Equal((red, red, 8f), (tank.material, wheel.material, (float)car.maxForwardVelocity));

        // Deleting play data removes every key the buttons wrote.
        Click("Delete\nPlayData");
        Assert.All(keys, k => Assert.False(ObscuredPrefs.HasKey(k)));
    }

    [Fact]
    public void CallsWithoutASessionTicketDoNothing()
    {
        TitleScene.BuildManagersAndMenus(PlatformManager.PlatformType.Oculus);
        // A board row placed before the calls must be left untouched.
        var old = new LeaderBoardManager.LeaderboardItem { rank = 1, name = "Old" };
        var b = Add<LeaderBoardManager>(Obj("LeaderBoardManager"), new { monthlyTopLeaderboardItems = new List<LeaderBoardManager.LeaderboardItem> { old } });
        Frames(5);
        PlayFabStatsManager.Instance.UpdatePlayerStats(5, "MonthlyScore");
        PlayFabPlayerData.Instance.UpdateUserLogOffData();
        PlayFabTitleData.Instance.GetAllTitleData();
        RequestBoards(b);
        Frames(2);

        // Without a sign-in no request reaches P, and no manager is left busy.
        Assert.Empty(P.Calls);
        Assert.Equal(new[] { old }, b.monthlyTopLeaderboardItems);
        Assert.False(Requesting(b));
        Assert.False(PlayFabStatsManager.Instance.isUpdating || PlayFabPlayerData.Instance.isUpdating || PlayFabTitleData.Instance.isUpdating);
    }

    [Fact]
    public void TheDisplayNameIsLeftAloneWhenItMatchesAndChangedWhenNot()
    {
        SignIn("a", "Ann");
        SignIn("a", "Ann");
        // Skip(3) drops the first sign-in's three calls. The second sign-in, with the same name,
        // only logs in and reads the account.
        Assert.Equal(new[] { "LoginWithCustomID", "GetAccountInfo" }, P.Calls.Skip(3));
        SignIn("a", "Annie");
        // A changed name ends with a display name update.
        Assert.Equal("UpdateUserTitleDisplayName", P.Calls.Last());
        Assert.Equal("Annie", P.GetDisplayName(Fab.playfabID));
        Assert.Equal("Annie", Fab.displayName);
    }

    [Fact]
    public void FailedCallsSetTheFlagsTheCodeSets()
    {
        GameScene.Load();
        SignedIn("p1", "Ann");
        var b = Add<LeaderBoardManager>(Obj("LeaderBoardManager"));
        // The player is signed in, then logged out on P, so every request below fails with
        // NotAuthenticated.
        P.Logout();
        P.Calls.Clear();
        PlayFabPlayerData.Instance.UpdateUserLogOffData();
        PlayFabTitleData.Instance.GetAllTitleData();
        RequestBoards(b);
        Frames();

        // UpdateUserLogOffData sends both a statistic update and a user data update. With the
        // title data request and the four board requests, that makes seven failures, each logged
        // once, and every busy flag ends false.
        Assert.Equal(new[] { "UpdatePlayerStatistics", "UpdateUserData", "GetTitleData", "GetLeaderboard", "GetLeaderboardAroundPlayer", "GetLeaderboard", "GetLeaderboardAroundPlayer" }, P.Calls);
        Assert.Equal(7, Engine.Log.Count(l => l.message.StartsWith("Got an error PlayFab : NotAuthenticated")));
        Assert.False(PlayFabStatsManager.Instance.isUpdating || PlayFabPlayerData.Instance.isUpdating || PlayFabTitleData.Instance.isUpdating);
        Assert.False(PlayFabTitleData.Instance.isReady);
        Assert.False(Requesting(b));
    }
}
