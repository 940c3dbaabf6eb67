/*
 * Drives the title screen between a press-any-key prompt and the main menu, and routes new game,
 * continue and credits. Saved progress is detected by the ObscuredPrefs key PlayerStartScene_,
 * which also holds the scene to resume. Starting over while that key exists goes through a delete
 * confirmation first. Each panel switch clears the EventSystem selection.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class TitleMenu : SingletonMonoBehaviour<TitleMenu>
{
    [Header("Settings")]
    [SerializeField]
    private GameObject mainMenuCanvasRoot;


    [SerializeField]
    private GameObject pressAnyButtonObj;
    [SerializeField]
    private GameObject menuButtonObj;
    [SerializeField]
    private GameObject creditsObj;
    [SerializeField]
    private GameObject confirmDialogObj;

    void Start()
    {
        //デフォルトで非表示
        creditsObj.SetActive(false);
        confirmDialogObj.SetActive(false);
        // Starts on the prompt with the menu hidden, so the first key press opens the menu.
        CloseMenu();
    }

    void Update()
    {
        if (pressAnyButtonObj.activeSelf)
        {
            if (Input.anyKeyDown)
            {
                //メニュー表示
                OpenMenu();
            }
        }
        else
        {
            // Cancel acts only while the menu list shows, since CloseMenu only toggles the prompt
            // and the menu list; the credits and the confirm dialog close on their own.
            if (Input.GetButtonDown("Cancel") && menuButtonObj.activeSelf)
            {
                //タイトル表示
                CloseMenu();
            }
        }
    }

    private void OpenMenu()
    {
        pressAnyButtonObj.SetActive(false);
        menuButtonObj.SetActive(true);
        // Clears the selection so no button stays selected from the previous panel.
        EventSystem.current.SetSelectedGameObject(null);
        SoundManager.Instance.PlayConfirmSound();
    }
    private void CloseMenu()
    {
        pressAnyButtonObj.SetActive(true);
        menuButtonObj.SetActive(false);
        EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>
    /// Lets other code hide or restore just the button list, or the whole menu canvas through
    /// SetActiveMainMenuRoot.
    /// </summary>
    public void SetActiveMenuList(bool isActive)
    {
        menuButtonObj.SetActive(isActive);
    }

    public void SetActiveMainMenuRoot(bool isActive)
    {
        mainMenuCanvasRoot.SetActive(isActive);
    }


    public void StartBeginning()
    {
        SoundManager.Instance.PlayConfirmSound();

        // The saved start-scene key doubles as the has-save flag.
        if (CodeStage.AntiCheat.Storage.ObscuredPrefs.HasKey("PlayerStartScene_"))
        {
            //プレイデータを既に持っている場合
            //確認ダイアログを開く
            OpenDeleteConfirmDialog();
        }
        else
        {
            SingletonMonoBehaviour<PrologueManager>.Instance.OpenPrologue();
        }
    }

    /// <summary>
    /// プレイデータ削除確認ダイアログを表示
    /// </summary>
    public void OpenDeleteConfirmDialog()
    {
        menuButtonObj.SetActive(false);
        confirmDialogObj.SetActive(true);
        EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>
    /// プレイデータ削除確認の結果
    /// </summary>
    public void DeleteConfirmDialog(bool isYes)
    {
        if (isYes)
        {
            // The dialog closes before DeletePlayData(false) wipes the save, then the prologue
            // starts as on a fresh game.
            SoundManager.Instance.PlayConfirmSound();
            confirmDialogObj.SetActive(false);
            SingletonMonoBehaviour<GeneralGameManager>.Instance.DeletePlayData(false);
            SingletonMonoBehaviour<PrologueManager>.Instance.OpenPrologue();
        }
        else
        {
            SoundManager.Instance.PlayCancelSound();
            // Answering no restores the menu list that the dialog replaced.
            menuButtonObj.SetActive(true);
            confirmDialogObj.SetActive(false);
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    public void Continue()
    {
        //プレイデータがない場合は新規チャレンジを開始
        if (CodeStage.AntiCheat.Storage.ObscuredPrefs.HasKey("PlayerStartScene_") == false)
        {
            StartBeginning();
            return;
        }

        SoundManager.Instance.PlayConfirmSound();
        menuButtonObj.SetActive(false);
        // FactoryInside is used only if the key reads as missing.
        string savedSceneName = CodeStage.AntiCheat.Storage.ObscuredPrefs.GetString("PlayerStartScene_", "FactoryInside");
        SingletonMonoBehaviour<GeneralGameManager>.Instance.LoadScene(savedSceneName);
    }

    public void OpenCredits()
    {
        SoundManager.Instance.PlayConfirmSound();
        // Credits replace the menu list, and CloseCredits swaps them back.
        menuButtonObj.SetActive(false);
        creditsObj.SetActive(true);
    }
    public void CloseCredits()
    {
        SoundManager.Instance.PlayConfirmSound();
        menuButtonObj.SetActive(true);
        creditsObj.SetActive(false);
    }
}
