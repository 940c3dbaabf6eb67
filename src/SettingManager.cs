/*
 * Singleton that owns the settings screen. It loads saved values into the sliders and toggles,
 * applies them to the audio mixer, quality level, post-process auto exposure and free-look camera,
 * and saves them on close. The UI controls hold the live values: each Apply method reads its
 * slider or toggle, and SavePref writes those values back. Start loads and applies everything
 * once. After each later scene load, only brightness and view control are applied again, once the
 * PostProcess volume has been found again.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 設定関連の処理を管理する
/// </summary>
public class SettingManager : SingletonMonoBehaviour<SettingManager> {
    #region Variables definition

    [Header("Status")]
    public bool isShow;

    [Header("Objects")]
    [SerializeField] private GameObject settingCanvasRoot;

    [Header("Settings")]
    [SerializeField] private float maxMusicVolume = 7f;
    [SerializeField] private float minMusicVolume = -70f;
    [SerializeField] private float maxSeVolume = 7f;
    [SerializeField] private float minSeVolume = -70f;

    [SerializeField] private Slider musicVolumeSlider;
    [SerializeField] private Slider seVolumeSlider;
    [SerializeField] private Slider qualitySlider;
    [SerializeField] private Slider brightnessSlider;
    [SerializeField] private Slider sensitivitySlider;
    [SerializeField] private Toggle invertHorizontalToggle;
    [SerializeField] private Toggle invertVerticalToggle;

    [SerializeField] private AudioMixer audioMixer;

    private PostProcessVolume ppVolume;

    // PlayerPrefs保存用定数
    private const string PREF_LANG = "Language_";
    /// <summary>
    /// The two invert flags are written and read through ObscuredPrefs, while the other keys use
    /// plain PlayerPrefs.
    /// </summary>
    private const string PREF_MUSIC_VOLUME = "MusicVolume_";
    private const string PREF_SE_VOLUME = "SeVolume_";
    private const string PREF_QUALITY = "Quality_";
    private const string PREF_BRIGHTNESS = "Brightness_";
    private const string PREF_SENSITIVITY = "Sensitivity_";
    private const string PREF_INVERT_HORIZONTAL = "InvertHorizontal_";
    private const string PREF_INVERT_VERTICAL = "InvertVertical_";

    /// <summary>
    /// Free-look maximum speeds at sensitivity 1; the slider value scales both, so a value of 2
    /// gives 460 on X and 3 on Y.
    /// </summary>
    private const float Y_AXIS_SPEED_BASE = 1.5f;
    private const float X_AXIS_SPEED_BASE = 230f;

    #endregion

    #region Unity events

    /// <summary>
    /// 初期化処理前に呼び出される
    /// </summary>
    private void Start() {
        SceneManager.sceneLoaded += OnSceneLoaded;
        settingCanvasRoot.SetActive(false);

        // Needs an object tagged PostProcess with a PostProcessVolume in the starting scene,
        // because ApplyBrightness uses it right after LoadPref.
        ppVolume = GameObject.FindGameObjectWithTag("PostProcess").GetComponent<PostProcessVolume>();

        // LoadPref must run first, because the Apply calls below read the controls that it fills.
        LoadPref();
        ApplyMusicVolume();
        ApplySeVolume();
        ApplyQuality();
        ApplyBrightness();
        ApplyViewControl();
    }

    /// <summary>
    /// 破棄された時に呼び出される
    /// </summary>
    private void OnDestroy() {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// シーンがロードされた時に呼び出される
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
        // Replaces the cached volume with the new scene's PostProcess object; music, SE and
        // quality are not applied again here.
        ppVolume = GameObject.FindGameObjectWithTag("PostProcess").GetComponent<PostProcessVolume>();
        Debug.Log("ppVolume:" + ppVolume.gameObject.name, ppVolume.gameObject);
        ApplyBrightness();
        ApplyViewControl();
    }

    #endregion

    #region Public methods

    /// <summary>
    /// 設定を表示する
    /// </summary>
    public void OpenSetting() {
        isShow = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlayConfirmSound();
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        settingCanvasRoot.SetActive(true);
    }

    /// <summary>
    /// 曲の音量をUIに合わせて調整する
    /// </summary>
    public void ApplyMusicVolume() {
        audioMixer.SetFloat("Music", Mathf.Lerp(minMusicVolume, maxMusicVolume, musicVolumeSlider.value));
    }

    /// <summary>
    /// SEの音量をUIに合わせて調整する
    /// </summary>
    public void ApplySeVolume() {
        audioMixer.SetFloat("SE", Mathf.Lerp(minSeVolume, maxSeVolume, seVolumeSlider.value));
    }

    /// <summary>
    /// 画質をUIに合わせて調整する
    /// </summary>
    public void ApplyQuality() {
        // The slider value is truncated to an int index into the project's quality levels;
        // LoadPref's default is 2.
        QualitySettings.SetQualityLevel((int)qualitySlider.value);
    }

    /// <summary>
    /// 明るさをUIに合わせて調整する
    /// </summary>
    public void ApplyBrightness() {
        ppVolume.profile.TryGetSettings(out AutoExposure ae);
        // Stores the negated slider value as the minimum luminance, so the default 3.2 gives -3.2
        // and a higher slider lowers the exposure floor.
        ae.minLuminance.value = brightnessSlider.value * -1f;
    }

    /// <summary>
    /// 視点操作の設定をUIに合わせて調整する
    /// </summary>
    public void ApplyViewControl() {
        // 場所によってはCameraManagerがnullになるため
        if (SingletonMonoBehaviour<CameraManager>.Instance == null) return;

        // Reads the Cinemachine free-look component from CameraManager's freeLookCam on each call,
        // so it applies to whichever camera the current scene has.
        var freeLookCam = SingletonMonoBehaviour<CameraManager>.Instance.freeLookCam.GetComponent<Cinemachine.CinemachineFreeLook>();
        freeLookCam.m_XAxis.m_InvertInput = invertHorizontalToggle.isOn;
        freeLookCam.m_YAxis.m_InvertInput = invertVerticalToggle.isOn;
        freeLookCam.m_XAxis.m_MaxSpeed = X_AXIS_SPEED_BASE * sensitivitySlider.value;
        freeLookCam.m_YAxis.m_MaxSpeed = Y_AXIS_SPEED_BASE * sensitivitySlider.value;
    }

    /// <summary>
    /// 設定を保存し、画面を閉じる
    /// </summary>
    public void SaveAndExit() {
        // Saves first, then applies view control again, and finally reopens the title menu list or
        // the pause canvas, depending on which singleton exists in this scene.
        SavePref();
        settingCanvasRoot.SetActive(false);
        ApplyViewControl();
        isShow = false;
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        SingletonMonoBehaviour<SoundManager>.Instance.PlayConfirmSound();
        if (TitleMenu.Instance) SingletonMonoBehaviour<TitleMenu>.Instance.SetActiveMenuList(true);
        if (PauseManager.Instance) SingletonMonoBehaviour<PauseManager>.Instance.SetActivePauseCanvas(true);
    }

    #endregion

    #region Other methods

    /// <summary>
    /// 設定値をPlayerPrefsに保存する
    /// </summary>
    private void SavePref() {
        PlayerPrefs.SetInt(PREF_LANG, (int)SingletonMonoBehaviour<GeneralGameManager>.Instance.lang);
        // Volumes are saved as mixer values rather than slider positions, and LoadPref converts
        // them back with InverseLerp.
        PlayerPrefs.SetFloat(PREF_MUSIC_VOLUME, Mathf.Lerp(minMusicVolume, maxMusicVolume, musicVolumeSlider.value));
        PlayerPrefs.SetFloat(PREF_SE_VOLUME, Mathf.Lerp(minSeVolume, maxSeVolume, seVolumeSlider.value));
        PlayerPrefs.SetInt(PREF_QUALITY, (int)qualitySlider.value);
        PlayerPrefs.SetFloat(PREF_BRIGHTNESS, brightnessSlider.value);
        PlayerPrefs.SetFloat(PREF_SENSITIVITY, sensitivitySlider.value);
        CodeStage.AntiCheat.Storage.ObscuredPrefs.SetBool(PREF_INVERT_HORIZONTAL, invertHorizontalToggle.isOn);
        CodeStage.AntiCheat.Storage.ObscuredPrefs.SetBool(PREF_INVERT_VERTICAL, invertVerticalToggle.isOn);
    }

    /// <summary>
    /// 設定値をPlayerPrefsから読み込みUIを更新する
    /// </summary>
    private void LoadPref() {
        // -1 marks a missing key; in that case the language follows the system setting.
        int prefLang = PlayerPrefs.GetInt(PREF_LANG, -1);
        if (prefLang == -1) {
            SingletonMonoBehaviour<GeneralGameManager>.Instance.SetLangToSystem();
        } else {
            SingletonMonoBehaviour<GeneralGameManager>.Instance.SetLang((GeneralGameManager.Lang)prefLang);
        }
        // With no saved value, the default mixer value 0 maps to a slider position of 70/77, about
        // 0.91.
        musicVolumeSlider.value = Mathf.InverseLerp(minMusicVolume, maxMusicVolume, PlayerPrefs.GetFloat(PREF_MUSIC_VOLUME, 0f));
        seVolumeSlider.value = Mathf.InverseLerp(minSeVolume, maxSeVolume, PlayerPrefs.GetFloat(PREF_SE_VOLUME, 0f));
        qualitySlider.value = PlayerPrefs.GetInt(PREF_QUALITY, 2);
        brightnessSlider.value = PlayerPrefs.GetFloat(PREF_BRIGHTNESS, 3.2f);
        sensitivitySlider.value = PlayerPrefs.GetFloat(PREF_SENSITIVITY, 1f);
        invertHorizontalToggle.isOn = CodeStage.AntiCheat.Storage.ObscuredPrefs.GetBool(PREF_INVERT_HORIZONTAL, false);
        // Vertical inversion defaults to on, and horizontal inversion defaults to off.
        invertVerticalToggle.isOn = CodeStage.AntiCheat.Storage.ObscuredPrefs.GetBool(PREF_INVERT_VERTICAL, true);
    }

    #endregion
}
