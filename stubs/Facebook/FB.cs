// Stand-in for the Facebook SDK for Unity (FB): no sign-in service; a plain local profile logs in and the Graph API answers it.
namespace Facebook.Unity
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public static class FB
    {
        private const string LocalUserId = "10000000000000";

        /// <summary>
        /// A fixed app id in this stub; the SDK takes the one set in the Facebook settings.
        /// </summary>
        public static string AppId { get { return "100000000000000"; } }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>
        /// In this stub this completes at once and ignores onHideUnity and authResponse; the SDK
        /// starts its platform layer first.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Answer(callback, Graph(query, method, formData != null));
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
        {
            Answer(callback, Graph(query, method, formData != null));
        }

        /// <summary>
        /// In this stub this only logs to the Unity console; the SDK sends the event to Facebook.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("Facebook app event: " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : string.Empty)
                + (parameters != null ? " " + string.Join(", ", parameters.Select(pair => pair.Key + "=" + pair.Value)) : string.Empty));
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            Answer(callback, NoAppLink());
        }

        public static class Mobile
        {
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
            {
                Answer(callback, NoAppLink());
            }
        }

        /// <summary>
        /// No login dialog opens in this stub: every requested permission is granted at once and
        /// joined with those already held, and the user cannot decline or cancel as in the SDK.
        /// </summary>
        private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Result result;
            if (!IsInitialized)
            {
                result = new Result("Facebook is not initialized: call FB.Init first");
            }
            else
            {
                List<string> granted = (permissions ?? Enumerable.Empty<string>()).ToList();
                if (AccessToken.CurrentAccessToken != null)
                {
                    granted = granted.Union(AccessToken.CurrentAccessToken.Permissions).ToList();
                }
                AccessToken.CurrentAccessToken = new AccessToken("local-access-token", LocalUserId, granted);
                result = new Result(new Dictionary<string, object>
                {
                    { "access_token", AccessToken.CurrentAccessToken.TokenString },
                    { "user_id", LocalUserId },
                    { "granted_permissions", granted.Cast<object>().ToList() }
                });
                result.AccessToken = AccessToken.CurrentAccessToken;
                Debug.Log("Facebook: logged in as Local Player");
            }
            Answer(callback, result);
        }

        /// <summary>
        /// Answered locally in this stub, not by the Graph API: posts get fixed ids, and reads get
        /// the built-in profile, cut down to the fields list plus id.
        /// </summary>
        private static Result Graph(string query, HttpMethod method, bool hasForm)
        {
            if (!IsLoggedIn)
            {
                return new Result("An active access token must be used to query information about the current user.");
            }
            string[] parts = query.Split(new[] { '?' }, 2);
            string path = parts[0].Trim('/');
            if (method == HttpMethod.POST || hasForm)
            {
                Debug.Log("Facebook: posted to " + path + (hasForm ? " with a form (photo uploaded)" : string.Empty));
                return new Result(new Dictionary<string, object> { { "id", "1" }, { "post_id", LocalUserId + "_1" } });
            }
            Dictionary<string, object> profile = Profile();
            if (path.EndsWith("picture"))
            {
                return new Result((Dictionary<string, object>)profile["picture"]) { Texture = new Texture2D(256, 256, TextureFormat.RGB24, false) };
            }
            if (path.EndsWith("friends"))
            {
                return new Result((Dictionary<string, object>)profile["friends"]);
            }
            string fields = parts.Length > 1 ? parts[1].Split('&').Where(pair => pair.StartsWith("fields=")).Select(pair => Uri.UnescapeDataString(pair.Substring(7))).FirstOrDefault() : null;
            if (fields != null)
            {
                List<string> wanted = fields.Split(',').Select(field => field.Trim()).ToList();
                profile = profile.Where(pair => pair.Key == "id" || wanted.Contains(pair.Key)).ToDictionary(pair => pair.Key, pair => pair.Value);
            }
            return new Result(profile);
        }

        private static Dictionary<string, object> Profile()
        {
            return new Dictionary<string, object>
            {
                { "id", LocalUserId },
                { "name", "Local Player" },
                { "first_name", "Local" },
                { "last_name", "Player" },
                { "gender", "unspecified" },
                { "email", "local.player@localhost" },
                { "friends", new Dictionary<string, object> { { "data", new List<object>() } } },
                { "picture", new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", string.Empty }, { "is_silhouette", true } } } } }
            };
        }

        private static Result NoAppLink()
        {
            return new Result(new Dictionary<string, object> { { "url", string.Empty } });
        }

        private static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult
        {
            if (callback != null)
            {
                callback(result);
            }
        }
    }
}
