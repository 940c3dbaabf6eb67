/*
 * Drives the mission flow through a built game scene. Each test assembles mission objects with
 * Mission and Final and may preset progress in ObscuredPrefs. It then sends the trigger messages
 * the physics engine would send, advances time with Frames and Seconds, and checks scene state and
 * the saved flags. Enter starts a mission from its start trigger, Stay feeds the goal a run of
 * stay messages, and Saved reads the per-mission flags. Load must run before any builder, because
 * Tag gives the scene's player the collider that Enter sends by default. Talk replaces the scene's
 * talk data so that talk steps can name their own ids.
 */
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Host;

public class MissionTests : GameTest
{
    /// <summary>
    /// The scene from the latest Load. Its player, canvases and talk widgets are what the
    /// assertions read.
    /// </summary>
    GameScene s;
    /// <summary>
    /// The player's collider, which Enter passes when no other collider is given. Tag sets it again
    /// after a scene load, because the new scene has its own player.
    /// </summary>
    Collider pc;

    /// <summary>One mission's parts.</summary>
    class M { public MissionControl c; public GameObject trigger, cursor, goal, pallet, load, icon; public Collider palletCol, loadCol; public DeliveryItem item; public Transform start; }

    void Load() { s = GameScene.Load(); Tag(); }
    void Tag() { pc = Add<BoxCollider>(s.player); }

    void Talk(params string[] ids)
    {
        // Each id yields one item whose name and message carry the id, so "a" shows as "Name a" in
        // English and "名前a" in Japanese. The Japanese message is long enough that it is still
        // being typed half a second after the talk opens.
        s.talkData.items = ids.Select(id => new TalkTextData.Item
        {
            id = id, name_en = "Name " + id, name_ja = "名前" + id,
            message_en = "Message " + id + " typed letter by letter", message_ja = "本文" + id + "を一文字ずつ打ち込んでいく長いメッセージです",
        }).ToArray();
    }

    /// <summary>
    /// Builds one talk step, where a nonzero auto becomes its autoNextTime in seconds. The event
    /// tests pass a null id with an object so that the step activates that object.
    /// </summary>
    static TalkStep T(string id, float auto = 0f, GameObject obj = null) { return new TalkStep { msgId = id, autoNextTime = auto, activateObject = obj }; }

    /// <summary>A MissionControl with its start trigger, quest cursor, start position, DeliveryItem (pallet with its checker, one load), goal and map icon.</summary>
    M Mission(int num, TalkStep[] start = null, TalkStep[] end = null, int need = 0, MissionControl next = null, object goal = null)
    {
        var m = new M();
        GameObject root = Obj("Mission" + num);
        // Roots sit 100 units apart on x. Mission 2's root is at x 200, and its goal, 30 units
        // along z from the root, is at (200, 0, 30).
        root.transform.position = new Vector3(num * 100, 0f, 0f);
        m.trigger = Obj("StartTrigger", root);
        Add<BoxCollider>(m.trigger, new { isTrigger = true });
        Add<MissionStartTrigger>(m.trigger);
        m.cursor = Obj("QuestCursor", root);
        m.start = Obj("StartPos", root).transform;
        // The start position lies 5 units behind the root. Retry and a resumed mission put the
        // player here.
        m.start.localPosition = new Vector3(0f, 0f, -5f);
        GameObject itemObj = Obj("DeliveryItem", root);
        m.pallet = Obj("Pallet", itemObj);
        m.pallet.transform.localPosition = new Vector3(0f, 0f, 10f);
        Add<Rigidbody>(m.pallet);
        m.palletCol = Add<BoxCollider>(Obj("PalletBox", m.pallet));
        m.load = Obj("Load", itemObj);
        m.load.transform.localPosition = new Vector3(0f, 1f, 10f);
        // The load starts asleep because the goal treats an awake load as not yet at rest, as the
        // last goal test shows.
        Add<Rigidbody>(m.load, new { sleeping = true });
        m.loadCol = Add<BoxCollider>(Obj("LoadBox", m.load));
        // The checker is a trigger under the pallet that lists the load. An exit message from it
        // starts the mission's failure countdown.
        GameObject checker = Obj("Checker", m.pallet);
        Add<BoxCollider>(checker, new { isTrigger = true });
        m.item = Add<DeliveryItem>(itemObj, new
        {
            targetIconCanvas = Obj("TargetIcon", itemObj), guideArrow = Obj("GuideArrow", itemObj), paletTf = m.pallet.transform,
            barrelTfs = new[] { m.load.transform }, deliveryItemChecker = Add<DeliveryItemChecker>(checker, new { targetList = new List<GameObject> { m.load } }),
        });
        m.goal = Obj("Goal", root);
        m.goal.transform.localPosition = new Vector3(0f, 0f, 30f);
        // When goal is given, the final-mission goal is added and filled from that object's
        // members instead of a plain DeliveryGoal.
        if (goal == null) Add<DeliveryGoal>(m.goal); else Add<DeliveryGoalFinalMission>(m.goal, goal);
        GameObject mapIcon = Obj("MapIcon", root);
        m.icon = Obj("Icon", mapIcon);
        Add<MissionMiniMapIcon>(mapIcon, new { iconObj = m.icon });
        // need names the mission that must be cleared first; with 0 the mission starts freely, as
        // Mission(1) does throughout.
        m.c = Add<MissionControl>(root, new
        {
            missionNum = num, needClearMissionNum = need, questCursor = m.cursor, deliveryTarget = m.pallet, startTalkSteps = start ?? new TalkStep[0],
            endTalkSteps = end ?? new TalkStep[0], autoStartNextMission = next, missionStartPosTf = m.start, deliveryGoalObj = m.goal,
        });
        return m;
    }

    M final;
    GameObject barricade, liftTrigger, elevatorCam;
    Transform lift;
    /// <summary>
    /// One clip serves both the elevator's move sound and the final mission's activation sound, so
    /// Played counts for it are checked per audio source.
    /// </summary>
    AudioClip sound = AudioClip.Create("Sound", 44100, 1, 44100, false);

    /// <summary>Mission 16 with FinalMissionActivate, its barricade, camera and the elevator with its ride trigger.</summary>
    void Final()
    {
        final = Mission(16);
        GameObject liftObj = Obj("Lift", Obj("Shaft"));
        lift = liftObj.transform;
        // The lift starts at local y 312.95, and upperLocalPos makes 320 the top of its ride.
        lift.localPosition = new Vector3(0f, 312.95f, 0f);
        Add<Rigidbody>(liftObj);
        Add<AudioSource>(liftObj);
        liftTrigger = Obj("LiftTrigger", liftObj);
        Add<ElevatorTrigger>(liftTrigger);
        Add<ElevatorPlatform>(liftObj, new
        {
            upperLocalPos = new Vector3(0f, 320f, 0f), playerRidePosTf = Obj("RidePos", liftObj).transform,
            moveAnimCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f), rideCam = Obj("RideCam"), moveSound = sound,
        });
        barricade = Obj("Barricade");
        // The elevator camera starts inactive, and the opening sequence switches it on.
        elevatorCam = Obj("ElevatorCam", null, false);
        Add<FinalMissionActivate>(Obj("FinalMissionActivate"), new
        {
            elavatorTrigger = liftTrigger, missionStartTrigger = final.trigger, elevatorCam, barricadeObj = barricade,
            activateSound = sound, elevatorPlatformTf = lift, animCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f),
        });
    }

    static void SaveProgress(int missingMission, int missingNote)
    {
        // Marks missions 1 to 15 cleared except missingMission, and notes 1 and 2 found except
        // missingNote, so 0 leaves nothing missing. For i 7 the key is Mission007_Cleared.
        for (int i = 1; i <= 15; i++) ObscuredPrefs.SetBool(string.Format("Mission{0:000}_Cleared", i), i != missingMission);
        for (int i = 1; i <= 2; i++) ObscuredPrefs.SetBool("FoundArchiveNum_" + i, i != missingNote);
    }

    /// <summary>
    /// Sends the start trigger's enter message directly instead of moving a body into it.
    /// </summary>
    void Enter(M m, Collider c = null) { m.trigger.SendMessage("OnTriggerEnter", c ?? pc); }

    /// <summary>The pallet rests in the goal: the physics engine's stay message each frame.</summary>
    void Stay(M m, float seconds)
    {
        // Turns seconds into stay messages at 60 per second, with one frame after each: 1.05 gives
        // 63 messages and 0.2 gives 12.
        for (int i = 0; i < Mathf.RoundToInt(seconds * 60f); i++) { m.goal.SendMessage("OnTriggerStay", m.palletCol); Frames(); }
    }

    /// <summary>
    /// For num 3 and flag Cleared the key is Mission003_Cleared, the same pattern SaveProgress
    /// writes.
    /// </summary>
    static bool Saved(int num, string flag) { return ObscuredPrefs.GetBool(string.Format("Mission{0:000}_{1}", num, flag)); }

    [Fact]
    public void TheTriggerStartsTheMissionWithItsTalkInTheCurrentLanguage()
    {
        Load();
        Talk("a", "b");
        GeneralGameManager.Instance.SetLang(GeneralGameManager.Lang.Japanese);
        // Step a waits for input, while step b moves on after 2 seconds.
        M m = Mission(1, new[] { T("a"), T("b", 2f) });
        // The full Japanese text of a, used to tell partial typing from complete typing.
        string ja = s.talkData.items[0].message_ja;
        Frames(3);
        // Before the mission starts, the pallet is held kinematic and the goal is hidden.
        Assert.True(m.pallet.GetComponent<Rigidbody>().isKinematic && !m.goal.activeSelf);

        Enter(m);
        Seconds(0.5f);
        Assert.True(s.talkCanvas.activeSelf);
        Assert.Equal("名前a", s.talkName.text);
        Assert.StartsWith("本文a", s.talkText.text);
        // Half a second in, the text is still being typed, so it begins like the full message but
        // does not yet match it.
        Assert.NotEqual(ja, s.talkText.text);
        Assert.True(Saved(1, "isPlaying"));
        Assert.False(GeneralGameManager.IsControlEnable());
        Assert.True(!m.pallet.GetComponent<Rigidbody>().isKinematic && m.goal.activeSelf);

        Seconds(0.6f);
        // The first Fall press completes the typing of a, and the second press moves on to b.
        Press("Fall");
        Frames();
        Assert.Equal(ja, s.talkText.text);
        Press("Fall");
        Assert.Equal("名前b", s.talkName.text);
        // After b's 2-second auto advance the talk closes, yet control stays off for about another
        // half second.
        Seconds(3.5f);
        Assert.False(s.talkCanvas.activeSelf);
        Assert.False(GeneralGameManager.IsControlEnable());
        Seconds(0.6f);
        Assert.True(GeneralGameManager.IsControlEnable());
    }

    [Fact]
    public void TheLoadRestingAtTheGoalClearsTheMissionAndStartsTheNext()
    {
        Load();
        Talk("end");
        M next = Mission(2);
        // Mission 1 names mission 2 as autoStartNextMission, and its end talk advances on its own
        // after 1 second.
        M m = Mission(1, end: new[] { T("end", 1f) }, next: next.c);
        // The clear count text is built inactive and is read only after it is enabled at the end.
        GameObject count = Obj("ClearCount", null, false);
        Text countText = Add<Text>(count);
        Add<ClearMissionCountText>(count);
        Frames(3);
        Enter(m);
        Seconds(1.1f);

        // 63 stay messages, just over a second at rest, are enough to clear the mission.
        Stay(m, 1.05f);
        Assert.True(Saved(1, "Cleared") && !Saved(1, "isPlaying") && s.completeCanvas.activeSelf);
        Assert.Equal(1, Played(s.title.seSource, s.completeSound));
        Assert.Equal("Name end", s.talkName.text);
        Seconds(1f);
        Assert.Equal(1f, s.completeCanvas.GetComponent<CanvasGroup>().alpha);
        Assert.False(m.icon.activeSelf);

        Seconds(1.5f);
        Assert.False(s.talkCanvas.activeSelf);
        // After the end talk the pallet is set exactly on the goal, and mission 2 is running.
        Assert.Equal(m.goal.transform.position, m.pallet.transform.position);
        Assert.True(Saved(2, "isPlaying"));
        Assert.Same(next.c, MissionManager.Instance.currentMissionCtrl);
        count.SetActive(true);
        // One cleared mission out of 16.
        Assert.Equal("1 / 16", countText.text);
    }

    [Fact]
    public void TheLoadOffItsPalletFailsTheMissionAndRetryOrQuitFollow()
    {
        Load();
        M m = Mission(1);
        Frames(3);
        Vector3 palletStart = m.pallet.transform.position;
        Enter(m);
        Seconds(1.1f);
        // The load leaving the pallet's checker starts a countdown of about one second. The
        // failure dialog appears once it runs out, somewhere between 0.5 and 1.3 seconds later.
        m.item.GetComponentInChildren<DeliveryItemChecker>().SendMessage("OnTriggerExit", m.loadCol);
        Seconds(0.5f);
        Assert.InRange((float)m.item.exitTimeRemain, 0.4f, 0.6f);
        Assert.False(s.failedDialog.activeInHierarchy);
        Seconds(0.8f);
        Assert.True(s.failedDialog.activeInHierarchy && Cursor.visible && !Saved(1, "isPlaying"));
        MissionManager.Instance.CloseFailedMenu();
        Seconds(1f);
        Assert.False(s.failedDialog.activeInHierarchy);

        // The player is moved away so that Retry's placement at the start position can be seen.
        s.player.transform.position = new Vector3(3f, 0f, 3f);
        MissionManager.Instance.RetryCurrentMission();
        Seconds(1.1f);
        Assert.Equal(m.start.position, s.player.transform.position);
        Assert.True(Saved(1, "isPlaying") && !s.failedDialog.activeInHierarchy);

        // Quit must put the pallet back where it stood before the mission, however far it was
        // moved.
        m.pallet.transform.position = new Vector3(0f, 0f, 50f);
        MissionManager.Instance.QuitCurrentMission();
        Assert.Equal(palletStart, m.pallet.transform.position);
        Assert.True(m.pallet.GetComponent<Rigidbody>().isKinematic && !m.goal.activeSelf && !Saved(1, "isPlaying"));
        Frames();
        // The quest cursor returns only after a frame.
        Assert.True(m.cursor.activeSelf);
    }

    [Fact]
    public void TheMissionMenusSetTimeAndCursorAndAbortQuitsTheMission()
    {
        Load();
        M m = Mission(1);
        Frames(3);
        MissionManager mm = MissionManager.Instance;
        // The restart menu can be shown for a mission that is not running, and closing it leaves
        // no current mission.
        mm.ShowRestartMenu(m.c);
        Assert.True(s.restartDialog.activeInHierarchy);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        mm.CloseRestartMenu();
        Assert.False(s.restartDialog.activeInHierarchy || Cursor.visible);
        Assert.Null(mm.currentMissionCtrl);

        Enter(m);
        Seconds(1.1f);
        mm.ShowMissionMenu();
        Assert.True(s.menuDialog.activeInHierarchy && Cursor.visible);
        // The mission menu pauses time; closing it sets time scale back to 1 and locks the cursor
        // again.
        Assert.Equal(0f, Time.timeScale);
        mm.CloseMissionMenu();
        Assert.False(s.missionCanvas.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        mm.ShowMissionMenu();
        // Aborting from the open menu also restores time scale 1.
        mm.AbortMission();
        Assert.False(Saved(1, "isPlaying") || m.goal.activeSelf || s.missionCanvas.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void SavedMissionsResumeOrShowAtTheirGoalAndUnlockTheNext()
    {
        // Mission 1 is saved as in progress and mission 2 as cleared before the scene loads, so
        // the managers find both at start.
        ObscuredPrefs.SetBool("Mission001_isPlaying", true);
        ObscuredPrefs.SetBool("Mission002_Cleared", true);
        Load();
        // Mission 3 needs mission 2, which the saved flag marks cleared, so mission 3's cursor
        // shows.
        M playing = Mission(1), cleared = Mission(2), locked = Mission(3, need: 2);
        Frames(4);
        // A resumed mission puts the player at its start position within the first frames.
        Assert.Equal(playing.start.position, s.player.transform.position);
        Assert.Equal(cleared.goal.transform.position, cleared.pallet.transform.position);
        Assert.False(cleared.cursor.activeSelf || cleared.goal.activeSelf);
        Assert.True(locked.cursor.activeSelf);
        Seconds(1.1f);
        Assert.Same(playing.c, MissionManager.Instance.currentMissionCtrl);
        Assert.True(playing.goal.activeSelf && GeneralGameManager.isLockControl);

        // With mission 1 aborted, mission 3 is free to start.
        MissionManager.Instance.AbortMission();
        Enter(locked);
        Assert.True(Saved(3, "isPlaying"));
    }

    [Fact]
    public void MissionEventsFadePowerUpAndDeclineAborts()
    {
        Load();
        var car = Add<ForkliftCarControl>(s.player);
        var jump = Add<ForkliftJump>(s.player);
        Material red = new Material("Red"), redWheel = new Material("RedWheel");
        var tank = Add<MeshRenderer>(Obj("Tank", s.player));
        var wheel = Add<MeshRenderer>(Obj("Wheel", s.player));
        Add<ForkliftCustomizer>(s.player, new { redTankMat = red, redWheelMat = redWheel, tankMeshRenderer = tank, wheelRenderers = new[] { wheel } });
        GameObject decline = Obj("Mission16Event", null, false), dialog = Obj("Dialog", decline);
        Add<Mission16StartEvent>(decline, new { dialogObj = dialog });
        // Mission 16's start talk activates the decline event, whose dialog asks before the
        // mission goes on.
        M m16 = Mission(16, new[] { T(null, 0f, decline) });
        GameObject ev4 = Obj("Mission04Event", null, false), ev11 = Obj("Mission11Event", null, false), ev12 = Obj("Mission12Event", null, false);
        GameObject cam = Obj("EventCam", null, false), loader = Obj("WheelLoader", null, false), before = Obj("Debris"), debris = Obj("ActiveDebris", null, false);
        Add<Rigidbody>(loader);
        Add<CommonCarControl>(loader);
        Add<Mission04EndEvent>(ev4, new { eventCamera = cam, wheelLoader = loader, beforeDebris = before, activeDebris = debris });
        AudioClip power = AudioClip.Create("PowerUp", 44100, 1, 44100, false);
        Add<Mission11EndEvent>(ev11, new { eventSound = power });
        Add<Mission12EndEvent>(ev12, new { eventSound = power });
        // Mission 4's end talk activates three event objects in turn: the wheel loader scene, then
        // two power-ups.
        M m = Mission(4, end: new[] { T(null, 0f, ev4), T(null, 0f, ev11), T(null, 0f, ev12) });
        // An end trigger on the mission root. Its isTriggered flag is checked once the whole
        // sequence is over.
        var endTrigger = Add<MissionEndTriggerBase>(m.c.gameObject);
        Frames(3);

        Enter(m16);
        Assert.True(MissionManager.Instance.isShowEvent);
        Seconds(2.1f);
        Assert.True(dialog.activeSelf && Cursor.visible);
        // Declining aborts mission 16 at once and clears the current mission.
        decline.GetComponent<Mission16StartEvent>().Decline();
        Assert.False(decline.activeSelf || MissionManager.Instance.isShowEvent || Saved(16, "isPlaying") || m16.goal.activeSelf);
        Assert.Null(MissionManager.Instance.currentMissionCtrl);
        Seconds(1.1f);

        Enter(m);
        Seconds(1.1f);
        Stay(m, 1.05f);
        Seconds(1.5f);
        // The screen stays faded out while the mission 4 event runs.
        Assert.Equal(1f, s.title.fadeGroup.alpha);
        Assert.True(MissionManager.Instance.isShowEvent && cam.activeSelf && debris.activeSelf && !before.activeSelf && !s.miniMap.activeSelf);
        Seconds(2f);
        Assert.True(loader.activeSelf);
        // During the event the wheel loader drives with a speedLimit of 0.1.
        Assert.Equal(0.1f, (float)Get(loader.GetComponent<CommonCarControl>(), "speedLimit"));
        Seconds(6f);
        Assert.False(ev4.activeSelf || cam.activeSelf || loader.activeSelf);
        Assert.True(s.miniMap.activeSelf);
        Seconds(1f);
        // The first power-up saves PowerUpTank, swaps in the red tank material and raises
        // maxForwardVelocity to 8. The second saves PowerUpJump, swaps the wheel material and sets
        // jumpPower to 7. Each one plays the power-up clip once.
        Assert.True(ObscuredPrefs.GetBool("PowerUpTank"));
        Assert.Same(red, tank.material);
        Assert.Equal(8f, (float)car.maxForwardVelocity);
        Seconds(3f);
        Assert.True(ObscuredPrefs.GetBool("PowerUpJump"));
        Assert.Same(redWheel, wheel.material);
        Assert.Equal(7f, (float)(ObscuredFloat)Get(jump, "jumpPower"));
        Assert.Equal(2, Played(s.title.seSource, power));
        Seconds(2.6f);
        Assert.False(MissionManager.Instance.isShowEvent || ev11.activeSelf || ev12.activeSelf);
        Assert.Equal(0f, s.title.fadeGroup.alpha);
        // Once the events end, the fade clears and the pallet sits on the goal.
        Assert.Equal(m.goal.transform.position, m.pallet.transform.position);
        Assert.True((bool)(ObscuredBool)Get(endTrigger, "isTriggered"));
    }

    [Fact]
    public void AllMissionsAndNotesOpenTheFinalMissionAndTheElevatorRides()
    {
        // All 15 missions and both notes are saved, which opens the final mission.
        SaveProgress(0, 0);
        Load();
        Final();
        Frames(3);
        Assert.True(GeneralGameManager.isLockControl && !barricade.activeSelf && final.trigger.activeSelf && liftTrigger.activeSelf);
        Seconds(1.1f);
        // During the opening the lift rises 4 units, from 312.95 to 316.95, then is lowered back.
        Assert.Equal(316.95f, lift.localPosition.y, 2);
        Assert.True(elevatorCam.activeSelf && !s.miniMap.activeSelf);
        Seconds(7.5f);
        Assert.Equal(312.95f, lift.localPosition.y, 2);
        Assert.Equal(1, Played(s.title.seSource, sound));
        Seconds(3.1f);
        Assert.False(GeneralGameManager.isLockControl || elevatorCam.activeSelf || !s.miniMap.activeSelf);

        // The FactoryInside builder is wrapped so that the reloaded scene also gets the player
        // collider and the final mission. build holds the old builder, so the wrapper does not
        // call itself.
        System.Action build = Engine.SceneBuilders["FactoryInside"];
        Engine.SceneBuilders["FactoryInside"] = () => { build(); Tag(); Final(); };
        SceneManager.LoadScene("FactoryInside");
        Frames(4);
        // On reload the lift is already down and the opening does not run again, so control is
        // free and the barricade stays off.
        Assert.Equal(312.95f, lift.localPosition.y, 2);
        Assert.False(GeneralGameManager.isLockControl || elevatorCam.activeSelf || barricade.activeSelf);

        // Entering the lift trigger parents the player to the lift and makes the player kinematic
        // for the ride.
        liftTrigger.SendMessage("OnTriggerEnter", pc);
        Assert.Same(lift, s.player.transform.parent);
        Assert.True(s.player.GetComponent<Rigidbody>().isKinematic);
        Seconds(9.6f);
        // At the top, local y 320, the player is unparented.
        Assert.Equal(320f, lift.localPosition.y, 2);
        Assert.Null(s.player.transform.parent);
        // Moved 5 units off the lift, the player is not carried down as the lift returns to
        // 312.95. The lift's own source has played the move sound twice by then.
        s.player.transform.position = lift.position + new Vector3(5f, 0f, 0f);
        Seconds(11f);
        Assert.Equal(312.95f, lift.localPosition.y, 2);
        Assert.Equal(2, Played(lift.GetComponent<AudioSource>(), sound));
    }

    [Fact]
    public void TheAndroidAtTheFinalGoalPlaysTheEndingAndSavesTheTrueEnd()
    {
        Load();
        Add<ForkliftCarControl>(s.player);
        Add<ForkControl>(s.player, new { forkJoint = Add<ConfigurableJoint>(Obj("Fork", s.player)), audioSource = Add<AudioSource>(s.player) });
        Talk("e0", "e6", "e7");
        // The Title builder is replaced so that the ending's scene change ends in a scene named
        // Title.
        Engine.SceneBuilders["Title"] = () => PostProcess();
        var tape = Add<AudioSource>(Obj("Tape"));
        // A 50-second song for the hi-fi, which the ending plays after the tape.
        var hifi = Add<AudioSource>(Obj("HiFi"), new { clip = AudioClip.Create("Song", 50 * 44100, 1, 44100, false) });
        GameObject roll = Obj("Endroll"), center = Obj("Center", roll), objects = Obj("EndingObjects"), hud = Obj("Hud");
        Add<CanvasGroupAlpha>(roll);
        Text centerText = Add<Text>(center);
        var rect = Add<RectTransform>(Obj("RollText", roll));
        // The steps are e0, which advances after 2 seconds, then five unnamed steps of 0.1 seconds
        // each, then e6 and e7, which wait.
        var steps = new[] { T("e0", 2f) }.Concat(Enumerable.Repeat(T(null, 0.1f), 5)).Concat(new[] { T("e6"), T("e7") }).ToArray();
        Add<EndingManager>(Obj("EndingManager"), new
        {
            endrollCanvas = roll, endrollCanvasGroup = Add<CanvasGroup>(roll), centerText = Add<EndrollCenterText>(center), endrollTextRectTf = rect,
            tapeAudioSource = tape, hifiAudioSource = hifi, objectRoot = objects, impactSound = sound, talkSteps = steps,
        });
        GameObject bench = Obj("Bench");
        Add<Rigidbody>(bench);
        // goal is given, so this mission gets the final-mission goal with its eagle camera, adjust
        // position, bench and the HUD it hides.
        M m = Mission(16, goal: new { eagleViewCam = Obj("EagleCam"), playerAdjustPos = Obj("AdjustPos").transform, benchObj = bench, disableObjects = new[] { hud } });
        Frames(3);
        Enter(m);
        Seconds(1.1f);

        // The pallet entering the final goal starts the ending at once: the HUD is hidden within
        // the same call.
        m.goal.SendMessage("OnTriggerEnter", m.palletCol);
        Assert.False(hud.activeSelf);
        Seconds(12.8f);
        // A destroyed pallet or bench compares as false through Unity's object test, so this
        // checks that both were destroyed.
        Assert.False(s.player.activeSelf || m.pallet || bench || !objects.activeSelf);
        Assert.Equal(1, Played(s.title.seSource, sound));
        Seconds(10f);
        Assert.Equal("Name e0", s.talkName.text);
        Seconds(8f);
        Assert.StartsWith("Mes", s.talkText.text);
        Assert.True(tape.isPlaying && !s.title.musicSource.isPlaying);
        Seconds(9f);
        Assert.True(roll.activeSelf);
        // The center text shows e7's English message in full.
        Assert.Equal("Message e7 typed letter by letter", centerText.text);
        Seconds(38f);
        Assert.True(hifi.isPlaying && !tape.isPlaying);
        // By now the roll text has reached anchored y 0 and the true-end flag is saved.
        Assert.Equal(0f, rect.anchoredPosition.y);
        Assert.True(ObscuredPrefs.GetBool("IsClearTrueEnd_"));
        Seconds(13f);
        // The ending finally loads Title and frees control.
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.False(GeneralGameManager.isLockControl);
    }

    [Fact]
    public void StartTriggerRefusesNonPlayerLockedPlayingClearedAndWhileAnotherRuns()
    {
        // Mission 3 is saved as cleared and mission 4 as in progress.
        ObscuredPrefs.SetBool("Mission003_Cleared", true);
        ObscuredPrefs.SetBool("Mission004_isPlaying", true);
        Load();
        M free = Mission(1), locked = Mission(2, need: 1), cleared = Mission(3), resumed = Mission(4);
        Frames(4);
        // Each enter is refused: mission 1 because the collider is not the player's, mission 2
        // because mission 1 is not cleared, mission 3 because it is cleared, and mission 4 because
        // it is already playing.
        Enter(free, free.loadCol);
        Enter(locked);
        Enter(cleared);
        Enter(resumed);
        Assert.False(GeneralGameManager.isLockControl);
        Assert.False(Saved(1, "isPlaying") || Saved(2, "isPlaying") || Saved(3, "isPlaying"));
        Seconds(1.1f);
        // Once mission 4 resumes, a free mission cannot start while it runs.
        Enter(free);
        Assert.False(Saved(1, "isPlaying"));
        Assert.Same(resumed.c, MissionManager.Instance.currentMissionCtrl);
    }

    [Fact]
    public void GoalWantsRestSleepAndDistanceAndExitTimerResetsOnReturn()
    {
        Load();
        M m = Mission(1);
        Frames(3);
        Enter(m);
        Seconds(1.1f);
        GameObject checker = m.item.GetComponentInChildren<DeliveryItemChecker>().gameObject;
        checker.SendMessage("OnTriggerExit", m.loadCol);
        Seconds(0.5f);
        // Returning within half a second puts exitTimeRemain back to 1, and no failure follows.
        checker.SendMessage("OnTriggerEnter", m.loadCol);
        Seconds(1f);
        Assert.Equal(1f, (float)m.item.exitTimeRemain);
        Assert.False(s.failedDialog.activeInHierarchy);

        // An awake load blocks clearing even after 72 stay messages.
        m.load.GetComponent<Rigidbody>().sleeping = false;
        Stay(m, 1.2f);
        Assert.False(Saved(1, "Cleared"));
        m.load.GetComponent<Rigidbody>().sleeping = true;
        // With the player 2 units from the goal, the pallet's stay does not count either.
        s.player.transform.position = m.goal.transform.position + new Vector3(2f, 0f, 0f);
        Frames();
        Stay(m, 0.2f);
        Assert.False(Saved(1, "Cleared"));
        s.player.transform.position = Vector3.zero;
        // An exit message resets the rest time. 54 messages after it do not clear the mission and
        // 12 more do, so the threshold lies between 0.9 and 1.1 seconds.
        m.goal.SendMessage("OnTriggerExit", m.palletCol);
        Stay(m, 0.9f);
        Assert.False(Saved(1, "Cleared"));
        Stay(m, 0.2f);
        Assert.True(Saved(1, "Cleared"));
    }

    /// <summary>
    /// The two cases are mission 15 not cleared and note 2 not found.
    /// </summary>
    [Theory, InlineData(15, 0), InlineData(0, 2)]
    public void FinalMissionClosedForOneMissingMissionOrNote(int missingMission, int missingNote)
    {
        SaveProgress(missingMission, missingNote);
        Load();
        Final();
        Frames(4);
        Assert.True(barricade.activeSelf);
        Assert.False(final.trigger.activeSelf || liftTrigger.activeSelf || GeneralGameManager.isLockControl);
        // While the final mission is closed, the lift stays at 316.95 and control stays free.
        Assert.Equal(316.95f, lift.localPosition.y, 2);
    }
}
