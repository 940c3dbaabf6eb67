using System.Collections;
using UnityEngine;

/// <summary>
/// CanvasGroupの透明度を変化させるクラス
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class CanvasGroupAlpha : MonoBehaviour {
    #region variable

    private CanvasGroup canvasGroup;
    private Coroutine alphaRoutine;

    #endregion

    #region method

    /// <summary>
    /// 透明度を設定する
    /// </summary>
    /// <param name="value">透明度（0～1）</param>
    /// <param name="duration">目標値に達するまでの時間</param>
    public void SetAlpha(float value, float duration) {
        // 起動前に呼ばれることもあるため、ここで取得する
        if (canvasGroup == null) {
            canvasGroup = GetComponent<CanvasGroup>();
        }
        if (alphaRoutine != null) {
            StopCoroutine(alphaRoutine);
            alphaRoutine = null;
        }

        if (duration == 0) {
            canvasGroup.alpha = value;
        } else {
            alphaRoutine = StartCoroutine(SetAlphaRoutine(value, duration));
        }
    }

    private IEnumerator SetAlphaRoutine(float value, float duration) {
        float elapsedTime = 0f;
        float startAlpha = canvasGroup.alpha;
        while (elapsedTime < duration) {
            elapsedTime += Time.deltaTime;
            canvasGroup.alpha = Mathf.Lerp(startAlpha, value, elapsedTime / duration);
            yield return null;
        }
        canvasGroup.alpha = value;
        alphaRoutine = null;
    }

    #endregion
}
