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
        string Url { get; }

        IDictionary<string, object> Extras { get; }
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }

        public DateTime ExpirationTime { get; private set; }

        public IEnumerable<string> Permissions { get; private set; }
    }

    internal class Result : ILoginResult, IGraphResult, IAppLinkResult, IShareResult
    {
        public Result(IDictionary<string, object> resultDictionary)
        {
            ResultDictionary = resultDictionary;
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

        public string Url { get; set; }

        public IDictionary<string, object> Extras { get; set; }

        public string PostId { get; set; }
    }
}
