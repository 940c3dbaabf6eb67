/*
 * Stand-in for the PlayFab server itself: an in-process server that answers PlayFabClientAPI from
 * stored state (accounts by CustomId, display names, statistics, user data, title data read from a
 * JSON file). The host part (tests) resets it, logs out and reads what was stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabServer
    {
        class Account
        {
            public string PlayFabId;
            public string CustomId;
            public string DisplayName;
            public readonly Dictionary<string, int> Statistics = new Dictionary<string, int>();
            public readonly Dictionary<string, (string value, UserDataPermission permission)> UserData = new Dictionary<string, (string, UserDataPermission)>();
        }

        const int DefaultMaxResults = 10;

        // Accounts in creation order (the order ties keep on a leaderboard).
        static readonly List<Account> accounts = new List<Account>();
        static Account current;
        /// <summary>
        /// Seeded with 1 and reseeded by Reset, so the same sequence of logins gives the same
        /// PlayFabIds and session tickets each run, unlike the live service.
        /// </summary>
        static Random random = new Random(1);
        static int ticketCount;

        /// <summary>JSON object file (string -> string) GetTitleData reads; defaults to the PLAYFAB_TITLE_DATA environment variable.</summary>
        public static string TitleDataPath = Environment.GetEnvironmentVariable("PLAYFAB_TITLE_DATA");

        /// <summary>The client calls received, by name, in order.</summary>
        public static readonly List<string> Calls = new List<string>();

        /// <summary>Forgets every account, logs out and sets TitleDataPath back to the environment default.</summary>
        public static void Reset()
        {
            accounts.Clear();
            current = null;
            random = new Random(1);
            ticketCount = 0;
            Calls.Clear();
            TitleDataPath = Environment.GetEnvironmentVariable("PLAYFAB_TITLE_DATA");
        }

        /// <summary>Ends the session: calls other than a login answer NotAuthenticated until the next login.</summary>
        public static void Logout()
        {
            current = null;
        }

        /// <summary>PlayFabId of the account made for customId, or null.</summary>
        public static string GetPlayFabId(string customId)
        {
            return accounts.FirstOrDefault(a => a.CustomId == customId)?.PlayFabId;
        }

        public static string GetDisplayName(string playFabId)
        {
            return Find(playFabId)?.DisplayName;
        }

        /// <summary>The stored value of a statistic, or null if the account has none.</summary>
        public static int? GetStatistic(string playFabId, string name)
        {
            Account account = Find(playFabId);
            if (account != null && account.Statistics.TryGetValue(name, out int value))
            {
                return value;
            }
            return null;
        }

        /// <summary>The stored user data value for key, or null if none.</summary>
        public static string GetUserData(string playFabId, string key)
        {
            Account account = Find(playFabId);
            if (account != null && account.UserData.TryGetValue(key, out var entry))
            {
                return entry.value;
            }
            return null;
        }

        /// <summary>The permission the user data key was stored with, or null if none.</summary>
        public static UserDataPermission? GetUserDataPermission(string playFabId, string key)
        {
            Account account = Find(playFabId);
            if (account != null && account.UserData.TryGetValue(key, out var entry))
            {
                return entry.permission;
            }
            return null;
        }

        static Account Find(string playFabId)
        {
            return accounts.FirstOrDefault(a => a.PlayFabId == playFabId);
        }

        static PlayFabError Fail(PlayFabErrorCode code, string message)
        {
            return new PlayFabError { Error = code, ErrorMessage = message };
        }

        static bool CheckLogin(out PlayFabError error)
        {
            error = current == null ? Fail(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method") : null;
            return error == null;
        }

        internal static LoginResult LoginWithCustomID(LoginWithCustomIDRequest request, out PlayFabError error)
        {
            error = null;
            // request.TitleId is never compared with PlayFabSettings.TitleId or with any title, so
            // one store serves every title ID.
            if (request == null || string.IsNullOrEmpty(request.CustomId))
            {
                error = Fail(PlayFabErrorCode.InvalidParams, "CustomId is required");
                return null;
            }
            Account account = accounts.FirstOrDefault(a => a.CustomId == request.CustomId);
            bool created = false;
            if (account == null)
            {
                if (request.CreateAccount != true)
                {
                    error = Fail(PlayFabErrorCode.AccountNotFound, "User not found");
                    return null;
                }
                account = new Account { CustomId = request.CustomId, PlayFabId = NewPlayFabId() };
                accounts.Add(account);
                created = true;
            }
            // There is one global session: the last login becomes the caller of every later call.
            // The SessionTicket is never checked, whereas the SDK sends the ticket with each
            // request.
            current = account;
            ticketCount++;
            return new LoginResult
            {
                PlayFabId = account.PlayFabId,
                SessionTicket = account.PlayFabId + "-" + ticketCount.ToString("X8") + "-" + random.Next().ToString("X8"),
                NewlyCreated = created
            };
        }

        static string NewPlayFabId()
        {
            string id;
            do
            {
                id = ((ulong)random.NextInt64()).ToString("X16");
            }
            while (Find(id) != null);
            return id;
        }

        internal static GetAccountInfoResult GetAccountInfo(GetAccountInfoRequest request, out PlayFabError error)
        {
            if (!CheckLogin(out error))
            {
                return null;
            }
            return new GetAccountInfoResult
            {
                AccountInfo = new UserAccountInfo
                {
                    PlayFabId = current.PlayFabId,
                    TitleInfo = new UserTitleInfo { DisplayName = current.DisplayName }
                }
            };
        }

        internal static UpdateUserTitleDisplayNameResult UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, out PlayFabError error)
        {
            if (!CheckLogin(out error))
            {
                return null;
            }
            // Any non-empty name is accepted, including one another account already uses; the
            // service requires 3 to 25 characters and a name not taken in the title.
            if (request == null || string.IsNullOrEmpty(request.DisplayName))
            {
                error = Fail(PlayFabErrorCode.InvalidParams, "DisplayName is required");
                return null;
            }
            current.DisplayName = request.DisplayName;
            return new UpdateUserTitleDisplayNameResult { DisplayName = current.DisplayName };
        }

        internal static UpdatePlayerStatisticsResult UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, out PlayFabError error)
        {
            if (!CheckLogin(out error))
            {
                return null;
            }
            if (request == null || request.Statistics == null || request.Statistics.Any(s => s == null || string.IsNullOrEmpty(s.StatisticName)))
            {
                error = Fail(PlayFabErrorCode.InvalidParams, "Statistics need a StatisticName");
                return null;
            }
            // Each value simply replaces the stored one. The service instead combines it by the
            // statistic's aggregation method (such as Max or Sum), and rejects client updates
            // unless the title allows them.
            foreach (StatisticUpdate update in request.Statistics)
            {
                current.Statistics[update.StatisticName] = update.Value;
            }
            return new UpdatePlayerStatisticsResult();
        }

        internal static UpdateUserDataResult UpdateUserData(UpdateUserDataRequest request, out PlayFabError error)
        {
            if (!CheckLogin(out error))
            {
                return null;
            }
            if (request == null || request.Data == null)
            {
                error = Fail(PlayFabErrorCode.InvalidParams, "Data is required");
                return null;
            }
            UserDataPermission permission = request.Permission ?? UserDataPermission.Private;
            foreach (KeyValuePair<string, string> pair in request.Data)
            {
                if (pair.Value == null)
                {
                    current.UserData.Remove(pair.Key);
                }
                else
                {
                    current.UserData[pair.Key] = (pair.Value, permission);
                }
            }
            return new UpdateUserDataResult();
        }

        // Every account holding the statistic, highest value first (ties in creation order), Position from 0.
        static List<PlayerLeaderboardEntry> Board(string statisticName)
        {
            var board = accounts
                .Where(a => statisticName != null && a.Statistics.ContainsKey(statisticName))
                .OrderByDescending(a => a.Statistics[statisticName])
                .Select(a => new PlayerLeaderboardEntry
                {
                    PlayFabId = a.PlayFabId,
                    DisplayName = a.DisplayName,
                    StatValue = a.Statistics[statisticName]
                })
                .ToList();
            for (int i = 0; i < board.Count; i++)
            {
                board[i].Position = i;
            }
            return board;
        }

        static bool CheckBoardRequest(string statisticName, int? maxResults, out PlayFabError error)
        {
            error = null;
            if (string.IsNullOrEmpty(statisticName))
            {
                error = Fail(PlayFabErrorCode.InvalidParams, "StatisticName is required");
            }
            else if (maxResults.HasValue && maxResults.Value < 0)
            {
                // Only negative counts are refused; the service caps MaxResultsCount at 100.
                error = Fail(PlayFabErrorCode.InvalidParams, "MaxResultsCount must not be negative");
            }
            return error == null;
        }

        internal static GetLeaderboardResult GetLeaderboard(GetLeaderboardRequest request, out PlayFabError error)
        {
            if (!CheckLogin(out error) || !CheckBoardRequest(request?.StatisticName, request?.MaxResultsCount, out error))
            {
                return null;
            }
            if (request.StartPosition < 0)
            {
                error = Fail(PlayFabErrorCode.InvalidParams, "StartPosition must not be negative");
                return null;
            }
            int count = request.MaxResultsCount ?? DefaultMaxResults;
            return new GetLeaderboardResult
            {
                Leaderboard = Board(request.StatisticName).Skip(request.StartPosition).Take(count).ToList()
            };
        }

        /// <summary>
        /// The window of MaxResultsCount entries centred on the current player, moved to stay inside the
        /// board; a player without the statistic gets the top of the board.
        /// </summary>
        internal static GetLeaderboardAroundPlayerResult GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, out PlayFabError error)
        {
            if (!CheckLogin(out error) || !CheckBoardRequest(request?.StatisticName, request?.MaxResultsCount, out error))
            {
                return null;
            }
            int count = request.MaxResultsCount ?? DefaultMaxResults;
            List<PlayerLeaderboardEntry> board = Board(request.StatisticName);
            int index = board.FindIndex(e => e.PlayFabId == current.PlayFabId);
            int start = index < 0 ? 0 : index - (count - 1) / 2;
            start = Math.Max(0, Math.Min(start, board.Count - count));
            return new GetLeaderboardAroundPlayerResult
            {
                Leaderboard = board.Skip(start).Take(count).ToList()
            };
        }

        internal static GetTitleDataResult GetTitleData(GetTitleDataRequest request, out PlayFabError error)
        {
            if (!CheckLogin(out error))
            {
                return null;
            }
            // Title data comes from a local JSON file here rather than from the title's configured
            // data. A non-string JSON value is passed on as its raw JSON text.
            var all = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(TitleDataPath) && File.Exists(TitleDataPath))
            {
                try
                {
                    using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(TitleDataPath)))
                    {
                        foreach (JsonProperty property in document.RootElement.EnumerateObject())
                        {
                            all[property.Name] = property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.GetRawText();
                        }
                    }
                }
                catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is IOException)
                {
                    error = Fail(PlayFabErrorCode.InternalServerError, "Title data file " + TitleDataPath + " is not a JSON object: " + e.Message);
                    return null;
                }
            }
            var data = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> pair in all)
            {
                if (request?.Keys == null || request.Keys.Contains(pair.Key))
                {
                    data[pair.Key] = pair.Value;
                }
            }
            return new GetTitleDataResult { Data = data };
        }
    }
}
