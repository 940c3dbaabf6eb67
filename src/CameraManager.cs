/*
 * Each frame, while GeneralGameManager allows control, a SwitchCam button press asks PlayerManager
 * to move to its next camera; freeLookCam is only held here, never read.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;

// Our universal camera manager
// Covers extra controls along with movable free cameras
public class CameraManager : SingletonMonoBehaviour<CameraManager>
{
    [Header("Settings")]
    public GameObject freeLookCam;               // The player controlled follow cam


    // UPDATE FUNCTION
    void Update()
    {
        // View input
        if (GeneralGameManager.IsControlEnable())
        {
            // View cycle controls
            if (Input.GetButtonDown("SwitchCam"))
                SingletonMonoBehaviour<PlayerManager>.Instance.NextCam();
        }
    }
}
