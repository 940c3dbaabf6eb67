using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// シーンの読み込みと切り替えを行うクラス
/// </summary>
public class SceneLoading : SingletonMonoBehaviour<SceneLoading> {
    #region Variables definition

    // trueになるとシーンを切り替える
    public static bool isAllowNextScene = false;

    [Header("Status")]
    public bool isLoading;

    [Header("Settings")]
    [SerializeField] private GameObject loadingCanvas;
    [SerializeField] private float fadeInTime = 1f;

    private string sceneName;

    #endregion

    #region Public methods

    /// <summary>
    /// 読み込むシーン名を設定する
    /// </summary>
    public void SetSceneName(string name) {
        sceneName = name;
    }

    /// <summary>
    /// 読み込みを開始し、isAllowNextSceneがtrueになったらシーンを切り替える
    /// </summary>
    /// <param name="isShowLoadingCanvas">ロード画面を表示するか</param>
    public void StartLoading(bool isShowLoadingCanvas) {
        isLoading = true;
        if (isShowLoadingCanvas) {
            SetActiveLoadingCanvas(true);
        }
        StartCoroutine(LoadingRoutine());
    }

    /// <summary>
    /// ロード画面の表示を切り替える
    /// </summary>
    public void SetActiveLoadingCanvas(bool isActive) {
        loadingCanvas.SetActive(isActive);
    }

    #endregion

    #region Other methods

    private IEnumerator LoadingRoutine() {
        while (!isAllowNextScene) {
            yield return null;
        }

        SceneManager.LoadScene(sceneName);
        // シーンの切り替えは次のフレームで完了する
        yield return null;

        isAllowNextScene = false;
        isLoading = false;
        SetActiveLoadingCanvas(false);
        SingletonMonoBehaviour<ScreenFadeCanvas>.Instance.FadeIn(fadeInTime);
    }

    #endregion
}
