/*
 * Drives the login scene. On Start it activates global objects, keeps the app running in the
 * background at 30 fps, registers itself as the static Instance, and checks maintenance windows
 * once client config has loaded. It also connects WeChat login events to handlers that either
 * resume login with the returned code or show alerts. Most login entry points (brand account,
 * WeChat code or saved tokens, WeChat web tokens, Facebook) return early unless HeroModel is
 * logged out. Otherwise they build a request, record the login platform and account through
 * SaveAccount, and hand the POST to ConnectSystemManager. OnDestroy removes the WeChat handlers
 * that Start stored in fields.
 */
using System;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Network.Tcp.Socket;
using Assets.Scripts.Platform;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Util;
using Assets.Scripts.WeChat;
using Facebook.Unity;
using UniRx;
using UnityEngine;
using Debug = Assets.Scripts.Util.Debug;
using UIPopupSystemAlert = Assets.Scripts.PrefabsSource.IDialog;

namespace Assets.Scripts.Login
{
    public class LoginSceneManager : MonoBehaviour
    {
        /// <summary>
        /// Guards the one-time setup in Start, so the static Instance, the progress reset and the
        /// event handlers are assigned only once for this component.
        /// </summary>
        private bool _isInitialize;
        private UIPopupWebView _authenticationWebView;
        private string _password;
        /// <summary>
        /// These three handler fields hold the exact delegate instances subscribed in Start.
        /// OnDestroy must pass those same instances to -= for the unsubscription to take effect.
        /// </summary>
        private Action<string> _loginWeChatAction;
        private Action<string> _loginWeChatFailedAction;
        private Action<bool> _checkAppInstalledAction;

        /// <summary>
        /// Login progress exposed as an observable value; Start resets it to 0.
        /// </summary>
        public ReactiveProperty<int> ProgressValue = new ReactiveProperty<int>();

        /// <summary>
        /// Set to the most recent LoginSceneManager whose Start ran the setup block; OnDestroy does
        /// not clear it.
        /// </summary>
        public static LoginSceneManager Instance { get; set; }
        /// <summary>
        /// Read through to ServiceProvider on every access, so it reflects the current brand rather
        /// than a value captured at startup.
        /// </summary>
        public LoginBrandType LoginBrandType
        {
            get { return NonMonoInstance<ServiceProvider>.Instance.LoginBrandType; }
        }

        public WeChatManager WeChatManager { get; set; }

        /// <summary>
        /// Only GetToken assigns this, from the username of a brand account login.
        /// </summary>
        public string UserId { get; private set; }

        void Start()
        {
            ManageObjectFacade.ActiveGlobalObjects();

            // Keeps the player updating when focus moves to another app or window.
            Application.runInBackground = true;

            Application.targetFrameRate = 30;

            // Start subscribes to this manager's events without a null check, so a WeChatManager
            // is expected to exist in the scene.
            WeChatManager = FindObjectOfType<WeChatManager>();

            if (_isInitialize == false)
            {
                Instance = this;

                ProgressValue.Value = 0;

                _isInitialize = true;
                
                // Each time the config-loaded flag turns true, CheckMaintenance runs. AddTo ties
                // the subscription to this game object, so it is disposed when the object is
                // destroyed.
                ClientConfigModel.ConfigLoadComplete.Where(on => on).Subscribe(_ => 
                {
                    CheckMaintenance();

                }).AddTo(gameObject);

                //각종 이벤트 바인딩 및 초기설정
                WeChatManager.OnLoginWeChatAction += _loginWeChatAction = delegate(string _loginWeChatAction)
                {
                    // Inside this handler, _loginWeChatAction names the string parameter, not the
                    // field of the same name, so it holds the result received from WeChat.
                    Debug.Log(string.Format("[LoginSceneManager::OnLoginWeChatAction] Result - {0}", _loginWeChatAction));

                    //이미 로그인인 상태라면 코드를 받기 위한 목적을 무시하고 로그인 상태로 유지한다.
                    if (ManageObjectFacade.HeroModel.LoginState != LoginState.Logout)
                        return;

                    // Passing the code makes WeChatLogin take its auth-code path and post the code
                    // to the server, instead of starting another app login.
                    WeChatLogin(_loginWeChatAction);
                };

                WeChatManager.OnLoginWeChatFailedAction += _loginWeChatFailedAction = delegate (string _loginWeChatFailedAction)
                {
                    Debug.Log(string.Format("[LoginSceneManager::OnLoginWeChatFailedAction] Result - {0}", _loginWeChatFailedAction));

                    // Any WeChat failure cancels auto login and sets the hero back to Logout,
                    // which reopens the guard in every guarded login method.
                    NonMonoInstance<AutoLoginSystem>.Instance.AutoLoginFail();

                    ManageObjectFacade.HeroModel.LoginState = LoginState.Logout;

                    // Enum.IsDefined with a string matches only enum member names. A failure
                    // string such as ERR_BAN is therefore parsed, while any other text falls to
                    // the else branch.
                    if (Enum.IsDefined(typeof (WeChatManager.ErrCode), _loginWeChatFailedAction) == true)
                    {
                        WeChatManager.ErrCode errCode = (WeChatManager.ErrCode)Enum.Parse(typeof(WeChatManager.ErrCode), _loginWeChatFailedAction);

                        switch (errCode)
                        {
                            case WeChatManager.ErrCode.ERR_BAN:
                            case WeChatManager.ErrCode.ERR_UN_SUPPORT:
                            case WeChatManager.ErrCode.ERR_AUTH_DENIED:
                            case WeChatManager.ErrCode.ERR_SENT_FAILED:
                            case WeChatManager.ErrCode.ERR_USER_CANCEL:
                            case WeChatManager.ErrCode.ERR_COMM:
                                // For these codes the alert's message key is the enum name itself,
                                // e.g. ERR_USER_CANCEL becomes the key ERR_USER_CANCEL.
                                UIPopupSystemAlert alert = SystemAlert.SetMessage("AlertLabel", errCode.ToString(), ButtonType.Ok);

                                alert.SetDialog(DialogType.Modal);
                                break;

                            default:
                                // Other defined codes use the received string as the key, which is
                                // the same name text that matched IsDefined above.
                                UIPopupSystemAlert alert2 = SystemAlert.SetMessage("AlertLabel", _loginWeChatFailedAction, ButtonType.Ok);

                                alert2.SetDialog(DialogType.Modal);
                                break;
                        }
                    }
                    else
                    {
                        // Failure text that is not an enum name is used unchanged as the message
                        // key.
                        UIPopupSystemAlert alert = SystemAlert.SetMessage("AlertLabel", _loginWeChatFailedAction, ButtonType.Ok);

                        alert.SetDialog(DialogType.Modal);
                    }
                };

                WeChatManager.OnCheckAppInstalledAction += _checkAppInstalledAction = delegate (bool _checkAppInstalledAction)
                {
                    // false means the app check failed: auto login is cancelled and a modal alert
                    // with all buttons is shown.
                    if (_checkAppInstalledAction == false)
                    {
                        NonMonoInstance<AutoLoginSystem>.Instance.AutoLoginFail();

                        UIPopupSystemAlert alert = SystemAlert.SetMessage("AlertLabel", "ErrorNotAppInstalledWeChat", ButtonType.All, (type, isTimeOut) =>
                        {
                            // Only the Ok button opens the install URL from RegisteringResult; any
                            // other button just closes the alert.
                            if (type != ButtonType.Ok)
                            {
                                return;
                            }

                            Application.OpenURL(WeChatManager.RegisteringResult.WXAppInstallUrl);
                        });

                        alert.SetDialog(DialogType.Modal);
                    }
                    else
                    {
                        Debug.Log("[LoginSceneUIMediator::WeChatLogin] Started");

                        // Login is handed to WeChatManager. When it raises OnLoginWeChatAction,
                        // the handler above passes the result to WeChatLogin.
                        WeChatManager.LoginWeChat();
                    }
                };
            }
           
            // HeroModel may not exist yet; the day-loss alert is bound only when it does.
            if (ManageObjectFacade.HeroModel != null)
            {
                BindExceededDayLoss();
            }
        }

        void OnDestroy()
        {
            // Removes the handlers stored in Start; the null check covers a scene where
            // FindObjectOfType found no WeChatManager.
            if (WeChatManager != null)
            {
                WeChatManager.OnLoginWeChatAction -= _loginWeChatAction;
                WeChatManager.OnLoginWeChatFailedAction -= _loginWeChatFailedAction; 
                WeChatManager.OnCheckAppInstalledAction -= _checkAppInstalledAction;
            }
        }

        /// <summary>
        /// Checks the system maintenance window first and returns true as soon as it is active, so
        /// each call shows at most one maintenance alert. Both windows come from ClientConfigModel,
        /// are converted from server time to local time, and are compared with the time-zone
        /// service's current time.
        /// </summary>
        public bool CheckMaintenance()
        {
            DateTime tzTime = ManageObjectFacade.TimeZoneService.GetLocalToTimeZoneTime();

            bool ret = CheckMaintenance(
                tzTime,
                ManageObjectFacade.ClientConfigModel.SystemMaintenanceStartTime.ToServerToLocaleTime(),
                ManageObjectFacade.ClientConfigModel.SystemMaintenanceEndTime.ToServerToLocaleTime()
            );

            if (ret == true)
                return true;

            ret = CheckMaintenance(
                tzTime,
                ManageObjectFacade.ClientConfigModel.MaintenanceStartTime.ToServerToLocaleTime(),
                ManageObjectFacade.ClientConfigModel.MaintenanceEndTime.ToServerToLocaleTime()
            );

            return ret;
        }
        
        /// <summary>
        /// The window is inclusive at both ends: the alert is shown when startTime &lt;= localTime
        /// &lt;= endTime. E.g. with start 02:00 and end 04:00, local 04:00 returns true with an
        /// alert. Local 04:01 fails the first check and returns false, and local 01:59 fails the
        /// second.
        /// </summary>
        public bool CheckMaintenance(DateTime localTime, DateTime startTime, DateTime endTime)
        {
            if (endTime < localTime)
            {
                return false;
            }

            if (startTime > localTime)
            {
                return false;
            }

            // The end time, formatted by GetDateCultureTimeString, is passed as the replacement
            // argument for the message key.
            UIPopupSystemAlert alert = SystemAlert.SetMessage(
                "AlertLabel",
                "ServerMaintenanceContentEndTime",
                new object[] {
                    endTime.GetDateCultureTimeString()
                },
                ButtonType.Ok
                );

            alert.SetDialog(DialogType.Modal, true);

            return true;
        }

        /// <summary>
        /// Shows a modal alert every time isExceededDayLoss emits true. False values are filtered
        /// out, and the subscription is disposed with this game object.
        /// </summary>
        void BindExceededDayLoss()
        {
            ManageObjectFacade.HeroModel.isExceededDayLoss
                .Where(v => v == true)
                .Subscribe(
                    _ =>
                    {
                        UIPopupSystemAlert alert = SystemAlert.SetMessage("AlertLabel", "ExceededDayLoss", ButtonType.Ok);
                        alert.SetDialog(DialogType.Modal, true);
                    }
                )
                .AddTo(gameObject);
        }

        /// <summary>
        /// Posts a certification expire request for the given username and di to the brand's
        /// account API; a successful response is only written to the log.
        /// </summary>
        public void Expire(string username, string di)
        {
            RequestRefreshCertification requestExpire = new RequestRefreshCertification(
                                                username,
                                                di);

            string api = PlatformApiDefine.AccountApi(AccountApiMethod.expire, LoginBrandType);

            ObservableWWW
                .Post(api, requestExpire.GetBytes(), PlatformApiDefine.GetDefaultHeader())
                .Subscribe(
                    Debug.Log,
                    ex =>
                    {
                        // The error handler casts directly, so it expects the failure to be a
                        // WWWErrorException carrying the server's response text.
                        var webResponseException = (WWWErrorException)ex;

                        var apiException = ApiException.CreateFromJson(webResponseException.WWW.text);
                    },
                    () =>
                    {
                    }
            ).AddTo(gameObject);
        }

        /// <summary>
        /// Brand account login, ignored unless HeroModel is logged out. Unlike GetToken below, it
        /// delegates to ConnectSystemManager.GetToken instead of building the request here.
        /// </summary>
        public void BrandLogin(LoginBrandType brandType, string id, string password)
        {
            if (ManageObjectFacade.HeroModel.LoginState != LoginState.Logout)
                return;

            // Shows the small loading indicator attached to the ConnectSystemManager object before
            // the request starts.
            SystemLoading.Show<GameObject>(SystemLoading.LoadingSize.Small, MonoInstance<ConnectSystemManager>.Instance.gameObject);

            // A null id or password throws ArgumentNullException; empty strings pass through.
            if (id == null) throw new ArgumentNullException("id");
            if (password == null) throw new ArgumentNullException("password");

            MonoInstance<ConnectSystemManager>.Instance.GetToken(brandType, id, password);
        }

        /// <summary>
        /// Chooses one of three ways to log in with WeChat. With a requestCode, the code is posted
        /// as authCode. Without one, the saved access and refresh tokens are posted if both are
        /// non-empty. Otherwise an empty token record is saved if none exists and the WeChat app
        /// login starts instead, with no POST; its result returns through the OnLoginWeChatAction
        /// handler in Start.
        /// </summary>
        public void WeChatLogin(string requestCode = null)
        {
            if (ManageObjectFacade.HeroModel.LoginState != LoginState.Logout)
                return;

            SystemLoading.Show<GameObject>(SystemLoading.LoadingSize.Small, MonoInstance<ConnectSystemManager>.Instance.gameObject);

            RequestAccessTokenWeChat requestWeChat = new RequestAccessTokenWeChat();

            string api = PlatformApiDefine.AccountApi(AccountApiMethod.loginTokens, LoginBrandType);

            if (string.IsNullOrEmpty(requestCode) == true)
            {
                requestWeChat.authCode = string.Empty;

                // Tokens persisted from an earlier session through LastSettingInfoModel.
                WeChatLoginToken token = ManageObjectFacade.LastSettingInfoModel.WeChatLoginToken;

                if (token != null &&
                    string.IsNullOrEmpty(token.AccessToken) == false &&
                    string.IsNullOrEmpty(token.RefreshToken) == false)
                {
                    Debug.Log("[LoginSceneManager::WeChatLogin] Start with platform login token!!");
                    // Logs only fixed tags, so the token values themselves do not reach the log.
                    Debug.Log("[LoginSceneManager::WeChatLogin][Loaded AccessToken][Loaded RefreshToken]");

                    requestWeChat.accessToken = token.AccessToken;
                    requestWeChat.refreshToken = token.RefreshToken;
                }
                else
                {
                    if (token == null)
                    {
                        Debug.Log("[LoginSceneManager::WeChatLogin] WeChatLoginToken Created!!");

                        // Creates and persists an empty token record so later calls find a
                        // non-null token. That token still leads to this branch until real tokens
                        // are stored.
                        token = new WeChatLoginToken();

                        token.AccessToken = string.Empty;
                        token.RefreshToken = string.Empty;

                        token.SavePlayerPrefs();
                    }

                    Debug.Log("[LoginSceneManager::WeChatLogin] Start with app token!!");

                    // Returns without building the request; login resumes when WeChat delivers a
                    // code to the handler in Start.
                    WeChatManager.LoginWeChat();

                    return;
                }
            }
            else
            {
                Debug.Log("[LoginSceneManager::WeChatLogin] Start with app token!!");

                requestWeChat.authCode = requestCode;
                requestWeChat.accessToken = string.Empty;
                requestWeChat.refreshToken = string.Empty;
            }

            // Mobile builds identify the package by bundle identifier, other platforms by brand
            // name.
            requestWeChat.packageId = Application.isMobilePlatform
                                          ? NonMonoInstance<ServiceProvider>.Instance.BundleIdentifier
                                          : NonMonoInstance<ServiceProvider>.Instance.BrandName;
            requestWeChat.localeCode = LocaleInfo.LocaleCodeByCountryCode(ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode);
            requestWeChat.deviceType = (int)PlatformApiDefine.GetDeviceTypeForPlatform(NonMonoInstance<ServiceProvider>.Instance.ProjectVersion);
            requestWeChat.unitTypeInt = 30;
           
            // Leaving Logout makes every guarded login method return early until something sets
            // Logout again, such as the WeChat failure handler in Start.
            ManageObjectFacade.HeroModel.LoginState = LoginState.AuthenticationPlatform;
            NonMonoInstance<ServiceProvider>.Instance.LoginPlatform = LoginPlatform.WeChat;

            // Records WeChat as the last platform, with empty username and password.
            ManageObjectFacade.LastSettingInfoModel.SaveAccount(LoginBrandType, true, string.Empty, string.Empty, LoginPlatform.WeChat);

            MonoInstance<ConnectSystemManager>.Instance.WWWPost(api, requestWeChat);
        }

        /// <summary>
        /// Sends the same request as the saved-token path of WeChatLogin, but the caller supplies
        /// the platform tokens. They are posted as given, with no emptiness check, and authCode is
        /// left empty.
        /// </summary>
        public void WeChatWebLogin(string platformAccessToken, string platformRefreshToken)
        {
            if (ManageObjectFacade.HeroModel.LoginState != LoginState.Logout)
                return;

            SystemLoading.Show<GameObject>(SystemLoading.LoadingSize.Small, MonoInstance<ConnectSystemManager>.Instance.gameObject);

            RequestAccessTokenWeChat requestWeChat = new RequestAccessTokenWeChat();

            string api = PlatformApiDefine.AccountApi(AccountApiMethod.loginTokens, LoginBrandType);

            requestWeChat.authCode = string.Empty;

            requestWeChat.accessToken = platformAccessToken;
            requestWeChat.refreshToken = platformRefreshToken;

            requestWeChat.packageId = Application.isMobilePlatform
                                          ? NonMonoInstance<ServiceProvider>.Instance.BundleIdentifier
                                          : NonMonoInstance<ServiceProvider>.Instance.BrandName;
            requestWeChat.localeCode = LocaleInfo.LocaleCodeByCountryCode(ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode);
            requestWeChat.deviceType = (int)PlatformApiDefine.GetDeviceTypeForPlatform(NonMonoInstance<ServiceProvider>.Instance.ProjectVersion);
            requestWeChat.unitTypeInt = 30;
            
            ManageObjectFacade.HeroModel.LoginState = LoginState.AuthenticationPlatform;
            NonMonoInstance<ServiceProvider>.Instance.LoginPlatform = LoginPlatform.WeChat;

            ManageObjectFacade.LastSettingInfoModel.SaveAccount(LoginBrandType, true, string.Empty, string.Empty, LoginPlatform.WeChat);

            MonoInstance<ConnectSystemManager>.Instance.WWWPost(api, requestWeChat);
        }

        /// <summary>
        /// Facebook login with an SDK AccessToken. The request carries the token, the push device
        /// id, the device type and the locale code derived from the saved country code.
        /// </summary>
        public void FacebookLogin(AccessToken accessToken)
        {
            if (ManageObjectFacade.HeroModel.LoginState != LoginState.Logout)
                return;

            SystemLoading.Show<GameObject>(SystemLoading.LoadingSize.Small, MonoInstance<ConnectSystemManager>.Instance.gameObject);

            DeviceTypeForPlatform deviceType = PlatformApiDefine.GetDeviceTypeForPlatform(NonMonoInstance<ServiceProvider>.Instance.ProjectVersion);

            string deviceId = string.Empty;

            // Without a push notification manager, the device id stays an empty string.
            if (ManageObjectFacade.PushNotificationManager != null)
                deviceId = ManageObjectFacade.PushNotificationManager.DeviceId;

            RequestTokenFacebook request = new RequestTokenFacebook(
                accessToken,
                deviceId,
                deviceType,
                LocaleInfo.LocaleCodeByCountryCode(ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode));

            string api = PlatformApiDefine.AccountApi(AccountApiMethod.loginTokens, LoginBrandType);

            NonMonoInstance<ServiceProvider>.Instance.LoginPlatform = LoginPlatform.Facebook;
            ManageObjectFacade.LastSettingInfoModel.SaveAccount(LoginBrandType, true, string.Empty, string.Empty, LoginPlatform.Facebook);

            MonoInstance<ConnectSystemManager>.Instance.WWWPost(api, request);
        }

        /// <summary>
        /// Variant taking a token response: the request is built from the nested access token
        /// string and the user's Facebook id instead of an AccessToken object.
        /// </summary>
        public void FacebookLogin(FacebookAccessTokenResponse accessTokenRes)
        {
            if (ManageObjectFacade.HeroModel.LoginState != LoginState.Logout)
                return;

            SystemLoading.Show<GameObject>(SystemLoading.LoadingSize.Small, MonoInstance<ConnectSystemManager>.Instance.gameObject);

            DeviceTypeForPlatform deviceType = PlatformApiDefine.GetDeviceTypeForPlatform(NonMonoInstance<ServiceProvider>.Instance.ProjectVersion);

            string deviceId = string.Empty;

            if (ManageObjectFacade.PushNotificationManager != null)
                deviceId = ManageObjectFacade.PushNotificationManager.DeviceId;

            RequestTokenFacebook request = new RequestTokenFacebook(
                accessTokenRes.accessToken.accessToken,
                accessTokenRes.userFbId,
                deviceId,
                deviceType,
                LocaleInfo.LocaleCodeByCountryCode(ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode));

            string api = PlatformApiDefine.AccountApi(AccountApiMethod.loginTokens, LoginBrandType);

            NonMonoInstance<ServiceProvider>.Instance.LoginPlatform = LoginPlatform.Facebook;
            ManageObjectFacade.LastSettingInfoModel.SaveAccount(LoginBrandType, true, string.Empty, string.Empty, LoginPlatform.Facebook);

            MonoInstance<ConnectSystemManager>.Instance.WWWPost(api, request);
        }

        /// <summary>
        /// Builds and posts a username and password token request for the given brand. It has no
        /// LoginState guard, shows no loading indicator, and keeps UserId and the password on this
        /// instance.
        /// </summary>
        public void GetToken(LoginBrandType brandType, string username, string password)
        {
            UserId = username;
            _password = password;

            DeviceTypeForPlatform deviceType = PlatformApiDefine.GetDeviceTypeForPlatform(NonMonoInstance<ServiceProvider>.Instance.ProjectVersion);

            string deviceId = string.Empty;
            if (ManageObjectFacade.PushNotificationManager != null)
            {
                deviceId = ManageObjectFacade.PushNotificationManager.DeviceId;
            }

            RequestToken request = new RequestToken(UserId, _password, deviceId, deviceType, LocaleInfo.LocaleCodeByCountryCode(ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode));

            // The API is chosen by the brandType argument, not the LoginBrandType property.
            string api = PlatformApiDefine.AccountApi(AccountApiMethod.loginTokens, brandType);

            NonMonoInstance<ServiceProvider>.Instance.LoginPlatform = LoginPlatform.Normal;
            // Records the username and password in the saved account settings, with Normal as the
            // platform.
            ManageObjectFacade.LastSettingInfoModel.SaveAccount(brandType, true, username, password, LoginPlatform.Normal);

            MonoInstance<ConnectSystemManager>.Instance.WWWPost(api, request);
        }

        /// <summary>
        /// Closes the session socket held by ConnectSystemManager.
        /// </summary>
        public void DestroyManager()
        {
            MonoInstance<ConnectSystemManager>.Instance.SessionSocketClose();
        }

        /// <summary>
        /// Rebuilds the session socket connector through SocketConnectorBuilder.
        /// </summary>
        public void UpdateEnv()
        {
            SocketConnectorBuilder.UpdateSessionSocketConnector();
        }
    }
}
