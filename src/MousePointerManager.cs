/*
 * Frees or locks the mouse cursor from input each frame. While IsControlEnable is false, as in a
 * menu, a mouse axis reading of at least 1 shows and frees the cursor. Any keyboard or joystick
 * axis above 0.1 locks and hides it again at any time. Lock and Unlock are static, so other
 * managers call them when menus open or close.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MousePointerManager : SingletonMonoBehaviour<MousePointerManager>
{
    public static bool isKeepUnlock = false;
    public static bool isLock = false;
    private readonly float mouseMoveThreshold = 1f;

    void Update()
    {
        CheckUnlock();

        if (Mathf.Abs(Input.GetAxis("Horizontal")) > 0.1f || Mathf.Abs(Input.GetAxis("Vertical")) > 0.1f) {
            Lock();
        }
        if (Mathf.Abs(Input.GetAxis("HorizontalJoy")) > 0.1f || Mathf.Abs(Input.GetAxis("VerticalJoy")) > 0.1f) {
            Lock();
        }
    }

    private void CheckUnlock()
    {
        if (GeneralGameManager.IsControlEnable())
        {
            return;
        }

        if (Mathf.Abs(Input.GetAxis("Mouse X")) >= mouseMoveThreshold || Mathf.Abs(Input.GetAxis("Mouse Y")) >= mouseMoveThreshold) {
            Unlock();
        }
    }

    public static void Lock()
    {
        isLock = true;
        isKeepUnlock = false;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    public static void Unlock(bool keepUnlock = false)
    {
        isLock = false;
        isKeepUnlock = keepUnlock;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }
}
