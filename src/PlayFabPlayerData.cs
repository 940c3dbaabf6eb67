/*
 * Uploads the player's log-off position to PlayFab as public user data. UpdateUserLogOffData first
 * sends the log-off time as the "LastLoginTime" statistic. Then, if logged in and no upload is
 * pending, it fills the stored record with the PlayFab ID, display name and current PlayerManager
 * transform. The record is serialized to JSON and written under "PlayerLogOffPosition". isUpdating
 * blocks overlapping uploads and is cleared on success or error.
 */
using System.Collections.Generic;
using UnityEngine;

using PlayFab;
using PlayFab.ClientModels;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SceneManagement;

public class PlayFabPlayerData : SingletonMonoBehaviour<PlayFabPlayerData>
{
    [Header("Status")]
    public bool isUpdating;

    [SerializeField]
    SharedPlayerLogOffPosition.PlayerLogOffPosition playerLogOffPosition;

    public void UpdateUserLogOffData()
    {
        // The statistic is sent before either guard below, so it goes out even when the position
        // upload is skipped.
        SingletonMonoBehaviour<PlayFabStatsManager>.Instance.UpdatePlayerStats(GameDefines.GetLogOffTime(), "LastLoginTime");

        if (SingletonMonoBehaviour<PlayFabManager>.Instance.sessionTicket.Equals("") == true)
        {
            return;
        }

        if (isUpdating == true)
        {
            return;
        }

        playerLogOffPosition.playFabId = SingletonMonoBehaviour<PlayFabManager>.Instance.playfabID;
        playerLogOffPosition.displayName = SingletonMonoBehaviour<PlayFabManager>.Instance.displayName;
        playerLogOffPosition.message = "debug test";
        playerLogOffPosition.SetPositionAndRotation(SingletonMonoBehaviour<PlayerManager>.Instance.transform.position, SingletonMonoBehaviour<PlayerManager>.Instance.transform.rotation);

        // Set before the request so a second call during the round trip returns early instead of
        // sending a duplicate upload.
        isUpdating = true;
        var request = new UpdateUserDataRequest
        {
            Data = new Dictionary<string, string>() {
                {"PlayerLogOffPosition", JsonUtility.ToJson(playerLogOffPosition)}
            },
            Permission = UserDataPermission.Public
        };
        PlayFabClientAPI.UpdateUserData(request, OnUpdateUserData, OnError);
    }

    void OnUpdateUserData(UpdateUserDataResult result)
    {
        Debug.Log("LogOffPlayerPosition complete upload");
        isUpdating = false;
    }

    void OnError(PlayFabError error)
    {
        Debug.LogWarning("Got an error PlayFab : " + error.Error + "\n"
                        + "Message : " + error.ErrorMessage + "\n" + "Details : " + error.ErrorDetails);
        isUpdating = false;
    }


}
