/*
 * Stand-in for PlayFab.ClientModels: the request and result classes of the client calls the game
 * makes, with only the properties it uses.
 */
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public enum UserDataPermission
    {
        Private,
        Public
    }

    public class LoginWithCustomIDRequest
    {
        public string TitleId { get; set; }
        public string CustomId { get; set; }
        public bool? CreateAccount { get; set; }
    }

    public class LoginResult
    {
        public string SessionTicket { get; set; }
        public string PlayFabId { get; set; }
        public bool NewlyCreated { get; set; }
    }

    /// <summary>
    /// Empty here, so the caller always gets their own account. The SDK's request also has optional
    /// PlayFabId, Username, Email and TitleDisplayName fields for looking up another player.
    /// </summary>
    public class GetAccountInfoRequest
    {
    }

    public class UserTitleInfo
    {
        public string DisplayName { get; set; }
    }

    public class UserAccountInfo
    {
        public string PlayFabId { get; set; }
        public UserTitleInfo TitleInfo { get; set; }
    }

    public class GetAccountInfoResult
    {
        public UserAccountInfo AccountInfo { get; set; }
    }

    public class UpdateUserTitleDisplayNameRequest
    {
        public string DisplayName { get; set; }
    }

    public class UpdateUserTitleDisplayNameResult
    {
        public string DisplayName { get; set; }
    }

    public class StatisticUpdate
    {
        public string StatisticName { get; set; }
        public int Value { get; set; }
    }

    public class UpdatePlayerStatisticsRequest
    {
        public List<StatisticUpdate> Statistics { get; set; }
    }

    public class UpdatePlayerStatisticsResult
    {
    }

    public class UpdateUserDataRequest
    {
        /// <summary>Key/value pairs to store; a null value removes the key.</summary>
        public Dictionary<string, string> Data { get; set; }
        /// <summary>Null means Private.</summary>
        public UserDataPermission? Permission { get; set; }
    }

    public class UpdateUserDataResult
    {
    }

    public class GetLeaderboardRequest
    {
        public string StatisticName { get; set; }
        /// <summary>Zero-based position of the first entry.</summary>
        public int StartPosition { get; set; }
        /// <summary>Null means 10.</summary>
        public int? MaxResultsCount { get; set; }
    }

    public class GetLeaderboardAroundPlayerRequest
    {
        public string StatisticName { get; set; }
        /// <summary>Null means 10.</summary>
        public int? MaxResultsCount { get; set; }
    }

    public class PlayerLeaderboardEntry
    {
        public string PlayFabId { get; set; }
        public string DisplayName { get; set; }
        public int StatValue { get; set; }
        /// <summary>Zero-based rank on the whole board.</summary>
        public int Position { get; set; }
    }

    public class GetLeaderboardResult
    {
        public List<PlayerLeaderboardEntry> Leaderboard { get; set; }
    }

    public class GetLeaderboardAroundPlayerResult
    {
        public List<PlayerLeaderboardEntry> Leaderboard { get; set; }
    }

    public class GetTitleDataRequest
    {
        /// <summary>Null means every key.</summary>
        public List<string> Keys { get; set; }
    }

    public class GetTitleDataResult
    {
        public Dictionary<string, string> Data { get; set; }
    }
}
