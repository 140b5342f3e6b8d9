// Stand-in for the Facebook SDK (Facebook.Unity): initializes, never logged in; app events are printed, a share, login or invite is cancelled, no app link.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface IShareResult : IResult { }
    public interface ILoginResult : IResult { }
    public interface IAppInviteResult : IResult { }

    public interface IAppLinkResult : IResult
    {
        string TargetUrl { get; }
    }

    /// <summary>
    /// Error and TargetUrl stay null in every result here, so no call reports a failure, while the
    /// SDK fills Error when a call fails.
    /// </summary>
    sealed class Result : IShareResult, ILoginResult, IAppInviteResult, IAppLinkResult
    {
        public Result(bool cancelled) { Cancelled = cancelled; }
        public string Error { get; }
        public bool Cancelled { get; }
        public string TargetUrl { get; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return false; } }

        /// <summary>
        /// onHideUnity and authResponse are ignored here, while the SDK calls onHideUnity when its
        /// own dialogs hide or show the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete();
        }

        public static void ActivateApp() { Debug.Log("[FB] ActivateApp"); }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("[FB] LogAppEvent " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : "") + Format(parameters));
        }

        public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
        {
            Debug.Log("[FB] LogPurchase " + logPurchase + " " + currency + Format(parameters));
        }

        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
        {
            callback(new Result(true));
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback) { callback(new Result(false)); }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            callback(new Result(true));
        }

        static string Format(Dictionary<string, object> parameters)
        {
            return parameters == null ? "" : " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
        }

        public static class Mobile
        {
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback) { callback(new Result(false)); }

            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback)
            {
                callback(new Result(true));
            }
        }
    }
}
