/*
 * Tracks which archive notes the player has found and restores the flags from ObscuredPrefs at
 * Start, showing one list entry for each found note. A pickup saves its flag, shows the note's
 * image and its text in the current language, and runs a coroutine that fades the message in,
 * waits for a key press and fades it out, with player control locked the whole time. Opening the
 * list pauses time, mutes player sounds and frees the mouse. Viewing an entry swaps the list for
 * the note, and Update goes back to the list on a key press or closes the list on Cancel.
 * gotNotes, archiveListObjects and developerNoteTextData.items share indices, so
 * archiveListObjects needs at least as many entries as the text data.
 */
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serializable so Unity can store and edit it as part of another object.
/// </summary>
[System.Serializable]
public class NameValue
{
    public float value;
    public string name;
}

/// <summary>
/// Class to manage item pickups
/// </summary>
public class ArchiveCollection : SingletonMonoBehaviour<ArchiveCollection>
{
    #region field

    [Header("Status")]
    public bool isShowList = false;

    public bool isShowGetNote = false;

    public bool isViewingNote;
    /// <summary>
    /// One flag per text entry, held in tamper-resistant form; index 0 is always true after
    /// LoadPref.
    /// </summary>
    public ObscuredBool[] gotNotes; //アイテムを持ってれば
    [Header("Image Object")] [SerializeField]
    private GameObject noteImageObj;

    [SerializeField] private GameObject playerImageObj;
    [SerializeField] private Image photoImage;

    [Header("Settings")] [SerializeField] private GameObject getCanvasRoot;

    [SerializeField] private Text titleText;
    [SerializeField] private Text msgText;

    [SerializeField] private CanvasGroup getCanvasGroup;

    [SerializeField] private AudioClip getNoteClip;

    [SerializeField] private GameObject listCanvasRoot;

    [SerializeField] private Sprite[] photos;

    public DeveloperNoteTextData developerNoteTextData;

    [Header("List Setting")] [SerializeField]
    private GameObject[] archiveListObjects;

    /// <summary>
    /// Unscaled time before which key presses are ignored while a note from the list is shown.
    /// </summary>
    private float nextCloseTime = 0f;

    #endregion

    #region Unity event methods

    /// <summary>
    /// Sets the initial values
    /// </summary>
    private new void Start()
    {
        getCanvasRoot.SetActive(false);
        // Also restores timeScale to 1 and locks the mouse, so play starts unpaused with the list
        // hidden.
        CloseArchiveList();

        // Allocates gotNotes, so it must run before any count, check or pickup call.
        LoadPref();
    }

    private void Update()
    {
        // While a note opened from the list is shown, a key press returns to the list. Cancel
        // closes the list only when no note is open.
        if (isViewingNote)
        {
            // Unscaled time is used because timeScale is 0 while the list is open. The half-second
            // gap keeps the press that opened the note from closing it at once.
            if (Time.unscaledTime < nextCloseTime) return;
            if (!Input.anyKeyDown) return;


            isViewingNote = false;
            listCanvasRoot.SetActive(true);
            getCanvasRoot.SetActive(false);
            SoundManager.Instance.PlayCancelSound();
        }
        else if (listCanvasRoot.activeSelf && Input.GetButtonDown("Cancel"))
        {
            CloseArchiveList();
        }
    }

    #endregion

    /// <summary>
    /// Counts set flags, so the count always includes note 0.
    /// </summary>
    public int FoundArchiveCount()
    {
        var count = 0;
        for (var i = 0; i < gotNotes.Length; i++)
        {
            if (gotNotes[i]) count++;
        }

        return count;
    }


    public void OpenArchiveList()
    {
        isShowList = true;
        listCanvasRoot.SetActive(true);
        getCanvasRoot.SetActive(false);
        // Pauses scaled-time gameplay while the list is shown.
        Time.timeScale = 0;
        SoundManager.Instance.SetMutePlayerSE(true);
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        MousePointerManager.Unlock();
    }

    public void CloseArchiveList()
    {
        isShowList = false;
        listCanvasRoot.SetActive(false);
        getCanvasRoot.SetActive(false);
        Time.timeScale = 1;
        SoundManager.Instance.SetMutePlayerSE(false);
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        MousePointerManager.Lock();
    }

    /// <summary>
    /// num picks the text whose id is "dev_note_" plus num padded to two digits, for example 7
    /// gives "dev_note_07". A photoNum below 0 hides the photo. Found flags are not changed.
    /// </summary>
    public void ViewArchive(int num, bool isNote, int photoNum = -1)
    {
        isViewingNote = true;
        nextCloseTime = Time.unscaledTime + 0.5f;
       
        listCanvasRoot.SetActive(false);
        getCanvasRoot.SetActive(true);
        // Forced to 1 because GetRoutine leaves the group at alpha 0.
        getCanvasGroup.alpha = 1;

        noteImageObj.SetActive(isNote);
        playerImageObj.SetActive(!isNote);

        if (photoNum >= 0)
        {
            photoImage.enabled = true;
            photoImage.sprite = photos[photoNum];
        }
        else
        {
            photoImage.enabled = false;
        }

        for (var i = 0; i < developerNoteTextData.items.Length; i++)
        {
            if (!developerNoteTextData.items[i].id.Equals(string.Format("dev_note_{0:00}", num))) continue;
            // Only English and Japanese set the text; any other language keeps the previous text.
            if (SingletonMonoBehaviour<GeneralGameManager>.Instance.lang == GeneralGameManager.Lang.English)
            {
                titleText.text = developerNoteTextData.items[i].title_en;
                msgText.text = developerNoteTextData.items[i].msg_en;
            }

            if (SingletonMonoBehaviour<GeneralGameManager>.Instance.lang == GeneralGameManager.Lang.Japanese)
            {
                titleText.text = developerNoteTextData.items[i].title_ja;
                msgText.text = developerNoteTextData.items[i].msg_ja;
            }
        }
    }

    /// <summary>
    /// Load item pickup data from a savefile
    /// </summary>
    private void LoadPref()
    {
        // Note 0 is marked found without reading prefs, so its list entry always shows.
        gotNotes = new ObscuredBool[developerNoteTextData.items.Length];
        gotNotes[0] = true;
        archiveListObjects[0].SetActive(true);
        
        for (var i = 1; i < gotNotes.Length; ++i)
        {
            // 既に拾っているか
            gotNotes[i] = ObscuredPrefs.GetBool("FoundArchiveNum_" + i);
            // The pref key is "FoundArchiveNum_" plus the index, for example "FoundArchiveNum_3",
            // the same key GetArchiveNote writes.
            archiveListObjects[i].SetActive(gotNotes[i]);
        }
    }

    /// <summary>
    /// True only if every flag is set; an empty array gives true.
    /// </summary>
    public bool IsGotAllNotes()
    {
        var is_got_all_notes = true;
        for (var i = 0; i < gotNotes.Length; i++)
        {
            if (!gotNotes[i]) is_got_all_notes = false;
        }

        return is_got_all_notes;
    }

    /// <summary>
    /// The flag is saved at once, before the message shows, so the pickup persists even if the
    /// coroutine does not finish. num must be a valid index into gotNotes and archiveListObjects.
    /// </summary>
    public void GetArchiveNote(int num, bool isNote, int photoNum = -1)
    {
        // 書類を発見したと表示する
        gotNotes[num] = true;
        ObscuredPrefs.SetBool("FoundArchiveNum_" + num, true);

        archiveListObjects[num].SetActive(true);
        noteImageObj.SetActive(isNote);
        playerImageObj.SetActive(!isNote);

        if (photoNum >= 0)
        {
            photoImage.enabled = true;
            photoImage.sprite = photos[photoNum];
        }
        else
        {
            photoImage.enabled = false;
        }

        for (var i = 0; i < developerNoteTextData.items.Length; i++)
        {
            if (!developerNoteTextData.items[i].id.Equals(string.Format("dev_note_{0:00}", num))) continue;

            if (SingletonMonoBehaviour<GeneralGameManager>.Instance.lang == GeneralGameManager.Lang.English)
            {
                StartCoroutine(GetRoutine(developerNoteTextData.items[i].title_en,
                    developerNoteTextData.items[i].msg_en));
            }

            if (SingletonMonoBehaviour<GeneralGameManager>.Instance.lang == GeneralGameManager.Lang.Japanese)
            {
                StartCoroutine(GetRoutine(developerNoteTextData.items[i].title_ja,
                    developerNoteTextData.items[i].msg_ja));
            }
        }
    }

    /// <summary>
    /// Fades in over one second of scaled time, for example alpha 0.5 after 0.5 seconds. It then
    /// holds for two seconds, waits for any key and fades out over one second.
    /// </summary>
    private IEnumerator GetRoutine(string titleString, string msgString)
    {
        isShowGetNote = true;

        getCanvasRoot.SetActive(true);
        SoundManager.Instance.PlayOneShot(getNoteClip);

        // Stays locked until the fade-out ends.
        GeneralGameManager.isLockControl = true;
        titleText.text = titleString;
        msgText.text = msgString;

        float elapsedTime = 0.0f;
        float duration = 1.0f;
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            var t = Mathf.Clamp01(elapsedTime / duration);
            getCanvasGroup.alpha = t;
            yield return null;
        }

        getCanvasGroup.alpha = 1;

        yield return new WaitForSeconds(2);

        // anyKeyDown is true only on the frame of a press, so a key pressed during the two-second
        // hold does not skip this wait.
        while (!Input.anyKeyDown)
        {
            yield return null;
        }

        elapsedTime = 0.0f;
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            var t = Mathf.Clamp01(elapsedTime / duration);
            getCanvasGroup.alpha = 1 - t;
            yield return null;
        }

        getCanvasGroup.alpha = 0;

        getCanvasRoot.SetActive(false);

        GeneralGameManager.isLockControl = false;
        // Runs only after the message has fully faded out and control is released; isShowGetNote
        // stays true until the end.
        SingletonMonoBehaviour<MissionManager>.Instance.CheckFinalMissionOpen();
        isShowGetNote = false;
    }
}
