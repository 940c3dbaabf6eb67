/*
 * In Start, pins a collectible's map icon to MapManager's shared icon height. Each frame after
 * that, it sets a uniform scale from the icon's starting X scale, multiplied by
 * iconSizeMlpInFullMap while the full map is shown.
 */
using UnityEngine;

/// <summary>
/// ミニマップの収取アイテムアイコンを管理するクラス
/// </summary>
public class MinimapNoteIcon : MonoBehaviour {
    #region Variables definition

    private float baseScale;

    #endregion

    #region Unity events

    /// <summary>
    /// 初期化処理前に呼び出される
    /// </summary>
    private void Start() {
        // Only the X component is kept, so a nonuniform starting scale becomes uniform from the
        // first LateUpdate.
        baseScale = transform.localScale.x;
        transform.position = new Vector3(transform.position.x, SingletonMonoBehaviour<MapManager>.Instance.mapIconPosY, transform.position.z);
    }

    /// <summary>
    /// 毎フレーム、update処理の後に呼び出される
    /// </summary>
    private void LateUpdate() {
        transform.localScale = Vector3.one * (SingletonMonoBehaviour<MapManager>.Instance.isShowFullMap ? baseScale * SingletonMonoBehaviour<MapManager>.Instance.iconSizeMlpInFullMap : baseScale);
    }

    #endregion
}
