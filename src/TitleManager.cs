/*
 * After waiting one frame, shows either the default title object or the after-true-end object
 * depending on GeneralGameManager.isClearTrueEnd, then asks GeneralGameManager to restore the
 * saved player position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// タイトルの管理を担うクラス
/// </summary>
public class TitleManager : SingletonMonoBehaviour<TitleManager> {
    #region variable

    [SerializeField] private GameObject defaultObj;
    [SerializeField] private GameObject afterTrueEndObj;

    #endregion

    #region method

    private IEnumerator Start() {
        yield return null;
        defaultObj.SetActive(!SingletonMonoBehaviour<GeneralGameManager>.Instance.isClearTrueEnd);
        afterTrueEndObj.SetActive(SingletonMonoBehaviour<GeneralGameManager>.Instance.isClearTrueEnd);

        // プレイヤー位置回復
        SingletonMonoBehaviour<GeneralGameManager>.Instance.LoadPlayerPosition();
    }

    #endregion
}
