// Stands in for the Facebook SDK for Unity (Facebook.Unity, Facebook.Unity.Settings): a plain
// sign-in stand-in. Init succeeds at once; a login gives the token and user id set in
// FB.StandInToken / FB.StandInUserId (read from FB_STANDIN_TOKEN / FB_STANDIN_USERID), or is
// cancelled when none is set.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result);

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId) { TokenString = tokenString; UserId = userId; }
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; private set; }
        public string UserId { get; private set; }
    }

    public interface ILoginResult
    {
        AccessToken AccessToken { get; }
        bool Cancelled { get; }
        string Error { get; }
    }

    public static class FB
    {
        public static string StandInToken = Environment.GetEnvironmentVariable("FB_STANDIN_TOKEN");
        public static string StandInUserId = Environment.GetEnvironmentVariable("FB_STANDIN_USERID");

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var signedIn = !string.IsNullOrEmpty(StandInToken) && !string.IsNullOrEmpty(StandInUserId);
            AccessToken.CurrentAccessToken = signedIn ? new AccessToken(StandInToken, StandInUserId) : null;
            if (callback != null) callback(new LoginResult { AccessToken = AccessToken.CurrentAccessToken, Cancelled = !signedIn });
        }

        sealed class LoginResult : ILoginResult
        {
            public AccessToken AccessToken { get; set; }
            public bool Cancelled { get; set; }
            public string Error { get; set; }
        }
    }
}

namespace Facebook.Unity.Settings
{
    /// <summary>The app ids and labels of the Facebook settings asset; the app id comes from FB_STANDIN_APPID.</summary>
    public static class FacebookSettings
    {
        public static List<string> AppLabels = new List<string>();
        public static int SelectedAppIndex { get; set; }
        public static string IosURLSuffix { get; set; }
        public static string AppId = Environment.GetEnvironmentVariable("FB_STANDIN_APPID") ?? string.Empty;
    }
}
