/*
 * Draws an immediate-mode debug panel of 100 by 30 buttons in columns at x 0, 100 and 200. The
 * buttons trigger online data calls, save changes, unlocks and the ending, and labels at x 300
 * show the movement axes. The panel is redrawn on every GUI event, and a button's action runs on
 * the event in which it is clicked.
 */
using UnityEngine;
using CodeStage.AntiCheat.Storage;


public class DebugController : MonoBehaviour
{
    void OnGUI()
    {

        if (GUI.Button(new Rect(0, 0, 100, 30), "Get\nTitleData"))
        {
            SingletonMonoBehaviour<PlayFabTitleData>.Instance.GetAllTitleData();
        }

        if (GUI.Button(new Rect(0, 30, 100, 30), "Get\nSharedObj"))
        {
            SingletonMonoBehaviour<SharedObjectManager>.Instance.GetSharedObject();
        }

        if (GUI.Button(new Rect(0, 60, 100, 30), "Update\nUserLogoffData"))
        {
            SingletonMonoBehaviour<PlayFabPlayerData>.Instance.UpdateUserLogOffData();
        }

        if (GUI.Button(new Rect(0, 90, 100, 30), "Check\nTime"))
        {
            Debug.Log(string.Format("Time:{0}", GameDefines.GetLogOffTime()));
        }


        if (GUI.Button(new Rect(100, 0, 100, 30), "Delete\nPlayData"))
        {
            SingletonMonoBehaviour<GeneralGameManager>.Instance.DeletePlayData(false);
        }

        if (GUI.Button(new Rect(100, 30, 100, 30), "Steam\nOwnerCheck"))
        {
            SingletonMonoBehaviour<SteamPlatform>.Instance.EntitlementCheck();
        }

        if (GUI.Button(new Rect(100, 60, 100, 30), "GetAll\nArchive"))
        {
            // Marks every archive index from 0 to gotNotes.Length - 1 as found by writing its flag
            // straight to ObscuredPrefs, for example FoundArchiveNum_0.
            for (int i = 0; i < ArchiveCollection.Instance.gotNotes.Length; i++)
            {
                ObscuredPrefs.SetBool("FoundArchiveNum_" + i, true);
            }
        }

        if (GUI.Button(new Rect(100, 90, 100, 30), "Clear\nAllMission"))
        {
            // Saves missions 1 through missionPrefKeys.Length - 2 as cleared; with five keys that
            // is indices 1, 2 and 3.
            for (int i = 1; i < MissionManager.Instance.missionPrefKeys.Length - 1; i++)
            {
                MissionManager.Instance.SaveMissionState(i, true, false);
            }
        }


        if (GUI.Button(new Rect(100, 120, 100, 30), "Start\nEnding"))
        {
            EndingManager.Instance.StartEnding();
        }


        // One click applies both upgrades to the player's ForkliftCustomizer.
        if (GUI.Button(new Rect(200, 0, 100, 30), "PowerUp\nTankJump"))
        {
            PlayerManager.Instance.gameObject.GetComponent<ForkliftCustomizer>().PowerUpJump();
            PlayerManager.Instance.gameObject.GetComponent<ForkliftCustomizer>().PowerUpTank();
        }

        if (GUI.Button(new Rect(200, 30, 100, 30), "Clear\nTrueEnd"))
        {
            GeneralGameManager.Instance.SetClearTrueEnd();
        }


        // The axis labels show the raw Horizontal and Vertical input on each GUI pass.
        GUI.Label(new Rect(300, 0, 100, 30), string.Format("X:{0}", Input.GetAxis("Horizontal")));
        GUI.Label(new Rect(300, 20, 100, 30), string.Format("Y:{0}", Input.GetAxis("Vertical")));
    }
}
