/*
 * Runs one delivery mission from start to finish. It first waits for MissionManager's saved data
 * and restores the cleared and in-play flags, then starts, fails, retries or clears the mission.
 * StartMission and ClearMission each run a coroutine that plays a TalkStep list through
 * TalkWindowManager. Every state change is written back through SaveState, so a mission that was
 * in play when saved is resumed with Retry(true) on the next load. Update watches the delivery
 * item's exit timer for failure, and clearing may start a chained mission and then asks
 * MissionManager to check the final mission.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 単体のミッション管理
/// </summary>

public class MissionControl : MonoBehaviour { 
    /// <summary>
    /// isCleared and isPlaying are persisted per missionNum, while isEnableStartByTrigger is
    /// rebuilt in LoadState and isFailed lives only for the session.
    /// </summary>
    [Header("Status")]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool isEnableStartByTrigger;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool isPlaying;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool isCleared;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool isFailed;
    /// <summary>
    /// Key for MissionManager's saved state and for the achievement name built in
    /// ClearMissionRoutine; numbering starts at 1.
    /// </summary>
    [SerializeField, Tooltip("SavePref用。1から"),] CodeStage.AntiCheat.ObscuredTypes.ObscuredInt missionNum;

    [Header("Settings")]
    [SerializeField, Tooltip("受注に必要なクリアミッション 0:無し")] CodeStage.AntiCheat.ObscuredTypes.ObscuredInt needClearMissionNum = 0;
    [SerializeField] bool autoStartMission;
    /// <summary>
    /// Minimum seconds each talk step stays up before input or the auto-advance timer is checked,
    /// used only when no event is showing.
    /// </summary>
    [SerializeField] float skipWait = 1f;
    [SerializeField] GameObject questCursor;
    public GameObject deliveryTarget;
    [SerializeField] TalkStep[] startTalkSteps;
    [SerializeField] TalkStep[] endTalkSteps;
    /// <summary>
    /// Mission started as soon as this one clears, and then opened for trigger start.
    /// </summary>
    [SerializeField] MissionControl autoStartNextMission;
    /// <summary>
    /// Retry places the player at this transform before the mission restarts.
    /// </summary>
    [SerializeField] Transform missionStartPosTf;
    public GameObject deliveryGoalObj;

    // EndTrigger Settings
    CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat canTalkDistance = 3f;

    #region NPC Settings
    [Header("NPC Settings")]
    [SerializeField] GameObject startNpc;
    [SerializeField] GameObject endNpc;
    #endregion

    /// <summary>
    /// Set only at the end of LoadState, so Update does nothing until the saved state is applied.
    /// </summary>
    [HideInInspector] public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool isPrefLoaded;
    [HideInInspector] public DeliveryItem deliveryItem;

    #region MonoBehaviour
    /// <summary>
    /// Waits one frame and then until MissionManager has loaded its prefs, because LoadState reads
    /// the saved flags from it.
    /// </summary>
    IEnumerator Start()
    {
        yield return null;
        while (!MissionManager.Instance.isPrefLoaded)
        {
            yield return null;
        }

        // Delivery Item
        deliveryItem = deliveryTarget.transform.parent.GetComponent<DeliveryItem>();

        // A mission that was in play when saved has already been resumed by Retry(true) inside
        // LoadState, so the setup below is skipped to leave its objects as the retry made them.
        LoadState();
        if(isPlaying) yield break;

        // Step objects stay hidden until their own talk step shows them.
        for (int i = 0; i < startTalkSteps.Length; i++)
        {
            if (startTalkSteps[i].activateObject != null)
            {
                startTalkSteps[i].activateObject.SetActive(false);
            }
        }

        for (int i = 0; i < endTalkSteps.Length; i++)
        {
            if (endTalkSteps[i].activateObject != null)
            {
                endTalkSteps[i].activateObject.SetActive(false);
            }
        }

        // Until the mission starts, the item's physics are frozen and the goal is hidden.
        deliveryItem.SetKinematicAll(true);
        deliveryGoalObj.SetActive(false);

        // Cleared missions stop here, since LoadState already moved the item to the goal.
        if(isCleared) yield break;

        // Auto-start waits for the screen fade to end and then one more second before starting.
        while (ScreenFadeCanvas.Instance.isFading)
        {
            yield return null;
        }

        if (autoStartMission)
        {
            // ロード中の強制スタート
            yield return new WaitForSeconds(1f);
            StartMission();
        }
    }

    void Update()
    {
        if(!isPrefLoaded) return;
        
        SetQuestCursor();

        if(isFailed) return;
        // A zero or negative exit timer fails the mission once, because MissionFailedRoutine sets
        // isFailed before its first yield and only StartMission clears it.
        if (deliveryItem.exitTimeRemain <= 0f)
        {
            MissionFailed();
        }
    }

    /// <summary>
    /// Hides the cursor when the mission is in play, locked behind a prerequisite, or cleared,
    /// and shows it otherwise.
    /// </summary>
    void SetQuestCursor()
    {
        if (isPlaying)
        {
            questCursor.SetActive(false);
            return;
        }
        if (!isEnableStartByTrigger)
        {
            questCursor.SetActive(false);
            return;
        }
        if (isCleared)
        {
            questCursor.SetActive(false);
            return;
        }
        questCursor.SetActive(true);
    }

    [ContextMenu("Detect")]
    void Detect()
    {
        // Editor context-menu helper that fills deliveryGoalObj from a DeliveryGoal in the
        // children.
        deliveryGoalObj = GetComponentInChildren<DeliveryGoal>().gameObject;
    }

    #endregion 

    #region Action

    /// <summary>
    /// Saves the mission as not playing; a cleared mission's item goes to the goal, and any other
    /// item goes back to its reset position, frozen either way.
    /// </summary>
    public void QuitMission()
    {
        isPlaying = false;
        SaveState();

        if(isCleared)
        {
            SetToClearState();
        }
        else
        {
            
            deliveryItem.ResetPosition();
        }
        deliveryItem.SetKinematicAll(true);
        deliveryGoalObj.SetActive(false);
    }

    void MissionFailed()
    {
        StartCoroutine(MissionFailedRoutine());
    }

    /// <summary>
    /// Marks the mission failed and saves before any wait, so a reload does not resume a failed
    /// run.
    /// </summary>
    IEnumerator MissionFailedRoutine()
    {
        isFailed = true;
        isPlaying = false;
        SaveState();

        // If anything sets isPlaying back to true during these 0.2 seconds, the failure menu is
        // not shown.
        yield return new WaitForSeconds(0.2f);

        // 評判護符などで復活
        if(isPlaying) yield break;

        MissionManager.Instance.ShowFailedMenu();
    }

    public void Retry(bool isContinue)
    {
        StartCoroutine(RetryRoutine(isContinue));
    }

    /// <summary>
    /// Moves the player to missionStartPosTf and resets the item before either path restarts the
    /// mission.
    /// </summary>
    IEnumerator RetryRoutine(bool isContinue)
    {
        PlayerManager.Instance.transform.SetPositionAndRotation(missionStartPosTf.position, missionStartPosTf.rotation);
        deliveryItem.ResetPosition();

        if (isContinue)
        {
            // Setting isPlaying at once keeps MissionStartTrigger from starting the mission again
            // during the fade and one-second wait, and hides the quest cursor.
            isPlaying = true;
            while (ScreenFadeCanvas.Instance.isFading)
            {
                yield return null;
            }

            yield return new WaitForSeconds(1f);
            StartMission();
        }
        else
        {
            StartMission();
        }
    }

    public void StartMission()
    {
        StartCoroutine(StartMissionRoutine());
    }

    /// <summary>
    /// Flags are reset and saved before the dialogue, so quitting mid-talk still resumes as a
    /// mission in play.
    /// </summary>
    IEnumerator StartMissionRoutine()
    {
        isFailed = false;
        isCleared = false;
        isPlaying = true;
        SaveState();

        deliveryItem.ResetPosition();

        // Controls stay locked from here until one second after the last start step closes.
        GeneralGameManager.isLockControl = true;
        // Registering as the current mission makes MissionStartTrigger ignore every other start
        // trigger.
        MissionManager.Instance.SetCurrentMissionControl(this);

        deliveryItem.SetKinematicAll(false);
        deliveryItem.SetActiveGuideArrow(true);

        // 依頼人
        if (startNpc != null)
        {
            TalkWindowManager.Instance.SetTalkObject(startNpc);
        }
        deliveryGoalObj.SetActive(true);

        // Each step shows its message if msgId is set and shows its object. Unless an event is
        // showing, it waits skipWait and then either a Fall press (autoNextTime 0) or autoNextTime
        // seconds; for example, skipWait 1 and autoNextTime 2 give 3 seconds. It then waits for
        // any event to end, hides the object and closes the window.
        for (int i = 0; i < startTalkSteps.Length; i++)
        {
            if (!string.IsNullOrEmpty(startTalkSteps[i].msgId))
            {
                string npcName = GeneralGameManager.Instance.GetNameFromId(startTalkSteps[i].msgId);
                string message = GeneralGameManager.Instance.GetMessageTextFromId(startTalkSteps[i].msgId);

                TalkWindowManager.Instance.SetName(npcName);
                TalkWindowManager.Instance.SetMessage(message);
                TalkWindowManager.Instance.SetImage(startTalkSteps[i].iconType);
                TalkWindowManager.Instance.Show();
            }

            if (startTalkSteps[i].activateObject != null)
            {
                startTalkSteps[i].activateObject.SetActive(true);
            }

            if(!MissionManager.Instance.isShowEvent)
            {
                yield return new WaitForSeconds(skipWait);

                if (startTalkSteps[i].autoNextTime == 0f)
                {
                    while (!Input.GetButtonDown("Fall"))
                    {
                        yield return null;
                    }
                }
                else
                {
                    yield return new WaitForSeconds(startTalkSteps[i].autoNextTime);
                }
            }

            // 文字出力中
            if (TalkWindowManager.Instance.showTextRoutine != null)
            {
                // The one-frame wait keeps the Fall press that ended the previous wait from
                // counting again, since GetButtonDown stays true for the whole frame.
                yield return null;
                TalkWindowManager.Instance.ShowAllMessage();

                while (!Input.GetButtonDown("Fall"))
                {
                    yield return null;
                }
            }

            // イベント視聴中は待つ
            while (MissionManager.Instance.isShowEvent)
            {
                yield return null;
            }

            if (startTalkSteps[i].activateObject != null)
            {
                startTalkSteps[i].activateObject.SetActive(false);
            }

            TalkWindowManager.Instance.Close();
        }

        yield return new WaitForSeconds(1f);
        GeneralGameManager.isLockControl = false;
    }

    [ContextMenu("Clear Mission")]
    public void ClearMission()
    {
        StartCoroutine(ClearMissionRoutine());
    }

    IEnumerator ClearMissionRoutine()
    {
        // The clear is saved before the dialogue, so quitting during the end talk still keeps the
        // mission cleared.
        isCleared = true;
        isPlaying = false;
        SaveState();

        // クリア演出
        MissionManager.Instance.ShowMissionComplete();

        if (PlatformManager.instance.platformType == PlatformManager.PlatformType.Steam)
        {
            // missionNum is zero-padded to two digits: mission 3 unlocks "CompleteMission03" and
            // mission 12 unlocks "CompleteMission12".
            SteamPlatform.Instance.UnlockAchievement("CompleteMission" + missionNum.ToString("00"));
        }

        MissionManager.Instance.ClearCurrentMissionControl();

        // A car item runs its own first-clear handling instead of being frozen.
        if (deliveryItem.TryGetComponent<DeliveryItemCar>(out var carDeliveryItem))
        {
            carDeliveryItem.ClearFirstTime();
        }
        else
        {
            deliveryItem.SetKinematicAll(true);
        }

        // 依頼人
        if (endNpc != null)
        {
            TalkWindowManager.Instance.SetTalkObject(endNpc);
        }

        // The end steps advance with the same rules as the start steps in StartMissionRoutine.
        for (int i = 0; i < endTalkSteps.Length; i++)
        {
            if (!string.IsNullOrEmpty(endTalkSteps[i].msgId))
            {
                string npcName = GeneralGameManager.Instance.GetNameFromId(endTalkSteps[i].msgId);
                string message = GeneralGameManager.Instance.GetMessageTextFromId(endTalkSteps[i].msgId);

                TalkWindowManager.Instance.SetName(npcName);
                TalkWindowManager.Instance.SetMessage(message);
                TalkWindowManager.Instance.SetImage(endTalkSteps[i].iconType);
                TalkWindowManager.Instance.Show();
            }

            if (endTalkSteps[i].activateObject != null)
            {
                endTalkSteps[i].activateObject.SetActive(true);
            }

            // クリア演出中のためにスキップできるようにする
            if(!MissionManager.Instance.isShowEvent)
            {
                yield return new WaitForSeconds(skipWait);

                if (endTalkSteps[i].autoNextTime == 0f)
                {
                    while (!Input.GetButtonDown("Fall"))
                    {
                        yield return null;
                    }
                }
                else
                {
                    yield return new WaitForSeconds(endTalkSteps[i].autoNextTime);
                }
            }

            if (TalkWindowManager.Instance.showTextRoutine != null)
            {
                yield return null;
                TalkWindowManager.Instance.ShowAllMessage();

                while (!Input.GetButtonDown("Fall"))
                {
                    yield return null;
                }
            }

            // イベント視聴中は待つ
            while (MissionManager.Instance.isShowEvent)
            {
                yield return null;
            }

            if (endTalkSteps[i].activateObject != null)
            {
                endTalkSteps[i].activateObject.SetActive(false);
            }

            TalkWindowManager.Instance.Close();
        }

        // 車の場合はリセットしない
        if(deliveryItem.GetComponent<DeliveryItemCar>() == null)
        {
            // The item is placed at the goal, moved by its setClearPosOffset, matching what
            // SetToClearState does on load.
            deliveryItem.SetPositionAndRot(deliveryGoalObj.transform, deliveryItem.setClearPosOffset);
        }

        // Event用 ミッションが戻ってきた時
        if (this.TryGetComponent<ActivateIfMissionEnd>(out var missionEnd))
        {
            missionEnd.RunTrigger();
        }

        // autoStartしてから、isEnable代入しないとautoStart Trigger起動してしまう
        if (autoStartNextMission != null)
        {
            autoStartNextMission.StartMission();
            autoStartNextMission.isEnableStartByTrigger = true;
        }

        // 隠し部屋解放判定
        MissionManager.Instance.CheckFinalMissionOpen();
    }

    #endregion

    /// <summary>
    /// The player position is saved together with the mission flags.
    /// </summary>
    void SaveState()
    {
        GeneralGameManager.SavePlayerPosition();
        MissionManager.Instance.SaveMissionState(missionNum, isCleared, isPlaying);
    }

    /// <summary>
    /// The prerequisite check uses MissionManager's saved clears, so it reflects missions cleared
    /// in earlier sessions.
    /// </summary>
    void LoadState()
    {
        isCleared = MissionManager.Instance.IsCleared(missionNum);
        isPlaying = MissionManager.Instance.IsPlaying(missionNum);
        if (needClearMissionNum == 0)
        {
            isEnableStartByTrigger = true;
        }
        else
        {
            isEnableStartByTrigger = MissionManager.Instance.IsCleared(needClearMissionNum);
        }

        // retry
        if (isPlaying)
        {
            // An in-play save resumes through the continue path, which waits for the fade before
            // restarting.
            Retry(true);
        }

        if (isCleared)
        {
            SetToClearState();
        }

        // Set last, so Update and SetQuestCursor only run once every flag is restored.
        isPrefLoaded = true;
    }

    /// <summary>
    /// A car item is deactivated but still moved to the goal with its offset, the same as any other
    /// item.
    /// </summary>
    void SetToClearState()
    {
        // 車の場合
        if (deliveryItem.GetComponent<DeliveryItemCar>() != null)
        {
            deliveryItem.gameObject.SetActive(false);
        }
        deliveryItem.SetPositionAndRot(deliveryGoalObj.transform, deliveryItem.setClearPosOffset);

        if (questCursor != null)
        {
            questCursor.SetActive(false);
        }
    }

    public void SetEnableStartTrigger(bool value)
    {
        isEnableStartByTrigger = value;
    }
}
