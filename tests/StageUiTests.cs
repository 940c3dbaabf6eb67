using System;
using CodeStage.AntiCheat.Storage;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VehiclePhysics;
using VehiclePhysics.UI;
using Xunit;
using static Host;

public class StageUiTests : GameTest
{
    static float PlayerSe(GameScene s) { s.title.mixer.GetFloat("PlayerSE", out float v); return v; }
    static bool Locked() { return Cursor.lockState == CursorLockMode.Locked && !Cursor.visible; }

    /// <summary>Mission 1 as the scene joins it: the item under the mission, the target under the item.</summary>
    static MissionControl Mission(Transform startPos)
    {
        GameObject m = Obj("Mission01"), item = Obj("Item", m), palet = Obj("Palet", item);
        Add<Rigidbody>(palet);
        Add<DeliveryItem>(item, new { paletTf = palet.transform, targetIconCanvas = Obj("TargetIcon", item) });
        return Add<MissionControl>(m, new
        {
            missionNum = 1, deliveryTarget = Obj("Target", item), deliveryGoalObj = Obj("Goal", m),
            questCursor = Obj("QuestCursor", m), missionStartPosTf = startPos,
        });
    }

    static Text CountText()
    {
        Text count = Add<Text>(Obj("FoundNoteCount"));
        Add<FoundNoteCountText>(count.gameObject);
        return count;
    }

    [Fact]
    public void J30_APickedUpNoteIsSavedListedAndShownUntilAKey()
    {
        GameScene s = GameScene.Load();
        Text count = CountText();
        GeneralGameManager.Instance.SetLang(GeneralGameManager.Lang.Japanese);
        Frames(2);
        Assert.Equal("1 / 3", count.text);
        Assert.False(s.archiveList[2].activeSelf);

        ArchiveCollection.Instance.GetArchiveNote(2, true);
        Frames(30);
        Assert.True(ObscuredPrefs.GetBool("FoundArchiveNum_2"));
        Assert.True(s.archiveList[2].activeSelf);
        Assert.Equal("2 / 3", count.text);
        Assert.True(s.getCanvas.activeSelf);
        Assert.Equal("メモ2", s.noteTitle.text);
        Assert.Equal("本文2", s.noteText.text);
        Assert.Equal(1, Played(s.title.seSource, s.noteSound));
        Assert.InRange(s.getGroup.alpha, 0.4f, 0.6f);
        Assert.False(GeneralGameManager.IsControlEnable());

        Seconds(10f);
        Assert.Equal(1f, s.getGroup.alpha);
        Assert.True(GeneralGameManager.isLockControl);
        Press("Jump");
        Seconds(0.5f);
        Assert.InRange(s.getGroup.alpha, 0.4f, 0.6f);
        Seconds(0.6f);
        Assert.False(s.getCanvas.activeSelf);
        Assert.True(GeneralGameManager.IsControlEnable());
    }

    [Fact]
    public void J30_Note0IsAlwaysFoundAndTheLastNoteWithAllMissionsOpensTheFinalMission()
    {
        ObscuredPrefs.SetBool("FoundArchiveNum_1", true);
        for (int i = 1; i <= 15; i++) ObscuredPrefs.SetBool("Mission" + i.ToString("000") + "_Cleared", true);
        GameScene s = GameScene.Load();
        Text count = CountText();
        Frames(3);
        Assert.Equal("2 / 3", count.text);
        Assert.True(s.archiveList[0].activeSelf);
        Assert.True(s.archiveList[1].activeSelf);
        Assert.False(MissionManager.Instance.isFinalMissionOpen);

        ArchiveCollection.Instance.GetArchiveNote(2, true);
        Seconds(4f);
        PressKey(KeyCode.Space);
        Seconds(1.1f);
        Assert.Equal("3 / 3", count.text);
        Assert.True(MissionManager.Instance.isFinalMissionOpen);
    }

    [Fact]
    public void J31_TheListStopsTimeShowsANoteAndGoesBackOnAKeyThenCancelCloses()
    {
        GameScene s = GameScene.Load();
        var open = Add<OpenArchiveListButton>(Obj("ArchiveButton", s.pauseCanvas));
        var show = Add<ShowArchiveButton>(s.archiveList[1], new { num = 1 });
        Frames(2);
        Assert.True(Locked());

        open.Selected();
        Frames(1);
        Assert.True(s.listCanvas.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(-80f, PlayerSe(s));
        Assert.False(Locked());

        show.Show();
        Frames(1);
        Assert.False(s.listCanvas.activeSelf);
        Assert.True(s.getCanvas.activeSelf);
        Assert.Equal("Note 1", s.noteTitle.text);
        Assert.Equal("Message 1", s.noteText.text);
        Assert.Equal(1f, s.getGroup.alpha);
        Seconds(0.3f);
        Press("Cancel");
        Assert.True(s.getCanvas.activeSelf);
        Seconds(0.3f);
        Press("Cancel");
        Assert.True(s.listCanvas.activeSelf);
        Assert.False(s.getCanvas.activeSelf);
        Assert.Equal("Cancel", s.title.seSource.played[^1].name);

        Press("Cancel");
        Assert.False(s.listCanvas.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0f, PlayerSe(s));
        Assert.True(Locked());
    }

    [Fact]
    public void J32_PauseTogglesThePauseMenuWithoutMissionButtonsOutsideAMission()
    {
        GameScene s = GameScene.Load();
        Frames(2);
        Press("Pause");
        Assert.True(PauseManager.Instance.isPause);
        Assert.True(s.pauseCanvas.activeSelf);
        Assert.False(s.missionButtons[0].activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(-80f, PlayerSe(s));
        Assert.Equal("Confirm", s.title.seSource.played[^1].name);
        Assert.False(Locked());

        PauseManager.Instance.RetryMissionButton();
        PauseManager.Instance.AbortMissionButton();
        Assert.True(PauseManager.Instance.isPause);

        Press("Pause");
        Assert.False(s.pauseCanvas.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0f, PlayerSe(s));
        Assert.True(Locked());
    }

    [Fact]
    public void J32_MissionButtonsContinueRetryAndAbort()
    {
        GameScene s = GameScene.Load();
        MissionControl mission = Mission(s.startPositions[1]);
        Frames(3);
        mission.StartMission();
        Seconds(1.1f);

        Press("Pause");
        Assert.True(s.missionButtons[0].activeSelf);
        Assert.True(s.missionButtons[1].activeSelf);
        PauseManager.Instance.ContinueButton();
        Assert.False(s.pauseCanvas.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        Press("Pause");
        PauseManager.Instance.RetryMissionButton();
        Assert.False(PauseManager.Instance.isPause);
        Seconds(1.1f);
        Assert.Equal(s.startPositions[1].position, s.player.transform.position);
        Assert.True(mission.isPlaying);

        Seconds(1.1f);
        Press("Pause");
        PauseManager.Instance.AbortMissionButton();
        Assert.False(s.pauseCanvas.activeSelf);
        Assert.Null(MissionManager.Instance.currentMissionCtrl);
        Assert.False(mission.isPlaying);
        Assert.False(ObscuredPrefs.GetBool("Mission001_isPlaying"));
    }

    [Fact]
    public void J32_PauseIsRefusedDuringMenusTalkLoadingFadesAndEvents()
    {
        GameScene s = GameScene.Load();
        Frames(2);
        var ending = Add<EndingManager>(Obj("EndingManager"));
        ending.enabled = false; // only its flag is read here
        Action<bool>[] states =
        {
            v => GeneralGameManager.isLockControl = v, v => TalkWindowManager.Instance.isShow = v,
            v => SceneLoading.Instance.isLoading = v, v => ScreenFadeCanvas.Instance.isFading = v,
            v => MissionManager.Instance.isShowFailedMenu = v, v => MissionManager.Instance.isShowEvent = v,
            v => ArchiveCollection.Instance.isShowList = v, v => { if (v) ArchiveCollection.Instance.ViewArchive(0, true); else ArchiveCollection.Instance.isViewingNote = v; },
            v => ArchiveCollection.Instance.isShowGetNote = v, v => ending.isEnding = v,
            v => { if (v) HelpManager.Instance.Open(); else HelpManager.Instance.isShow = v; }, v => SettingManager.Instance.isShow = v,
        };
        for (int i = 0; i < states.Length; i++)
        {
            states[i](true);
            Press("Pause");
            // Focus loss is refused in the same states but help and settings.
            if (i < 10) PauseManager.Instance.gameObject.SendMessage("OnApplicationFocus", false);
            Assert.False(s.pauseCanvas.activeSelf, "state " + i);
            states[i](false);
        }
        Press("Pause");
        Assert.True(s.pauseCanvas.activeSelf);
    }

    [Fact]
    public void J32_FocusLossAndAnUnpluggedOrRemovedJoystickPause()
    {
        GameScene s = GameScene.Load();
        Frames(2);
        PauseManager.Instance.gameObject.SendMessage("OnApplicationFocus", false);
        Assert.True(s.pauseCanvas.activeSelf);
        PauseManager.Instance.ContinueButton();

        Input.SetJoystickNames("Pad", "Pad2");
        Frames(2);
        Assert.False(PauseManager.Instance.isPause);
        Input.SetJoystickNames("Pad");
        Frames(1);
        Assert.True(PauseManager.Instance.isPause);
        PauseManager.Instance.ContinueButton();
        Input.SetJoystickNames("");
        Frames(1);
        Assert.True(s.pauseCanvas.activeSelf);
    }

    [Fact]
    public void J33_BackToTitleSavesThePositionAndLoadsTitle()
    {
        GameScene s = GameScene.Load();
        Frames(2);
        s.player.transform.position = new Vector3(7f, 0f, 9f);
        var back = Add<BackToTitleButton>(Obj("BackToTitleButton", s.pauseCanvas));
        Engine.SceneBuilders["Title"] = () => { GameObject post = Obj("PostProcess"); post.tag = "PostProcess"; Add<PostProcessVolume>(post); };
        Press("Pause");
        back.Selected();
        Frames(3);
        Assert.Equal("FactoryInside", ObscuredPrefs.GetString("PlayerStartScene_"));
        Assert.Equal(new Vector3(7f, 0f, 9f), ObscuredPrefs.GetVector3("PlayerStartPos_", Vector3.zero));
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
    }
}
