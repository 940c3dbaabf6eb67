using System.Collections;
using UnityEngine;

/// <summary>
/// 画面全体の暗転と暗転解除を行うクラス
/// </summary>
public class ScreenFadeCanvas : SingletonMonoBehaviour<ScreenFadeCanvas> {
    #region Variables definition

    [Header("Status")]
    public bool isFading;

    [Header("Settings")]
    [SerializeField] private CanvasGroup fadeCanvasGroup;

    private Coroutine fadeRoutine;

    #endregion

    #region Public methods

    /// <summary>
    /// 暗転する
    /// </summary>
    public void FadeOut(float duration) {
        StartFade(1f, duration);
    }

    /// <summary>
    /// 暗転を解除する
    /// </summary>
    public void FadeIn(float duration) {
        StartFade(0f, duration);
    }

    #endregion

    #region Other methods

    private void StartFade(float targetAlpha, float duration) {
        // 実行中のフェードは新しいフェードで置き換える
        if (fadeRoutine != null) {
            StopCoroutine(fadeRoutine);
        }
        fadeRoutine = StartCoroutine(FadeRoutine(targetAlpha, duration));
    }

    /// <summary>
    /// timeScaleの影響を受けない時間で透明度を変化させる
    /// </summary>
    private IEnumerator FadeRoutine(float targetAlpha, float duration) {
        isFading = true;
        float startAlpha = fadeCanvasGroup.alpha;
        float elapsedTime = 0f;
        while (elapsedTime < duration) {
            elapsedTime += Time.unscaledDeltaTime;
            fadeCanvasGroup.alpha = Mathf.Lerp(startAlpha, targetAlpha, elapsedTime / duration);
            yield return null;
        }
        fadeCanvasGroup.alpha = targetAlpha;
        isFading = false;
        fadeRoutine = null;
    }

    #endregion
}
