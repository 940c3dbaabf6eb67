/*
 * Sets the end-roll center text and its alpha, either at once or through a coroutine that
 * interpolates the color over a duration. Both setters fetch the Text component lazily, so either
 * one can be the first call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// エンドロールでセンターに表示されるテキストを管理するクラス
/// </summary>
public class EndrollCenterText : MonoBehaviour {
    #region variable

    private Text text;

    #endregion

    #region method

    /// <summary>
    /// テキストを設定する
    /// </summary>
    /// <param name="value">設定文字列</param>
    public void SetText(string value) {
        if (text == null) {
            text = GetComponent<Text>();
        }

        text.text = value;
    }

    /// <summary>
    /// 表示テキストの透明度を設定する
    /// </summary>
    /// <param name="value">透明度（0～1）</param>
    /// <param name="duration">目標値に達するまでの時間</param>
    public void SetAlpha(float value, float duration = 0f) {
        if (text == null) {
            text = GetComponent<Text>();
        }

        // Only an exact zero duration applies at once; any other value, even a negative one, goes
        // through the coroutine.
        if (duration == 0) {
            text.color = new Color(text.color.r, text.color.g, text.color.b, value);
        } else {
            StartCoroutine(SetAlphaRoutine(value, duration));
        }
    }

    /// <summary>
    /// 一定時間かけて表示テキストの透明度を変化させる
    /// </summary>
    /// <param name="value">設定透明度（0～1）</param>
    /// <param name="duration">透明度変更にかける時間</param>
    private IEnumerator SetAlphaRoutine(float value, float duration) {
        float elapsedTime = 0f;
        Color startColor = text.color;
        Color endColor = new Color(text.color.r, text.color.g, text.color.b, value);
        while (elapsedTime < duration) {
            elapsedTime += Time.deltaTime;
            // Example: with duration 2 and elapsed time 0.5 the rate is 0.25, a quarter of the way
            // from the starting alpha; Clamp01 keeps the last frame's overshoot from passing the
            // target.
            float elapsedRate = Mathf.Clamp01(elapsedTime / duration);
            text.color = Color.Lerp(startColor, endColor, elapsedRate);

            yield return null;
        }

        // Snaps to the exact target after the loop, which also covers a negative duration where
        // the loop body never runs.
        text.color = endColor;
    }

    #endregion
}
