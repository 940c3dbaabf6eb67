/*
 * Button handler that saves the player's position through GeneralGameManager, then asks the
 * GeneralGameManager singleton to return to the title.
 */
using UnityEngine;

/// <summary>
/// タイトルに戻るボタンを管理するクラス
/// </summary>
public class BackToTitleButton : MonoBehaviour {
    #region method

    /// <summary>
    /// ボタン押下時に呼び出される
    /// </summary>
    public void Selected() {
        GeneralGameManager.SavePlayerPosition();
        SingletonMonoBehaviour<GeneralGameManager>.Instance.BackToTitle();
    }

    #endregion
}
