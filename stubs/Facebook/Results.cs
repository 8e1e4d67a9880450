// Stand-in for the Facebook SDK for Unity: result types and the access token of the local profile.
namespace Facebook.Unity
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using UnityEngine;

    public interface IResult
    {
        string Error { get; }

        bool Cancelled { get; }

        string RawResult { get; }

        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface IAppLinkResult : IResult
    {
    }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = permissions;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }

        public IEnumerable<string> Permissions { get; private set; }
    }

    internal class Result : ILoginResult, IGraphResult, IAppLinkResult
    {
        public Result(IDictionary<string, object> resultDictionary)
        {
            ResultDictionary = resultDictionary;
            // RawResult is built here as JSON from the given dictionary, while the SDK parses the
            // dictionary from the raw text the platform returns.
            RawResult = JsonConvert.SerializeObject(resultDictionary);
        }

        public Result(string error)
        {
            Error = error;
            RawResult = JsonConvert.SerializeObject(new Dictionary<string, object> { { "error", error } });
        }

        public string Error { get; set; }

        public bool Cancelled { get; set; }

        public string RawResult { get; set; }

        public IDictionary<string, object> ResultDictionary { get; set; }

        public AccessToken AccessToken { get; set; }

        public Texture2D Texture { get; set; }
    }
}
