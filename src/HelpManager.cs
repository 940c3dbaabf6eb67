/*
 * Shows a help canvas over the game and closes it on the next key press, but only after one second
 * of unscaled time has passed since opening. While the pause menu is up, Open hides the pause
 * canvas and Close brings it back.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HelpManager : SingletonMonoBehaviour<HelpManager> {
    [Header("Status")]
    public bool isShow;
    [Header("Settings")]
    [SerializeField] GameObject canvasRoot;

    /// <summary>
    /// Compared with Time.unscaledTime, which keeps advancing while Time.timeScale is 0 during
    /// pause.
    /// </summary>
    private float closeEnableTime;

    // Start is called before the first frame update
    void Start() {
        canvasRoot.SetActive(false);
    }

    // Update is called once per frame
    void Update() {
        if (!isShow) {
            return;
        }

        if (Time.unscaledTime < closeEnableTime) {
            return;
        }

        // anyKeyDown is true only on the frame a key or button is first pressed, so a key already
        // held when the delay ends does not close the canvas.
        if (Input.anyKeyDown) {
            Close();
        }
    }

    public void Open()
    {
        isShow = true;
        closeEnableTime = Time.unscaledTime + 1f; //入力時に間違って即閉じてしまわないように1秒くらい待つ
        SingletonMonoBehaviour<SoundManager>.Instance.PlayConfirmSound();
        EventSystem.current.SetSelectedGameObject(null);
        if (SingletonMonoBehaviour<PauseManager>.Instance && SingletonMonoBehaviour<PauseManager>.Instance.isPause) {
            SingletonMonoBehaviour<PauseManager>.Instance.SetActivePauseCanvas(false);
        }
        canvasRoot.SetActive(true);
    }

    private void Close()
    {
        isShow = false;
        if (SingletonMonoBehaviour<PauseManager>.Instance && SingletonMonoBehaviour<PauseManager>.Instance.isPause) {
            SingletonMonoBehaviour<PauseManager>.Instance.SetActivePauseCanvas(true);
        }
        canvasRoot.SetActive(false);
    }
}
