// Stand-in for the PlayFab service itself: the title's accounts and their data, kept in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab.Internal
{
    internal sealed class StoredAccount
    {
        public string PlayFabId;
        public string Username;
        public string Email;
        public string Password;
        public string DisplayName;
        public string FacebookId;
        public List<string> CustomIds = new List<string>();
        public Dictionary<string, string> UserData = new Dictionary<string, string>();
        public Dictionary<string, int> Statistics = new Dictionary<string, int>();
        public DateTime Created;
    }

    internal sealed class RecoveryEmail
    {
        public string Email;
        public string PlayFabId;
        public DateTime Sent;
    }

    internal sealed class StoreData
    {
        public List<StoredAccount> Accounts = new List<StoredAccount>();
        public Dictionary<string, List<string>> SharedGroups = new Dictionary<string, List<string>>();
        public List<RecoveryEmail> RecoveryEmails = new List<RecoveryEmail>();
    }

    // An answer of the service with one of PlayFab's error codes.
    internal sealed class Refusal : Exception
    {
        internal readonly PlayFabErrorCode Code;
        internal readonly Dictionary<string, List<string>> Details;

        internal Refusal(PlayFabErrorCode code, string message, Dictionary<string, List<string>> details = null)
            : base(message)
        {
            Code = code;
            Details = details;
        }
    }

    internal static class AccountStore
    {
        internal const string FileName = "PlayFabStandIn.json";
        private const string PhotonTokenKey = "PlayFabStandIn";

        private static readonly object gate = new object();
        private static readonly Regex emailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        // The PlayFabId of the session (the SDK keeps one login per process).
        private static string sessionId;

        internal static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        // Runs one request against the stored data; the file is read before and written after it, so a
        // changed persistentDataPath or another process sharing the file is seen.
        internal static T Serve<T>(Func<StoreData, T> request)
        {
            lock (gate)
            {
                string path = FilePath;
                StoreData data = File.Exists(path)
                    ? JsonConvert.DeserializeObject<StoreData>(File.ReadAllText(path)) ?? new StoreData()
                    : new StoreData();
                T result = request(data);
                File.WriteAllText(path, JsonConvert.SerializeObject(data, Formatting.Indented));
                return result;
            }
        }

        internal static RegisterPlayFabUserResult RegisterPlayFabUser(StoreData data, RegisterPlayFabUserRequest request)
        {
            Dictionary<string, List<string>> details = new Dictionary<string, List<string>>();
            CheckUsername(request.Username, details);
            CheckEmail(request.Email, details);
            CheckPassword(request.Password, details);
            if (!string.IsNullOrEmpty(request.DisplayName))
            {
                CheckDisplayName(request.DisplayName, details);
            }
            RefuseIfInvalid(details);

            if (FindByUsername(data, request.Username) != null)
            {
                throw new Refusal(PlayFabErrorCode.UsernameNotAvailable, "Username not available");
            }
            if (FindByEmail(data, request.Email) != null)
            {
                throw new Refusal(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available");
            }
            if (!string.IsNullOrEmpty(request.DisplayName) && FindByDisplayName(data, request.DisplayName, null) != null)
            {
                throw new Refusal(PlayFabErrorCode.NameNotAvailable, "Name not available");
            }

            StoredAccount account = NewAccount(data);
            account.Username = request.Username;
            account.Email = request.Email;
            account.Password = request.Password;
            account.DisplayName = string.IsNullOrEmpty(request.DisplayName) ? null : request.DisplayName;
            return new RegisterPlayFabUserResult { PlayFabId = LogIn(account).PlayFabId };
        }

        internal static LoginResult LoginWithPlayFab(StoreData data, LoginWithPlayFabRequest request)
        {
            Dictionary<string, List<string>> details = new Dictionary<string, List<string>>();
            CheckUsername(request.Username, details);
            CheckPassword(request.Password, details);
            RefuseIfInvalid(details);

            StoredAccount account = FindByUsername(data, request.Username);
            if (account == null)
            {
                throw new Refusal(PlayFabErrorCode.AccountNotFound, "User not found");
            }
            if (!string.Equals(account.Password, request.Password, StringComparison.Ordinal))
            {
                throw new Refusal(PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid username or password");
            }
            return LogIn(account);
        }

        internal static LoginResult LoginWithCustomID(StoreData data, LoginWithCustomIDRequest request)
        {
            if (string.IsNullOrEmpty(request.CustomId))
            {
                RefuseIfInvalid(Detail("CustomId", "The CustomId field is required."));
            }
            StoredAccount account = data.Accounts.Find(a => a.CustomIds.Contains(request.CustomId));
            if (account == null)
            {
                if (request.CreateAccount != true)
                {
                    throw new Refusal(PlayFabErrorCode.AccountNotFound, "User not found");
                }
                account = NewAccount(data);
                account.CustomIds.Add(request.CustomId);
            }
            return LogIn(account);
        }

        internal static LoginResult LoginWithFacebook(StoreData data, LoginWithFacebookRequest request)
        {
            string facebookId = Facebook.Unity.FB.UserIdForToken(request.AccessToken);
            if (facebookId == null)
            {
                throw new Refusal(PlayFabErrorCode.InvalidFacebookToken, "Invalid Facebook token");
            }
            StoredAccount account = data.Accounts.Find(a => a.FacebookId == facebookId);
            if (account == null)
            {
                if (request.CreateAccount != true)
                {
                    throw new Refusal(PlayFabErrorCode.AccountNotFound, "User not found");
                }
                account = NewAccount(data);
                account.FacebookId = facebookId;
            }
            return LogIn(account);
        }

        internal static AddUsernamePasswordResult AddUsernamePassword(StoreData data, AddUsernamePasswordRequest request)
        {
            StoredAccount account = SessionAccount(data);
            Dictionary<string, List<string>> details = new Dictionary<string, List<string>>();
            CheckUsername(request.Username, details);
            CheckEmail(request.Email, details);
            CheckPassword(request.Password, details);
            RefuseIfInvalid(details);

            StoredAccount other = FindByUsername(data, request.Username);
            if (other != null && other != account)
            {
                throw new Refusal(PlayFabErrorCode.UsernameNotAvailable, "Username not available");
            }
            other = FindByEmail(data, request.Email);
            if (other != null && other != account)
            {
                throw new Refusal(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available");
            }
            account.Username = request.Username;
            account.Email = request.Email;
            account.Password = request.Password;
            return new AddUsernamePasswordResult { Username = account.Username };
        }

        internal static SendAccountRecoveryEmailResult SendAccountRecoveryEmail(StoreData data, SendAccountRecoveryEmailRequest request)
        {
            Dictionary<string, List<string>> details = new Dictionary<string, List<string>>();
            CheckEmail(request.Email, details);
            RefuseIfInvalid(details);

            StoredAccount account = FindByEmail(data, request.Email);
            if (account == null)
            {
                throw new Refusal(PlayFabErrorCode.AccountNotFound, "User not found");
            }
            data.RecoveryEmails.Add(new RecoveryEmail { Email = account.Email, PlayFabId = account.PlayFabId, Sent = DateTime.UtcNow });
            Debug.Log("PlayFab: account recovery e-mail sent to " + account.Email);
            return new SendAccountRecoveryEmailResult();
        }

        internal static UpdateUserTitleDisplayNameResult UpdateUserTitleDisplayName(StoreData data, UpdateUserTitleDisplayNameRequest request)
        {
            StoredAccount account = SessionAccount(data);
            Dictionary<string, List<string>> details = new Dictionary<string, List<string>>();
            CheckDisplayName(request.DisplayName, details);
            RefuseIfInvalid(details);

            if (FindByDisplayName(data, request.DisplayName, account) != null)
            {
                throw new Refusal(PlayFabErrorCode.NameNotAvailable, "Name not available");
            }
            account.DisplayName = request.DisplayName;
            return new UpdateUserTitleDisplayNameResult { DisplayName = account.DisplayName };
        }

        internal static UpdateUserDataResult UpdateUserData(StoreData data, UpdateUserDataRequest request)
        {
            StoredAccount account = SessionAccount(data);
            if (request.Data != null)
            {
                foreach (KeyValuePair<string, string> pair in request.Data)
                {
                    // PlayFab removes a key written with a null value.
                    if (pair.Value == null)
                    {
                        account.UserData.Remove(pair.Key);
                    }
                    else
                    {
                        account.UserData[pair.Key] = pair.Value;
                    }
                }
            }
            return new UpdateUserDataResult();
        }

        internal static GetUserDataResult GetUserData(StoreData data, GetUserDataRequest request)
        {
            return new GetUserDataResult { Data = UserDataOf(SessionAccount(data)) };
        }

        internal static GetPhotonAuthenticationTokenResult GetPhotonAuthenticationToken(StoreData data, GetPhotonAuthenticationTokenRequest request)
        {
            StoredAccount account = SessionAccount(data);
            if (string.IsNullOrEmpty(request.PhotonApplicationId))
            {
                RefuseIfInvalid(Detail("PhotonApplicationId", "The PhotonApplicationId field is required."));
            }
            return new GetPhotonAuthenticationTokenResult
            {
                PhotonCustomAuthenticationToken = PhotonToken(account.PlayFabId, request.PhotonApplicationId)
            };
        }

        internal static GetAccountInfoResult GetAccountInfo(StoreData data, GetAccountInfoRequest request)
        {
            StoredAccount account = SessionAccount(data);
            if (!string.IsNullOrEmpty(request.PlayFabId) && request.PlayFabId != account.PlayFabId)
            {
                account = data.Accounts.Find(a => a.PlayFabId == request.PlayFabId);
                if (account == null)
                {
                    throw new Refusal(PlayFabErrorCode.AccountNotFound, "User not found");
                }
            }
            return new GetAccountInfoResult { AccountInfo = AccountInfoOf(account) };
        }

        internal static GetPlayerStatisticsResult GetPlayerStatistics(StoreData data, GetPlayerStatisticsRequest request)
        {
            return new GetPlayerStatisticsResult { Statistics = StatisticsOf(SessionAccount(data)) };
        }

        internal static CreateSharedGroupResult CreateSharedGroup(StoreData data, CreateSharedGroupRequest request)
        {
            StoredAccount account = SessionAccount(data);
            string groupId = string.IsNullOrEmpty(request.SharedGroupId) ? NewId() : request.SharedGroupId;
            if (data.SharedGroups.ContainsKey(groupId))
            {
                throw new Refusal(PlayFabErrorCode.InvalidSharedGroupId, "Shared group " + groupId + " already exists");
            }
            data.SharedGroups.Add(groupId, new List<string> { account.PlayFabId });
            return new CreateSharedGroupResult { SharedGroupId = groupId };
        }

        // The token the Photon server stand-in checks: lower-case hex of HMAC-SHA256, key "PlayFabStandIn",
        // over "<PlayFabId>|<PhotonApplicationId>" (UTF-8).
        internal static string PhotonToken(string playFabId, string photonApplicationId)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(PhotonTokenKey)))
            {
                byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(playFabId + "|" + photonApplicationId));
                StringBuilder hex = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }

        private static LoginResult LogIn(StoredAccount account)
        {
            sessionId = account.PlayFabId;
            return new LoginResult
            {
                PlayFabId = account.PlayFabId,
                InfoResultPayload = new GetPlayerCombinedInfoResultPayload
                {
                    AccountInfo = AccountInfoOf(account),
                    UserData = UserDataOf(account),
                    PlayerStatistics = StatisticsOf(account)
                }
            };
        }

        private static StoredAccount SessionAccount(StoreData data)
        {
            StoredAccount account = sessionId == null ? null : data.Accounts.Find(a => a.PlayFabId == sessionId);
            if (account == null)
            {
                throw new Refusal(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
            }
            return account;
        }

        private static StoredAccount NewAccount(StoreData data)
        {
            StoredAccount account = new StoredAccount { PlayFabId = NewId(), Created = DateTime.UtcNow };
            data.Accounts.Add(account);
            return account;
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
        }

        private static UserAccountInfo AccountInfoOf(StoredAccount account)
        {
            return new UserAccountInfo
            {
                Username = account.Username,
                TitleInfo = new UserTitleInfo { DisplayName = account.DisplayName },
                PrivateInfo = new UserPrivateAccountInfo { Email = account.Email }
            };
        }

        private static Dictionary<string, UserDataRecord> UserDataOf(StoredAccount account)
        {
            Dictionary<string, UserDataRecord> records = new Dictionary<string, UserDataRecord>();
            foreach (KeyValuePair<string, string> pair in account.UserData)
            {
                records.Add(pair.Key, new UserDataRecord { Value = pair.Value });
            }
            return records;
        }

        private static List<StatisticValue> StatisticsOf(StoredAccount account)
        {
            List<StatisticValue> statistics = new List<StatisticValue>();
            foreach (KeyValuePair<string, int> pair in account.Statistics)
            {
                statistics.Add(new StatisticValue { StatisticName = pair.Key, Value = pair.Value });
            }
            return statistics;
        }

        private static StoredAccount FindByUsername(StoreData data, string username)
        {
            return data.Accounts.Find(a => string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase));
        }

        private static StoredAccount FindByEmail(StoreData data, string email)
        {
            return data.Accounts.Find(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        private static StoredAccount FindByDisplayName(StoreData data, string displayName, StoredAccount except)
        {
            return data.Accounts.Find(a => a != except && string.Equals(a.DisplayName, displayName, StringComparison.OrdinalIgnoreCase));
        }

        private static void CheckUsername(string username, Dictionary<string, List<string>> details)
        {
            if (username == null || username.Length < 3 || username.Length > 20)
            {
                Add(details, "Username", "Username must be between 3 and 20 characters.");
            }
        }

        private static void CheckEmail(string email, Dictionary<string, List<string>> details)
        {
            if (email == null || !emailPattern.IsMatch(email))
            {
                Add(details, "Email", "Email address is not valid.");
            }
        }

        private static void CheckPassword(string password, Dictionary<string, List<string>> details)
        {
            if (password == null || password.Length < 6 || password.Length > 100)
            {
                Add(details, "Password", "Password must be between 6 and 100 characters.");
            }
        }

        private static void CheckDisplayName(string displayName, Dictionary<string, List<string>> details)
        {
            if (displayName == null || displayName.Length < 3 || displayName.Length > 25)
            {
                Add(details, "DisplayName", "Display name must be between 3 and 25 characters.");
            }
        }

        private static Dictionary<string, List<string>> Detail(string field, string message)
        {
            Dictionary<string, List<string>> details = new Dictionary<string, List<string>>();
            Add(details, field, message);
            return details;
        }

        private static void Add(Dictionary<string, List<string>> details, string field, string message)
        {
            List<string> messages;
            if (!details.TryGetValue(field, out messages))
            {
                messages = new List<string>();
                details.Add(field, messages);
            }
            messages.Add(message);
        }

        private static void RefuseIfInvalid(Dictionary<string, List<string>> details)
        {
            if (details.Count > 0)
            {
                throw new Refusal(PlayFabErrorCode.InvalidParams, "Invalid input parameters", details);
            }
        }
    }
}
