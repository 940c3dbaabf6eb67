using System.IO;
using System.Linq;
using CodeStage.AntiCheat.Storage;
using PlayFab;
using Steamworks;
using UnityEngine;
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
        P.Logout();
        TitleScene.BuildManagersAndMenus(PlatformManager.PlatformType.Oculus);
        PlatformManager.instance.playerID = id;
        PlatformManager.instance.playerName = name;
        Frames(5);
    }

    static void Click(string button) { GUI.Click(button); Frames(); }

    [Fact]
    public void J38_SignInCreatesTheAccountAndSetsTheDisplayName()
    {
        TitleScene.BuildManagersAndMenus(PlatformManager.PlatformType.Oculus);
        PlatformManager.instance.enableDebug = true;
        Frames(5);
        string id = P.GetPlayFabId("1234567890");
        Assert.NotNull(id);
        Assert.Equal(id, (string)Fab.playfabID);
        Assert.StartsWith(id, (string)Fab.sessionTicket);
        Assert.Equal(System.Environment.MachineName, P.GetDisplayName(id));
        Assert.Equal(System.Environment.MachineName, Fab.displayName);
        Assert.False(Fab.isError);

        P.Logout();
        Fab.GetDisplayName();
        Assert.True(Fab.isError);
        Assert.True(Logged("Got an error PlayFab : NotAuthenticated"));
        Engine.Log.Clear();
    }

    [Fact]
    public void J39_TheDebugButtonStoresTheLogOffTimeAndPosition()
    {
        GameScene s = GameScene.Load();
        PlatformManager.instance.playerID = "p1";
        PlatformManager.instance.playerName = "Ann";
        Add<DebugController>(Obj("Debug"));
        Frames(5);
        s.player.transform.SetPositionAndRotation(new Vector3(3f, 1f, -7f), Quaternion.Euler(0f, 90f, 0f));
        Click("Update\nUserLogoffData");

        string id = Fab.playfabID;
        Assert.InRange(P.GetStatistic(id, "LastLoginTime").Value, GameDefines.GetLogOffTime() - 2, GameDefines.GetLogOffTime());
        Assert.Equal(PlayFab.ClientModels.UserDataPermission.Public, P.GetUserDataPermission(id, "PlayerLogOffPosition"));
        var pos = JsonUtility.FromJson<Pos>(P.GetUserData(id, "PlayerLogOffPosition"));
        Assert.Equal((id, "Ann", "debug test"), (pos.playFabId, pos.displayName, pos.message));
        Assert.Equal(new Vector3(3f, 1f, -7f), pos.GetPosition());
        Assert.Equal(s.player.transform.rotation, pos.GetRotation());
        Assert.False(PlayFabPlayerData.Instance.isUpdating);
        Assert.False(PlayFabStatsManager.Instance.isUpdating);
    }

    [Fact]
    public void J40_TheFourBoardsShowTheStoredScores()
    {
        foreach (var (id, name, month, all) in new[] { ("a", "Ann", -1200, 300), ("b", "Bob", 0, 0), ("c", "Cid", 500, -900), ("d", "Me", 800, 100) })
        {
            SignIn(id, name);
            PlayFabStatsManager.Instance.UpdatePlayerStats(month, "MonthlyScore");
            PlayFabStatsManager.Instance.UpdatePlayerStats(all, "AllScore");
        }
        var b = Add<LeaderBoardManager>(Obj("LeaderBoardManager"));
        b.GetMonthlyTopLeaderboard("MonthlyScore");
        b.GetMonthlyLeaderboardAroundPlayer("MonthlyScore");
        b.GetAllTopLeaderboard("AllScore");
        b.GetAllTopLeaderboardAroundPlayer("AllScore");

        string Rows(System.Collections.Generic.List<LeaderBoardManager.LeaderboardItem> l) =>
            string.Join(" ", l.Select(r => r.rank + r.name + r.value + (r.isMe ? "*" : "")));
        Assert.Equal("1Me800* 2Cid500 4Ann1200", Rows(b.monthlyTopLeaderboardItems));
        Assert.Equal("1Me800* 2Cid500 4Ann1200", Rows(b.monthlyAroundLeaderboardItems));
        Assert.Equal("1Ann300 2Me100* 4Cid900", Rows(b.allTopLeaderboardItems));
        Assert.Equal("1Ann300 2Me100* 4Cid900", Rows(b.allAroundLeaderboardItems));
        Assert.False(b.isRequestingMonthlyTopBoard || b.isRequestingMonthlyAroundBoard || b.isRequestingAllTopBoard || b.isRequestingAllAroundBoard);
    }

    [Fact]
    public void J41_SharedObjectsPlaceOneDamagedForkliftPerLoggedOffPlayer()
    {
        string J(string n, int x) => $"{{\"displayName\":\"{n}\",\"message\":\"hi {n}\",\"position\":{{\"x\":{x},\"y\":0,\"z\":2}},\"rotation\":{{\"x\":0,\"y\":1,\"z\":0,\"w\":0}}}}";
        P.TitleDataPath = Path.GetTempFileName();
        File.WriteAllText(P.TitleDataPath, $"{{\"ObjectPositions\":{{}},\"PlayerLogoffPositions\":{{\"playerLogoffPosition\":[{J("Ann", 4)},{J("Bob", -6)}]}}}}");
        SignIn("me", "Me");
        GameObject prefab = Engine.Asset("PlayerDamagedForklift");
        Add<PlayerDamagedForklift>(prefab);
        Add<SharedObjectManager>(Obj("SharedObjectManager"), new { playerDamagedPfs = prefab });
        Add<DebugController>(Obj("Debug"));
        Click("Get\nTitleData");
        Assert.True(PlayFabTitleData.Instance.isReady);
        Assert.Equal(2, PlayFabTitleData.Instance.sharedPlayerLogOffPosition.playerLogoffPosition.Length);
        Click("Get\nSharedObj");

        var placed = Object.FindObjectsOfType<PlayerDamagedForklift>();
        Assert.Equal("Ann hi Ann (4.00, 0.00, 2.00) 180;Bob hi Bob (-6.00, 0.00, 2.00) 180", string.Join(";", placed.Select(f =>
            $"{Get(f, "playerName")} {Get(f, "message")} {f.transform.position} {Mathf.RoundToInt(f.transform.eulerAngles.y)}")));
        File.Delete(P.TitleDataPath);
    }
}
