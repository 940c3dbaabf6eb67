/*
 * Tests the title scene: start-up against Steam and PlayFab, the switch between prompt and menu,
 * and the object shown once the true end is saved.
 */
using CodeStage.AntiCheat.Storage;
using UnityEngine;
using Xunit;

public class TitleTests : GameTest
{
    [Fact]
    public void TheStartQuitsAfterTheRefusedEntitlement()
    {
        TitleScene.Build();
        // Runs for up to 5 s. After the refused license check the app should quit between 1 and
        // 1.5 s of unscaled time.
        Engine.RunUntilQuit(5f, false);

        Assert.True(Application.hasQuit);
        Assert.InRange(Time.unscaledTime, 1f, 1.5f);
        Assert.True(Logged("Entitlement result:k_EUserHasLicenseResultDoesNotHaveLicense"));
        // The player name and ID come from Steam, and PlayFab gets an ID and the same display
        // name.
        Assert.Equal(Steamworks.SteamFriends.GetPersonaName(), PlatformManager.instance.playerName);
        Assert.Equal(Steamworks.SteamUser.GetSteamID().ToString(), PlatformManager.instance.playerID);
        Assert.False(string.IsNullOrEmpty(PlayFabManager.Instance.playfabID));
        Assert.Equal(PlatformManager.instance.playerName, PlayFabManager.Instance.displayName);
    }

    [Fact]
    public void AnyKeyOpensTheMenuAndCancelGoesBackToThePrompt()
    {
        TitleScene s = TitleScene.BuildManagersAndMenus(PlatformManager.PlatformType.Oculus);
        Frames(2);
        Assert.True(s.prompt.activeSelf);
        Assert.False(s.menuList.activeSelf);
        Assert.True(s.defaultObj.activeSelf);
        Assert.False(s.afterTrueEndObj.activeSelf);

        // Any key, here Jump, hides the prompt and opens the menu with the Confirm sound.
        Press("Jump");
        Assert.False(s.prompt.activeSelf);
        Assert.True(s.menuList.activeSelf);
        Assert.Equal("Confirm", s.seSource.played[^1].name);

        Press("Cancel");
        Assert.True(s.prompt.activeSelf);
        Assert.False(s.menuList.activeSelf);
    }

    [Fact]
    public void TheTitleShowsTheAfterTrueEndObjectOnceTheTrueEndIsSaved()
    {
        // The saved true-end flag replaces the default object with the after-true-end one.
        ObscuredPrefs.SetBool("IsClearTrueEnd_", true);
        TitleScene s = TitleScene.BuildManagersAndMenus(PlatformManager.PlatformType.Oculus);
        Frames(2);
        Assert.False(s.defaultObj.activeSelf);
        Assert.True(s.afterTrueEndObj.activeSelf);
    }
}
