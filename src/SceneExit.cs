/*
 * Trigger zone that moves the player to another scene. On a Player-tagged entry it opens a
 * confirmation dialog when MissionManager has a current mission controller. Otherwise it fades out
 * and passes nextSceneName and nextScenePosNum to SceneLoading and GeneralGameManager. The dialog
 * unlocks the mouse and locks control, and CloseDialog reverses both.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 他シーンへの移動を行う地点を管理するクラス
/// </summary>
public class SceneExit : MonoBehaviour {
    #region Variables definition

    [Header("Settings")]
    [SerializeField] private string nextSceneName;
    /// <summary>
    /// Start position index for the next scene; StartPosManager reads it back from
    /// GeneralGameManager.nextScenePosNum as an index into its posTfs.
    /// </summary>
    [SerializeField] private int nextScenePosNum;

    [SerializeField] private GameObject dialogCanvas;

    /// <summary>
    /// Set only when the exit routine begins, so the dialog can open again on each later entry.
    /// </summary>
    private bool isTriggered;

    #endregion

    #region Unity events

    /// <summary>
    /// 初期化処理前に呼び出される
    /// </summary>
    private void Start() {
        dialogCanvas.SetActive(false);
    }

    /// <summary>
    /// 自身のコライダーにオブジェクトが侵入したときに呼び出される
    /// </summary>
    private void OnTriggerEnter(Collider other) {
        if (isTriggered) return;
        if (!other.CompareTag("Player")) return;
        if (SingletonMonoBehaviour<MissionManager>.Instance.currentMissionCtrl != null) {
            ShowDialog();
        } else {
            StartCoroutine(ExitSceneRoutine());
        }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// シーンを終了し、次のシーンへ移行する
    /// </summary>
    private IEnumerator ExitSceneRoutine() {
        // Set before the first yield, so a second entry during the 0.5 s fade is ignored.
        isTriggered = true;
        SingletonMonoBehaviour<ScreenFadeCanvas>.Instance.FadeOut(0.5f);
        yield return new WaitForSeconds(0.5f);
        GeneralGameManager.SetNextScenePosNum(nextScenePosNum);
        SingletonMonoBehaviour<SceneLoading>.Instance.SetSceneName(nextSceneName);
        SingletonMonoBehaviour<SceneLoading>.Instance.StartLoading(true);
        SceneLoading.isAllowNextScene = true;
    }

    #endregion

    #region Other methods

    /// <summary>
    /// 確認UIを表示する
    /// </summary>
    private void ShowDialog() {
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        dialogCanvas.SetActive(true);
        MousePointerManager.Unlock(false);
        GeneralGameManager.isLockControl = true;
    }

    /// <summary>
    /// 確認UIを閉じる
    /// </summary>
    public void CloseDialog() {
        SingletonMonoBehaviour<SoundManager>.Instance.PlayConfirmSound();
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        MousePointerManager.Lock();
        dialogCanvas.SetActive(false);
        GeneralGameManager.isLockControl = false;
    }

    #endregion
}
