/*
 * Button handler that opens the help screen, with no sound of its own.
 */
using UnityEngine;

public class OpenHelpButton : MonoBehaviour
{
    public void Selected()
    {
        HelpManager.Instance.Open();
    }
}
