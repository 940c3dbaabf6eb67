/*
 * Keeps a companion object's visibility in step with whether this object is the EventSystem's
 * current selection, checked every frame. The item flagged as first also claims the selection when
 * nothing is selected and a direction axis is nonzero. It clears the selection on a left click
 * while MousePointerManager reports the pointer as locked.
 */
using UnityEngine;

/// <summary>
/// UIの選択対象を切り替える処理を行うクラス
/// </summary>
public class ChangeSelect : MonoBehaviour {
    #region variable

    /// <summary>
    /// Only an item with this set runs the auto-select and click-deselect steps in Update.
    /// </summary>
    [SerializeField] private bool isFirstItem;
    [SerializeField] private GameObject enableObjIfSelected;

    #endregion

    #region method

    /// <summary>
    /// 毎フレーム呼び出される
    /// </summary>
    private void Update() {
        // 自身が選択されたら追随オブジェクトをアクティブにする
        if (enableObjIfSelected != null) {
            if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == this.gameObject) {
                // SetActive is called only when the state differs, so an object already in the
                // right state is left untouched each frame.
                if (!enableObjIfSelected.activeSelf) {
                    enableObjIfSelected.SetActive(true);
                }
            } else {
                if (enableObjIfSelected.activeSelf) {
                    enableObjIfSelected.SetActive(false);
                }
            }
        }

        // 最初以外は何もしない
        if (!isFirstItem) return;
        // 誰か既に選択されているなら何もしない
        if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != null) return;
        // 方向キーが押下されていれば自身を選択してもよい
        if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0) {
            SelectSelf();
        }
        // マウスロック状態にも関わらずマウスが押下されていたら自身の選択を解除してもよい
        if (MousePointerManager.isLock && Input.GetMouseButtonDown(0)) {
            // If an axis input and a click land in the same frame, SelectSelf runs first and this
            // call then clears that selection.
            UnSelectSelf();
        }
    }

    /// <summary>
    /// 自身を選択状態にする
    /// </summary>
    public void SelectSelf() {
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(this.gameObject);
    }

    /// <summary>
    /// 自身の選択解除する
    /// </summary>
    public void UnSelectSelf() {
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
    }
    #endregion
}
