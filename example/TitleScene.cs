/*
 * The Steam build's title scene, as the scene file would give it: the managers that live in the
 * title scene (most kept across scene loads), the title menu with its credits and delete-confirm
 * dialog, the prologue, the settings with the tagged post-process volume, help and an EventSystem.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using static Host;

public class TitleScene
{
    public AudioMixer mixer = new AudioMixer { name = "Master" };
    public AudioSource seSource, musicSource;
    public GameObject prompt, menuList, credits, confirmDialog, menuRoot, defaultObj, afterTrueEndObj;
    public GameObject prologueRoot, prologueCanvas, loadingCanvas, settingCanvas, helpCanvas;
    public GameObject[] vCams;
    public Text prologueText, languageLabel, startLabel;
    public CanvasGroup fadeGroup;
    public Slider music, se, quality, brightness, sensitivity;
    public Toggle invertHorizontal, invertVertical;
    public PostProcessVolume volume;
    public TitleMenu menu;
    public PrologueManager prologue;

    /// <summary>The title scene of the shipped Steam build: its managers, then the Steam platform.</summary>
    public static TitleScene Build()
    {
        TitleScene scene = BuildManagersAndMenus(PlatformManager.PlatformType.Steam);
        Add<SteamPlatform>(Obj("SteamPlatform"), new { appId = 1000000u, dontDestroyOnLoad = true });
        return scene;
    }

    /// <summary>Everything of the title scene but the platform's own script.</summary>
    public static TitleScene BuildManagersAndMenus(PlatformManager.PlatformType platform)
    {
        var s = new TitleScene();
        var talkText = Asset<TalkTextData>(new { items = new TalkTextData.Item[0] });
        Add<GeneralGameManager>(Obj("GeneralGameManager"), new { talkTextData = talkText, dontDestroyOnLoad = true });

        GameObject sound = Obj("SoundManager");
        s.seSource = Add<AudioSource>(sound);
        s.musicSource = Add<AudioSource>(sound, new { loop = true });
        s.musicSource.Play();
        Add<SoundManager>(sound, new
        {
            seAudioSource = s.seSource, stageMusicAudioSource = s.musicSource, audioMixer = s.mixer, dontDestroyOnLoad = true,
            confirmClip = AudioClip.Create("Confirm", 22050, 1, 44100, false), cancelClip = AudioClip.Create("Cancel", 22050, 1, 44100, false),
        });

        GameObject fade = Obj("ScreenFadeCanvas");
        s.fadeGroup = Add<CanvasGroup>(fade, new { alpha = 0f });
        Add<ScreenFadeCanvas>(fade, new { fadeCanvasGroup = s.fadeGroup, dontDestroyOnLoad = true });
        GameObject loading = Obj("SceneLoading");
        s.loadingCanvas = Obj("LoadingCanvas", loading, false);
        Add<SceneLoading>(loading, new { loadingCanvas = s.loadingCanvas, dontDestroyOnLoad = true });
        Add<MousePointerManager>(Obj("MousePointerManager"), new { dontDestroyOnLoad = true });
        Add<PlatformManager>(Obj("PlatformManager"), new { platformType = platform });

        GameObject playFab = Obj("PlayFab");
        Add<PlayFabManager>(playFab, new { dontDestroyOnLoad = true });
        Add<PlayFabStatsManager>(playFab);
        Add<PlayFabPlayerData>(playFab);
        Add<PlayFabTitleData>(playFab);

        GameObject eventSystem = Obj("EventSystem");
        Add<EventSystem>(eventSystem);
        Object.DontDestroyOnLoad(eventSystem);
        s.volume = PostProcess();

        s.defaultObj = Obj("Default");
        s.afterTrueEndObj = Obj("AfterTrueEnd");
        Add<TitleManager>(Obj("TitleManager"), new { defaultObj = s.defaultObj, afterTrueEndObj = s.afterTrueEndObj });

        s.menuRoot = Obj("MainMenuCanvas");
        s.prompt = Obj("PressAnyButton", s.menuRoot);
        s.menuList = Obj("MenuButtons", s.menuRoot);
        GameObject start = Obj("StartButton", s.menuList);
        s.startLabel = Add<Text>(start, new { text = "START" });
        Add<TextLocalize>(start, new { text = s.startLabel, english = "NEW GAME", japanese = "はじめから" });
        GameObject language = Obj("LanguageButton", s.menuList);
        s.languageLabel = Add<Text>(language);
        Add<ToggleLanguageButton>(language, new { buttonText = s.languageLabel });
        Add<OpenSettingButton>(Obj("SettingButton", s.menuList));
        Add<OpenHelpButton>(Obj("HelpButton", s.menuList));
        Add<QuitButton>(Obj("QuitButton", s.menuList));
        s.credits = Obj("Credits", s.menuRoot);
        Add<CreditCanvas>(s.credits);
        s.confirmDialog = Obj("DeleteConfirmDialog", s.menuRoot);
        s.menu = Add<TitleMenu>(Obj("TitleMenu"), new
        {
            mainMenuCanvasRoot = s.menuRoot, pressAnyButtonObj = s.prompt, menuButtonObj = s.menuList,
            creditsObj = s.credits, confirmDialogObj = s.confirmDialog,
        });

        GameObject prologue = Obj("Prologue");
        s.prologueRoot = Obj("PrologueRoot", prologue);
        s.prologueCanvas = Obj("PrologueCanvas", prologue);
        Add<CanvasGroup>(s.prologueCanvas);
        Add<CanvasGroupAlpha>(s.prologueCanvas);
        s.prologueText = Add<Text>(Obj("Message", s.prologueCanvas));
        s.vCams = new[] { Obj("VCam0", prologue), Obj("VCam1", prologue), Obj("VCam2", prologue), Obj("VCam3", prologue) };
        var items = new PrologueTextData.Item[5];
        for (int i = 0; i < items.Length; i++)
            items[i] = new PrologueTextData.Item { id = "prologue" + i, message_en = "Prologue " + i, message_ja = "プロローグ" + i };
        Add<PrologueMessage>(prologue, new { prologueTextData = Asset<PrologueTextData>(new { items }) });
        s.prologue = Add<PrologueManager>(prologue, new
        {
            prologueRootObj = s.prologueRoot, prologueCanvasRoot = s.prologueCanvas, ambientSound = Obj("Ambient", prologue),
            pcOnSound = AudioClip.Create("PcOn", 44100, 1, 44100, false), keyTypeSoundObj = Obj("KeyType", prologue),
            messageText = s.prologueText, vCams = s.vCams, messageIds = new[] { "prologue0", "prologue1", "prologue2", "prologue3", "prologue4" },
        });

        GameObject setting = Obj("SettingManager");
        s.settingCanvas = Obj("SettingCanvas", setting);
        GameObject sliders = Obj("Sliders", s.settingCanvas);
        s.music = Add<Slider>(Obj("Music", sliders));
        s.se = Add<Slider>(Obj("SE", sliders));
        s.quality = Add<Slider>(Obj("Quality", sliders), new { maxValue = 5f });
        s.brightness = Add<Slider>(Obj("Brightness", sliders), new { minValue = 0f, maxValue = 6f });
        s.sensitivity = Add<Slider>(Obj("Sensitivity", sliders), new { minValue = 0.1f, maxValue = 3f });
        s.invertHorizontal = Add<Toggle>(Obj("InvertHorizontal", sliders));
        s.invertVertical = Add<Toggle>(Obj("InvertVertical", sliders));
        Add<SettingManager>(setting, new
        {
            settingCanvasRoot = s.settingCanvas, musicVolumeSlider = s.music, seVolumeSlider = s.se, qualitySlider = s.quality,
            brightnessSlider = s.brightness, sensitivitySlider = s.sensitivity, invertHorizontalToggle = s.invertHorizontal,
            invertVerticalToggle = s.invertVertical, audioMixer = s.mixer, dontDestroyOnLoad = true,
        });

        // The save that a new game over a save deletes counts the missions and notes of these two.
        Add<MissionManager>(Obj("MissionManager"), new
        {
            canvasRoot = Obj("MissionCanvas"), failedDialog = Obj("Failed"), menuDialog = Obj("Menu"), restartDialog = Obj("Restart"),
            missionCompleteCanvas = Obj("Complete"),
        });
        Add<ArchiveCollection>(Obj("ArchiveCollection"), new
        {
            getCanvasRoot = Obj("GetNote"), listCanvasRoot = Obj("List"), archiveListObjects = new[] { Obj("Note0"), Obj("Note1") },
            developerNoteTextData = Asset<DeveloperNoteTextData>(new { items = new DeveloperNoteTextData.Item[2] }),
        });

        GameObject help = Obj("HelpManager");
        s.helpCanvas = Obj("HelpCanvas", help);
        Add<HelpManager>(help, new { canvasRoot = s.helpCanvas, dontDestroyOnLoad = true });
        return s;
    }
}
