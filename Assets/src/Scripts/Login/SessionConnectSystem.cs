/*
 * Logs in to the session server in two stages, a platform HTTP login that returns a token and then
 * a socket login that carries that token. WWWPost stores the token, then opens the socket on
 * completion. OnConnected binds the LOGIN reply handler and sends Login. ApplyLogin fills the hero
 * model, after which the client either loads the lobby or re-requests lobby data. Reconnects retry
 * once a second inside a 60-second window that ends in a retry-or-quit alert. The _isConnecting
 * flag drives the loading spinner, and each timer or subscription lives in its own
 * CompositeDisposable, cleared through Dispose(DisposeType).
 */
using System;
using UniRx;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Network.Tcp.Socket;
using Assets.Scripts.Platform;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup;
using UnityEngine;
using Debug = Assets.Scripts.Util.Debug;
using Assets.Scripts.Util;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Common;
using Assets.Scripts.UI;
using Norsatix.Services.Protocol.Account;
using UnityEngine.SceneManagement;
using Weltador.Common;
using UnityEngine.UI;

namespace Assets.Scripts.Login
{
    /// <summary>
    /// Holds the socket connector, the login token and the credentials across the first login and
    /// all later reconnects, so one instance must serve the whole session.
    /// </summary>
    public class SessionConnectSystem
    {
        /// <summary>
        /// Picks which of the three CompositeDisposable fields Dispose clears.
        /// </summary>
        enum DisposeType
        {
            /// <summary>
            /// Selects _reconnectDurationTimerDisposable, the 60-second limit on reconnect
            /// attempts.
            /// </summary>
            ReconnectTimer,
            /// <summary>
            /// Selects _disposable, the subscription that shows and hides the loading spinner.
            /// </summary>
            SystmeLoading,
            /// <summary>
            /// Selects _socketConnectDisposable, the pending one-second delayed connect attempt.
            /// </summary>
            SocketConnect,
        }

        /// <summary>
        /// Set only by GetToken; the certification callbacks in WWWPost read it to repeat the
        /// login.
        /// </summary>
        public string UserId
        {
            get { return _userId; }
        }

        public string Password
        {
            get { return _password; }
        }

        /// <summary>
        /// Write-only; the stored value is what OnConnected and OnConnectedAgain send in the Login
        /// request, so it must be set before the socket connects.
        /// </summary>
        public Token Token
        {
            set { _token = value; }
        }

        /// <summary>
        /// Invoked by ConnectLoginComplete only when the project version is TwoacePc, in place of
        /// loading the lobby scene.
        /// </summary>
        public Action PcLoginComplete
        {
            set { _pcLoginComplete = value; }
        }

        /// <summary>
        /// Created lazily by CreateSessionSocketConnector; its OnConnected and OnDisconnected
        /// callbacks are swapped as the session moves between first login, retry and lobby.
        /// </summary>
        private SocketConnector _socketConnector;
        /// <summary>
        /// Starts false; BindConnectLoading turns every later change into a spinner show or hide.
        /// </summary>
        private ReactiveProperty<bool> _isConnecting = new ReactiveProperty<bool>(false);

        private Token _token;
        private Action _pcLoginComplete;

        /// <summary>
        /// Holds the spinner subscription made by BindConnectLoading.
        /// </summary>
        private CompositeDisposable _disposable;
        /// <summary>
        /// Holds the 60-second reconnect limit timer; null when no window is running.
        /// </summary>
        private CompositeDisposable _reconnectDurationTimerDisposable;
        /// <summary>
        /// Holds the one-second delayed Connect; replaced on every retry so at most one attempt is
        /// pending.
        /// </summary>
        private CompositeDisposable _socketConnectDisposable;

        /// <summary>
        /// Kept so the success and cancel callbacks of the certification web view can hide the
        /// popup that created them.
        /// </summary>
        private UIPopupWebView _authenticationWebView;

        private string _userId;
        private string _password;

        /// <summary>
        /// Set together with _request only after a first, non-reconnect platform login completes,
        /// so a token error can re-post the same request.
        /// </summary>
        private string _apiUri;
        private CoreRequest _request;

        #region Socket

        /// <summary>
        /// Does nothing when no connector has been created yet.
        /// </summary>
        public void SocketClose()
        {
            if (_socketConnector != null)
            {
                _socketConnector.Close();
            }
        }

        /// <summary>
        /// The protocol sender gets the same socket so that Login and the lobby requests go out on
        /// the connection this class manages.
        /// </summary>
        public void CreateSessionSocketConnector()
        {
            _socketConnector = SocketConnectorBuilder.GetSessionSocketConnector();
            SocketClientProtocolSender.Instance.Socket = _socketConnector.Socket;
        }

        /// <summary>
        /// Expects the connector to exist; unlike SocketClose it does no null check.
        /// </summary>
        public void ReleaseDisconnectCallBack()
        {
            _socketConnector.OnDisconnected = null;
        }

        #endregion

        #region Websever

        /// <summary>
        /// 세션 서버 소켓 연결 -> 접속
        /// </summary>
        public void ConnectToServer()
        {
            // Replaces any earlier spinner subscription before connecting, so repeated calls never
            // stack show and hide handlers.
            BindConnectLoading();

            if (_socketConnector == null)
            {
                CreateSessionSocketConnector();
            }

            // Uses the first-login callbacks; a failed result here ends in an alert and logout and
            // is not retried.
            _socketConnector.Connect(OnConnected, OnDisconnected);
        }

        /// <summary>
        /// 세션 서버 소켓 연결 -> 재접속
        /// </summary>
        public void ReconnectToServer(bool isStartTimer = false)
        {
            // Only callers that start a reconnect pass true. The retries from OnConnectedAgain and
            // OnDisconnectedAgain pass nothing, so all attempts share one 60-second window instead
            // of restarting it.
            if (isStartTimer)
            {
                ReconnectDurationTimer(60);
            }

            // Raising the flag shows the spinner through the BindConnectLoading subscription, if
            // that subscription exists.
            _isConnecting.Value = true;
            if (_socketConnector == null)
            {
                CreateSessionSocketConnector();
            }

            // Cancels an attempt still waiting on its timer, so back-to-back calls leave only the
            // newest delayed Connect.
            Dispose(DisposeType.SocketConnect);
            _socketConnectDisposable = new CompositeDisposable();
            // Waits one second before each attempt. With a refused connect every time, attempts
            // run about once a second until the duration timer fires at 60 seconds.
            Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ =>
            {
                _socketConnector.Connect(OnConnectedAgain, OnDisconnectedAgain);
            }).AddTo(_socketConnectDisposable);
        }

        /// <summary>
        /// Starts the limit on how long reconnect attempts may run; durationTime is in seconds.
        /// </summary>
        private void ReconnectDurationTimer(int durationTime)
        {
            // Restarting disposes the old timer first, so pressing retry gives a fresh full window
            // and the earlier one never fires.
            Dispose(DisposeType.ReconnectTimer);
            _reconnectDurationTimerDisposable = new CompositeDisposable();

            Observable.Timer(TimeSpan.FromSeconds(durationTime)).Subscribe(_ =>
            {
                // Clearing both callbacks stops a late connect result from calling
                // ReconnectToServer and starting another attempt after the window has closed.
                _socketConnector.OnConnected    = null;
                _socketConnector.OnDisconnected = null;
                // Cancels any attempt still waiting on its one-second delay.
                Dispose(DisposeType.SocketConnect);

                _isConnecting.Value = false;
                // With ButtonType.All and two label keys, one button maps to ButtonType.Ok and
                // restarts reconnecting with a new 60-second window; any other answer quits the
                // application.
                SystemAlert.SetMessage("Alert", "MobileErrorFail", ButtonType.All, new[] { "PrivateTablButtonEnd", "ButtonRetry" }, (type, timeout) =>
                {
                    if (type.Equals(ButtonType.Ok))
                    {
                        ReconnectToServer(true);
                    }
                    else
                    {
                        Application.Quit();
                    }
                }).SetDialog(DialogType.Modal);

            }).AddTo(_reconnectDurationTimerDisposable);
        }

        #region Callback

        /// <summary>
        /// A result of 0 means the socket connected; any other value ends the first login.
        /// </summary>
        private void OnConnected(int result)
        {
            if (result == 0)
            {
                // The LOGIN reply handler is bound before Login is sent, so the reply is routed to
                // ConnectOnLogin.
                BindProtocol(ConnectSystemManager.ConnectType.SessionConnect);

                var heroModel = ManageObjectFacade.HeroModel;
                // RecoveryLoginToken is the RecoverToken saved by an earlier ApplyLogin; on a
                // first login it holds whatever the hero model has at that point.
                SocketClientProtocolSender.Instance.Login(_token, heroModel.RecoveryLoginToken);
            }
            else
            {
                // Hides the spinner before showing the error, then marks the hero logged out so
                // the login state matches the alert.
                _isConnecting.Value = false;
                SystemAlert.SetMessage("Error", "MobileErrorFail", ButtonType.Ok)
                    .SetDialog(DialogType.Modal, true);
                HeroModel heroModel = ManageObjectFacade.HeroModel;
                heroModel.LoginState = LoginState.Logout;
            }
        }

        /// <summary>
        /// Any drop during the first connect ends the attempt: auto-login is told it failed and the
        /// hero is logged out.
        /// </summary>
        private void OnDisconnected(int result)
        {
            _isConnecting.Value = false;
            NonMonoInstance<AutoLoginSystem>.Instance.AutoLoginFail();
            HeroModel heroModel = ManageObjectFacade.HeroModel;
            heroModel.LoginState = LoginState.Logout;
            // Clearing both callbacks keeps later socket events from reaching the first-login
            // handlers.
            _socketConnector.OnConnected = null;
            _socketConnector.OnDisconnected = null;
        }

        /// <summary>
        /// Same as OnConnected, except that the reply is routed to ReconnectOnLogin and a failed
        /// connect retries.
        /// </summary>
        private void OnConnectedAgain(int result)
        {
            if (result == 0)
            {
                BindProtocol(ConnectSystemManager.ConnectType.SessionReconnect);

                var heroModel = ManageObjectFacade.HeroModel;
                SocketClientProtocolSender.Instance.Login(_token, heroModel.RecoveryLoginToken);
            }
            else 
            {
                // Retries without the timer flag, so the running 60-second window still bounds the
                // loop.
                ReconnectToServer();
            }
        }

        /// <summary>
        /// A drop during a reconnect attempt also just schedules another attempt after one second.
        /// </summary>
        private void OnDisconnectedAgain(int resultCode)
        {
            ReconnectToServer();
        }

        /// <summary>
        /// Installed as OnDisconnected once the lobby is reached, either after the lobby scene
        /// loads or after a reconnect login.
        /// </summary>
        private void OnLobbySceneDisconnected(int resultCode)
        {
            // Because this clears IsRecoveryTable, ReconnectLoginComplete later clears the private
            // table unless the flag is set true again before that login completes.
            ManageObjectFacade.PrivateTableManager.IsRecoveryTable = false;
            // Starts a new reconnect window only while Application.isPlaying is true.
            if (Application.isPlaying)
            {
                ReconnectToServer(true);
            }
        }

        #endregion Callback

        #region 로그인 or 세션 재연결

        /// <summary>
        /// Chooses the LOGIN reply handler by connect type; types other than the two session ones
        /// bind nothing.
        /// </summary>
        private void BindProtocol(ConnectSystemManager.ConnectType connectType)
        {
            switch (connectType)
            {
                case ConnectSystemManager.ConnectType.SessionConnect:
                    // IsNotify is false on both bindings, which are otherwise the same apart from
                    // the dispatch function.
                    _socketConnector.Socket.BindProtocol((int)PLC.LOGIN, new SocketCallbackBinder<LoginResponse>
                    {
                        DispatchFunctor = ConnectOnLogin,
                        IsNotify = false
                    });
                    break;
                case ConnectSystemManager.ConnectType.SessionReconnect:
                    _socketConnector.Socket.BindProtocol((int)PLC.LOGIN, new SocketCallbackBinder<LoginResponse>
                    {
                        DispatchFunctor = ReconnectOnLogin,
                        IsNotify = false
                    });
                    break;
            }
        }

        /// <summary>
        /// Applies the reply, then moves to the lobby only if the server accepted the login.
        /// </summary>
        private void ConnectOnLogin(LoginResponse response)
        {
            if (ApplyLogin(response))
            {
                ConnectLoginComplete();
            }
        }

        /// <summary>
        /// Applies the reply, then re-requests lobby data only if the server accepted the login.
        /// </summary>
        private void ReconnectOnLogin(LoginResponse response)
        {
            if (ApplyLogin(response))
            {
                ReconnectLoginComplete();
            }
        }

        /// <summary>
        /// A refused login (protocol version, duplicate login, maintenance, ...) shows its result
        /// code and closes the socket without the reconnect handler; an accepted one fills the
        /// hero, and setting HeroAccountInfo moves the login state to LoggedIntoGame.
        /// </summary>
        private bool ApplyLogin(LoginResponse response)
        {
            HeroModel heroModel = ManageObjectFacade.HeroModel;
            if (response.Result != ResultCode.Success)
            {
                _isConnecting.Value = false;
                // Stopping the reconnect window keeps its retry alert from firing on top of this
                // refusal.
                Dispose(DisposeType.ReconnectTimer);
                NonMonoInstance<AutoLoginSystem>.Instance.AutoLoginFail();
                heroModel.LoginState = LoginState.Logout;
                _socketConnector.OnDisconnected = null;
                SystemAlert.SetMessage("AlertLabel", response.Result.ToString(), ButtonType.Ok, (type, isTimeOut) =>
                    {
                        SocketClose();
                    })
                    .SetDialog(DialogType.Modal, true);
                return false;
            }

            // Saved so that the next Login, after a connection drop, can send this recovery token.
            heroModel.RecoveryLoginToken = response.RecoverToken;
            heroModel.Balance.Value = response.Balance;
            heroModel.Ruby.Value = response.Ruby;
            heroModel.Level.Value = response.CurrentLevel;
            heroModel.MaxLevel.Value = response.MaxLevel;
            heroModel.PartnerLevel.Value = response.PartnerLevel;
            heroModel.RemainPromotionCount.Value = response.RemainPromotionCount;
            heroModel.HeroAccountInfo.Value = response.AccountInfo;
            return true;
        }

        /// <summary>
        /// Handles the end of a first login: the PC build hands over to the callback, and the other
        /// builds load the lobby scene.
        /// </summary>
        private void ConnectLoginComplete()
        {
            _isConnecting.Value = false;

            // If no callback was set on the PC build, the login completes with no further step.
            if (NonMonoInstance<ServiceProvider>.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                if (_pcLoginComplete != null)
                {
                    _pcLoginComplete();
                }
            }
            else
            {
                // When the lobby is already the active scene nothing happens here, and
                // OnDisconnected keeps the handler set at connect time.
                if (SceneManager.GetActiveScene().name != SceneNames.SceneLobby.ToString())
                {
                    // The network-task lock is released before the scene load, then the lobby
                    // disconnect handler is attached so that later drops start reconnecting.
                    _socketConnector.IsLockNetworkTask = false;
                    SceneManager.LoadScene(SceneNames.SceneLobby.ToString(), LoadSceneMode.Single);
                    _socketConnector.OnDisconnected = OnLobbySceneDisconnected;
                }
            }
        }

        /// <summary>
        /// 통신이 끊겼을떄 ,재 로그인 성공
        /// </summary>
        private void ReconnectLoginComplete()
        {
            // Points future drops at the lobby reconnect path, replacing OnDisconnectedAgain,
            // which would otherwise retry with no time limit.
            _socketConnector.OnDisconnected = OnLobbySceneDisconnected;
            _isConnecting.Value = false;
            // The login succeeded, so the 60-second window is closed before it can show its
            // failure alert.
            Dispose(DisposeType.ReconnectTimer);

            // Re-sends the lobby state requests over the new session: lobby entry, players, table
            // types, buddies and the ring table list.
            SocketClientProtocolSender.Instance.EnterLobby();
            SocketClientProtocolSender.Instance.GetLobbyPlayers();
            SocketClientProtocolSender.Instance.GetTableTypes();
            SocketClientProtocolSender.Instance.GetBuddyList();
            SocketClientProtocolSender.Instance.GetTables(TableInformationType.Ring, null, 1, null);

            // Clears the private table unless it is being recovered; the flag stays false after
            // the clear.
            if (!ManageObjectFacade.PrivateTableManager.IsRecoveryTable)
            {
                ManageObjectFacade.PrivateTableManager.ClearTable(true);
                ManageObjectFacade.PrivateTableManager.IsRecoveryTable = false;
            }

            // A second ring-table request with paging arguments 1 and 10, sorted by player count.
            SocketClientProtocolSender.Instance.GetTables(TableInformationType.Ring, null, 1, 10, true, TableListSort.PlayerCount);

            // Cleared first so the count-change subscription below fires when the new tourney list
            // arrives.
            ManageObjectFacade.TourneyService.ResetTourneys();
            // Asked once the tourney count first changes, as the lobbies do: the reply's ids of
            // tourneys not yet listed again would be skipped.
            ManageObjectFacade.TourneyService.Tourneys.ObserveCountChanged().ThrottleFrame(1).Take(1).Subscribe(_ =>
            {
                // Take(1) makes this a one-shot request, and ThrottleFrame(1) waits until the
                // count has stopped changing for one frame.
                SocketClientProtocolSender.Instance.GetTourneyReconnectInformation();
            }).AddTo(MonoInstance<ConnectSystemManager>.Instance.gameObject);
            // Sent after the subscription is in place, so the count change from its reply is not
            // missed.
            SocketClientProtocolSender.Instance.GetTourneyList(ManageObjectFacade.TourneyService.IncludeCompletedTourney.Value);
            SocketClientProtocolSender.Instance.GetTourneyBrandList();
            SocketClientProtocolSender.Instance.GetPrivateTableTemplate();
            SocketClientProtocolSender.Instance.GetUserTables();
            SocketClientProtocolSender.Instance.GetGiftList();
            SocketClientProtocolSender.Instance.GetTicketTemplates();
        }

        #endregion 로그인 or 세션 재연결

        #endregion Websever

        /// <summary>
        /// 세션 서버 소켓 연결 위해 로딩창 돌리는 코드
        /// </summary>
        private void BindConnectLoading()
        {
            // Disposes the previous spinner subscription so there is only one at a time.
            Dispose(DisposeType.SystmeLoading);
            _disposable = new CompositeDisposable();

            // ObserveEveryValueChanged emits the current value first, and Skip(1) drops it, so
            // binding while the flag is already false does not call Hide.
            _isConnecting.ObserveEveryValueChanged(v => v.Value).Skip(1).Subscribe(connecting =>
            {
                if (connecting)
                {
                    // Show and Hide are both keyed on the ConnectSystemManager object, so a Hide
                    // anywhere in this class closes the spinner shown here.
                    SystemLoading.Show<GameObject>(SystemLoading.LoadingSize.Small, MonoInstance<ConnectSystemManager>.Instance.gameObject);
                }
                else
                {
                    SystemLoading.Hide<GameObject>(MonoInstance<ConnectSystemManager>.Instance.gameObject);
                }
            }).AddTo(_disposable);
        }

        /// <summary>
        /// Each case disposes one field and sets it to null, so calling it again or with nothing
        /// running is a no-op.
        /// </summary>
        private void Dispose(DisposeType type)
        {
            switch (type)
            {
                case DisposeType.ReconnectTimer:
                    {
                        if (_reconnectDurationTimerDisposable != null)
                        {
                            // Disposing the CompositeDisposable cancels the timer subscription
                            // inside it before it fires.
                            _reconnectDurationTimerDisposable.Dispose();
                            _reconnectDurationTimerDisposable = null;
                        }
                        break;
                    }
                case DisposeType.SystmeLoading:
                    {
                        if (_disposable != null)
                        {
                            _disposable.Dispose();
                            _disposable = null;
                        }
                        break;
                    }
                case DisposeType.SocketConnect:
                    {
                        if (_socketConnectDisposable != null)
                        {
                            _socketConnectDisposable.Dispose();
                            _socketConnectDisposable = null;
                        }
                        break;
                    }
            }
        }

        #region www 통신
        /// <summary>
        /// 기본통신 방식
        /// </summary>
        public void WWWPost(string apiUri, CoreRequest request, bool isReconnect = false)
        {
            // Filled in the onNext handler and read in the completion handler, which ObservableWWW
            // runs only after a successful response.
            Token loginToken = null;
            ObservableWWW.Post(apiUri, request.GetBytes(), PlatformApiDefine.GetDefaultHeader())
                .Subscribe(
                token =>
                {
                    // The response text is parsed as the token JSON; the Token setter makes it the
                    // credential for the socket Login.
                    loginToken = Token.CreateFromJson(token);

                    Token = loginToken;

                    // Access and refresh tokens are persisted to player prefs, and the holder is
                    // created on first use.
                    WeChatLoginToken wce = ManageObjectFacade.LastSettingInfoModel.WeChatLoginToken;
                    if (wce == null)
                    {
                        wce = new WeChatLoginToken();
                        ManageObjectFacade.LastSettingInfoModel.WeChatLoginToken = wce;
                    }
                    wce.AccessToken = loginToken.accessToken;
                    wce.RefreshToken = loginToken.refreshToken;
                    wce.SavePlayerPrefs();

                },
                ex =>
                {
                    // Any platform error ends auto-login first, whatever the result code.
                    NonMonoInstance<AutoLoginSystem>.Instance.AutoLoginFail();
                    WWWErrorException err = (WWWErrorException)ex;
                    ApiException apiException = ApiException.CreateFromJson(err.WWW.text);
                    // A body that does not parse as an ApiException gets the generic error alert
                    // and a logout.
                    if (apiException == null)
                    {
                        //비정상 JSON인 경우
                        SystemAlert.SetMessage("Error", "MobileErrorFail", ButtonType.Ok)
                            .SetDialog(DialogType.Modal, true);
                        ManageObjectFacade.HeroModel.LoginState = LoginState.Logout;
                    }
                    else
                    {
                        switch (apiException.ResultCode)
                        {
                            // Builds the time until which access is restricted, shown in the
                            // AccessRestrictions string.
                            case PlatformResultCode.EXCEEDED_USAGE:
                                DateTime restrictTime;
                                try
                                {
                                    DateTime localTime = ManageObjectFacade.TimeZoneService.GetLocalToTimeZoneTime();
                                    // The server message is read as a date with
                                    // Convert.ToDateTime; the span the time-zone service derives
                                    // from it is added to the current time-zone time.
                                    restrictTime = localTime.Add(ManageObjectFacade.TimeZoneService.GetTimeSpanByBetweenTime(Convert.ToDateTime(apiException.message)));
                                }
                                catch (Exception)
                                {
                                    // Any exception above, such as an unparsable message, falls
                                    // back to one day from the current time-zone time.
                                    DateTime localTime = ManageObjectFacade.TimeZoneService.GetLocalToTimeZoneTime();
                                    restrictTime = localTime.AddDays(1);
                                }
                                // The format "yyyy-MM-dd tthh:mm" puts the AM/PM designator before
                                // a 12-hour clock time.
                                SystemAlert.SetMessage("AlertLabel",
                                        StringTableHelper.FromStringTable("AccessRestrictions", new object[] { restrictTime.ToString("yyyy-MM-dd tthh:mm") }), ButtonType.Ok, (type, isTimeOut) =>
                                        {
                                            SocketClose();
                                        })
                                    .SetDialog(DialogType.Modal, true);
                                break;
                            case PlatformResultCode.NOT_FOUND_CERTIFICATION: //certification not found
                                SystemAlert.SetMessage("AlertLabel",
                                    "NotFoundCertification", ButtonType.Ok, (type, isTimeOut) =>
                                    {
                                        // The certification web view opens only on iPhone or
                                        // Android with EnableRegulation on; every other case gets
                                        // the unsupported-platform alert.
                                        if ((Application.platform == RuntimePlatform.IPhonePlayer ||
                                            Application.platform == RuntimePlatform.Android) &&
                                            ManageObjectFacade.ClientConfigModel.EnableRegulation)
                                        {
                                            // Uses the Signup authentication type; the result is
                                            // kept so both callbacks can hide the popup.
                                            _authenticationWebView = ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.WebView,
                                                Authentication.GetData(Authentication.AuthenticationType.Signup,
                                                    NonMonoInstance<ServiceProvider>.Instance.LoginBrandType,
                                                    (authenticationData) =>
                                                    {
                                                        // The web view is hidden right after this alert is
                                                        // shown, without waiting for its button.
                                                        SystemAlert.SetMessage("AlertLabel",
                                                                "AuthenticationSuccess", ButtonType.Ok, (type2, isTimeOut2) =>
                                                            {
                                                                //local saveFile
                                                                SaveFiles.SaveTextField("authenticationData.Di.txt", authenticationData.Di, true);

                                                                // For non-Facebook logins, the stored UserId and
                                                                // _password are sent with the verified data, and a
                                                                // successful update repeats GetToken.
                                                                if (!NonMonoInstance<ServiceProvider>.Instance.LoginPlatform
                                                                    .Equals(LoginPlatform.Facebook))
                                                                {
                                                                    UpdateCertification(UserId,
                                                                        _password,
                                                                        new UIPopupSignUpKorea.SignUpData()
                                                                        {
                                                                            Di = authenticationData.Di,
                                                                            Name = authenticationData.RealName,
                                                                            BirthDay = authenticationData.Birthdate,
                                                                        });
                                                                }
                                                                else
                                                                {
                                                                    // Facebook logins only log the result code here.
                                                                    Debug.Log("[test] loginUser facebook fail : " +
                                                                              apiException.ResultCode);
                                                                }
                                                            })
                                                        .SetDialog(DialogType.Modal, true);
                                                        _authenticationWebView.Hide();
                                                    }, () =>
                                                    {
                                                        _authenticationWebView.Hide();
                                                    })) as UIPopupWebView;
                                        }
                                        else
                                        {
                                            SystemAlert.SetMessage("AlertLabel",
                                                    "지원되지 않는 플랫폼 입니다.", ButtonType.Ok)
                                                .SetDialog(DialogType.Modal);
                                        }
                                    })
                                    .SetDialog(DialogType.Modal, true);
                                break;
                            // Same flow as NOT_FOUND_CERTIFICATION, but with the
                            // CertificationExtension type; success calls RefreshCertification with
                            // only the user id and Di.
                            case PlatformResultCode.EXPIRED_CERTIFICATION: //expired authentication
                                SystemAlert.SetMessage("AlertLabel", "ExpiredCertification", ButtonType.Ok, (type, isTimeOut) =>
                                        {
                                            // Same platform and regulation gate as the signup
                                            // case.
                                            if ((Application.platform == RuntimePlatform.IPhonePlayer ||
                                                Application.platform == RuntimePlatform.Android) &&
                                                ManageObjectFacade.ClientConfigModel.EnableRegulation)
                                            {
                                                // The popup is stored so that either callback can
                                                // hide it.
                                                _authenticationWebView = ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.WebView,
                                                    Authentication.GetData(Authentication.AuthenticationType.CertificationExtension,
                                                        NonMonoInstance<ServiceProvider>.Instance.LoginBrandType,
                                                            (authenticationData) =>
                                                            {
                                                                SystemAlert.SetMessage("AlertLabel",
                                                                    "AuthenticationSuccess", ButtonType.Ok, (type2, isTimeOut2) =>
                                                                  {
                                                                      if (!NonMonoInstance<ServiceProvider>.Instance.LoginPlatform
                                                                         .Equals(LoginPlatform.Facebook))
                                                                      {
                                                                          // RefreshCertification does not repeat the login
                                                                          // when it finishes.
                                                                          RefreshCertification(UserId,
                                                                              authenticationData.Di);
                                                                      }
                                                                      else
                                                                      {
                                                                          Debug.Log("[test] loginUser facebook fail : " + apiException.ResultCode);
                                                                      }
                                                                  })
                                                                .SetDialog(DialogType.Modal, true);
                                                                _authenticationWebView.Hide();
                                                            }, () =>
                                                            {
                                                                _authenticationWebView.Hide();
                                                            })) as UIPopupWebView;
                                            }
                                            else
                                            {
                                                SystemAlert.SetMessage("AlertLabel",
                                                "지원되지 않는 플랫폼 입니다.", ButtonType.Ok).SetDialog(DialogType.Modal);
                                            }
                                        })
                                    .SetDialog(DialogType.Modal, true);
                                break;
                            case PlatformResultCode.BRAND_AFFILIATE_SUSPENDED:    // Brand affiliate suspended
                                // The three brand and external-token cases show the result code
                                // name as the message key and close the socket when dismissed.
                                SystemAlert.SetMessage("AlertLabel", PlatformResultCode.BRAND_AFFILIATE_SUSPENDED.ToString(), ButtonType.Ok, (type, isTimeOut) =>
                                     {
                                         SocketClose();
                                     })
                                    .SetDialog(DialogType.Modal, true);
                                break;
                            case PlatformResultCode.BRAND_AFFILIATE_NOT_FOUND:    // Brand affiliate not found
                                SystemAlert.SetMessage("AlertLabel", PlatformResultCode.BRAND_AFFILIATE_NOT_FOUND.ToString(), ButtonType.Ok, (type, isTimeOut) =>
                                     {
                                         SocketClose();
                                     })
                                    .SetDialog(DialogType.Modal, true);
                                break;
                            case PlatformResultCode.EXTERNAL_ACCESS_TOKEN_NOT_VALID:  // 외부 access token 오류
                                SystemAlert.SetMessage("AlertLabel", PlatformResultCode.EXTERNAL_ACCESS_TOKEN_NOT_VALID.ToString(), ButtonType.Ok, (type, isTimeOut) =>
                                     {
                                         SocketClose();
                                     })
                                    .SetDialog(DialogType.Modal, true);
                                break;
                            default:
                                // Unmapped codes show the server's own message text.
                                string msg = apiException.message;

                                // Every code handled here clears the stored access and refresh
                                // tokens before the message is chosen.
                                WeChatLoginToken wce = ManageObjectFacade.LastSettingInfoModel.WeChatLoginToken;
                                if (wce != null)
                                {
                                    wce.AccessToken = string.Empty;
                                    wce.RefreshToken = string.Empty;
                                    wce.SavePlayerPrefs();
                                }

                                switch (apiException.ResultCode)
                                {
                                    // Unknown account and wrong password share one message, so the
                                    // alert does not tell the two apart.
                                    case PlatformResultCode.ACCOUNT_NOT_FOUND:
                                        msg = "INVALID_USERNAME_OR_PASSWORD";
                                        break;
                                    case PlatformResultCode.INVALID_PASSWORD:
                                        // Auto-login is also told the stored password is invalid.
                                        NonMonoInstance<AutoLoginSystem>.Instance.InvalidPassword();
                                        msg = "INVALID_USERNAME_OR_PASSWORD";
                                        break;
                                    case PlatformResultCode.ACCOUNT_SUSPENDED:
                                        {
                                            msg = "ClientErrorAccountLocked";
                                            break;
                                        }
                                    case PlatformResultCode.HOLDEM_CLUB_INTERNAL_ERROR:
                                        msg = "HOLDEM_CLUB_INTERNAL_ERROR";
                                        break;
                                    case PlatformResultCode.HOLDEM_CLUB_LOGIN_FAILED_EXCEED:
                                        msg = "HOLDEM_CLUB_LOGIN_FAILED_EXCEED";
                                        break;
                                    case PlatformResultCode.WECHAT_NOT_SUPPORT:
                                        msg = "WECHAT_NOT_SUPPORT";
                                        break;
                                    case PlatformResultCode.WECHAT_ACCESS_SERVER_FAILED:
                                        msg = "WECHAT_ACCESS_SERVER_FAILED";
                                        break;
                                    case PlatformResultCode.WECHAT_EXCEPTION:
                                        msg = "WECHAT_EXCEPTION";
                                        break;
                                    case PlatformResultCode.WECHAT_AUTH_FAILED:
                                        msg = "WECHAT_AUTH_FAILED";
                                        break;
                                    case PlatformResultCode.WECHAT_OPEN_ID_INVALID:
                                        msg = "WECHAT_OPEN_ID_INVALID";
                                        break;
                                    case PlatformResultCode.WECHAT_AUTH_CODE_INVALID:
                                        msg = "WECHAT_AUTH_CODE_INVALID";
                                        break;
                                    case PlatformResultCode.WECHAT_APP_ID_INVALID:
                                        msg = "WECHAT_APP_ID_INVALID";
                                        break;
                                    case PlatformResultCode.WECHAT_ACCESS_TOKEN_INVALID:
                                    case PlatformResultCode.WECHAT_REFRESH_TOKEN_INVALID:
                                    case PlatformResultCode.WECHAT_TOKEN_TIMEOUT:
                                        // Before a first login has completed, no request is saved,
                                        // so these codes fall through to the generic alert.
                                        if (_apiUri == null || _request == null)
                                            break;
                                        // Re-posts the saved request. Because the stored tokens
                                        // were just cleared, that request is expected to return
                                        // new ones. The return skips the logout and spinner hide
                                        // below.
                                        ManageObjectFacade.HeroModel.LoginState = LoginState.Logout;
                                        WWWPost(_apiUri, _request, isReconnect);
                                        return;
                                    default:
                                        break;
                                }

                                SystemAlert.SetMessage("AlertLabel", msg, ButtonType.Ok, (type, isTimeOut) =>
                                     {
                                         SocketClose();
                                     })
                                    .SetDialog(DialogType.Modal, true);
                                break;
                        }
                    }

                    // Every path except the re-post ends logged out with the spinner hidden.
                    ManageObjectFacade.HeroModel.LoginState = LoginState.Logout;
                    SystemLoading.Hide<GameObject>(MonoInstance<ConnectSystemManager>.Instance.gameObject);
                },
                () =>
                {
                    Debug.Log("[LoginSceneManager::WWWPost] - Platform Login Success !!");
                    // Platform login is done; the socket login moves the state further, to
                    // LoggedIntoGame.
                    ManageObjectFacade.HeroModel.LoginState = LoginState.LoggedIntoPlatform;

                    // The shop items are set up from the country code in the returned token.
                    ManageObjectFacade.ClientConfigModel.InitShopItem(loginToken.countryCode);

                    Debug.Log("[LoginSceneManager::WWWPost] - Connect To Session Server !!");
                    // A reconnect goes through the retry path with no 60-second window; a first
                    // login connects once.
                    if (isReconnect)
                        ReconnectToServer();
                    else
                    {
                        ConnectToServer();
                        //fail시 재접속
                        _apiUri = apiUri;
                        _request = request;
                    }
                }).AddTo(MonoInstance<ConnectSystemManager>.Instance.gameObject);
        }

        /// <summary>
        /// Entry point for a username and password login; stores the credentials that the
        /// certification flows reuse.
        /// </summary>
        public void GetToken(LoginBrandType brandType, string username, string password)
        {
            _userId = username;
            _password = password;

            //디바이스 정보 가져오기
            DeviceTypeForPlatform deviceType = PlatformApiDefine.GetDeviceTypeForPlatform(NonMonoInstance<ServiceProvider>.Instance.ProjectVersion);

            // Stays empty when no push notification manager exists.
            string fcmId = string.Empty;
            if (ManageObjectFacade.PushNotificationManager != null)
                fcmId = ManageObjectFacade.PushNotificationManager.DeviceId;

            // The locale is taken from the country code in the saved game options.
            RequestToken requestToken = new RequestToken(UserId,
                _password,
                fcmId,
                deviceType,
                LocaleInfo.LocaleCodeByCountryCode(ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode));

            string apiUri = PlatformApiDefine.AccountApi(AccountApiMethod.loginTokens, brandType);

            // The platform is marked Normal and the account is saved before the request is sent,
            // so both happen even if the login then fails.
            NonMonoInstance<ServiceProvider>.Instance.LoginPlatform = LoginPlatform.Normal;
            ManageObjectFacade.LastSettingInfoModel.SaveAccount(brandType, true, username, password, LoginPlatform.Normal);

            // Always a first login; isReconnect stays false, so a success ends in ConnectToServer.
            WWWPost(apiUri, requestToken);
        }
        #endregion

        #region 실명인증

        /// <summary>
        /// Sends the verified Di to extend the certification; the response is only logged.
        /// </summary>
        private void RefreshCertification(string username, string di)
        {
            // Builds the request from the user name and the Di only, with no password.
            RequestRefreshCertification request = new RequestRefreshCertification(username, di);
            string apiUri = PlatformApiDefine.AccountApi(AccountApiMethod.refreshCertification, NonMonoInstance<ServiceProvider>.Instance.LoginBrandType);
            // Errors show the server's message; the empty completion handler means no login is
            // retried here.
            ObservableWWW.Post(apiUri, request.GetBytes(), PlatformApiDefine.GetDefaultHeader())
                .Subscribe(
                    Debug.Log,
                    ex =>
                    {
                        WWWErrorException err = (WWWErrorException)ex;
                        ApiException apiException = ApiException.CreateFromJson(err.WWW.text);

                        SystemAlert.SetMessage("AlertLabel", apiException.message, ButtonType.Ok)
                            .SetDialog(DialogType.Modal, true);
                    },
                    () =>
                    {
                    })
                .AddTo(MonoInstance<ConnectSystemManager>.Instance.gameObject);
        }

        /// <summary>
        /// After signup authentication, attaches the verified identity to the account, then logs in
        /// again with the same credentials.
        /// </summary>
        private void UpdateCertification(string username, string password, UIPopupSignUpKorea.SignUpData signUpData)
        {
            // Skipped once the hero is in any state above Logout, so this runs only while logged
            // out.
            if (ManageObjectFacade.HeroModel.LoginState > LoginState.Logout)
            {
                return;
            }

            // Carries the credentials together with the Di, name and birth date from the
            // authentication result.
            RequestUpdateCertification requestUpdateCertification = new RequestUpdateCertification(username,
                password, signUpData.Di, signUpData.Name, signUpData.BirthDate);
            string apiUri = PlatformApiDefine.AccountApi(AccountApiMethod.updateCertification, NonMonoInstance<ServiceProvider>.Instance.LoginBrandType);
            ObservableWWW.Post(apiUri, requestUpdateCertification.GetBytes(), PlatformApiDefine.GetDefaultHeader())
                .Subscribe(
                    Debug.Log,
                    ex =>
                    {
                        WWWErrorException err = (WWWErrorException)ex;
                        ApiException apiException = ApiException.CreateFromJson(err.WWW.text);

                        SystemAlert.SetMessage("AlertLabel", apiException.message, ButtonType.Ok)
                            .SetDialog(DialogType.Modal, true);
                    },
                    () =>
                    {
                        // Success starts the whole login again through GetToken with the current
                        // brand.
                        GetToken(NonMonoInstance<ServiceProvider>.Instance.LoginBrandType, username, password);
                    })
                .AddTo(MonoInstance<ConnectSystemManager>.Instance.gameObject);
        }

        #endregion
    }
}
