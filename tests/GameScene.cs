/*
 * A game scene as the stage scenes give it, loaded from the title scene (whose managers are kept
 * across the load): the pause, mission, talk, archive and map managers with their canvases, the
 * player's forklift with PlayerManager, the camera manager, two start positions and the tagged
 * post-process volume. Tests add the objects their job needs.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Host;

/// <summary>
/// Holds the objects Build creates so tests can reach them after the load. The fields stay null
/// until the registered builder has run, and every later load that runs Build again overwrites them
/// with the new scene's objects.
/// </summary>
public class GameScene
{
    /// <summary>
    /// The title scene built by Load, whose managers stay alive across the scene load; tests reach
    /// the menu, canvases and sliders through it.
    /// </summary>
    public TitleScene title;
    public GameObject pauseCanvas, missionCanvas, failedDialog, menuDialog, restartDialog, completeCanvas, talkCanvas;
    public GameObject getCanvas, listCanvas, miniMap, fullMap, player;
    public GameObject[] missionButtons, forkCams, archiveList;
    public Transform[] startPositions;
    public Text talkName, talkText, noteTitle, noteText;
    public CanvasGroup getGroup;
    /// <summary>
    /// 44100 samples at 44100 Hz on one channel make a one-second clip. Tests pass these same clip
    /// objects to Played to count how often a source played them.
    /// </summary>
    public AudioClip completeSound = AudioClip.Create("MissionComplete", 44100, 1, 44100, false);
    public AudioClip noteSound = AudioClip.Create("GetNote", 44100, 1, 44100, false);
    /// <summary>
    /// An asset with no talk items. Load hands this same object to GeneralGameManager, so a test
    /// that fills its items changes the data the kept manager holds.
    /// </summary>
    public TalkTextData talkData = Asset<TalkTextData>(new { items = new TalkTextData.Item[0] });

    /// <summary>Builds the title scene's managers, then loads the game scene named sceneName.</summary>
    public static GameScene Load(string sceneName = "FactoryInside")
    {
        var s = new GameScene { title = TitleScene.BuildManagersAndMenus(PlatformManager.PlatformType.Oculus) };
        // Set before LoadScene, so the talk data is already in place when Build runs and the
        // stage's managers start.
        GeneralGameManager.Instance.talkTextData = s.talkData;
        // Registers Build under the scene name so that LoadScene constructs this scene's objects.
        // Step then runs one frame so the load has finished when Load returns.
        Engine.SceneBuilders[sceneName] = s.Build;
        SceneManager.LoadScene(sceneName);
        Engine.Step();
        return s;
    }

    public void Build()
    {
        // The tagged post-process volume, which the brightness checks find through
        // FindGameObjectWithTag.
        PostProcess();

        GameObject ui = Obj("UI");
        pauseCanvas = Obj("PauseCanvas", ui);
        // The retry and abort buttons are children of the pause canvas and go to PauseManager as
        // one array.
        missionButtons = new[] { Obj("RetryMissionButton", pauseCanvas), Obj("AbortMissionButton", pauseCanvas) };
        Add<PauseManager>(Obj("PauseManager"), new { pauseCanvas, missionButtons });

        missionCanvas = Obj("MissionCanvas", ui);
        failedDialog = Obj("FailedDialog", missionCanvas);
        menuDialog = Obj("MenuDialog", missionCanvas);
        restartDialog = Obj("RestartDialog", missionCanvas);
        completeCanvas = Obj("MissionCompleteCanvas", ui);
        Add<CanvasGroup>(completeCanvas);
        Add<CanvasGroupAlpha>(completeCanvas);
        // MissionManager gets the mission canvas, its three dialogs, the complete canvas and the
        // one-second completion clip.
        Add<MissionManager>(Obj("MissionManager"), new
        {
            canvasRoot = missionCanvas, failedDialog, menuDialog, restartDialog,
            missionCompleteCanvas = completeCanvas, missionCompleteSound = completeSound,
        });

        talkCanvas = Obj("TalkCanvas", ui, false);
        talkName = Add<Text>(Obj("Name", talkCanvas));
        talkText = Add<Text>(Obj("Message", talkCanvas));
        // Eighteen icon sprites, numbered from 1: index 0 is Icon1 and index 17 is Icon18.
        var sprites = new Sprite[18];
        for (int i = 0; i < sprites.Length; i++) sprites[i] = new Sprite { name = "Icon" + (i + 1) };
        Add<TalkWindowManager>(Obj("TalkWindowManager"), new
        {
            canvasRoot = talkCanvas, nameText = talkName, msgText = talkText,
            talkImage = Add<Image>(Obj("Icon", talkCanvas)), talkSprites = sprites,
        });

        getCanvas = Obj("GetNoteCanvas", ui);
        getGroup = Add<CanvasGroup>(getCanvas);
        noteTitle = Add<Text>(Obj("Title", getCanvas));
        noteText = Add<Text>(Obj("Message", getCanvas));
        listCanvas = Obj("ArchiveListCanvas", ui);
        archiveList = new[] { Obj("Note0", listCanvas), Obj("Note1", listCanvas), Obj("Note2", listCanvas) };
        // Three notes whose ids come out as dev_note_00, dev_note_01 and dev_note_02, each with
        // English and Japanese title and message; note i lines up with the archive list object
        // Note i.
        var notes = new DeveloperNoteTextData.Item[3];
        for (int i = 0; i < notes.Length; i++)
            notes[i] = new DeveloperNoteTextData.Item { id = "dev_note_0" + i, title_en = "Note " + i, title_ja = "メモ" + i, msg_en = "Message " + i, msg_ja = "本文" + i };
        Add<ArchiveCollection>(Obj("ArchiveCollection"), new
        {
            noteImageObj = Obj("NoteImage", getCanvas), playerImageObj = Obj("PlayerImage", getCanvas),
            photoImage = Add<Image>(Obj("Photo", getCanvas)), getCanvasRoot = getCanvas, titleText = noteTitle, msgText = noteText,
            getCanvasGroup = getGroup, getNoteClip = noteSound, listCanvasRoot = listCanvas, photos = new[] { new Sprite() },
            developerNoteTextData = Asset<DeveloperNoteTextData>(new { items = notes }), archiveListObjects = archiveList,
        });

        miniMap = Obj("MiniMap", ui);
        fullMap = Obj("FullMap", ui);
        Add<MapManager>(Obj("MapManager"), new { miniMapCanvasRoot = miniMap, fullMapCanvasRoot = fullMap });

        // The forklift carries the Player tag, a 1500 kg Rigidbody and the two fork cameras as
        // children, and PlayerManager sits on the same object.
        player = Obj("Forklift");
        player.tag = "Player";
        Add<Rigidbody>(player, new { mass = 1500f });
        forkCams = new[] { Obj("ForkCam0", player), Obj("ForkCam1", player) };
        Add<PlayerManager>(player, new { forkCams });
        GameObject freeLook = Obj("FreeLookCamera");
        Add<CinemachineFreeLook>(freeLook);
        Add<CameraManager>(Obj("CameraManager"), new { freeLookCam = freeLook });

        // Start position 0 is (10, 0, 5) with no rotation, and position 1 is (-20, 0, 40) turned
        // 90 degrees about Y. The menu tests expect a new game to put the player at 0 and an exit
        // with nextScenePosNum 1 to put it at (-20, 0, 40).
        startPositions = new[] { Obj("StartPos0").transform, Obj("StartPos1").transform };
        startPositions[0].position = new Vector3(10f, 0f, 5f);
        startPositions[1].SetPositionAndRotation(new Vector3(-20f, 0f, 40f), Quaternion.Euler(0f, 90f, 0f));
        Add<StartPosManager>(Obj("StartPosManager"), new { posTfs = startPositions });
    }
}
