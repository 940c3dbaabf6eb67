/*
 * Pauses and resumes the game by stopping Time.timeScale, showing the pause canvas, muting player
 * sound effects and freeing the cursor. Update toggles pause with the Pause button only when no
 * talk window, loading, fade, failed menu, event, archive view, help, settings screen or ending is
 * active. Losing window focus, or a joystick dropping out, pauses directly. The mission buttons on
 * the pause canvas forward to MissionManager's retry and abort.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PauseManager : SingletonMonoBehaviour<PauseManager>
{
    [Header("Status")]
    public bool isPause;
    /// <summary>
    /// Starts as one null entry, so index 0 can be read on the first check.
    /// </summary>
    string[] lastJoystickNames = new string[1];
    public string[] joyStickNames;

    [Header("Setting")]
    [SerializeField] GameObject pauseCanvas;
    [SerializeField] GameObject[] missionButtons;

    // Start is called before the first frame update
    void Start()
    {
        pauseCanvas.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Runs before the guards below, so a lost joystick still pauses while they would block the
        // Pause button.
        CheckJoystickCount();

        if (GeneralGameManager.isLockControl) {
            return;
        }
        if (SingletonMonoBehaviour<TalkWindowManager>.Instance.isShow) {
            return;
        }
        if (SingletonMonoBehaviour<SceneLoading>.Instance.isLoading) {
            return;
        }
        if (SingletonMonoBehaviour<ScreenFadeCanvas>.Instance.isFading) {
            return;
        }
        if (SingletonMonoBehaviour<MissionManager>.Instance.isShowFailedMenu) {
            return;
        }
        if (SingletonMonoBehaviour<MissionManager>.Instance.isShowEvent) {
            return;
        }
        if (SingletonMonoBehaviour<ArchiveCollection>.Instance.isShowList) {
            return;
        }
        if (SingletonMonoBehaviour<ArchiveCollection>.Instance.isViewingNote) {
            return;
        }
        if (SingletonMonoBehaviour<ArchiveCollection>.Instance.isShowGetNote) {
            return;
        }
        if (SingletonMonoBehaviour<HelpManager>.Instance.isShow) {
            return;
        }
        if (SingletonMonoBehaviour<SettingManager>.Instance.isShow) {
            return;
        }
        if (SingletonMonoBehaviour<EndingManager>.Instance && SingletonMonoBehaviour<EndingManager>.Instance.isEnding) {
            return;
        }

        if (Input.GetButtonDown("Pause")) {
            TogglePause();
        }
    }

    private void CheckJoystickCount()
    {
        joyStickNames = Input.GetJoystickNames();
        // When no joysticks are reported, the method stops before the comparisons, and
        // lastJoystickNames keeps its previous value.
        if (joyStickNames.Length == 0) {
            return;
        }

        // Example: ["A", "B"] last frame and ["A"] now pauses because the count dropped. ["A"]
        // followed by [""] pauses because the first name turned empty.
        if (lastJoystickNames.Length > joyStickNames.Length) Pause();
        if (!string.IsNullOrEmpty(lastJoystickNames[0]) && string.IsNullOrEmpty(joyStickNames[0])) Pause();

        lastJoystickNames = joyStickNames;
    }

    public void SetActivePauseCanvas(bool value)
    {
        pauseCanvas.SetActive(value);
    }

    public void Pause()
    {
        // This early return keeps repeated calls from the joystick and focus checks from replaying
        // the sound and resetting the canvas.
        if (isPause) return;

        isPause = true;
        Time.timeScale = 0f;
        pauseCanvas.SetActive(true);
        SetMissionButtons();
        SingletonMonoBehaviour<SoundManager>.Instance.PlayConfirmSound();
        SingletonMonoBehaviour<SoundManager>.Instance.SetMutePlayerSE(true);
        MousePointerManager.Unlock(true);
        EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>
    /// There is no guard here, so Unpause always sets timeScale to 1 and locks the cursor, even
    /// when the game was not paused.
    /// </summary>
    public void Unpause()
    {
        isPause = false;
        Time.timeScale = 1f;
        pauseCanvas.SetActive(false);
        SingletonMonoBehaviour<SoundManager>.Instance.SetMutePlayerSE(false);
        SetMissionButtons();
        MousePointerManager.Lock();
    }

    private void SetMissionButtons()
    {
        // While a talk window is shown, all mission buttons stay hidden. Otherwise they show only
        // while MissionManager has a current mission.
        if (SingletonMonoBehaviour<TalkWindowManager>.Instance.isShow) {
            for (int i = 0; i < missionButtons.Length; i++) {
                missionButtons[i].SetActive(false);
            }
            return;
        }

        for (int i = 0; i < missionButtons.Length; i++) {
            missionButtons[i].SetActive(SingletonMonoBehaviour<MissionManager>.Instance.currentMissionCtrl != null);
        }
    }

    private void TogglePause()
    {
        if (isPause) {
            Unpause();
        } else {
            Pause();
        }
    }

    /// <summary>
    /// Returns before Unpause when no mission is current, so the pause menu stays open. Otherwise
    /// Unpause runs first, then the retry routine fades out and restarts the mission.
    /// </summary>
    public void RetryMissionButton()
    {
        if (SingletonMonoBehaviour<MissionManager>.Instance.currentMissionCtrl == null) {
            return;
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlayConfirmSound();
        Unpause();
        SingletonMonoBehaviour<MissionManager>.Instance.RetryCurrentMission();
    }

    /// <summary>
    /// Same guard as RetryMissionButton. AbortMission then quits the mission and clears
    /// currentMissionCtrl.
    /// </summary>
    public void AbortMissionButton()
    {
        if (SingletonMonoBehaviour<MissionManager>.Instance.currentMissionCtrl == null) {
            return;
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlayConfirmSound();
        Unpause();
        SingletonMonoBehaviour<MissionManager>.Instance.AbortMission();
    }

    public void ContinueButton()
    {
        Unpause();
    }

    /// <summary>
    /// Unity calls this with false when the window loses focus. The checks mirror Update's but
    /// leave out the help and settings screens, so losing focus while either is open still pauses.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (!focus) {
            if (GeneralGameManager.isLockControl) {
                return;
            }
            if (SingletonMonoBehaviour<TalkWindowManager>.Instance.isShow) {
                return;
            }
            if (SingletonMonoBehaviour<SceneLoading>.Instance.isLoading) {
                return;
            }
            if (SingletonMonoBehaviour<ScreenFadeCanvas>.Instance.isFading) {
                return;
            }
            if (SingletonMonoBehaviour<MissionManager>.Instance.isShowFailedMenu) {
                return;
            }
            if (SingletonMonoBehaviour<MissionManager>.Instance.isShowEvent) {
                return;
            }
            if (SingletonMonoBehaviour<ArchiveCollection>.Instance.isShowList) {
                return;
            }
            if (SingletonMonoBehaviour<ArchiveCollection>.Instance.isViewingNote) {
                return;
            }
            if (SingletonMonoBehaviour<ArchiveCollection>.Instance.isShowGetNote) {
                return;
            }
            if (SingletonMonoBehaviour<EndingManager>.Instance && SingletonMonoBehaviour<EndingManager>.Instance.isEnding) {
                return;
            }

            Pause();
        }
    }
}
