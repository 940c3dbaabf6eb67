/*
 * Shows a mission dialog two seconds after being enabled, and unlocks the mouse pointer for it.
 * Accept and Decline each play a confirm sound, relock the pointer, hide this object and clear
 * isShowEvent; only Decline also aborts the mission.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
#pragma warning disable 1591

public class Mission16StartEvent : MonoBehaviour
{
    [SerializeField]
    private GameObject dialogObj = default;
    private Coroutine eventRoutine;

    private void OnEnable()
    {
        eventRoutine = StartCoroutine(EventRoutine());
    }

    private IEnumerator EventRoutine()
    {
        MissionManager.Instance.isShowEvent = true;
        // Hidden first, so the dialog appears only after the delay even if it was left active.
        dialogObj.SetActive(false);
        yield return new WaitForSeconds(2.0f);
        dialogObj.SetActive(true);

        // Clears UI selection so no dialog button starts selected.
        EventSystem.current.SetSelectedGameObject(null);
        MousePointerManager.Unlock(false);
    }

    public void Accept()
    {
        SoundManager.Instance.PlayConfirmSound();
        MousePointerManager.Lock();
        gameObject.SetActive(false);
        MissionManager.Instance.isShowEvent = false;
    }

    public void Decline()
    {
        SoundManager.Instance.PlayConfirmSound();
        MousePointerManager.Lock();
        gameObject.SetActive(false);
        MissionManager.Instance.isShowEvent = false;
        MissionManager.Instance.AbortMission();
    }
}
