/*
 * Looks up a prologue message by id in the serialized PrologueTextData and returns the Japanese or
 * English text for GeneralGameManager's current language.
 */
using UnityEngine;

/// <summary>
/// プロローグテキストを表示するクラス
/// </summary>
public class PrologueMessage : MonoBehaviour {
    #region Variables definition

    [SerializeField] private PrologueTextData prologueTextData;

    #endregion

    #region Public methods

    /// <summary>
    /// 言語に応じたメッセージをIDを指定して取得する
    /// </summary>
    public string GetMessage(string id) {
        for (int i = 0; i < prologueTextData.items.Length; i++) {
            // The first matching id decides the result; a language other than these two, or an id
            // with no match, ends in null.
            if (prologueTextData.items[i].id != id) continue;
            if (SingletonMonoBehaviour<GeneralGameManager>.Instance.lang == GeneralGameManager.Lang.Japanese) {
                return prologueTextData.items[i].message_ja;
            } else if (SingletonMonoBehaviour<GeneralGameManager>.Instance.lang == GeneralGameManager.Lang.English) {
                return prologueTextData.items[i].message_en;
            }
        }
        return null;
    }

    #endregion
}
