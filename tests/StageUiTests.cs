/*
 * Tests the stage's UI and game-state rules by loading the game scene or building bare objects,
 * stepping frames or seconds, and feeding named buttons, keys or axes. Assertions then read
 * canvases, ObscuredPrefs values, Time.timeScale, mixer parameters and the cursor state. The areas
 * covered are archive notes, the pause menu and its mission buttons, the states that refuse a
 * pause, returning to the title, minimap icons, the wind city tour, menu selection, platform
 * managers, vehicle pausing and time formatting.
 */
using System;
using CodeStage.AntiCheat.Storage;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VehiclePhysics;
using VehiclePhysics.UI;
using Xunit;
using static Host;
using Platform = PlatformManager.PlatformType;

public class StageUiTests : GameTest
{
    /// <summary>
    /// Returns whatever GetFloat writes for PlayerSE and ignores its bool result. The list tests
    /// expect -80 while the list is open and 0 once it closes.
    /// </summary>
    static float PlayerSe(GameScene s) { s.title.mixer.GetFloat("PlayerSE", out float v); return v; }
    static PauseManager Pm => PauseManager.Instance;
    /// <summary>
    /// Counts as locked only when the cursor is locked and hidden. A locked cursor that is still
    /// visible counts as free.
    /// </summary>
    static bool Locked() { return Cursor.lockState == CursorLockMode.Locked && !Cursor.visible; }

    // Mission 1 as the scene joins it: the item under the mission, the target under the item.
    static MissionControl Mission(Transform startPos)
    {
        // Palet and Target are created under Item, and Item is created under Mission01.
        GameObject m = Obj("Mission01"), item = Obj("Item", m);
        Add<DeliveryItem>(item, new { paletTf = Add<Rigidbody>(Obj("Palet", item)).transform, targetIconCanvas = Obj("TargetIcon", item) });
        // missionNum 1 matches the three-digit key Mission001_isPlaying that the abort test reads
        // back.
        return Add<MissionControl>(m, new
        {
            missionNum = 1, deliveryTarget = Obj("Target", item), deliveryGoalObj = Obj("Goal", m),
            questCursor = Obj("QuestCursor", m), missionStartPosTf = startPos,
        });
    }

    [Fact]
    public void APickedUpNoteIsSavedListedShownUntilAKeyAndTheLastOpensTheFinalMission()
    {
        // Note 1 and the missions but the last found before; note 0 counts always.
        ObscuredPrefs.SetBool("FoundArchiveNum_1", true);
        // ToString("000") pads the number to three digits, so i = 7 writes Mission007_Cleared.
        for (int i = 1; i <= 15; i++) ObscuredPrefs.SetBool("Mission" + i.ToString("000") + "_Cleared", true);
        GameScene s = GameScene.Load();
        Text count = Add<Text>(Obj("NoteCount"));
        Add<FoundNoteCountText>(count.gameObject);
        GeneralGameManager.Instance.SetLang(GeneralGameManager.Lang.Japanese);
        Frames(3);
        // Notes 0 and 1 are found out of three, which gives the text 2 / 3.
        Assert.Equal("2 / 3", count.text);
        // List entries follow the found flags, so entry 0 shows and entry 2 stays hidden until
        // note 2 is picked up.
        Assert.True(s.archiveList[0].activeSelf);
        Assert.False(s.archiveList[2].activeSelf);
        Assert.False(MissionManager.Instance.isFinalMissionOpen);

        // Picking up note 2 should save its flag, show its list entry, update the count and start
        // fading in the pickup view.
        ArchiveCollection.Instance.GetArchiveNote(2, true);
        Frames(30);
        Assert.True(ObscuredPrefs.GetBool("FoundArchiveNum_2"));
        Assert.True(s.archiveList[2].activeSelf);
        Assert.Equal("3 / 3", count.text);
        // Japanese was set before the pickup, so the title and body come from the Japanese
        // strings.
        Assert.Equal("メモ2", s.noteTitle.text);
        Assert.Equal("本文2", s.noteText.text);
        // After 30 frames the group is only partway faded in, and the range allows for frame
        // timing.
        Assert.InRange(s.getGroup.alpha, 0.4f, 0.6f);

        // Once the fade has finished, the view stays up with control locked until a key is
        // pressed.
        Seconds(10f);
        Assert.Equal(1f, s.getGroup.alpha);
        Assert.True(GeneralGameManager.isLockControl);
        Press("Jump");
        // The 1.1 s wait covers the closing before the canvas and control are checked.
        Seconds(1.1f);
        Assert.False(s.getCanvas.activeSelf);
        Assert.True(GeneralGameManager.IsControlEnable());
        // Finding the last note opens the final mission, because every earlier mission is already
        // marked cleared.
        Assert.True(MissionManager.Instance.isFinalMissionOpen);
    }

    [Fact]
    public void TheListStopsTimeShowsANoteAndGoesBackOnAKeyThenCancelCloses()
    {
        GameScene s = GameScene.Load();
        // The archive button sits under the pause canvas, and list entry 1 gets a show button for
        // note 1.
        var open = Add<OpenArchiveListButton>(Obj("ArchiveButton", s.pauseCanvas));
        var show = Add<ShowArchiveButton>(s.archiveList[1], new { num = 1 });
        Frames(2);
        // Opening the list is expected to stop time, set PlayerSE to -80 and free the cursor.
        open.Selected();
        Frames(1);
        Assert.True(s.listCanvas.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(-80f, PlayerSe(s));
        Assert.False(Locked());

        // Showing note 1 replaces the list with the note view and its text.
        show.Show();
        Frames(1);
        Assert.False(s.listCanvas.activeSelf);
        Assert.Equal("Message 1", s.noteText.text);
        // Each Cancel comes after a 0.3 s wait. After the first Cancel the note canvas is still
        // active, and only the second one returns to the list with the Cancel sound.
        Seconds(0.3f);
        Press("Cancel");
        Assert.True(s.getCanvas.activeSelf);
        Seconds(0.3f);
        Press("Cancel");
        Assert.True(s.listCanvas.activeSelf);
        Assert.Equal("Cancel", s.title.seSource.played[^1].name);

        // A Cancel on the list closes it and undoes each pause effect: time scale 1, PlayerSE 0
        // and the cursor locked again.
        Press("Cancel");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0f, PlayerSe(s));
        Assert.True(Locked());
    }

    [Fact]
    public void PauseTogglesThePauseMenuAlsoOnFocusLossAndAnUnpluggedJoystick()
    {
        GameScene s = GameScene.Load();
        Frames(2);
        // Outside a mission the pause menu opens with mission button 0 hidden and plays the
        // Confirm sound.
        Press("Pause");
        Assert.True(s.pauseCanvas.activeSelf);
        Assert.False(s.missionButtons[0].activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("Confirm", s.title.seSource.played[^1].name);
        Assert.False(Locked());
        // With no mission running, retry and abort are called and the game must stay paused.
        Pm.RetryMissionButton();
        Pm.AbortMissionButton();
        Assert.True(Pm.isPause);
        Press("Pause");
        Assert.False(s.pauseCanvas.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Locked());

        // Sends the same message Unity sends on focus loss, which opens the pause menu.
        Pm.gameObject.SendMessage("OnApplicationFocus", false);
        Assert.True(s.pauseCanvas.activeSelf);
        Pm.ContinueButton();
        // Going to two joystick names leaves the game running. Dropping back to one name then
        // pauses it.
        Input.SetJoystickNames("Pad", "Pad2");
        Frames(2);
        Assert.False(Pm.isPause);
        Input.SetJoystickNames("Pad");
        Frames(1);
        Assert.True(Pm.isPause);
        Pm.ContinueButton();
        // Replacing the names with a single empty one also pauses again.
        Input.SetJoystickNames("");
        Frames(1);
        Assert.True(Pm.isPause);
    }

    [Fact]
    public void MissionButtonsContinueRetryAndAbort()
    {
        GameScene s = GameScene.Load();
        // The mission starts from startPositions[1], which the retry check later compares against.
        MissionControl mission = Mission(s.startPositions[1]);
        Frames(3);
        mission.StartMission();
        Seconds(1.1f);

        Press("Pause");
        // During a mission, mission button 1 is shown in the pause menu.
        Assert.True(s.missionButtons[1].activeSelf);
        Pm.ContinueButton();
        Assert.Equal(1f, Time.timeScale);

        Press("Pause");
        // Retry unpauses at once. After the wait the player is back at the mission start and the
        // mission is still playing.
        Pm.RetryMissionButton();
        Assert.False(Pm.isPause);
        Seconds(1.1f);
        Assert.Equal(s.startPositions[1].position, s.player.transform.position);
        Assert.True(mission.isPlaying);

        Seconds(1.1f);
        Press("Pause");
        // Abort clears the current mission, stops it and clears its saved isPlaying flag.
        Pm.AbortMissionButton();
        Assert.Null(MissionManager.Instance.currentMissionCtrl);
        Assert.False(mission.isPlaying);
        Assert.False(ObscuredPrefs.GetBool("Mission001_isPlaying"));
    }

    [Fact]
    public void PauseIsRefusedDuringMenusTalkLoadingFadesAndEvents()
    {
        GameScene s = GameScene.Load();
        Frames(2);
        var ending = Add<EndingManager>(Obj("EndingManager"));
        ending.enabled = false; // only its flag is read
        MissionManager m = MissionManager.Instance;
        ArchiveCollection a = ArchiveCollection.Instance;
        // Each entry sets or clears one state that should block pausing. Order matters because the
        // focus check stops at index 10. The note view is entered through ViewArchive and help
        // through Open, but both are cleared through their flags.
        Action<bool>[] states =
        {
            v => GeneralGameManager.isLockControl = v, v => TalkWindowManager.Instance.isShow = v,
            v => SceneLoading.Instance.isLoading = v, v => ScreenFadeCanvas.Instance.isFading = v,
            v => m.isShowFailedMenu = v, v => m.isShowEvent = v,
            v => a.isShowList = v, v => { if (v) a.ViewArchive(0, true); else a.isViewingNote = v; },
            v => a.isShowGetNote = v, v => ending.isEnding = v,
            v => { if (v) HelpManager.Instance.Open(); else HelpManager.Instance.isShow = v; }, v => SettingManager.Instance.isShow = v,
        };
        for (int i = 0; i < states.Length; i++)
        {
            // One state is set at a time and cleared after its check, so each assert, labelled
            // with its index, tests a single blocker.
            states[i](true);
            Press("Pause");
            // Focus loss is refused in the same states but help and settings.
            if (i < 10) Pm.gameObject.SendMessage("OnApplicationFocus", false);
            Assert.False(s.pauseCanvas.activeSelf, "" + i);
            states[i](false);
        }
        // With every state cleared, pause works again, which shows the loop left nothing set.
        Press("Pause");
        Assert.True(s.pauseCanvas.activeSelf);
    }

    [Fact]
    public void BackToTitleSavesThePositionAndLoadsTitle()
    {
        GameScene s = GameScene.Load();
        Frames(2);
        s.player.transform.position = new Vector3(7f, 0f, 9f);
        var back = Add<BackToTitleButton>(Obj("BackToTitleButton", s.pauseCanvas));
        // Loading Title runs this builder, so the active scene can be checked by name.
        Engine.SceneBuilders["Title"] = () => PostProcess();
        Press("Pause");
        back.Selected();
        Frames(3);
        // The saved scene name is FactoryInside, and the player's moved position is saved exactly.
        Assert.Equal("FactoryInside", ObscuredPrefs.GetString("PlayerStartScene_"));
        Assert.Equal(new Vector3(7f, 0f, 9f), ObscuredPrefs.GetVector3("PlayerStartPos_", Vector3.zero));
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void FullMapTogglesAndTheIconsFollowAndScale()
    {
        GameScene s = GameScene.Load();
        // Icons in the full map should scale by this multiplier, giving Vector3.one * 2.
        MapManager.Instance.iconSizeMlpInFullMap = 2f;
        GameObject cam = Obj("MinimapCamera"), note = Obj("NoteIcon");
        cam.transform.position = new Vector3(0f, 50f, 0f);
        Add<MinimapCamPosAdjust>(cam);
        Transform player = Add<MinimapPlayerIcon>(Obj("PlayerIcon", s.player)).transform;
        Add<MinimapNoteIcon>(note);
        MissionControl mission = Mission(s.startPositions[0]);
        Transform target = Add<MinimapTargetPosAdjust>(Obj("TargetIcon"), new { targetTf = mission.deliveryTarget.transform }).transform;
        GameObject missionIcon = Obj("Icon", Obj("MissionIcon", mission.gameObject));
        Add<MissionMiniMapIcon>(missionIcon.transform.parent.gameObject, new { iconObj = missionIcon });
        Frames(3);
        s.player.transform.SetPositionAndRotation(new Vector3(10f, 0f, 20f), Quaternion.Euler(0f, 90f, 0f));
        mission.deliveryTarget.transform.position = new Vector3(-4f, 2f, 6f);
        Frames(1);
        // The camera keeps its height of 50 and follows the player in x and z, so a player at (10,
        // 0, 20) gives (10, 50, 20).
        Assert.Equal(new Vector3(10f, 50f, 20f), cam.transform.position);
        // Icons are flattened to y 0.1, so the target at (-4, 2, 6) ends up at (-4, 0.1, 6).
        Assert.Equal(new Vector3(10f, 0.1f, 20f), player.position);
        // The player icon also turns with the player, here 90 degrees about y.
        Assert.Equal(s.player.transform.forward, player.forward);
        Assert.Equal(new Vector3(-4f, 0.1f, 6f), target.position);
        Assert.Equal(0.1f, note.transform.position.y);

        // The full map hides the minimap and scales all four icon kinds. Pressing again brings the
        // minimap back.
        Press("FullMap");
        Assert.False(s.miniMap.activeSelf);
        foreach (Transform icon in new[] { player, target, note.transform, missionIcon.transform.parent })
            Assert.Equal(Vector3.one * 2f, icon.localScale);
        Press("FullMap");
        Assert.True(s.miniMap.activeSelf);
    }

    [Fact]
    public void TheWindCityTourPlaysOnceAndIsSavedAsSeen()
    {
        GameScene s = GameScene.Load();
        GameObject canvas = Obj("LogoCanvas"), tour = Obj("WindCityOverview");
        Add<CanvasGroup>(canvas);
        Add<CanvasGroupAlpha>(canvas);
        AudioSource source = Add<AudioSource>(tour);
        // Makes a one-second mono clip: 44100 samples at 44100 Hz.
        var logo = AudioClip.Create("Logo", 44100, 1, 44100, false);
        GameObject[] cams = { Obj("Cam0"), Obj("Cam1"), Obj("Cam2"), Obj("Cam3") };
        var fields = new { canvasRoot = canvas, mixer = s.title.mixer, logoSound = logo, overviewCams = cams };
        Add<WindCityOverview>(tour, fields);
        // At 3 s the tour shows its first camera, SeOffset is at -80 and the minimap is hidden.
        Seconds(3f);
        Assert.True(cams[0].activeSelf);
        s.title.mixer.GetFloat("SeOffset", out float offset);
        Assert.Equal(-80f, offset);
        Assert.False(s.miniMap.activeSelf);
        // By 16 s the last camera and the logo canvas are up, and the logo has played exactly
        // once.
        Seconds(13f);
        Assert.True(cams[3].activeSelf);
        Assert.True(canvas.activeSelf);
        Assert.Equal(1, Played(source, logo));
        // By 28 s the tour is over. Reading the flag with a default of true proves that false was
        // actually written.
        Seconds(12f);
        Assert.True(s.miniMap.activeSelf);
        Assert.False(ObscuredPrefs.GetBool("WindcityFirstTime", true));
        Assert.True(GeneralGameManager.IsControlEnable());

        // With the flag saved, a second tour using the same fields is expected not to turn the
        // first camera on.
        Add<WindCityOverview>(Obj("NextVisit"), fields);
        Seconds(3f);
        Assert.False(cams[0].activeSelf);
    }

    [Fact]
    public void CursorLockFirstItemSelectionAndClosingPanels()
    {
        GameScene.Load();
        GameObject menu = Obj("Menu"), follower0 = Obj("Follower0"), onStart = Obj("Panel");
        GameObject item0 = Obj("Item0", menu), closeItem = Obj("Background", menu);
        // Item0 is the first item, so navigation input selects it and turns its follower on.
        Add<ChangeSelect>(item0, new { isFirstItem = true, enableObjIfSelected = follower0 });
        var close = Add<CloseOnKeyOrClick>(menu, new { closeItem });
        Add<CloseOnStart>(onStart);
        Frames(2);
        // CloseOnStart has hidden its object, and the follower stays off while nothing is
        // selected.
        Assert.False(onStart.activeSelf);
        Assert.False(follower0.activeSelf);

        // Mouse movement locks the cursor, but locked control frees it even while the mouse keeps
        // moving.
        Input.SetAxis("Mouse X", 2f);
        Frames(1);
        Assert.True(Locked());
        GeneralGameManager.isLockControl = true;
        Frames(1);
        Assert.False(Locked());
        // Vertical input alone locks the cursor again and selects the first item.
        Input.SetAxis("Mouse X", 0f);
        Input.SetAxis("Vertical", -1f);
        Frames(2);
        Assert.True(Locked());
        Assert.Same(item0, EventSystem.current.currentSelectedGameObject);
        Assert.True(follower0.activeSelf);

        // A click whose raycast hits the close item closes the menu, and Escape does the same.
        close.OnPointerClick(new PointerEventData { pointerCurrentRaycast = new RaycastResult { gameObject = closeItem } });
        Assert.False(menu.activeSelf);
        menu.SetActive(true);
        PressKey(KeyCode.Escape);
        Assert.False(menu.activeSelf);
    }

    [Fact]
    public void OnePlatformManagerIsKeptWithOnlyItsPlatformsRigAndContent()
    {
        // Two managers are created. The PS4 one is expected to outlive the Steam one across a
        // scene load.
        Add<PlatformManager>(Obj("PlatformManager"), new { platformType = Platform.PS4, enableDebug = true });
        Add<PlatformManager>(Obj("PlatformManager"), new { platformType = Platform.Steam });
        // The PSVR rig starts inactive. On PS4 it is switched on and the other two rigs are
        // destroyed.
        GameObject[] rigs = { Obj("OpenVR"), Obj("OculusRift"), Obj("PSVR", null, false) };
        Add<PlatformSpecific>(Obj("Player"), new { playerOpenVR = rigs[0], playerOculusRift = rigs[1], playerPSVR = rigs[2] });
        GameObject steamOnly = Obj("SteamOnly"), oculusOnly = Obj("OculusOnly"), ps4Only = Obj("PS4Only");
        Add<PlatformSpecificContent>(steamOnly, new { platform = Platform.Steam, destroyIfUnmatch = true });
        Add<PlatformSpecificContent>(oculusOnly, new { platform = Platform.Oculus });
        Add<PlatformSpecificContent>(ps4Only, new { platform = Platform.PS4 });
        Frames(1);
        // Unity's bool conversion treats destroyed objects as false, so this holds only if all
        // three are destroyed.
        Assert.False(rigs[0] || rigs[1] || steamOnly);
        Assert.True(rigs[2].activeSelf);
        // Unmatched content without destroyIfUnmatch is only deactivated, and matching content
        // stays active.
        Assert.False(oculusOnly.activeSelf);
        Assert.True(ps4Only.activeSelf);

        SceneManager.LoadScene("Stage");
        Frames(1);
        // After the scene load exactly one manager remains: the PS4 one, with the fixed ID and the
        // machine name as player name.
        Assert.Equal(Platform.PS4, Assert.Single(UnityEngine.Object.FindObjectsOfType<PlatformManager>()).platformType);
        Assert.Equal("1234567890", PlatformManager.instance.playerID);
        Assert.Equal(Environment.MachineName, PlatformManager.instance.playerName);
    }

    [Fact]
    public void PauseVehicleFreezesTheBodyAndRestoresItsMotion()
    {
        GameObject car = Obj("Car");
        Rigidbody body = Add<Rigidbody>(car, new { velocity = new Vector3(0f, 0f, 5f), angularVelocity = Vector3.up });
        VehicleBase vehicle = Add<VehicleBase>(car);
        var pause = Add<PauseVehicle>(car);
        // P toggles the pause, which makes the body kinematic and marks the vehicle as paused.
        PressKey(KeyCode.P);
        Frames(1);
        Assert.True(body.isKinematic);
        Assert.True(vehicle.paused);
        // The velocities are zeroed while paused, so the restored values must come from what was
        // kept at pause time.
        body.velocity = body.angularVelocity = Vector3.zero;

        // Clearing the pause field is enough to resume on the next frame.
        pause.pause = false;
        Frames(1);
        Assert.False(body.isKinematic);
        Assert.False(vehicle.paused);
        Assert.Equal(new Vector3(0f, 0f, 5f), body.velocity);
        Assert.Equal(Vector3.up, body.angularVelocity);
    }

    [Fact]
    public void SecondsShowAsMinutesAndPaddedSeconds()
    {
        // 125.7 s is 2 minutes and 5.7 s, shown as 2:05 with the fraction dropped. 600 s shows as
        // 10:00, with seconds padded to two digits.
        Assert.Equal("2:05", 125.7f.ToTime());
        Assert.Equal("10:00", 600f.ToTime());
    }
}
