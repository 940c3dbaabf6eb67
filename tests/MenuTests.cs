/*
 * Tests the title menu and the settings, help and back-to-title paths reached from a stage. Each
 * test builds the title with Title or a stage with GameScene.Load, drives it by button and key
 * presses and game time, and checks canvases, labels, mixer levels, the post-process brightness
 * and the saved prefs. The prefs live in a temp file named by UNITY_PLAYERPREFS, set in the
 * constructor and restored in Dispose, so Restart can quit, reset the engine and read back what
 * the first run saved. Stage scenes are supplied through Engine.SceneBuilders before anything
 * loads them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cinemachine;
using CodeStage.AntiCheat.Storage;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Host;

public class MenuTests : GameTest
{
    /// <summary>
    /// GetTempFileName creates the file, so the constructor deletes it to start each test with no
    /// prefs; was keeps the earlier value of the variable for Dispose.
    /// </summary>
    readonly string prefs = Path.GetTempFileName(), was = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");

    // The prefs are kept in a file, so a second start reads what the first saved.
    public MenuTests() { File.Delete(prefs); Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefs); }

    /// <summary>
    /// Restores the variable and removes the prefs file before the base check for logged errors, so
    /// a failing check there still leaves the environment as it was.
    /// </summary>
    public override void Dispose()
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", was);
        File.Delete(prefs);
        base.Dispose();
    }

    /// <summary>
    /// The system language is set before the title is built, so the first language choice follows
    /// it. Both stage scenes get builders that add only the tagged post-process volume, so a load
    /// from the menu succeeds and Brightness still finds the volume. Two frames let the title
    /// start.
    /// </summary>
    static TitleScene Title(SystemLanguage language = SystemLanguage.English)
    {
        Application.systemLanguage = language;
        TitleScene s = TitleScene.BuildManagersAndMenus(PlatformManager.PlatformType.Oculus);
        foreach (string scene in new[] { "FactoryInside", "WindCity" })
            Engine.SceneBuilders[scene] = () => PostProcess();
        Frames(2);
        return s;
    }

    /// <summary>Quits (the prefs are written) and starts the game again at the title.</summary>
    static TitleScene Restart(SystemLanguage language = SystemLanguage.English)
    {
        // Errors of the first run are asserted here, before Engine.Reset starts the second one.
        Application.Quit();
        Assert.Empty(Engine.Errors);
        Engine.Reset("Title");
        return Title(language);
    }

    static float Mixer(TitleScene s, string name) { s.mixer.GetFloat(name, out float v); return v; }
    /// <summary>
    /// Reads AutoExposure's minLuminance from the volume tagged PostProcess. The tests expect -3.2
    /// by default, -1 for a brightness of 1 and -0.5 for 0.5.
    /// </summary>
    static float Brightness() { GameObject.FindGameObjectWithTag("PostProcess").GetComponent<PostProcessVolume>().profile.TryGetSettings(out AutoExposure ae); return ae.minLuminance.value; }

    /// <summary>Pauses the stage, presses Back to Title and opens the rebuilt title's menu.</summary>
    static void BackToTitleMenu(GameScene g)
    {
        // Frames(3) gives the title scene time to load and start. Jump then passes its prompt, as
        // each test does before using the menu.
        Press("Pause");
        Add<BackToTitleButton>(Obj("BackToTitleButton", g.pauseCanvas)).Selected();
        Frames(3);
        Press("Jump");
    }

    [Fact]
    public void NewGamePlaysThePrologueInTheLanguageThenFactoryInside()
    {
        TitleScene s = Title(SystemLanguage.Japanese);
        Press("Jump");
        s.menu.StartBeginning();
        // After 1.1 s the fade group is fully opaque and the prologue has replaced the menu; two
        // more seconds bring the alpha back to 0.
        Seconds(1.1f);
        Assert.Equal(1f, s.fadeGroup.alpha);
        Assert.False(s.menuRoot.activeSelf);
        Assert.True(s.prologueRoot.activeSelf);
        Seconds(2f);
        Assert.Equal(0f, s.fadeGroup.alpha);

        var texts = new List<string>();
        CanvasGroup group = s.prologueCanvas.GetComponent<CanvasGroup>();
        // Samples once per second of game time and records each prologue text seen while its
        // canvas is fully shown, so a line held over several samples counts once. The 90 s cap
        // ends the loop if the stage never loads. The five Japanese lines must appear in order
        // before FactoryInside becomes active.
        while (SceneManager.GetActiveScene().name == "Title" && Time.time < 90f)
        {
            if (group.alpha == 1f && !texts.Contains(s.prologueText.text)) texts.Add(s.prologueText.text);
            Seconds(1f);
        }
        Assert.Equal(new[] { "プロローグ0", "プロローグ1", "プロローグ2", "プロローグ3", "プロローグ4" }, texts);
        Assert.Equal("FactoryInside", SceneManager.GetActiveScene().name);
        Seconds(1.1f);
        Assert.Equal(0f, s.fadeGroup.alpha);
        Assert.False(s.loadingCanvas.activeSelf);
    }

    [Fact]
    public void NewGameOverASaveWipesItOnYesAndPlaysThePrologue()
    {
        // Every key here is set first, so after Yes none of them may remain. Cancel on the open
        // dialog must neither close it nor bring back the prompt.
        string[] save = { "Mission001_Cleared", "Mission016_isPlaying", "FoundArchiveNum_1", "PlayerStartPos_", "PlayerStartAngle_",
            "PlayerStartScene_", "PowerUpJump", "PowerUpTank", "WindcityFirstTime", "FinalMissionOpenFirstTime", "IsClearTrueEnd_" };
        foreach (string key in save) ObscuredPrefs.SetBool(key, true);
        TitleScene s = Title();
        Press("Jump");

        s.menu.StartBeginning();
        Assert.True(s.confirmDialog.activeSelf);
        Assert.False(s.menuList.activeSelf);
        Press("Cancel");
        Assert.True(s.confirmDialog.activeSelf && !s.prompt.activeSelf);
        s.menu.DeleteConfirmDialog(true);
        Assert.False(s.confirmDialog.activeSelf);
        Assert.DoesNotContain(save, PlayerPrefs.HasKey);
        Seconds(1.1f);
        Assert.True(s.prologueRoot.activeSelf);
    }

    [Fact]
    public void EachContinueOfARunRestoresTheSavedSpotAndANewGameOverItStartsAtEntry0()
    {
        var g = new GameScene { title = Title() };
        SceneExit exit = null;
        // The FactoryInside builder adds a collider and an exit to WindCity at start position 1.
        // It runs at each load, so exit refers to the current scene's exit. The Title builder
        // stores the rebuilt title in g.title, so later menu calls reach the live menu.
        Engine.SceneBuilders["FactoryInside"] = () =>
        {
            g.Build();
            Add<BoxCollider>(g.player);
            exit = Add<SceneExit>(Obj("Exit"), new { nextSceneName = "WindCity", nextScenePosNum = 1, dialogCanvas = Obj("ExitDialog") });
        };
        Engine.SceneBuilders["WindCity"] = g.Build;
        Engine.SceneBuilders["Title"] = () => g.title = TitleScene.BuildManagersAndMenus(PlatformManager.PlatformType.Oculus);
        // Compares the active scene and the player's position with the saved start scene and
        // position, so the save is checked as well as the placement.
        void Check(string scene, Vector3 position)
        {
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
            Assert.Equal(position, g.player.transform.position);
            Assert.Equal(scene, ObscuredPrefs.GetString("PlayerStartScene_"));
            Assert.Equal(position, ObscuredPrefs.GetVector3("PlayerStartPos_", Vector3.zero));
        }
        // Waits up to 200 s of game time for the prologue to hand over to the stage, then 1.1 s
        // for the fade.
        void PlayPrologue()
        {
            while (SceneManager.GetActiveScene().name == "Title" && Time.time < 200f) Seconds(1f);
            Seconds(1.1f);
        }
        // Moves the player, returns to the title and expects that spot to be saved, then continues
        // and expects WindCity with the player at that spot.
        void BackToTitleAndContinue(Vector3 spot)
        {
            g.player.transform.position = spot;
            BackToTitleMenu(g);
            Assert.Equal("Title", SceneManager.GetActiveScene().name);
            Assert.Equal(spot, ObscuredPrefs.GetVector3("PlayerStartPos_", Vector3.zero));
            g.title.menu.Continue();
            Frames(3);
            Check("WindCity", spot);
        }

        Press("Jump");
        g.title.menu.StartBeginning();
        PlayPrologue();
        Check("FactoryInside", new Vector3(10f, 0f, 5f));
        // Entering the exit's trigger with the player's collider leads to WindCity. After 1.7 s
        // the player stands at start position 1, (-20, 0, 40).
        exit.gameObject.SendMessage("OnTriggerEnter", g.player.GetComponent<Collider>());
        Seconds(1.7f);
        Check("WindCity", new Vector3(-20f, 0f, 40f));

        // Two different spots show that each continue restores the latest save rather than the
        // first.
        BackToTitleAndContinue(new Vector3(151.5f, 1.25f, -47.75f));
        BackToTitleAndContinue(new Vector3(120f, 1f, -10f));

        // A new game over this save, confirmed with Yes, must start again in FactoryInside at
        // start position 0, (10, 0, 5).
        BackToTitleMenu(g);
        g.title.menu.StartBeginning();
        g.title.menu.DeleteConfirmDialog(true);
        PlayPrologue();
        Check("FactoryInside", new Vector3(10f, 0f, 5f));
    }

    [Fact]
    public void CreditsShowAndCloseOnAKey()
    {
        TitleScene s = Title();
        Press("Jump");
        s.menu.OpenCredits();
        Frames(2);
        Assert.True(s.credits.activeSelf);
        Assert.False(s.menuList.activeSelf);
        // Space closes the credits and brings the menu list back.
        PressKey(KeyCode.Space);
        Assert.False(s.credits.activeSelf);
        Assert.True(s.menuList.activeSelf);
    }

    [Fact]
    public void QuitQuitsTheApplication()
    {
        Title();
        Press("Jump");
        Object.FindObjectOfType<QuitButton>().Quit();
        Assert.True(Application.hasQuit);
    }

    [Fact]
    public void TheLanguageFollowsTheSystemThenTheToggleAndIsSaved()
    {
        TitleScene s = Title(SystemLanguage.Japanese);
        GameObject sign = Obj("Sign");
        Text text = Add<Text>(sign);
        Add<TextLocalize>(sign, new { updateEveryFrame = true, text, english = "EXIT", japanese = "出口" });
        Material en = new Material("Sign_en"), ja = new Material("Sign_ja");
        MeshRenderer renderer = Add<MeshRenderer>(sign);
        Add<MaterialLocalize>(sign, new { jaMat = ja, enMat = en, targetRenderer = renderer });
        Press("Jump");
        Frames(1);
        // The Japanese system language sets the labels, the TextLocalize sign and the
        // MaterialLocalize renderer to Japanese.
        Assert.Equal(new[] { "日本語", "はじめから", "出口" }, new[] { s.languageLabel.text, s.startLabel.text, text.text });
        Assert.Same(ja, renderer.sharedMaterial);

        // Toggling switches to English within a frame. After saving, the restart keeps English
        // although the system language is still Japanese, so the saved choice wins over the
        // system.
        Object.FindObjectOfType<ToggleLanguageButton>().Toggle();
        Frames(1);
        Assert.Equal(new[] { "ENGLISH", "EXIT" }, new[] { s.languageLabel.text, text.text });
        Assert.Same(en, renderer.sharedMaterial);
        SettingManager.Instance.SaveAndExit();

        s = Restart(SystemLanguage.Japanese);
        Press("Jump");
        Frames(1);
        Assert.Equal(new[] { "ENGLISH", "NEW GAME" }, new[] { s.languageLabel.text, s.startLabel.text });
    }

    [Fact]
    public void SettingsApplySaveCloseAndComeBackAtTheNextStart()
    {
        GameScene g = GameScene.Load();
        TitleScene s = g.title;
        Frames(2);
        CinemachineFreeLook cam = Object.FindObjectOfType<CinemachineFreeLook>();
        // The stage starts with the default brightness of -3.2 and the vertical axis inverted.
        Assert.Equal(-3.2f, Brightness());
        Assert.True(cam.m_YAxis.m_InvertInput);
        Press("Pause");
        Add<OpenSettingButton>(Obj("SettingButton", g.pauseCanvas)).Open();
        Assert.False(g.pauseCanvas.activeSelf);
        Assert.True(s.settingCanvas.activeSelf);

        SettingManager m = SettingManager.Instance;
        // Each slider change is applied by its own Apply call: music 1 gives 7 on the Music mixer,
        // SE 0 gives -70, brightness 1 gives -1, and sensitivity 2 gives a horizontal maximum
        // speed of 460, twice 230.
        s.music.value = 1f; m.ApplyMusicVolume();
        s.se.value = 0f; m.ApplySeVolume();
        s.quality.value = 5f; m.ApplyQuality();
        s.brightness.value = 1f; m.ApplyBrightness();
        s.sensitivity.value = 2f; s.invertHorizontal.isOn = true; m.ApplyViewControl();
        Assert.Equal(new[] { 7f, -70f, -1f }, new[] { Mixer(s, "Music"), Mixer(s, "SE"), Brightness() });
        Assert.Equal(5, QualitySettings.GetQualityLevel());
        Assert.True(cam.m_XAxis.m_InvertInput);
        Assert.Equal(460f, cam.m_XAxis.m_MaxSpeed);

        // Saving closes the settings and returns to the pause canvas they were opened from.
        m.SaveAndExit();
        Assert.False(s.settingCanvas.activeSelf);
        Assert.True(g.pauseCanvas.activeSelf);

        // After the restart the sliders hold the saved values, which are applied again without
        // opening the settings.
        s = Restart();
        Assert.Equal(new[] { 1f, 0f, 5f, 1f, 2f }, new[] { s.music.value, s.se.value, s.quality.value, s.brightness.value, s.sensitivity.value });
        Assert.True(s.invertHorizontal.isOn);
        Assert.Equal(new[] { 7f, -70f, -1f }, new[] { Mixer(s, "Music"), Mixer(s, "SE"), Brightness() });
        Assert.Equal(5, QualitySettings.GetQualityLevel());
    }

    [Fact]
    public void SettingsSavedAtTheTitleAfterBackToTitleApplyAtTheNextSceneLoad()
    {
        GameScene g = GameScene.Load();
        TitleScene s = g.title;
        // This builder rebuilds the title at each Title load without touching g.title, so s keeps
        // the title built by Load, whose sliders the test then sets.
        Engine.SceneBuilders["Title"] = () => TitleScene.BuildManagersAndMenus(PlatformManager.PlatformType.Oculus);
        Frames(2);
        BackToTitleMenu(g);
        Object.FindObjectOfType<OpenSettingButton>().Open();
        // Brightness 0.5 and sensitivity 3 are saved at the title. The Continue into FactoryInside
        // must then show -0.5 and a maximum speed of 690, three times 230.
        s.brightness.value = 0.5f; SettingManager.Instance.ApplyBrightness();
        s.sensitivity.value = 3f; SettingManager.Instance.ApplyViewControl();
        SettingManager.Instance.SaveAndExit();

        TitleMenu.Instance.Continue();
        Frames(3);
        Assert.Equal("FactoryInside", SceneManager.GetActiveScene().name);
        Assert.Equal(-0.5f, Brightness());
        Assert.Equal(690f, Object.FindObjectOfType<CinemachineFreeLook>().m_XAxis.m_MaxSpeed);
    }

    [Fact]
    public void HelpHidesThePauseCanvasAndAKeyClosesItAfterASecond()
    {
        GameScene g = GameScene.Load();
        Frames(2);
        Press("Pause");
        // Opening help hides the pause canvas. After a full second a key closes help and shows the
        // pause canvas again.
        Add<OpenHelpButton>(Obj("HelpButton", g.pauseCanvas)).Selected();
        Assert.True(g.title.helpCanvas.activeSelf);
        Assert.False(g.pauseCanvas.activeSelf);
        Seconds(1f);
        PressKey(KeyCode.Space);
        Assert.False(g.title.helpCanvas.activeSelf);
        Assert.True(g.pauseCanvas.activeSelf);
    }

    [Fact]
    public void ContinueWithNoSaveStartsANewGame()
    {
        TitleScene s = Title();
        // With no Jump press and no save, Continue goes straight to the prologue with no
        // confirmation dialog.
        s.menu.Continue();
        Seconds(1.1f);
        Assert.True(s.prologueRoot.activeSelf);
        Assert.False(s.confirmDialog.activeSelf);
    }

    [Fact]
    public void TheConfirmDialogsNoKeepsTheSaveAndBringsTheMenuBack()
    {
        ObscuredPrefs.SetString("PlayerStartScene_", "WindCity");
        TitleScene s = Title();
        Press("Jump");
        s.menu.StartBeginning();
        // No closes the dialog, brings the list back, plays the Cancel sound last and leaves the
        // saved key in place.
        s.menu.DeleteConfirmDialog(false);
        Assert.False(s.confirmDialog.activeSelf);
        Assert.True(s.menuList.activeSelf);
        Assert.Equal("Cancel", s.seSource.played[^1].name);
        Assert.True(PlayerPrefs.HasKey("PlayerStartScene_"));
    }

    [Fact]
    public void TheFirstRunTakesTheDefaultSettingsAndTheMenuListComesBack()
    {
        // With an empty prefs file and an English system, the expected defaults are both mixers at
        // 0, brightness -3.2, quality 2 applied to QualitySettings, sensitivity 1 and only the
        // vertical axis inverted.
        TitleScene s = Title();
        Press("Jump");
        Frames(1);
        Assert.Equal("ENGLISH", s.languageLabel.text);
        Assert.Equal(new[] { 0f, 0f, -3.2f }, new[] { Mixer(s, "Music"), Mixer(s, "SE"), Brightness() });
        Assert.Equal(new[] { 2f, 1f }, new[] { s.quality.value, s.sensitivity.value });
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.False(s.invertHorizontal.isOn);
        Assert.True(s.invertVertical.isOn);

        OpenSettingButton open = Object.FindObjectOfType<OpenSettingButton>();
        // The list is hidden first, so the later check shows that SaveAndExit itself brings it
        // back.
        s.menu.SetActiveMenuList(false);
        open.Open();
        Assert.True(s.settingCanvas.activeSelf);
        SettingManager.Instance.SaveAndExit();
        Assert.False(s.settingCanvas.activeSelf);
        Assert.True(s.menuList.activeSelf);
    }

    [Fact]
    public void HelpIgnoresKeysInItsFirstSecond()
    {
        TitleScene s = Title();
        Press("Jump");
        Object.FindObjectOfType<OpenHelpButton>().Selected();
        // At 0.9 s Space is ignored. One more tenth of a second reaches the one-second mark, and
        // the same key then closes help.
        Seconds(0.9f);
        PressKey(KeyCode.Space);
        Assert.True(s.helpCanvas.activeSelf);
        Seconds(0.1f);
        PressKey(KeyCode.Space);
        Assert.False(s.helpCanvas.activeSelf);
    }
}
