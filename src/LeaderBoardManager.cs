/*
 * Fetches four five-entry score rankings from PlayFab and keeps each in its own list: monthly and
 * all-time, each as the top of the board and as the window around the current player. Each Get
 * method checks for a session ticket, clears its list, raises its flag and sends the request. The
 * matching callback then converts each entry, makes the score positive, drops zero scores, marks
 * the player's own row and lowers the flag. Which board is read depends only on the statistic name
 * the caller passes.
 */
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using UnityEngine;

public class LeaderBoardManager : SingletonMonoBehaviour<LeaderBoardManager>
{
    /// <summary>
    /// Each flag is set true just before its request is sent and set false at the end of that
    /// request's success callback, or when it fails, so a caller can tell a list still being filled
    /// from a finished one.
    /// </summary>
    [Header("Leader Board temp data")]
    /// <summary>
    /// Is it getting Monthly Top leaderboard now on server
    /// </summary>
    public bool isRequestingMonthlyTopBoard;

    /// <summary>
    /// Is it getting all Top leaderboard now on server
    /// </summary>
    public bool isRequestingAllTopBoard;

    /// <summary>
    /// Is it getting Monthly leaderboard now on server
    /// </summary>
    public bool isRequestingMonthlyAroundBoard;

    /// <summary>
    /// Is it getting all leaderboard now on server
    /// </summary>
    public bool isRequestingAllAroundBoard;

    /// <summary>
    /// Each list is cleared when its request is sent, so it stays empty while waiting and then
    /// holds at most MAX_RESULTS_COUNT items.
    /// </summary>
    public List<LeaderboardItem> monthlyTopLeaderboardItems;
    public List<LeaderboardItem> allTopLeaderboardItems;
    public List<LeaderboardItem> monthlyAroundLeaderboardItems;
    public List<LeaderboardItem> allAroundLeaderboardItems;

    /// <summary>
    /// Sent as MaxResultsCount on all four requests; because zero scores are dropped later, a list
    /// can end up with fewer than five items.
    /// </summary>
    private const int MAX_RESULTS_COUNT = 5;

    [System.Serializable]
    public struct LeaderboardItem
    {
        public int rank;
        public string name;
        /// <summary>
        /// Holds the server's stat with a negative sign removed, e.g. -1200 is stored as 1200.
        /// </summary>
        public int value;

        /// <summary>
        /// Is it me
        /// </summary>
        public bool isMe;
    }

    /// <summary>
    /// Requests the top entries of the statistic named by statsName; nothing here makes it monthly
    /// beyond the name passed in.
    /// </summary>
    public void GetMonthlyTopLeaderboard(string statsName)
    {
        // With no session ticket the method returns before touching the list or flag, so earlier
        // results stay in place.
        if (SingletonMonoBehaviour<PlayFabManager>.Instance.sessionTicket.Equals(""))
        {
            return;
        }

        // Cleared before the request so the list is empty until OnGetMonthlyTopLeaderboard fills
        // it.
        monthlyTopLeaderboardItems.Clear();

        // saving isRequestingMonthlyTopBoard state.
        isRequestingMonthlyTopBoard = true;

        // send request to server.
        PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest
        {
            StatisticName = statsName,
            MaxResultsCount = MAX_RESULTS_COUNT
        }, OnGetMonthlyTopLeaderboard, error => { isRequestingMonthlyTopBoard = false; OnError(error); });
    }

    /// <summary>
    /// When got response from PlayFab
    /// </summary>
    /// <param name="result"></param>
    private void OnGetMonthlyTopLeaderboard(GetLeaderboardResult result)
    {
        // Entries are kept in server order; rank is the zero-based Position plus one, so Position
        // 0 shows as rank 1.
        for (int i = 0; i < result.Leaderboard.Count; i++)
        {
            LeaderboardItem item = new LeaderboardItem
            {
                rank = result.Leaderboard[i].Position + 1,
                name = result.Leaderboard[i].DisplayName,
                value = result.Leaderboard[i].StatValue,
            };
            // Flips negative stats so every shown score is positive, e.g. -350 becomes 350.
            if (item.value < 0)
                item.value *= -1;

            // Zero scores are skipped without renumbering, so ranks can jump, e.g. 1, 2, 4 when
            // the entry at Position 2 scored 0.
            if (item.value != 0)
            {
                // Marks the row whose PlayFabId matches the id held by PlayFabManager; only kept
                // rows are checked.
                item.isMe = result.Leaderboard[i].PlayFabId.Equals(SingletonMonoBehaviour<PlayFabManager>.Instance.playfabID);

                monthlyTopLeaderboardItems.Add(item);
            }
        }

        // saving isRequestingMonthlyTopBoard state.
        isRequestingMonthlyTopBoard = false;
    }

    /// <summary>
    /// Get monthly leaderboard
    /// </summary>
    /// <param name="statsName"></param>
    public void GetMonthlyLeaderboardAroundPlayer(string statsName)
    {
        if (SingletonMonoBehaviour<PlayFabManager>.Instance.sessionTicket.Equals(""))
        {
            return;
        }

        monthlyAroundLeaderboardItems.Clear();

        // saving isRequestingMonthlyAroundBoard state.
        isRequestingMonthlyAroundBoard = true;

        // send request to server.
        PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest
        {
            StatisticName = statsName,
            MaxResultsCount = MAX_RESULTS_COUNT
        }, OnGetMonthlyLeaderboardAroundPlayer, error => { isRequestingMonthlyAroundBoard = false; OnError(error); });
    }

    /// <summary>
    /// When got response from PlayFab
    /// </summary>
    /// <param name="result"></param>
    private void OnGetMonthlyLeaderboardAroundPlayer(GetLeaderboardAroundPlayerResult result)
    {
        // Uses the same conversion as the top board, but the entries come from the window around
        // the player, so ranks need not start at 1.
        for (int i = 0; i < result.Leaderboard.Count; i++)
        {
            LeaderboardItem item = new LeaderboardItem
            {
                rank = result.Leaderboard[i].Position + 1,
                name = result.Leaderboard[i].DisplayName,
                value = result.Leaderboard[i].StatValue,
            };
            if (item.value < 0)
                item.value *= -1;

            if (item.value != 0)
            {
                item.isMe = result.Leaderboard[i].PlayFabId.Equals(SingletonMonoBehaviour<PlayFabManager>.Instance.playfabID);

                monthlyAroundLeaderboardItems.Add(item);
            }
        }

        // saving isRequestingMonthlyAroundBoard state.
        isRequestingMonthlyAroundBoard = false;
    }

    /// <summary>
    /// Differs from GetMonthlyTopLeaderboard only in the list, flag and callback it uses.
    /// </summary>
    public void GetAllTopLeaderboard(string statsName)
    {
        if (SingletonMonoBehaviour<PlayFabManager>.Instance.sessionTicket.Equals(""))
        {
            return;
        }

        allTopLeaderboardItems.Clear();

        // saving isRequestingAllTopBoard state.
        isRequestingAllTopBoard = true;

        // send request to server.
        PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest
        {
            StatisticName = statsName,
            MaxResultsCount = MAX_RESULTS_COUNT
        }, OnGetAllTopLeaderBoard, error => { isRequestingAllTopBoard = false; OnError(error); });
    }

    /// <summary>
    /// When got response from PlayFab
    /// </summary>
    /// <param name="result"></param>
    private void OnGetAllTopLeaderBoard(GetLeaderboardResult result)
    {
        for (int i = 0; i < result.Leaderboard.Count; i++)
        {
            LeaderboardItem item = new LeaderboardItem
            {
                rank = result.Leaderboard[i].Position + 1,
                name = result.Leaderboard[i].DisplayName,
                value = result.Leaderboard[i].StatValue,
            };
            if (item.value < 0)
                item.value *= -1;

            if (item.value != 0)
            {
                item.isMe = result.Leaderboard[i].PlayFabId.Equals(SingletonMonoBehaviour<PlayFabManager>.Instance.playfabID);

                allTopLeaderboardItems.Add(item);
            }
        }

        // saving isRequestingAllTopBoard state.
        isRequestingAllTopBoard = false;
    }

    /// <summary>
    /// Results land in allAroundLeaderboardItems through OnGetAllLeaderboardAroundPlayer.
    /// </summary>
    public void GetAllTopLeaderboardAroundPlayer(string statsName)
    {
        if (SingletonMonoBehaviour<PlayFabManager>.Instance.sessionTicket.Equals(""))
        {
            return;
        }

        allAroundLeaderboardItems.Clear();

        // saving isRequestingAllAroundBoard state.
        isRequestingAllAroundBoard = true;

        // send request to server.
        PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest
        {
            StatisticName = statsName,
            MaxResultsCount = MAX_RESULTS_COUNT
        }, OnGetAllLeaderboardAroundPlayer, error => { isRequestingAllAroundBoard = false; OnError(error); });
    }

    /// <summary>
    /// When got response from PlayFab
    /// </summary>
    /// <param name="result"></param>
    private void OnGetAllLeaderboardAroundPlayer(GetLeaderboardAroundPlayerResult result)
    {
        for (int i = 0; i < result.Leaderboard.Count; i++)
        {
            LeaderboardItem item = new LeaderboardItem
            {
                rank = result.Leaderboard[i].Position + 1,
                name = result.Leaderboard[i].DisplayName,
                value = result.Leaderboard[i].StatValue,
            };
            if (item.value < 0)
                item.value *= -1;

            if (item.value != 0)
            {
                item.isMe = result.Leaderboard[i].PlayFabId.Equals(SingletonMonoBehaviour<PlayFabManager>.Instance.playfabID);

                allAroundLeaderboardItems.Add(item);
            }
        }

        // saving isRequestingAllAroundBoard state.
        isRequestingAllAroundBoard = false;
    }

    /// <summary>
    /// Shared failure callback for all four requests: it logs the error code, message and details;
    /// each request lowers its own flag before calling it and leaves its list empty.
    /// </summary>
    private void OnError(PlayFabError error)
    {
        Debug.LogWarning("Got an error PlayFab : " + error.Error + "\nMessage : " + error.ErrorMessage + "\nDetails : " +
            error.ErrorDetails);
    }
}
