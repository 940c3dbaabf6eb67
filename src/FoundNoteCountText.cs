/*
 * Every frame, rewrites the number of found archive notes over the item count in
 * ArchiveCollection's developer note data, so the figure stays current while it is shown.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アーカイブノートの発見数を表示するUIを管理するクラス
/// </summary>
public class FoundNoteCountText : MonoBehaviour {
    #region variable

    private Text text;

    #endregion

    #region method

    /// <summary>
    /// インスタンス化された時に呼び出される
    /// </summary>
    private void Awake() {
        // Cached once; Update relies on a Text component on the same object.
        text = GetComponent<Text>();
    }

    /// <summary>
    /// 毎フレーム呼び出される
    /// </summary>
    private void Update() {
        text.text = string.Format("{0} / {1}", SingletonMonoBehaviour<ArchiveCollection>.Instance.FoundArchiveCount(),SingletonMonoBehaviour<ArchiveCollection>.Instance.developerNoteTextData.items.Length);
    }

    #endregion
}
