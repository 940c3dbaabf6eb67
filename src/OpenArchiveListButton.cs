/*
 * Button handler that plays the confirm sound, then opens the archive list.
 */
using UnityEngine;

public class OpenArchiveListButton : MonoBehaviour
{
    public void Selected()
    {
        SoundManager.Instance.PlayConfirmSound();
        ArchiveCollection.Instance.OpenArchiveList();
    }
}
