/*
 * Button handler that plays the confirm sound and opens one archive entry, chosen by the inspector
 * fields num, isNote and photoNum.
 */
using UnityEngine;

public class ShowArchiveButton : MonoBehaviour
{
    [SerializeField]
    private int num;
    [SerializeField]
    private bool isNote = true;
    [SerializeField]
    private int photoNum = -1;

    public void Show()
    {
        SoundManager.Instance.PlayConfirmSound();
        ArchiveCollection.Instance.ViewArchive(num, isNote, photoNum);
    }
}
