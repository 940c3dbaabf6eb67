/*
 * Plays the title-screen prologue as one timed coroutine. It fades out, hides the title menu,
 * starts loading FactoryInside, then steps through four virtual cameras while fading five
 * localized messages in and out. At the end it fades out, shows the loading canvas and sets
 * SceneLoading.isAllowNextScene, the same flag SceneExit sets after starting a load. Start hides
 * every prologue object and camera first. vCams needs at least four entries and messageIds at
 * least five.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// プロローグのムービー再生を行うクラス
/// </summary>
public class PrologueManager : SingletonMonoBehaviour<PrologueManager> {
    #region Variables definition

    [Header("Settings")]
    [SerializeField] private GameObject prologueRootObj;
    [SerializeField] private GameObject prologueCanvasRoot;
    [SerializeField] private GameObject ambientSound;
    [SerializeField] private AudioClip pcOnSound;
    [SerializeField] private GameObject keyTypeSoundObj;

    [Header("Movie Settings")]
    [SerializeField] private UnityEngine.UI.Text messageText;
    [SerializeField] private GameObject[] vCams;
    [SerializeField] private string[] messageIds;

    /// <summary>
    /// Both are fetched in Start, so OpenPrologue must not run before Start has run.
    /// </summary>
    private CanvasGroupAlpha canvasGroupAlpha;
    private PrologueMessage prologueMessage;

    /// <summary>
    /// Seconds waited from the start of each fade-in until the fade-out begins, so the 1.5 s
    /// fade-in falls inside this time.
    /// </summary>
    private float textDuration = 10f;

    #endregion

    #region Unity events

    /// <summary>
    /// 初期化処理前に呼び出される
    /// </summary>
    private void Start() {
        prologueMessage = GetComponent<PrologueMessage>();
        prologueRootObj.SetActive(false);
        prologueCanvasRoot.SetActive(false);
        keyTypeSoundObj.SetActive(false);
        canvasGroupAlpha = prologueCanvasRoot.GetComponent<CanvasGroupAlpha>();
        canvasGroupAlpha.SetAlpha(0f, 0f);
        for (int i = 0; i < vCams.Length; i++) {
            vCams[i].SetActive(false);
        }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// プロローグの再生を開始する
    /// </summary>
    public void OpenPrologue() {
        StartCoroutine(OpenPrologueRoutine());
    }

    #endregion

    #region Other methods

    /// <summary>
    /// プロローグの再生を開始する処理
    /// </summary>
    private IEnumerator OpenPrologueRoutine() {
        // アンビエント再生を停止
        SingletonMonoBehaviour<SoundManager>.Instance.StopStageMusic();
        ambientSound.SetActive(false);

        // 背景を暗転

        float fadeTime = 1f;
        SingletonMonoBehaviour<ScreenFadeCanvas>.Instance.FadeOut(fadeTime);
        // Waiting the full fade time lets the screen reach black before the title menu is hidden
        // behind it.
        yield return new WaitForSeconds(fadeTime);

        // タイトル画面を終了、暗転解除

        SingletonMonoBehaviour<TitleMenu>.Instance.SetActiveMainMenuRoot(false);
        SingletonMonoBehaviour<SceneLoading>.Instance.SetSceneName("FactoryInside");
        // Called about 74 seconds of waits before isAllowNextScene is set at the end of the
        // routine.
        SingletonMonoBehaviour<SceneLoading>.Instance.StartLoading(false);

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(pcOnSound);
        prologueRootObj.SetActive(true);
        vCams[0].SetActive(true);
        yield return new WaitForSeconds(1f);

        SingletonMonoBehaviour<ScreenFadeCanvas>.Instance.FadeIn(fadeTime);
        yield return new WaitForSeconds(fadeTime + 1f);
        keyTypeSoundObj.SetActive(true);
        yield return new WaitForSeconds(4f);

        // 画面表示開始

        vCams[0].SetActive(false);
        vCams[1].SetActive(true);
        yield return new WaitForSeconds(1f);

        prologueCanvasRoot.SetActive(true);
        canvasGroupAlpha.SetAlpha(1f, 1.5f);
        // Each message block runs the same way: fade in over 1.5 s, hold until 10 s from the fade
        // start, fade out over 1 s, then wait 1 s before the next text.
        messageText.text = prologueMessage.GetMessage(messageIds[0]);
        yield return new WaitForSeconds(textDuration);
        canvasGroupAlpha.SetAlpha(0f, 1f);
        yield return new WaitForSeconds(1f);

        messageText.text = prologueMessage.GetMessage(messageIds[1]);
        canvasGroupAlpha.SetAlpha(1f, 1.5f);
        yield return new WaitForSeconds(textDuration);
        canvasGroupAlpha.SetAlpha(0f, 1f);
        yield return new WaitForSeconds(1f);

        // The third text is set while the canvas is still transparent, and it only fades in after
        // the camera switch and a one-second wait.
        messageText.text = prologueMessage.GetMessage(messageIds[2]);

        vCams[1].SetActive(false);
        vCams[2].SetActive(true);
        yield return new WaitForSeconds(1f);

        canvasGroupAlpha.SetAlpha(1f, 1.5f);
        yield return new WaitForSeconds(textDuration);
        canvasGroupAlpha.SetAlpha(0f, 1f);
        yield return new WaitForSeconds(1f);

        messageText.text = prologueMessage.GetMessage(messageIds[3]);
        canvasGroupAlpha.SetAlpha(1f, 1.5f);
        yield return new WaitForSeconds(textDuration);
        canvasGroupAlpha.SetAlpha(0f, 1f);
        yield return new WaitForSeconds(1f);

        vCams[2].SetActive(false);
        vCams[3].SetActive(true);
        messageText.text = prologueMessage.GetMessage(messageIds[4]);
        canvasGroupAlpha.SetAlpha(1f, 1.5f);
        yield return new WaitForSeconds(textDuration);
        canvasGroupAlpha.SetAlpha(0f, 1f);
        yield return new WaitForSeconds(1f);

        // 待機

        yield return new WaitForSeconds(4f);

        // 暗転

        fadeTime = 3f;
        SingletonMonoBehaviour<ScreenFadeCanvas>.Instance.FadeOut(fadeTime);
        yield return new WaitForSeconds(fadeTime);
        // A 3 s fade-out, then 3 s of black before the loading canvas appears.
        yield return new WaitForSeconds(3f);

        // 画面遷移

        SingletonMonoBehaviour<SceneLoading>.Instance.SetActiveLoadingCanvas(true);
        // Set in the same frame that the loading canvas is turned on.
        SceneLoading.isAllowNextScene = true;
    }

    #endregion
}
