/*
 * Keeps game-wide state across scenes and stores it through ObscuredPrefs: the language, the
 * true-end flag, the player's saved start scene, position and angle, and the reset of all play
 * data. Start loads the flag and the saved position into fields. SavePlayerPosition writes the
 * same three keys that LoadPlayerPosition reads, and IsSavedPlayerPositionExist checks the loaded
 * values against the active scene. Other managers ask IsControlEnable whether play input should be
 * accepted. Talk text lookups pick the English or Japanese columns of talkTextData according to
 * lang.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.Storage;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

public class GeneralGameManager : SingletonMonoBehaviour<GeneralGameManager>
{
    [Header("Game Status")]
    public ObscuredBool isClearTrueEnd; 
    
    [Header("Status")]
    public Lang lang;
    /// <summary>
    /// LoadPlayerPosition sets this to false. While it is true, IsSavedPlayerPositionExist reports
    /// that no saved position exists.
    /// </summary>
    public bool isPlayerPosSetFromPref = false;
    /// <summary>
    /// Because this field is static, its value survives scene loads. DeletePlayData resets it to 0.
    /// </summary>
    public static int nextScenePosNum = 0;

    [Header("Settings")]
    public TalkTextData talkTextData;

    [Header("Player Prefs")]
    public Vector3 loadedPlayerPos;
    public Vector3 loadedPlayerAngle;
    public ObscuredString loadedStartSceneName;

    /// <summary>
    /// While this is true, IsControlEnable returns false, and PauseManager ignores both the Pause
    /// button and loss of window focus.
    /// </summary>
    public static bool isLockControl = false;

    void Start()
    {
        Application.targetFrameRate = 60;
        // The prefs are read only here. After Start, these fields change only through
        // SetClearTrueEnd, LoadPlayerPosition or DeletePlayData.
        LoadGameStatus();
        LoadPlayerPosition();
    }

    public void SetLangToSystem()
    {
        lang = Lang.English;
        if (Application.systemLanguage == SystemLanguage.Japanese) {
            lang = Lang.Japanese;
        }
    }

    public void SetLang(Lang value)
    {
        lang = value;
    }

    public void ToggleLang()
    {
        // Lang.None matches neither branch, so toggling leaves it unchanged.
        if (lang == Lang.English) {
            lang = Lang.Japanese;
        } else if (lang == Lang.Japanese) {
            lang = Lang.English;
        }
    }

    /// <summary>
    /// Starts from true and lets any busy condition turn it off. Each singleton is checked for
    /// existence first, so a scene without, for example, a HelpManager skips that test. While a
    /// TitleManager exists, control is always off whatever the other flags say.
    /// </summary>
    public static bool IsControlEnable()
    {
        bool enable = true;

        if (SingletonMonoBehaviour<HelpManager>.Instance && SingletonMonoBehaviour<HelpManager>.Instance.isShow) {
            enable = false;
        }
        if (SingletonMonoBehaviour<SceneLoading>.Instance && SingletonMonoBehaviour<SceneLoading>.Instance.isLoading) {
            enable = false;
        }
        if (SingletonMonoBehaviour<ScreenFadeCanvas>.Instance && SingletonMonoBehaviour<ScreenFadeCanvas>.Instance.isFading) {
            enable = false;
        }
        if (SingletonMonoBehaviour<TalkWindowManager>.Instance && SingletonMonoBehaviour<TalkWindowManager>.Instance.isShow) {
            enable = false;
        }
        if (SingletonMonoBehaviour<MissionManager>.Instance) {
            if (SingletonMonoBehaviour<MissionManager>.Instance.isShowFailedMenu) enable = false;
            if (SingletonMonoBehaviour<MissionManager>.Instance.isRestarting) enable = false;
        }
        if (SingletonMonoBehaviour<ArchiveCollection>.Instance) {
            if (SingletonMonoBehaviour<ArchiveCollection>.Instance.isShowList) enable = false;
            if (SingletonMonoBehaviour<ArchiveCollection>.Instance.isShowGetNote) enable = false;
        }
        if (SingletonMonoBehaviour<TitleManager>.Instance) {
            enable = false;
        }

        if (isLockControl) {
            enable = false;
        }

        return enable;
    }

    public void LoadScene(string name)
    {
        // The scene name is set before StartLoading is called. BackToTitle runs the same three
        // steps with the fixed name "Title".
        SingletonMonoBehaviour<SceneLoading>.Instance.SetSceneName(name);
        SceneLoading.isAllowNextScene = true;
        SingletonMonoBehaviour<SceneLoading>.Instance.StartLoading(true);
    }

    public void BackToTitle()
    {
        SingletonMonoBehaviour<SceneLoading>.Instance.SetSceneName("Title");
        SceneLoading.isAllowNextScene = true;
        SingletonMonoBehaviour<SceneLoading>.Instance.StartLoading(true);
    }

    public static void SetNextScenePosNum(int pos)
    {
        nextScenePosNum = pos;
    }

    public string GetMessageTextFromId(string id)
    {
        string text = "";

        // A linear search with an ordinal, case-sensitive comparison. The first item whose id
        // matches is used, and its message in the current lang is returned. If nothing matches, or
        // lang is None, the result is "".
        for (int i = 0; i < talkTextData.items.Length; i++) {
            if (talkTextData.items[i].id.Equals(id)) {
                if (lang == Lang.English) {
                    return talkTextData.items[i].message_en;
                } else if (lang == Lang.Japanese) {
                    return talkTextData.items[i].message_ja;
                }
            }
        }

        return text;
    }

    public string GetNameFromId(string id)
    {
        // Same lookup as GetMessageTextFromId, but it returns the name columns.
        string text = "";

        for (int i = 0; i < talkTextData.items.Length; i++) {
            if (talkTextData.items[i].id.Equals(id)) {
                if (lang == Lang.English) {
                    return talkTextData.items[i].name_en;
                } else if (lang == Lang.Japanese) {
                    return talkTextData.items[i].name_ja;
                }
            }
        }

        return text;
    }

    /// <summary>
    /// Static, and needs a PlayerManager instance. It stores the active scene name, the position
    /// and the Euler angles under the three keys that LoadPlayerPosition reads back.
    /// </summary>
    public static void SavePlayerPosition()
    {
        string sceneName = SceneManager.GetActiveScene().name;

        Debug.Log($"SavePlayerPosition sceneName:{sceneName} pos:{SingletonMonoBehaviour<PlayerManager>.Instance.transform.position}");

        ObscuredPrefs.SetString("PlayerStartScene_", sceneName);
        ObscuredPrefs.SetVector3("PlayerStartPos_", SingletonMonoBehaviour<PlayerManager>.Instance.transform.position);
        ObscuredPrefs.SetVector3("PlayerStartAngle_", SingletonMonoBehaviour<PlayerManager>.Instance.transform.eulerAngles);
    }

    public void LoadPlayerPosition()
    {
        // Missing keys default to an empty scene name and zero vectors, which
        // IsSavedPlayerPositionExist treats as no save.
        loadedStartSceneName = ObscuredPrefs.GetString("PlayerStartScene_", "");
        loadedPlayerPos = ObscuredPrefs.GetVector3("PlayerStartPos_", Vector3.zero);
        loadedPlayerAngle = ObscuredPrefs.GetVector3("PlayerStartAngle_", Vector3.zero);
        isPlayerPosSetFromPref = false;
    }

    /// <summary>
    /// True only when all three conditions hold: the position was not already applied from prefs,
    /// the loaded position is not exactly Vector3.zero, and the active scene's name equals the
    /// saved one. Example: a save in "Town" at (0, 0, 0) gives false, and so does a save at (5, 0,
    /// 2) in "Town" while another scene is active.
    /// </summary>
    public bool IsSavedPlayerPositionExist()
    {
        bool isExist = true;

        if (isPlayerPosSetFromPref) isExist = false;
        if (loadedPlayerPos == Vector3.zero) isExist = false;
        if (!SceneManager.GetActiveScene().name.Equals(loadedStartSceneName)) isExist = false;

        return isExist;
    }

    private void LoadGameStatus()
    {
        isClearTrueEnd = ObscuredPrefs.GetBool("IsClearTrueEnd_", false);
    }

    public void SetClearTrueEnd()
    {
        isClearTrueEnd = true;
        ObscuredPrefs.SetBool("IsClearTrueEnd_", true);
    }

    /// <summary>
    /// Deletes stored keys and resets this object's fields only. MissionManager's missionStateList
    /// is not touched here and changes only when its LoadMissionState runs. Passing withoutPowerup
    /// as true keeps the PowerUpJump and PowerUpTank keys.
    /// </summary>
    public void DeletePlayData(bool withoutPowerup = false)
    {
        string key;

        // Starts at 1, so no keys are deleted for index 0. The suffixes match the names built by
        // MissionManager's GetMissionClearedPrefName and GetMissionPlayingPrefName.
        for (int i = 1; i < SingletonMonoBehaviour<MissionManager>.Instance.missionPrefKeys.Length; i++) {
            key = SingletonMonoBehaviour<MissionManager>.Instance.missionPrefKeys[i] + "_Cleared";
            if (ObscuredPrefs.HasKey(key)) {
                ObscuredPrefs.DeleteKey(key);
            }
            key = SingletonMonoBehaviour<MissionManager>.Instance.missionPrefKeys[i] + "_isPlaying";
            if (ObscuredPrefs.HasKey(key)) {
                ObscuredPrefs.DeleteKey(key);
            }
        }

        // The number of keys follows gotNotes.Length. With 10 notes, "FoundArchiveNum_0" through
        // "FoundArchiveNum_9" are removed.
        for (int i = 0; i < SingletonMonoBehaviour<ArchiveCollection>.Instance.gotNotes.Length; i++) {
            key = "FoundArchiveNum_" + i;
            if (ObscuredPrefs.HasKey(key)) {
                ObscuredPrefs.DeleteKey(key);
            }
        }

        if (ObscuredPrefs.HasKey("IsClearTrueEnd_")) {
            isClearTrueEnd = false;
            ObscuredPrefs.DeleteKey("IsClearTrueEnd_");
        }

        // Clears the copies loaded at Start, so IsSavedPlayerPositionExist reports false until a
        // new position is loaded.
        loadedPlayerPos = Vector3.zero;
        loadedPlayerAngle = Vector3.zero;
        loadedStartSceneName = "";
        nextScenePosNum = 0;

        key = "PlayerStartAngle_";
        if (ObscuredPrefs.HasKey(key)) {
            ObscuredPrefs.DeleteKey(key);
        }
        key = "PlayerStartPos_";
        if (ObscuredPrefs.HasKey(key)) {
            ObscuredPrefs.DeleteKey(key);
        }
        key = "PlayerStartScene_";
        if (ObscuredPrefs.HasKey(key)) {
            ObscuredPrefs.DeleteKey(key);
        }

        if (!withoutPowerup) {
            key = "PowerUpJump";
            if (ObscuredPrefs.HasKey(key)) {
                ObscuredPrefs.DeleteKey(key);
            }

            key = "PowerUpTank";
            if (ObscuredPrefs.HasKey(key)) {
                ObscuredPrefs.DeleteKey(key);
            }
        }

        key = "WindcityFirstTime";
        if (ObscuredPrefs.HasKey(key)) {
            ObscuredPrefs.DeleteKey(key);
        }

        key = "FinalMissionOpenFirstTime";
        if (ObscuredPrefs.HasKey(key)) {
            ObscuredPrefs.DeleteKey(key);
        }
    }

    public enum Lang
    {
        English,
        Japanese,
        None
    }
}
