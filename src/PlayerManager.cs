/*
 * Cycles a set of alternate cameras and places the player at a saved position at startup. A camNum
 * of -1 means every alternate camera is off. Start turns all of them off, waits one frame, then
 * applies GeneralGameManager's saved position unless it was already applied or none exists.
 */
using System.Collections;
using UnityEngine;
using Cinemachine;
using UnityEngine.SceneManagement;


public class PlayerManager : SingletonMonoBehaviour<PlayerManager>
{
    [Header("Status")]
    [SerializeField]
    int camNum;

    [Header("Settings")]
    public GameObject[] forkCams;

    public void NextCam()
    {
        camNum++;
        for (int i = 0; i < forkCams.Length; i++)
        {
            forkCams[i].SetActive(false);
        }

        // Example with three cameras: repeated calls move camNum from -1 to 0, 1, 2, then 3
        // reaches the length, so it wraps to -1 with all cameras off.
        if (camNum >= forkCams.Length)
        {
            camNum = -1;
            return;
        }

        forkCams[camNum].SetActive(true);
    }

    public void SetDefaultCam()
    {
        camNum = -1;
        for (int i = 0; i < forkCams.Length; i++)
        {
            forkCams[i].SetActive(false);
        }
    }

    IEnumerator Start()
    {
        camNum = -1;
        for (int i = 0; i < forkCams.Length; i++)
        {
            forkCams[i].SetActive(false);
        }

        yield return null;

        SetStartPosition();
    }

    void SetStartPosition()
    {
        if (SingletonMonoBehaviour<GeneralGameManager>.Instance.isPlayerPosSetFromPref == true)
        {
            return;
        }

        if (SingletonMonoBehaviour<GeneralGameManager>.Instance.IsSavedPlayerPositionExist() == false)
        {
            return;
        }

        transform.position = SingletonMonoBehaviour<GeneralGameManager>.Instance.loadedPlayerPos;
        transform.eulerAngles = SingletonMonoBehaviour<GeneralGameManager>.Instance.loadedPlayerAngle;
        // Marks the saved position as used so later SetStartPosition calls leave the player where
        // they are.
        SingletonMonoBehaviour<GeneralGameManager>.Instance.isPlayerPosSetFromPref = true;
    }
}
