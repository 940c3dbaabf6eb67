/*
 * While the credits are active, any key pressed this frame tells the TitleMenu singleton to close
 * them.
 */
using UnityEngine;

/// <summary>
/// タイトルのクレジット用Canvasを管理するクラス
/// </summary>
public class CreditCanvas : MonoBehaviour
{
    #region method

    /// <summary>
    /// 毎フレーム呼び出される
    /// </summary>
    private void Update()
    {
        if(Input.anyKeyDown)
            SingletonMonoBehaviour<TitleMenu>.Instance.CloseCredits();
    }

    #endregion
}
