/*
 * Loads shared title data from PlayFab: other players' log-off positions and object positions.
 * GetAllTitleData starts a coroutine that polls each frame until a session ticket exists, then
 * requests the title data. The callback parses each present key from JSON into its object and then
 * sets isReady. On error only isUpdating is cleared, so code waiting on isReady keeps waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.SceneManagement;

public class PlayFabTitleData : SingletonMonoBehaviour<PlayFabTitleData>
{
    [Header("Status")]
    public bool isUpdating;

    public bool isReady;

    public SharedPlayerLogOffPosition sharedPlayerLogOffPosition;

    public TitleObjectPosition titleObjectPosition;

    /// <summary>
    /// Key names under which the title data stores each JSON document.
    /// </summary>
    const string OBJECT_POSITIONS = "ObjectPositions";
    const string PLAYER_POSITIONS = "PlayerLogoffPositions";

    public void GetAllTitleData()
    {
        StartCoroutine(GetAllTitleDataRoutine());
    }


    IEnumerator GetAllTitleDataRoutine()
    {
        while (SingletonMonoBehaviour<PlayFabManager>.Instance.sessionTicket.Equals("") == true)
        {
            yield return null;
        }

        isUpdating = true;

        // Null keys ask for every title data entry, not just the two used below.
        var request = new GetTitleDataRequest()
        {
            Keys = null
        };
        PlayFabClientAPI.GetTitleData(request, OnGetTitleData, OnError);
    }

    private void OnGetTitleData(GetTitleDataResult result)
    {
        // A key the title data does not hold yet leaves its object as it was.
        result.Data.TryGetValue(PLAYER_POSITIONS, out string playerPositions);
        result.Data.TryGetValue(OBJECT_POSITIONS, out string objectPositions);
        Debug.Log("OnGetTitleData\n" + playerPositions);
        if (playerPositions != null)
        {
            // Parsing replaces the whole object, not only the fields found in the JSON.
            sharedPlayerLogOffPosition = JsonUtility.FromJson<SharedPlayerLogOffPosition>(playerPositions);
        }

        if (objectPositions != null)
        {
            titleObjectPosition = JsonUtility.FromJson<TitleObjectPosition>(objectPositions);
        }

        isUpdating = false;
        // Set even when neither key was present, so ready does not imply that any data was loaded.
        isReady = true;
    }

    private void OnError(PlayFabError error)
    {
        Debug.LogWarning("Got an error PlayFab : " + error.Error + "\n"
                        + "Message : " + error.ErrorMessage + "\n" + "Details : " + error.ErrorDetails);
        isUpdating = false;
    }

}
