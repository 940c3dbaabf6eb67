/*
 * In Start, moves the PlayerManager object to the spawn transform chosen by
 * GeneralGameManager.nextScenePosNum and saves that position. If a saved player position already
 * exists, it leaves the player where it is.
 */
using UnityEngine;

/// <summary>
/// ステージ開始地点を管理するクラス
/// </summary>
public class StartPosManager : SingletonMonoBehaviour<StartPosManager> {
    #region Variables definition

    [SerializeField] private Transform[] posTfs;

    #endregion

    #region Unity events

    /// <summary>
    /// 初期化処理前に呼び出される
    /// </summary>
    private void Start() {
        // 保存済みのプレイヤー位置が存在していれば強制上書きする
        if (SingletonMonoBehaviour<GeneralGameManager>.Instance.IsSavedPlayerPositionExist()) {
            return;
        }

        // nextScenePosNum must be a valid index into posTfs; for example, 0 selects the first
        // entry.
        SingletonMonoBehaviour<PlayerManager>.Instance.transform.SetPositionAndRotation(posTfs[GeneralGameManager.nextScenePosNum].position, posTfs[GeneralGameManager.nextScenePosNum].rotation);
        GeneralGameManager.SavePlayerPosition();
    }

    #endregion

    #region Public methods

    /// <summary>
    /// 引数で指定した開始地点情報を取得する
    /// </summary>
    public Transform GetStartPos(int index) {
        return posTfs[index];
    }

    #endregion
}
