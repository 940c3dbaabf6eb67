/*
 * Sends one named integer statistic to PlayFab per call. Nothing is sent while the session ticket
 * is empty, meaning no login has completed. isUpdating is set before the request and cleared by
 * either callback, but it does not stop further calls from sending.
 */
using System.Collections.Generic;
using UnityEngine;

using PlayFab;
using PlayFab.ClientModels;
using CodeStage.AntiCheat.ObscuredTypes;

public class PlayFabStatsManager : SingletonMonoBehaviour<PlayFabStatsManager>
{
    [Header("Status")]
    public bool isUpdating;

    public void UpdatePlayerStats(ObscuredInt value, string statsName)
    {
        if (SingletonMonoBehaviour<PlayFabManager>.Instance.sessionTicket.Equals("") == true)
        {
            return;
        }
        isUpdating = true;
        var request = new UpdatePlayerStatisticsRequest
        {
            Statistics = new List<StatisticUpdate>()
        };
        // The ObscuredInt is converted to a plain int when assigned to Value.
        var state = new StatisticUpdate()
        {
            StatisticName = statsName,
            Value = value
        };
        request.Statistics.Add(state);

        if (request.Statistics.Count > 0)
        {
            Debug.Log("[PlayFab] Updating stats...  StatsKey:(" + statsName + ")");
            PlayFabClientAPI.UpdatePlayerStatistics(request, OnUpdatePlayerStats, OnError);
        }
    }

    private void OnUpdatePlayerStats(UpdatePlayerStatisticsResult result)
    {
        Debug.Log("[PlayFab] Updated Player statistics");
        isUpdating = false;
    }

    void OnError(PlayFabError error)
    {
        Debug.LogWarning("Got an error PlayFab : " + error.Error + "\n"
                        + "Message : " + error.ErrorMessage + "\n" + "Details : " + error.ErrorDetails);
        isUpdating = false;
    }

}
