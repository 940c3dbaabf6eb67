/*
 * Singleton talk window that types a message out one character at a time. Callers set the name,
 * message, icon, typing interval and optional talk object, then call Show. ShowTextRoutine opens
 * the canvas, blinks the talk object's ForkliftLightBlinker while typing, and clears
 * showTextRoutine when done. ShowAllMessage skips the rest of the typing, and Close hides the
 * window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 会話ウィンドウの管理を行うクラス
/// </summary>
public class TalkWindowManager : SingletonMonoBehaviour<TalkWindowManager> {
    #region Variables definition

    [Header("Status")]
    public bool isShow;

    [SerializeField] private GameObject talkObject;

    /// <summary>
    /// Stored by SetMessage and read on every step of the typing loop, as well as by
    /// ShowAllMessage.
    /// </summary>
    [SerializeField, Multiline] private string message;

    [Header("Settings")]
    [SerializeField] private GameObject canvasRoot;
    [SerializeField] private Text nameText;
    [SerializeField] private Text msgText;
    [SerializeField] private Image talkImage;
    [SerializeField] private Sprite[] talkSprites;
    private ForkliftLightBlinker blinker;

    /// <summary>
    /// Holds a value from Show until the text is fully shown, whether by the typing loop or by
    /// ShowAllMessage; otherwise it is null.
    /// </summary>
    [HideInInspector] public Coroutine showTextRoutine;

    /// <summary>
    /// Seconds between characters; at the default 0.05, a 40-character message takes about 2 s,
    /// since the wait also follows the last character.
    /// </summary>
    private float interval = 0.05f;

    public enum TalkIconType {
        None,
        ForkPink,
        ForkBlue,
        Civilian,
        Dozer,
        Hachi,
        Rueno,
        SedanBlue,
        ForkGreen,
        MusclePink,
        MuscleYellow,
        ScholarS,
        Mech,
        Nick,
        Elder,
        Younger,
        Masao,
        Shigeo,
        MotherEagle,
    }

    #endregion

    #region Public methods

    /// <summary>
    /// 会話ウィンドウを表示する
    /// </summary>
    public void Show() {
        showTextRoutine = StartCoroutine(ShowTextRoutine());
    }

    /// <summary>
    /// キャラ名を設定する
    /// </summary>
    public void SetName(string name) {
        nameText.text = name;
    }

    /// <summary>
    /// メッセージを設定する
    /// </summary>
    public void SetMessage(string msg) {
        message = msg;
    }

    /// <summary>
    /// 表示領域のアイコンを設定する
    /// </summary>
    public void SetImage(TalkIconType type) {
        talkImage.enabled = type != TalkIconType.None;
        if (type == TalkIconType.None) {
            talkImage.sprite = null;
        } else {
            // None has no sprite, so enum values are shifted down by one: ForkPink (1) uses
            // talkSprites[0] and MotherEagle (18) uses talkSprites[17], so the array needs 18
            // entries.
            talkImage.sprite = talkSprites[(int)type - 1];
        }
    }

    /// <summary>
    /// 文字毎の表示間隔を設定する
    /// </summary>
    public void SetInterval(float value) {
        interval = value;
    }

    #endregion

    #region Other methods

    /// <summary>
    /// メッセージボックスを時間をかけて表示する処理
    /// </summary>
    private IEnumerator ShowTextRoutine() {
        isShow = true;
        canvasRoot.SetActive(true);

        // Cleared first, so a talk object with no blinker, or no talk object at all, leaves
        // nothing for the later stop calls.
        blinker = null;
        if (talkObject != null && talkObject.TryGetComponent<ForkliftLightBlinker>(out blinker)) {
            blinker.StartBlink();
        }

        msgText.text = "";
        for (int i = 0; i < message.Length; i++) {
            msgText.text += message[i].ToString();
            yield return new WaitForSeconds(interval);
        }

        if (blinker != null) {
            blinker.StopBlink();
            blinker = null;
        }

        showTextRoutine = null;
    }

    /// <summary>
    /// 時間待ちなしで最後まで一気にメッセージ表示をする
    /// </summary>
    public void ShowAllMessage() {
        if (blinker != null) {
            blinker.StopBlink();
            blinker = null;
        }
        // Stopping the routine mid-loop skips its own blinker stop, so the stop call above takes
        // its place.
        StopCoroutine(showTextRoutine);
        msgText.text = message;
        showTextRoutine = null;
    }

    /// <summary>
    /// メッセージボックスを閉じる
    /// </summary>
    public void Close() {
        isShow = false;
        canvasRoot.SetActive(false);
    }

    /// <summary>
    /// トーク元のオブジェクトを設定する（明滅等に使う）
    /// </summary>
    public void SetTalkObject(GameObject obj) {
        talkObject = obj;
    }

    #endregion
}
