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
}
