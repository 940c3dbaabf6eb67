/*
 * Each frame after the updates, places the player's map icon at the player's horizontal position
 * and MapManager's icon height. It scales the icon the same way the note icons are scaled and
 * turns it to match the player's forward direction.
 */
using UnityEngine;

/// <summary>
/// ミニマップのプレイヤーアイコンを管理するクラス
/// </summary>
public class MinimapPlayerIcon : MonoBehaviour {
    #region Variables definition

    private float baseScale;
    private Transform playerTf;

    #endregion

    #region Unity events

    /// <summary>
    /// 初期化処理前に呼び出される
    /// </summary>
    private void Start() {
        baseScale = transform.localScale.x;
        playerTf = GameObject.FindGameObjectWithTag("Player").transform;
    }

    /// <summary>
    /// 毎フレーム、update処理の後に呼び出される
    /// </summary>
    private void LateUpdate() {
        transform.localScale = Vector3.one * (SingletonMonoBehaviour<MapManager>.Instance.isShowFullMap ? baseScale * SingletonMonoBehaviour<MapManager>.Instance.iconSizeMlpInFullMap : baseScale);
        transform.position = new Vector3(playerTf.position.x, SingletonMonoBehaviour<MapManager>.Instance.mapIconPosY, playerTf.position.z);
        // The rotation written here is replaced by the forward assignment below, which copies the
        // player's forward vector, including any pitch.
        transform.eulerAngles = Vector3.zero;
        transform.forward = playerTf.forward;
    }

    #endregion
}
