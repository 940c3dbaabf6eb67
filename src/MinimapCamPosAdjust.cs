/*
 * Each frame after the updates, moves the minimap camera over the Player-tagged object on the
 * horizontal plane and keeps the camera's own height.
 */
using UnityEngine;

/// <summary>
/// ミニマップのカメラ位置調整クラス
/// </summary>
public class MinimapCamPosAdjust : MonoBehaviour {
    #region Variables definition

    private Transform playerTf;

    #endregion

    #region Unity events

    /// <summary>
    /// 初期化処理前に呼び出される
    /// </summary>
    private void Start() {
        // Looked up once by tag in Start, so the Player object must exist by then.
        playerTf = GameObject.FindWithTag("Player").transform;
    }

    /// <summary>
    /// 毎フレーム、update処理の後に呼び出される
    /// </summary>
    private void LateUpdate() {
        transform.position = new Vector3(playerTf.position.x, transform.position.y, playerTf.position.z);
    }

    #endregion
}
