/*
 * Asks the PlayFabTitleData singleton for all title data and polls each frame until it reports
 * ready. It then creates one player-damaged prefab per shared log-off position entry, placed at
 * that entry's position and rotation and given its display name and message. GetSharedObject
 * starts this coroutine; Start does nothing.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 共有オブジェクトの管理を行うクラス
/// </summary>
public class SharedObjectManager : SingletonMonoBehaviour<SharedObjectManager> {
    #region Variables definition

    [Header("Prefabs")]
    [SerializeField] private GameObject playerDamagedPfs;
    [SerializeField] private GameObject[] sharedObjectPfs;

    #endregion

    #region Unity events

    /// <summary>
    /// 初期化処理前に呼び出される
    /// </summary>
    private void Start() {
    }

    #endregion

    #region Public methods

    /// <summary>
    /// 共有オブジェクトを取得する
    /// </summary>
    public void GetSharedObject() {
        StartCoroutine(GetSharedObjectAndSetStageRoutine());
    }

    #endregion

    #region Other methods

    /// <summary>
    /// 共有オブジェクトを取得し、設置する
    /// </summary>
    private IEnumerator GetSharedObjectAndSetStageRoutine() {
        SingletonMonoBehaviour<PlayFabTitleData>.Instance.GetAllTitleData();
        // There is no timeout: if isReady never turns true, the coroutine stays suspended and
        // nothing is spawned.
        while (!SingletonMonoBehaviour<PlayFabTitleData>.Instance.isReady) {
            yield return null;
        }

        // プレイヤー転倒アイテムを設置する
        for (int i = 0; i < SingletonMonoBehaviour<PlayFabTitleData>.Instance.sharedPlayerLogOffPosition.playerLogoffPosition.Length; i++) {
            var data = SingletonMonoBehaviour<PlayFabTitleData>.Instance.sharedPlayerLogOffPosition.playerLogoffPosition[i];
            // Each spawned instance must carry a PlayerDamagedForklift component, which is fetched
            // twice per entry.
            var pfsObj = Instantiate(playerDamagedPfs, data.GetPosition(), data.GetRotation());
            pfsObj.GetComponent<PlayerDamagedForklift>().SetName(data.displayName);
            pfsObj.GetComponent<PlayerDamagedForklift>().SetMessage(data.message);
        }
    }

    #endregion
}
