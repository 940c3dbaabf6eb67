/*
 * Stand-in for the PlayFab client SDK's entry points: PlayFabSettings, PlayFabError and the
 * PlayFabClientAPI calls the game makes. Each call is answered at once (synchronously) by the
 * in-process PlayFabServer, from its stored state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        /// <summary>
        /// Never read in these stubs, so calls succeed with it unset; the real SDK needs a title ID
        /// to reach the service.
        /// </summary>
        public static string TitleId;
    }

    /// <summary>
    /// Members here are numbered 0 to 4 by their order, unlike the SDK, which gives each code a
    /// fixed number (InvalidParams is 1000), so compare codes by name.
    /// </summary>
    public enum PlayFabErrorCode
    {
        Unknown,
        InvalidParams,
        NotAuthenticated,
        AccountNotFound,
        InternalServerError
    }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        /// <summary>Always null here (prints as nothing in a string concatenation).</summary>
        public Dictionary<string, List<string>> ErrorDetails;
    }

    public static class PlayFabClientAPI
    {
        /// <summary>
        /// customData and extraHeaders are ignored here; the SDK hands customData back on the
        /// result or error.
        /// </summary>
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Answer(PlayFabServer.LoginWithCustomID(request, out PlayFabError error), error, resultCallback, errorCallback);
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Answer(PlayFabServer.GetAccountInfo(request, out PlayFabError error), error, resultCallback, errorCallback);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Answer(PlayFabServer.UpdateUserTitleDisplayName(request, out PlayFabError error), error, resultCallback, errorCallback);
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Answer(PlayFabServer.UpdatePlayerStatistics(request, out PlayFabError error), error, resultCallback, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Answer(PlayFabServer.UpdateUserData(request, out PlayFabError error), error, resultCallback, errorCallback);
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Answer(PlayFabServer.GetLeaderboard(request, out PlayFabError error), error, resultCallback, errorCallback);
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Answer(PlayFabServer.GetLeaderboardAroundPlayer(request, out PlayFabError error), error, resultCallback, errorCallback);
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Answer(PlayFabServer.GetTitleData(request, out PlayFabError error), error, resultCallback, errorCallback);
        }

        static void Answer<T>(T result, PlayFabError error, Action<T> resultCallback, Action<PlayFabError> errorCallback, [CallerMemberName] string call = null)
        {
            PlayFabServer.Calls.Add(call);
            if (error != null)
            {
                errorCallback?.Invoke(error);
            }
            else
            {
                resultCallback?.Invoke(result);
            }
        }
    }
}
