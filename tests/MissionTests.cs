using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.Storage;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Host;

public class MissionTests : GameTest
{
    GameScene s;
    Collider pc;

    /// <summary>One mission as the scripts read it, its parts kept for the test.</summary>
    class M { public MissionControl c; public GameObject trigger, cursor, goal, pallet, load, icon; public Collider palletCol, loadCol; public DeliveryItem item; public Transform start; }

    void Load()
    {
        s = GameScene.Load();
        s.player.tag = "Player";
        pc = Add<BoxCollider>(s.player);
    }

    void Talk(params string[] ids)
    {
        s.talkData.items = ids.Select(id => new TalkTextData.Item
        {
            id = id, name_en = "Name " + id, name_ja = "名前" + id,
            message_en = "Message " + id + " typed letter by letter", message_ja = "本文" + id + "を一文字ずつ打ち込んでいく長いメッセージです",
        }).ToArray();
    }

    static TalkStep T(string id, float auto = 0f, GameObject obj = null) { return new TalkStep { msgId = id, autoNextTime = auto, activateObject = obj, iconType = TalkWindowManager.TalkIconType.Hachi }; }

    /// <summary>A MissionControl with its start trigger, quest cursor, start position, DeliveryItem (pallet with its checker, one load), goal and map icon.</summary>
    M Mission(int num, TalkStep[] start = null, TalkStep[] end = null, int need = 0, MissionControl next = null, object goal = null)
    {
        var m = new M();
        GameObject root = Obj("Mission" + num);
        root.transform.position = new Vector3(num * 100, 0f, 0f);
        m.trigger = Obj("StartTrigger", root);
        Add<BoxCollider>(m.trigger, new { isTrigger = true });
        Add<MissionStartTrigger>(m.trigger);
        m.cursor = Obj("QuestCursor", root);
        m.start = Obj("StartPos", root).transform;
        m.start.localPosition = new Vector3(0f, 0f, -5f);
        GameObject itemObj = Obj("DeliveryItem", root);
        m.pallet = Obj("Pallet", itemObj);
        m.pallet.transform.localPosition = new Vector3(0f, 0f, 10f);
        Add<Rigidbody>(m.pallet);
        m.palletCol = Add<BoxCollider>(Obj("PalletBox", m.pallet));
        m.load = Obj("Load", itemObj);
        m.load.transform.localPosition = new Vector3(0f, 1f, 10f);
        Add<Rigidbody>(m.load, new { sleeping = true });
        m.loadCol = Add<BoxCollider>(Obj("LoadBox", m.load));
        GameObject checker = Obj("Checker", m.pallet);
        Add<BoxCollider>(checker, new { isTrigger = true });
        m.item = Add<DeliveryItem>(itemObj, new
        {
            targetIconCanvas = Obj("TargetIcon", itemObj), guideArrow = Obj("GuideArrow", itemObj), paletTf = m.pallet.transform,
            barrelTfs = new[] { m.load.transform }, deliveryItemChecker = Add<DeliveryItemChecker>(checker, new { targetList = new List<GameObject> { m.load } }),
        });
        m.goal = Obj("Goal", root);
        m.goal.transform.localPosition = new Vector3(0f, 0f, 30f);
        if (goal == null) Add<DeliveryGoal>(m.goal); else Add<DeliveryGoalFinalMission>(m.goal, goal);
        GameObject mapIcon = Obj("MapIcon", root);
        m.icon = Obj("Icon", mapIcon);
        Add<MissionMiniMapIcon>(mapIcon, new { iconObj = m.icon });
        m.c = Add<MissionControl>(root, new
        {
            missionNum = num, needClearMissionNum = need, questCursor = m.cursor, deliveryTarget = m.pallet, startTalkSteps = start ?? new TalkStep[0],
            endTalkSteps = end ?? new TalkStep[0], autoStartNextMission = next, missionStartPosTf = m.start, deliveryGoalObj = m.goal,
        });
        return m;
    }

    void Enter(M m, Collider c = null) { m.trigger.SendMessage("OnTriggerEnter", c ?? pc); }

    /// <summary>The pallet rests in the goal: the physics engine's stay message each frame for the given seconds.</summary>
    void Stay(M m, float seconds)
    {
        for (int i = 0; i < Mathf.RoundToInt(seconds * 60f); i++) { m.goal.SendMessage("OnTriggerStay", m.palletCol); Frames(); }
    }

    static bool Saved(int num, string flag) { return ObscuredPrefs.GetBool(string.Format("Mission{0:000}_{1}", num, flag)); }

    [Fact]
    public void J22_TheTriggerStartsTheMissionWithItsTalkInTheCurrentLanguage()
    {
        Load();
        Talk("a", "b");
        GeneralGameManager.Instance.SetLang(GeneralGameManager.Lang.Japanese);
        M m = Mission(1, new[] { T("a"), T("b", 2f) });
        Frames(3);
        Assert.True(m.pallet.GetComponent<Rigidbody>().isKinematic);
        Assert.False(m.goal.activeSelf);

        Enter(m);
        Seconds(0.5f);
        Assert.True(s.talkCanvas.activeSelf);
        Assert.Equal("名前a", s.talkName.text);
        Assert.StartsWith("本文a", s.talkText.text);
        Assert.NotEqual("本文aを一文字ずつ打ち込んでいく長いメッセージです", s.talkText.text);
        Assert.True(Saved(1, "isPlaying"));
        Assert.False(GeneralGameManager.IsControlEnable());
        Assert.False(m.pallet.GetComponent<Rigidbody>().isKinematic);
        Assert.True(m.goal.activeSelf);

        Seconds(0.6f);
        Press("Fall");
        Frames();
        Assert.Equal("本文aを一文字ずつ打ち込んでいく長いメッセージです", s.talkText.text);
        Press("Fall");
        Assert.Equal("名前b", s.talkName.text);
        Seconds(3.5f);
        Assert.False(s.talkCanvas.activeSelf);
        Assert.False(GeneralGameManager.IsControlEnable());
        Seconds(0.6f);
        Assert.True(GeneralGameManager.IsControlEnable());
    }

    [Fact]
    public void J23_TheLoadRestingAtTheGoalClearsTheMissionAndStartsTheNext()
    {
        Load();
        Talk("end");
        M next = Mission(2);
        M m = Mission(1, end: new[] { T("end", 1f) }, next: next.c);
        GameObject count = Obj("ClearCount", null, false);
        Text countText = Add<Text>(count);
        Add<ClearMissionCountText>(count);
        Frames(3);
        Enter(m);
        Seconds(1.1f);

        Stay(m, 1.05f);
        Assert.True(Saved(1, "Cleared"));
        Assert.False(Saved(1, "isPlaying"));
        Assert.True(s.completeCanvas.activeSelf);
        Assert.Equal(1, Played(s.title.seSource, s.completeSound));
        Assert.Equal("Name end", s.talkName.text);
        Seconds(1f);
        Assert.Equal(1f, s.completeCanvas.GetComponent<CanvasGroup>().alpha);
        Assert.False(m.icon.activeSelf);
        Assert.NotEqual(m.goal.transform.position, m.pallet.transform.position);

        Seconds(1.5f);
        Assert.False(s.talkCanvas.activeSelf);
        Assert.Equal(m.goal.transform.position, m.pallet.transform.position);
        Assert.True(Saved(2, "isPlaying"));
        Assert.Same(next.c, MissionManager.Instance.currentMissionCtrl);
        count.SetActive(true);
        Assert.Equal("1 / 16", countText.text);
    }
    [Fact]
    public void J24_TheLoadOffItsPalletFailsTheMissionAndRetryOrQuitFollow()
    {
        Load();
        M m = Mission(1);
        Frames(3);
        Vector3 palletStart = m.pallet.transform.position;
        Enter(m);
        Seconds(1.1f);
        m.item.GetComponentInChildren<DeliveryItemChecker>().SendMessage("OnTriggerExit", m.loadCol);
        Seconds(0.5f);
        Assert.InRange((float)m.item.exitTimeRemain, 0.4f, 0.6f);
        Assert.False(s.failedDialog.activeInHierarchy);
        Seconds(0.8f);
        Assert.True(s.failedDialog.activeInHierarchy);
        Assert.False(Saved(1, "isPlaying"));
        Assert.True(Cursor.visible);
        MissionManager.Instance.CloseFailedMenu();
        Seconds(1f);
        Assert.False(s.failedDialog.activeInHierarchy);

        s.player.transform.position = new Vector3(3f, 0f, 3f);
        MissionManager.Instance.RetryCurrentMission();
        Seconds(1.1f);
        Assert.Equal(m.start.position, s.player.transform.position);
        Assert.True(Saved(1, "isPlaying"));
        Assert.Equal(1f, (float)m.item.exitTimeRemain);

        m.pallet.transform.position = new Vector3(0f, 0f, 50f);
        MissionManager.Instance.QuitCurrentMission();
        Assert.Equal(palletStart, m.pallet.transform.position);
        Assert.True(m.pallet.GetComponent<Rigidbody>().isKinematic);
        Assert.False(m.goal.activeSelf);
        Assert.False(Saved(1, "isPlaying"));
        Assert.Null(MissionManager.Instance.currentMissionCtrl);
    }

    [Fact]
    public void J25_TheMissionMenusSetTimeAndCursorAndAbortQuitsTheMission()
    {
        Load();
        M m = Mission(1);
        Frames(3);
        MissionManager mm = MissionManager.Instance;
        mm.ShowRestartMenu(m.c);
        Assert.True(s.restartDialog.activeInHierarchy);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        mm.CloseRestartMenu();
        Assert.False(s.restartDialog.activeInHierarchy);
        Assert.Null(mm.currentMissionCtrl);
        Assert.False(Cursor.visible);

        Enter(m);
        Seconds(1.1f);
        mm.ShowMissionMenu();
        Assert.True(s.menuDialog.activeInHierarchy);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Cursor.visible);
        mm.CloseMissionMenu();
        Assert.False(s.missionCanvas.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        mm.ShowMissionMenu();
        mm.AbortMission();
        Frames();
        Assert.False(Saved(1, "isPlaying"));
        Assert.False(m.goal.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(s.missionCanvas.activeSelf);
    }

    [Fact]
    public void J26_SavedMissionsResumeOrShowAtTheirGoalAndUnlockTheNext()
    {
        ObscuredPrefs.SetBool("Mission001_isPlaying", true);
        ObscuredPrefs.SetBool("Mission002_Cleared", true);
        Load();
        M playing = Mission(1), cleared = Mission(2), locked = Mission(3, need: 2);
        Frames(4);
        Assert.Equal(playing.start.position, s.player.transform.position);
        Assert.Equal(cleared.goal.transform.position, cleared.pallet.transform.position);
        Assert.False(cleared.cursor.activeSelf);
        Assert.False(cleared.goal.activeSelf);
        Assert.True(locked.cursor.activeSelf);
        Seconds(1.1f);
        Assert.Same(playing.c, MissionManager.Instance.currentMissionCtrl);
        Assert.True(playing.goal.activeSelf);
        Assert.False(GeneralGameManager.IsControlEnable());

        MissionManager.Instance.AbortMission();
        Enter(locked);
        Assert.True(Saved(3, "isPlaying"));
    }
    [Fact]
    public void J27_MissionEventsFadePowerUpAndDeclineAborts()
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
        M m16 = Mission(16, new[] { T(null, 0f, decline) });
        GameObject ev4 = Obj("Mission04Event", null, false), ev11 = Obj("Mission11Event", null, false), ev12 = Obj("Mission12Event", null, false);
        GameObject cam = Obj("EventCam", null, false), loader = Obj("WheelLoader", null, false), before = Obj("Debris"), debris = Obj("ActiveDebris", null, false);
        Add<Rigidbody>(loader);
        Add<CommonCarControl>(loader);
        Add<Mission04EndEvent>(ev4, new { eventCamera = cam, wheelLoader = loader, beforeDebris = before, activeDebris = debris });
        AudioClip power = AudioClip.Create("PowerUp", 44100, 1, 44100, false);
        Add<Mission11EndEvent>(ev11, new { eventSound = power });
        Add<Mission12EndEvent>(ev12, new { eventSound = power });
        M m = Mission(4, end: new[] { T(null, 0f, ev4), T(null, 0f, ev11), T(null, 0f, ev12) });
        var endTrigger = Add<MissionEndTriggerBase>(m.c.gameObject);
        Frames(3);

        Enter(m16);
        Assert.True(MissionManager.Instance.isShowEvent);
        Seconds(2.1f);
        Assert.True(dialog.activeSelf);
        Assert.True(Cursor.visible);
        decline.GetComponent<Mission16StartEvent>().Decline();
        Assert.False(decline.activeSelf);
        Assert.False(MissionManager.Instance.isShowEvent);
        Assert.False(Saved(16, "isPlaying"));
        Assert.False(m16.goal.activeSelf);
        Assert.Null(MissionManager.Instance.currentMissionCtrl);
        Seconds(1.1f);

        Enter(m);
        Seconds(1.1f);
        Stay(m, 1.05f);
        Seconds(1.5f);
        Assert.True(MissionManager.Instance.isShowEvent);
        Assert.Equal(1f, s.title.fadeGroup.alpha);
        Assert.False(s.miniMap.activeSelf);
        Assert.True(cam.activeSelf && debris.activeSelf && !before.activeSelf);
        Seconds(2f);
        Assert.True(loader.activeSelf);
        Assert.Equal(0.1f, (float)Get(loader.GetComponent<CommonCarControl>(), "speedLimit"));
        Seconds(6f);
        Assert.False(ev4.activeSelf || cam.activeSelf || loader.activeSelf);
        Assert.True(s.miniMap.activeSelf);
        Seconds(1f);
        Assert.True(ObscuredPrefs.GetBool("PowerUpTank"));
        Assert.Same(red, tank.material);
        Assert.Equal(8f, (float)car.maxForwardVelocity);
        Seconds(3f);
        Assert.True(ObscuredPrefs.GetBool("PowerUpJump"));
        Assert.Same(redWheel, wheel.material);
        Assert.Equal(7f, (float)(CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat)Get(jump, "jumpPower"));
        Assert.Equal(2, Played(s.title.seSource, power));
        Seconds(2.6f);
        Assert.False(MissionManager.Instance.isShowEvent);
        Assert.False(ev11.activeSelf || ev12.activeSelf);
        Assert.Equal(0f, s.title.fadeGroup.alpha);
        Assert.Equal(m.goal.transform.position, m.pallet.transform.position);
        Assert.True((bool)(CodeStage.AntiCheat.ObscuredTypes.ObscuredBool)Get(endTrigger, "isTriggered"));
    }
}
