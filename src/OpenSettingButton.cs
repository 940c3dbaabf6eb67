/*
 * Opens settings, first hiding the pause canvas only if a PauseManager instance exists.
 */
using UnityEngine;

public class OpenSettingButton : MonoBehaviour
{
    public void Open()
    {
        if (PauseManager.Instance)
        {
            PauseManager.Instance.SetActivePauseCanvas(false);
        }
        SettingManager.Instance.OpenSetting();
    }
}
