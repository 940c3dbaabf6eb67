/*
 * Each time the object is enabled, writes the cleared-mission count over MissionManager's
 * missionPrefKeys length minus one, so the figure refreshes only on activation.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// クリアしたミッション数を表示するUIを管理するクラス
/// </summary>
public class ClearMissionCountText : MonoBehaviour {
    #region variable

    private Text text;

    #endregion

    #region method

    /// <summary>
    /// インスタンス化された時に呼び出される
    /// </summary>
    private void Awake() {
        text = GetComponent<Text>();
    }

    /// <summary>
    /// SetActiveで有効になる度に呼び出される
    /// </summary>
    private void OnEnable() {
        // With 6 keys and 2 cleared missions the text reads "2 / 5".
        text.text = string.Format("{0} / {1}", SingletonMonoBehaviour<MissionManager>.Instance.ClearMissionCount(), SingletonMonoBehaviour<MissionManager>.Instance.missionPrefKeys.Length - 1);
    }

    #endregion
}
