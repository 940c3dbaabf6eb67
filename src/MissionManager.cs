/*
 * Tracks each mission's cleared and playing flags and stores them in ObscuredPrefs under keys
 * built from missionPrefKeys. It also decides whether the final mission opens. It drives the
 * mission, failed and restart dialogs under one canvas root, switching Time.timeScale and the
 * mouse cursor as they open and close. currentMissionCtrl is the mission that abort, quit and
 * retry act on. It is set through SetCurrentMissionControl or ShowRestartMenu and must be non-null
 * before those calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using CodeStage.AntiCheat.Storage;
using CodeStage.AntiCheat.ObscuredTypes;

public class MissionManager : SingletonMonoBehaviour<MissionManager> {
    [Header("MissionStatus")]
    public List<MissionState> missionStateList = new List<MissionState>();
    [HideInInspector]
    public ObscuredString[] missionPrefKeys = new ObscuredString[] {
        "Dummy",
        "Mission001",
        "Mission002",
        "Mission003",
        "Mission004",
        "Mission005",
        "Mission006",
        "Mission007",
        "Mission008",
        "Mission009",
        "Mission010",
        "Mission011",
        "Mission012",
        "Mission013",
        "Mission014",
        "Mission015",
        "Mission016"
    };

    [Header("Status")]
    public bool isShowFailedMenu;
    public bool isShowMissionMenu;
    public bool isShowRestartMenu;
    public bool isShowEvent;
    /// <summary>
    /// True while RetryCurrentMissionRoutine fades and restarts the mission. IsControlEnable
    /// returns false meanwhile.
    /// </summary>
    public bool isRestarting;
    public bool isPrefLoaded = false;
    public ObscuredBool isFinalMissionOpen;
    public MissionControl currentMissionCtrl;

    [Header("Settings")]
    [SerializeField] private GameObject canvasRoot;
    [SerializeField] private GameObject failedDialog;
    [SerializeField] private GameObject menuDialog;
    [SerializeField] GameObject restartDialog;
    [SerializeField] GameObject missionCompleteCanvas;
    [SerializeField] AudioClip missionCompleteSound;

    // Start is called before the first frame update
    IEnumerator Start() {
        CloseAll();
        missionCompleteCanvas.SetActive(false);
        // Waiting one frame lets the Start methods of the other scene objects run before
        // LoadMissionState. LoadMissionState reads ArchiveCollection through
        // CheckFinalMissionOpen.
        yield return null;
        LoadMissionState();
    }

    private void CloseAll()
    {
        canvasRoot.SetActive(false);

        failedDialog.SetActive(false);
        // Of the show flags, only isShowFailedMenu is cleared here. Each Show or Close method sets
        // its own flag.
        isShowFailedMenu = false;

        menuDialog.SetActive(false);

        restartDialog.SetActive(false);
    }

    public void ShowMissionComplete()
    {
        StartCoroutine(ShowMissionCompleteRoutine());
    }

    private IEnumerator ShowMissionCompleteRoutine()
    {
        missionCompleteCanvas.SetActive(true);
        var canvasAlpha = missionCompleteCanvas.GetComponent<CanvasGroupAlpha>();
        canvasAlpha.SetAlpha(0f, 0f);
        canvasAlpha.SetAlpha(1f, 0.5f);

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(missionCompleteSound);
        // WaitForSeconds uses scaled time, so this hold stalls while Time.timeScale is 0.
        yield return new WaitForSeconds(3f);

        canvasAlpha.SetAlpha(0f, 0.5f);
    }

    public void LoadMissionState()
    {
        // Rebuilds the list from scratch, one entry per key, including the placeholder at index 0.
        // Missing prefs read as false.
        missionStateList.Clear();
        for (int i = 0; i < missionPrefKeys.Length; i++) {
            MissionState state = new MissionState();
            state.missionName = missionPrefKeys[i];
            state.isCleared = ObscuredPrefs.GetBool(GetMissionClearedPrefName(i));
            state.isPlaying = ObscuredPrefs.GetBool(GetMissionPlayingPrefName(i));
            missionStateList.Add(state);
        }

        CheckFinalMissionOpen();
        // Set only after the list is filled and the final-mission check has run.
        isPrefLoaded = true;
    }

    /// <summary>
    /// missionNum indexes the list directly, so LoadMissionState must have filled it and the number
    /// must be 0 to 16. The in-memory entry changes first. Then both prefs are written, and
    /// PlayerPrefs.Save flushes them to disk.
    /// </summary>
    public void SaveMissionState(ObscuredInt missionNum, ObscuredBool isCleared, ObscuredBool isPlaying)
    {
        missionStateList[missionNum].isCleared = isCleared;
        missionStateList[missionNum].isPlaying = isPlaying;

        //保存
        ObscuredPrefs.SetBool(GetMissionClearedPrefName(missionNum), isCleared);
        ObscuredPrefs.SetBool(GetMissionPlayingPrefName(missionNum), isPlaying);
        PlayerPrefs.Save();
    }

    public void CheckFinalMissionOpen()
    {
        //最終ミッションがOpenするかチェック
        ObscuredBool open = true;
        // With the 17 keys, this checks indices 1 through 15, which are Mission001 to Mission015.
        for (int i = 1; i < missionStateList.Count - 1; i++) { //最後のひとつを調べる必要はないので-1。dummyもスキップ
            if (!missionStateList[i].isCleared) {
                open = false;
            }
        }
        //ノートを全部集めているかも条件に加える
        if (!SingletonMonoBehaviour<ArchiveCollection>.Instance.IsGotAllNotes()) {
            open = false;
        }
        // Each call also runs Activate or Close on FinalMissionActivate, when that singleton
        // exists, to match the new flag.
        isFinalMissionOpen = open;

        //最終ミッションの開放メッセージ表示
        if (isFinalMissionOpen) {
            if (SingletonMonoBehaviour<FinalMissionActivate>.Instance) {
                SingletonMonoBehaviour<FinalMissionActivate>.Instance.Activate();
            }
        } else {
            if (SingletonMonoBehaviour<FinalMissionActivate>.Instance) {
                SingletonMonoBehaviour<FinalMissionActivate>.Instance.Close();
            }
        }
    }

    public ObscuredBool IsCleared(ObscuredInt missionNum)
    {
        return missionStateList[missionNum].isCleared;
    }

    public ObscuredBool IsPlaying(ObscuredInt missionNum)
    {
        return missionStateList[missionNum].isPlaying;
    }

    public ObscuredString GetMissionPrefKeyNamePrefix(int num)
    {
        return missionPrefKeys[num];
    }

    public ObscuredString GetMissionClearedPrefName(int num)
    {
        return missionPrefKeys[num] + "_Cleared";
    }

    public ObscuredString GetMissionPlayingPrefName(int num)
    {
        return missionPrefKeys[num] + "_isPlaying";
    }

    /// <summary>
    /// Counts every entry, index 0 included, so the result ranges from 0 to 17.
    /// </summary>
    public int ClearMissionCount()
    {
        int count = 0;

        for (int i = 0; i < missionStateList.Count; i++) {
            if (missionStateList[i].isCleared) {
                count++;
            }
        }

        return count;
    }

    public void ShowMissionMenu()
    {
        CloseAll();
        isShowMissionMenu = true;

        // Stops scaled time while the mission menu is open. CloseMissionMenu sets it back to 1.
        Time.timeScale = 0f;
        canvasRoot.SetActive(true);
        menuDialog.SetActive(true);
        MousePointerManager.Unlock(true);
    }

    /// <summary>
    /// Needs currentMissionCtrl to be set. QuitMission runs before the reference is cleared and the
    /// menu is closed. QuitCurrentMission runs the same steps.
    /// </summary>
    public void AbortMission()
    {
        this.currentMissionCtrl.QuitMission();
        currentMissionCtrl = null;
        CloseMissionMenu();
    }


    public void CloseMissionMenu()
    {
        isShowMissionMenu = false;
        Time.timeScale = 1f;
        CloseAll();
        MousePointerManager.Lock();
    }

    /// <summary>
    /// Unlike ShowMissionMenu, this leaves Time.timeScale as it is.
    /// </summary>
    public void ShowFailedMenu()
    {
        CloseAll();
        EventSystem.current.SetSelectedGameObject(null);

        isShowFailedMenu = true;
        canvasRoot.SetActive(true);
        failedDialog.SetActive(true);
        MousePointerManager.Unlock(true);
    }

    public void CloseFailedMenu()
    {
        isShowFailedMenu = false;
        MousePointerManager.Lock();
        CloseAll();
    }

    public void ShowRestartMenu(MissionControl mission)
    {
        CloseAll();
        // Stored as currentMissionCtrl. CloseRestartMenu clears it again.
        this.currentMissionCtrl = mission;
        isShowRestartMenu = true;
        canvasRoot.SetActive(true);
        restartDialog.SetActive(true);
        MousePointerManager.Unlock(true);
    }

    public void CloseRestartMenu()
    {
        isShowRestartMenu = false;
        MousePointerManager.Lock();
        this.currentMissionCtrl = null;
        CloseAll();
    }

    public void SetCurrentMissionControl(MissionControl missionCtrl)
    {
        currentMissionCtrl = missionCtrl;
    }

    public void ClearCurrentMissionControl()
    {
        currentMissionCtrl = null;
    }

    public void RetryCurrentMission()
    {
        StartCoroutine(RetryCurrentMissionRoutine());
    }

    private IEnumerator RetryCurrentMissionRoutine()
    {
        // Restores scaled time first, because the WaitForSeconds below would never finish at
        // timeScale 0.
        Time.timeScale = 1f;
        isRestarting = true;
        CloseAll();
        MousePointerManager.Lock();
        float fadeTime = 1f;
        // With fadeTime 1, this is one second of fade-out, then Retry(false) on the current
        // mission, then a one-second fade-in starts. isRestarting drops right away, without
        // waiting for the fade-in.
        SingletonMonoBehaviour<ScreenFadeCanvas>.Instance.FadeOut(fadeTime);
        yield return new WaitForSeconds(fadeTime);
        this.currentMissionCtrl.Retry(false);
        SingletonMonoBehaviour<ScreenFadeCanvas>.Instance.FadeIn(fadeTime);
        isRestarting = false;
    }

    public void QuitCurrentMission()
    {
        this.currentMissionCtrl.QuitMission();
        this.currentMissionCtrl = null;
        CloseMissionMenu();
    }
}
