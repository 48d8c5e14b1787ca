// Stand-in for Facebook.Unity (Facebook SDK for Unity): login answers for a local test user whose name and e-mail
// come from the environment variables FB_TEST_NAME and FB_TEST_EMAIL (defaults "Test User", "test.user@example.com").
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using StandIns;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    // The SDK has this enum internal and without None; the game names it so.
    public enum FacebookUnityPlatform
    {
        None,
        Gameroom
    }

    public static class Constants
    {
        public static FacebookUnityPlatform CurrentPlatform
        {
            get { return FacebookUnityPlatform.Gameroom; }
        }
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }

    public class AccessToken
    {
        internal AccessToken(string tokenString)
        {
            TokenString = tokenString;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
    }

    public sealed class FB
    {
        // Tokens handed out by this process, each to the test user's id.
        private static readonly Dictionary<string, string> issuedTokens = new Dictionary<string, string>();

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            if (onInitComplete != null)
            {
                NextFrame.Post(() => onInitComplete());
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            string token = "EAAT" + Guid.NewGuid().ToString("N");
            lock (issuedTokens)
            {
                issuedTokens[token] = TestUserId;
            }
            NextFrame.Post(() =>
            {
                AccessToken.CurrentAccessToken = new AccessToken(token);
                Debug.Log("Facebook: logged in as " + TestUserName);
                if (callback != null)
                {
                    Dictionary<string, object> answer = new Dictionary<string, object>();
                    answer["access_token"] = token;
                    answer["user_id"] = TestUserId;
                    answer["granted_permissions"] = string.Join(",", permissions);
                    callback(new Result(null, answer));
                }
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Result answer = Graph(query, method);
            if (callback != null)
            {
                NextFrame.Post(() => callback(answer));
            }
        }

        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
        {
            Debug.Log("Facebook share: " + link + " \"" + linkName + "\" " + linkCaption + " " + linkDescription);
            if (callback != null)
            {
                Dictionary<string, object> answer = new Dictionary<string, object>();
                answer["id"] = TestUserId + "_" + DateTime.UtcNow.Ticks;
                NextFrame.Post(() => callback(new Result(null, answer)));
            }
        }

        // For the PlayFab stand-in: the Facebook user id a token was issued to, or null.
        internal static string UserIdForToken(string token)
        {
            string userId;
            lock (issuedTokens)
            {
                return token != null && issuedTokens.TryGetValue(token, out userId) ? userId : null;
            }
        }

        private static string TestUserName
        {
            get { return Setting("FB_TEST_NAME", "Test User"); }
        }

        private static string TestUserEmail
        {
            get { return Setting("FB_TEST_EMAIL", "test.user@example.com"); }
        }

        // A numeric id, the same for the same e-mail.
        private static string TestUserId
        {
            get
            {
                using (MD5 md5 = MD5.Create())
                {
                    byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(TestUserEmail.ToLowerInvariant()));
                    ulong number = BitConverter.ToUInt64(hash, 0) % 900000000000000UL + 100000000000000UL;
                    return number.ToString();
                }
            }
        }

        private static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        // The Graph API for "/me?fields=a,b": the test user's id, name, first_name, last_name, email.
        private static Result Graph(string query, HttpMethod method)
        {
            if (!IsLoggedIn)
            {
                return new Result("An active access token must be used to query information about the current user.", null);
            }
            string[] parts = query.Split(new[] { '?' }, 2);
            if (method != HttpMethod.GET || parts[0].Trim('/') != "me")
            {
                return new Result("Unsupported request: " + method + " " + query, null);
            }
            string name = TestUserName;
            int space = name.IndexOf(' ');
            Dictionary<string, object> answer = new Dictionary<string, object>();
            answer["id"] = TestUserId;
            string fields = "id,name";
            if (parts.Length > 1)
            {
                foreach (string pair in parts[1].Split('&'))
                {
                    if (pair.StartsWith("fields=", StringComparison.Ordinal))
                    {
                        fields = pair.Substring("fields=".Length);
                    }
                }
            }
            foreach (string field in fields.Split(','))
            {
                switch (field.Trim())
                {
                    case "name":
                        answer["name"] = name;
                        break;
                    case "first_name":
                        answer["first_name"] = space < 0 ? name : name.Substring(0, space);
                        break;
                    case "last_name":
                        answer["last_name"] = space < 0 ? string.Empty : name.Substring(space + 1);
                        break;
                    case "email":
                        answer["email"] = TestUserEmail;
                        break;
                }
            }
            return new Result(null, answer);
        }

        private sealed class Result : IGraphResult, ILoginResult, IShareResult
        {
            internal Result(string error, IDictionary<string, object> resultDictionary)
            {
                Error = error;
                ResultDictionary = resultDictionary;
            }

            public string Error { get; private set; }

            public IDictionary<string, object> ResultDictionary { get; private set; }
        }
    }
}
