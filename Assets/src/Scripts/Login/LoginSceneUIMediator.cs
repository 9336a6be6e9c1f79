/*
 * Runs the login screen. Start wires the input fields and buttons to the scene manager's login
 * calls (brand id and password, Facebook, WeChat, guest) and to the sign-up, password and policy
 * popups opened through FlowManager. Client config, publish target and login brand decide which of
 * those buttons are visible. Start also refills the fields from the saved account, mirrors the
 * scene manager's progress onto the bar and hands auto login to AutoLoginSystem with callbacks
 * into this class. In the Dev environment a dropdown lets the tester switch servers; any switch
 * tears down the login manager and reloads the splash scene. Every subscription is bound to this
 * gameObject with AddTo, so it ends when the object is destroyed.
 */
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Assets.Scripts.WeChat;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Debug = Assets.Scripts.Util.Debug;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.Login
{
    public class LoginSceneUIMediator : MonoBehaviour
    {
        /// <summary>
        /// Holds the login form controls; ChangeLoginWindow hides or shows it when auto login
        /// reports an account.
        /// </summary>
        public GameObject InteractionObject;
        public InputFieldEx InputFieldId;
        public InputFieldEx InputFieldPassword;

        public Button ForgotPasswordButton;
        public Button NewAccountButton;
        public Button LoginGuestButton;
        public Button DeleteGuestButton;
        public Button LoginHcButton;
        public Button LoginFacebookButton;
        public Button PolicyButton;
        public Button LoginWeChatButton;
        public Button LoginButton;
        public Slider LoadingProgressBar;
        public Text VersionText;

        public Dropdown ServiceList;
        public CustomServer CustomServer;
        public DropdownExtension LanguageDropdown;
        public LanguageOption LanguageOption;

        private LoginSceneManager _sceneManager;
        private WeChatManager _weChatManager;
        private bool _isInitialize;
        private ServiceEnvironmentScript _serviceEnv;
        /// <summary>
        /// Holds the webview returned by the most recent sign-up or forgot-password authentication
        /// flow; that flow's success and cancel callbacks call Hide on this field.
        /// </summary>
        private UIPopupWebView _authenticationWebView;

        /// <summary>
        /// Subscription to the custom server Apply button. It is set only while the Custom entry is
        /// selected, so choosing Custom again does not subscribe twice, and leaving Custom disposes
        /// it.
        /// </summary>
        private IDisposable _customServerApplyDisposer;

        private void Start()
        {
            // Everything in this block runs once. The background music and bad-word table calls
            // after it run on every Start.
            if (!_isInitialize)
            {
                _serviceEnv = FindObjectOfType<ServiceEnvironmentScript>();
                _sceneManager = GetComponent<LoginSceneManager>();
                _weChatManager = FindObjectOfType<WeChatManager>();

                // Global builds take an email address as the id; other publish targets accept free
                // text.
                InputFieldId.contentType = ServiceProvider.Instance.PublishTarget.Equals(PublishTarget.Global)?InputField.ContentType.EmailAddress:InputField.ContentType.Standard;

                // input field
                InputFieldId.OnDone.AsObservable().Subscribe(_ =>
                {
                    // Pressing done on the id moves focus to the password field, and pressing done
                    // there submits, so the keyboard alone can complete a login.
                    InputFieldPassword.Select();
                }).AddTo(gameObject);

                InputFieldPassword.OnDone.AsObservable().Subscribe(_ =>
                {
                    TryLogin();
                }).AddTo(gameObject);

                // facebook
                LoginFacebookButton.gameObject.SetActive(ManageObjectFacade.ClientConfigModel.IsFacebookOn);

                // The Hc button is always hidden here, although its click handler is still
                // subscribed below.
                LoginHcButton.gameObject.SetActive(false);

                LoginWeChatButton.gameObject.SetActive(ServiceProvider.Instance.LoginBrandType.Equals(LoginBrandType.apl));

                // The policy button appears only with internal interlocking and a nonempty terms
                // URL. Otherwise it is hidden and no click handler is attached.
                if (ManageObjectFacade.ClientConfigModel.IsInternalInterlocking && !string.IsNullOrEmpty(ManageObjectFacade.ClientConfigModel.TermsUrl))
                {
                    PolicyButton.gameObject.SetActive(true);
                    PolicyButton.OnClickAsObservable().Subscribe(__ =>
                    {
                        ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.WebViewBanner, new UIPopupWebView.WebViewData { SendUrl = ManageObjectFacade.ClientConfigModel.TermsUrl });
                    }).AddTo(gameObject);
                }
                else
                {
                    PolicyButton.gameObject.SetActive(false);
                }

                // login
                LoginButton.onClick.AsObservable().Subscribe(_ =>
                {
                    TryLogin();
                }).AddTo(gameObject);

                // new acoount
                NewAccountButton.onClick.AsObservable().Subscribe(_ =>
                {
                    // The global sign-up popup is the default; the Korea publish target switches
                    // to the Korean one.
                    var popUI = PopupStyle.SignUpGlobal;

                    if (ServiceProvider.Instance.PublishTarget.Equals(PublishTarget.Korea))
                    {
                        popUI = PopupStyle.SignUpKorea;
                    }

                    // Without internal interlocking, sign-up opens SignupUrl in the external
                    // browser and no popup is shown.
                    if (!ManageObjectFacade.ClientConfigModel.IsInternalInterlocking)
                    {
                        Application.OpenURL(ManageObjectFacade.ClientConfigModel.SignupUrl);
                        return;
                    }

                    if (popUI.Equals(PopupStyle.SignUpKorea))
                    {
                        // On phones, Korean sign-up chains popups: a terms webview, then an
                        // authentication webview. On success an alert appears whose OK opens the
                        // sign-up popup filled with Di, real name and birth date. Only the terms
                        // popup is stored in _authenticationWebView, so each Hide call closes that
                        // view.
                        if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                        {
                            _authenticationWebView = ManageObjectFacade.FlowManager.AddSubPopup(
                                PopupStyle.WebView,
                                Terms.GetData(() =>
                                {
                                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.WebView,
                                        Authentication.GetData(Authentication.AuthenticationType.Signup, _sceneManager.LoginBrandType, authenticationData =>
                                        {
                                            SystemAlert.SetMessage("AlertLabel", "AuthenticationSuccess", ButtonType.Ok, (_, __) =>
                                            {
                                                ManageObjectFacade.FlowManager.AddSubPopup(popUI, new UIPopupSignUpKorea.SignUpData
                                                {
                                                    Di = authenticationData.Di,
                                                    Name = authenticationData.RealName,
                                                    BirthDay = authenticationData.Birthdate,
                                                    CompleteAction = (signinId) =>
                                                    {
                                                        // When sign-up completes, the new id goes into the
                                                        // id field and the password is cleared, so the user
                                                        // only has to type the password.
                                                        InputFieldId.text = signinId;
                                                        InputFieldPassword.text = string.Empty;
                                                    },
                                                });
                                            }).SetDialog(DialogType.Modal, true);

                                            _authenticationWebView.Hide();
                                        }, () =>
                                        {
                                            _authenticationWebView.Hide();
                                        })
                                    );
                                }, () =>
                                {
                                    _authenticationWebView.Hide();
                                })
                            ) as UIPopupWebView;
                        }
                        else
                        {
                            // On other platforms no authentication runs, and the Korean sign-up
                            // popup opens with fixed values.
                            ManageObjectFacade.FlowManager.AddSubPopup(
                                popUI,
                                new UIPopupSignUpKorea.SignUpData
                                {
                                    Di = string.Empty,
                                    Name = "PcTest",
                                    BirthDay = "19740101",
                                    CompleteAction = (signinId) =>
                                    {
                                        InputFieldId.text = signinId;
                                        InputFieldPassword.text = string.Empty;
                                    },
                                });
                        }
                        
                    }
                    else
                    {
                        ManageObjectFacade.FlowManager.AddSubPopup(popUI, new UIPopupSignUpGlobal.SignUpData
                        {
                            CompleteAction = (signinId) =>
                            {
                                InputFieldId.text = signinId;
                                InputFieldPassword.text = string.Empty;
                            }
                        });
                    }
                }).AddTo(gameObject);

                // forgot password
                ForgotPasswordButton.onClick.AsObservable().Subscribe(_ =>
                {
                    // This is the same external-browser fallback, using ForgotPasswordUrl.
                    if (!ManageObjectFacade.ClientConfigModel.IsInternalInterlocking)
                    {
                        Application.OpenURL(ManageObjectFacade.ClientConfigModel.ForgotPasswordUrl);
                        return;
                    }
                    // On phones with EnableRegulation, the user must first authenticate with the
                    // FindAccount type. Success shows an alert whose OK opens the reset-password
                    // popup with Di, nickname and creation time. The return keeps the fallbacks
                    // below from also running.
                    if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        if (ManageObjectFacade.ClientConfigModel.EnableRegulation)
                        {
                            _authenticationWebView = ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.WebView,
                                Authentication.GetData(Authentication.AuthenticationType.FindAccount, ServiceProvider.Instance.LoginBrandType, authenticationData =>
                                {
                                    SystemAlert.SetMessage("AlertLabel", "AuthenticationSuccess", ButtonType.Ok, (_, __) =>
                                    {
                                        ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.ResetPassword, new UIPopupResetPassword.ResetPasswordModel
                                        {
                                            Di = authenticationData.Di,
                                            NickName = authenticationData.NickName,
                                            CreateAt = authenticationData.CreateAt
                                        });
                                    }).SetDialog(DialogType.Modal, true);

                                    _authenticationWebView.Hide();
                                }, () =>
                                {
                                    _authenticationWebView.Hide();
                                })
                            ) as UIPopupWebView;

                            return;
                        }
                    }

                    // This is reached on desktop, or on phones without regulation. Global builds
                    // get the forgot-password popup; other targets get an unsupported-platform
                    // alert.
                    if (ServiceProvider.Instance.PublishTarget.Equals(PublishTarget.Global))
                    {
                        ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.ForgotPassword);
                    }
                    else
                    {
                        SystemAlert.SetMessage("AlertLabel", "지원되지 않는 플랫폼 입니다.", ButtonType.Ok)
                            .SetDialog(DialogType.Modal);
                    }

                }).AddTo(gameObject);


                // login by facebook
                LoginFacebookButton.onClick.AsObservable().Subscribe(_ =>
                {
                    FacebookLogin();
                }).AddTo(gameObject);

                LoginHcButton.onClick.AsObservable().Subscribe(_ =>
                {
                    // The Hc popup receives the four-argument TryLogin as its callback, so it
                    // skips the field checks of the parameterless overload.
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.LoginHc, new System.Action<LoginBrandType, string, string, LoginPlatform>(TryLogin));
                }).AddTo(gameObject);

                // login by guest
                LoginGuestButton.onClick.AsObservable().Subscribe(_ =>
                {
                    // The guest button calls Expire with a fixed id and key instead of performing
                    // a brand login.
                    _sceneManager.Expire(
                        "guest_user01",        
                        "<EXPIRE_KEY_PLACEHOLDER>"
                        );
                }).AddTo(gameObject);

                // delete guest account
                DeleteGuestButton.onClick.AsObservable().Subscribe(_ =>
                {
                    // This overwrites the saved guest account for the current brand with an empty
                    // id and password.
                    ManageObjectFacade.LastSettingInfoModel.SaveGuestAccount(ServiceProvider.Instance.LoginBrandType, false
                        , string.Empty, string.Empty);
                }).AddTo(gameObject);

                // Outside Dev this only hides the dropdown. It passes the current environment, and
                // SetServerEnvironmentType returns early for that.
                SetServiceList();

                // The fields are prefilled from the last saved account of the current brand.
                var saveAccount = ManageObjectFacade.LastSettingInfoModel.GetSaveAccount(ServiceProvider.Instance.LoginBrandType, false);

                InputFieldId.text = saveAccount.Id;
                InputFieldPassword.text = saveAccount.Password;

                // The bar is scaled to four steps, so ProgressValue is read on a 0 to 4 scale.
                LoadingProgressBar.maxValue = 4;
                // ObserveEveryValueChanged polls the reactive value every frame and pushes only
                // changes to the slider.
                _sceneManager.ProgressValue.ObserveEveryValueChanged(v => v.Value).Subscribe(v =>
                {
                    LoadingProgressBar.value = v;
                }).AddTo(gameObject);

                SetVersionText();

                _isInitialize = true;

                LanguageOption.BindingValueChanged(LanguageDropdown);
                LanguageOption.SetLanguageList(LanguageDropdown);

                // WeChat login runs only on mobile platforms. Elsewhere an alert shows the
                // unsupported-environment text, and its callback logs the same text.
                LoginWeChatButton.OnClickAsObservable().Subscribe(_ =>
                {
                    if (Application.isMobilePlatform)
                    {
                        WeChatLogin();
                    }
                    else
                    {
                        SystemAlert.SetMessage("AlertLabel", StringTableHelper.FromStringTable("NOT_SUPPORTED_Environment"), ButtonType.Ok, null, (_, __) =>
                        {
                            Debug.Log(StringTableHelper.FromStringTable("NOT_SUPPORTED_Environment"));

                        }).SetDialog(DialogType.Modal);
                    }
                }).AddTo(gameObject);

                // Auto login gets ChangeLoginWindow to hide or refill the form, plus the login
                // entry points it may trigger. It is registered before FacebookInit, which later
                // reports Facebook readiness to the same system.
                AutoLoginSystem.Instance.CheckAutoLogin(ChangeLoginWindow, TryLogin, FacebookLogin, WeChatLogin);

                // Both branches of FacebookInit end in FaceBookOnInitComplete and ActivateApp,
                // either immediately or from the init callback.
                FacebookInit();
            }
            ManageObjectFacade.SoundManager.PlayBgm(BgmType.LobbyBgm);
            // The bad-word table is loaded from the Data/BadWords path on every Start.
            BadWordTable.Init($"Data/BadWords");
        }

        /// <summary>
        /// A null account is ignored completely, including a request to hide. Showing the form also
        /// writes the account's id and password into the fields.
        /// </summary>
        private void ChangeLoginWindow(bool isHide, SaveAccount accountInfo)
        {
            if (accountInfo == null)
                return;

            InteractionObject.SetActive(!isHide);

            if (!isHide)
            {
                InputFieldId.text = accountInfo.Id;
                InputFieldPassword.text = accountInfo.Password;
            }
        }

        private void OnDestroy()
        {
        }

        private void SetVersionText()
        {
            if (VersionText == null)
                return;

            VersionText.text = ManageObjectFacade.ClientConfigModel.GetVersionText(2);
        }

        private void FacebookInit()
        {
            // FB.Init is asynchronous. InitFacebookCallBack repeats the else branch's steps once
            // initialization succeeds, so AutoLoginSystem is notified on both paths.
            if (!FB.IsInitialized)
            {
                FB.Init(InitFacebookCallBack, OnFacebookHideUnity);
            }
            else
            {
                AutoLoginSystem.Instance.FaceBookOnInitComplete();
                FB.ActivateApp();
            }
        }

        private void WeChatLogin()
        {
            // The WeChat guards run in order. With no manager, or no registration result yet,
            // nothing happens. If the app is not installed, the manager checks for it and login
            // stops.
            if (_weChatManager == null)
            {
                return;
            }

            if (_weChatManager.RegisteringResult == null)
            {
                return;
            }
            
            if (!_weChatManager.RegisteringResult.IsWXAppInstalled)
            {
                _weChatManager.CheckAppInstalled();
                return;
            }

            var saveToken = ManageObjectFacade.LastSettingInfoModel.WeChatLoginToken;

            // A saved token with both access and refresh parts lets the scene manager log in
            // directly. Otherwise the manager starts the WeChat authorization flow.
            if (saveToken != null &&
                !string.IsNullOrEmpty(saveToken.AccessToken) &&
                !string.IsNullOrEmpty(saveToken.RefreshToken))
            {
                _sceneManager.WeChatLogin();
            }
            else
            {
                _weChatManager.LoginWeChat();
            }
        }

        private void FacebookLogin()
        {
            Debug.Log("[test] facebook login");

            // FacebookInit runs on every attempt; when Facebook is already initialized, it only
            // re-reports completion and activates the app.
            FacebookInit();

            if (LoginFacebookButton)
            {
                // The button is disabled to block repeated taps, and CallBackFacebookLogin turns
                // it back on.
                LoginFacebookButton.interactable = false;
            }

            Debug.Log($"FB.IsLoggedIn - {FB.IsLoggedIn}");

            // If Facebook already has a session, its current token is reused and no login dialog
            // opens. A null token stops the attempt.
            if (FB.IsLoggedIn)
            {
                var accessToken = AccessToken.CurrentAccessToken;

                if (accessToken != null)
                {
                    FacebookLogin(accessToken);
                }

                return;
            }

            var facebookPermissions = new List<string> { "public_profile", "email", "user_friends" };

            // The SDK shows its login dialog with these read permissions and reports back through
            // CallBackFacebookLogin.
            FB.LogInWithReadPermissions(facebookPermissions, CallBackFacebookLogin);
        }

        private void InitFacebookCallBack()
        {
            if (FB.IsInitialized)
            {
                AutoLoginSystem.Instance.FaceBookOnInitComplete();
                FB.ActivateApp();
            }
            else
            {
                Debug.Log("[test] Fail InitFacebookCallBack ");
            }
        }

        private void OnFacebookHideUnity(bool isGameShown)
        {
            Debug.Log("[test] OnFacebookHideUnity : " + isGameShown);
            
            // Game time pauses while the Facebook UI covers the game (scale 0) and resumes when
            // the game is shown again (scale 1).
            Time.timeScale = !isGameShown ? 0 : 1;
        }

        private void CallBackFacebookLogin(ILoginResult result)
        {
            if (LoginFacebookButton)
            {
                LoginFacebookButton.interactable = true;
            }

            if (result == null)
            {
                return;
            }

            Debug.Log($"[test] result : cancel : {result.Cancelled} || Error : {result.Error}");

            // A cancel, an error message or a missing token ends the attempt with no message to
            // the user.
            if (result.AccessToken == null || result.Cancelled || !string.IsNullOrEmpty(result.Error))
            {
                return;
            }

            FacebookLogin(result.AccessToken);
        }

        private void FacebookLogin(AccessToken accessToken)
        {
            // try login
            _sceneManager.FacebookLogin(accessToken);
        }

        private void TryLogin()
        {
            // The id is checked first. The first empty field gets focus and nothing is submitted.
            if (string.IsNullOrEmpty(InputFieldId.text))
            {
                InputFieldId.Select();

                return;
            }

            if (string.IsNullOrEmpty(InputFieldPassword.text))
            {
                InputFieldPassword.Select();

                return;
            }

            TryLogin(ServiceProvider.Instance.LoginBrandType, InputFieldId.text, InputFieldPassword.text, ServiceProvider.Instance.LoginPlatform);
        }

        /// <summary>
        /// Empty values are checked again here because the Hc popup calls this overload directly.
        /// </summary>
        private void TryLogin(LoginBrandType brandType, string id, string password, LoginPlatform platformType)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(password))
            {
                return;
            }

            _sceneManager.BrandLogin(brandType, id, password);
        }

        private void SetServiceList()
        {
            // Outside Dev the dropdown stays hidden and the configured environment is kept.
            if (_serviceEnv.Environment != ServerEnvironmentType.Dev)
            {
                ServiceList.gameObject.SetActive(false);
                SetServerEnvironmentType(_serviceEnv.Environment);
                return;
            }

            ServiceList.gameObject.SetActive(true);
            // The options are rebuilt from the enum names each time this runs. The value is reset
            // before the subscription below is attached.
            ServiceList.options.Clear();

            ServiceList.value = -1;

            var serverEnvList = System.Enum.GetNames(typeof(ServerEnvironmentType)).ToList();

            foreach (var serverEnv in serverEnvList)
            {
                ServiceList.options.Add(new Dropdown.OptionData(serverEnv));
            }

            ServiceList.onValueChanged.AsObservable().Subscribe(value =>
            {
                // The option index is cast straight to the enum, which assumes member values match
                // their position in the name list.
                var enviromentType = (ServerEnvironmentType)ServiceList.value;
                CustomServer.gameObject.SetActive(enviromentType.Equals(ServerEnvironmentType.Custom));
                if (CustomServer.gameObject.activeSelf)
                {
                    if (_customServerApplyDisposer is null)
                    {
                        // The apply action runs one frame after the click.
                        _customServerApplyDisposer = CustomServer.ApplyButton.OnClickAsObservable()
                            .DelayFrame(1)
                            .Subscribe(__ =>
                            {
                                // The client config is cleared and requested again. When
                                // ConfigLoadComplete emits, the login manager is destroyed if
                                // loading succeeded, both WeChat managers are destroyed
                                // immediately, and the splash scene reloads.
                                ManageObjectFacade.ClientConfigModel.Clear();
                                ManageObjectFacade.ClientConfigLoader.RequestConfig();
                                ClientConfigModel.ConfigLoadComplete.Subscribe(isOn =>
                                {
                                    if (isOn && LoginSceneManager.Instance != null)
                                    {
                                        LoginSceneManager.Instance.DestroyManager();
                                    }

                                    DestroyImmediate(_weChatManager);
                                    DestroyImmediate(MonoInstance<AndroidWeChatManager>.Instance.gameObject);
                                    SceneManager.LoadScene(SceneNames.SceneSplash.ToString());
                                }).AddTo(gameObject);
                            }).AddTo(gameObject);
                    }

                    return;
                }

                // Leaving Custom disposes the apply subscription before switching to the selected
                // environment.
                if (_customServerApplyDisposer is not null)
                {
                    _customServerApplyDisposer.Dispose();
                    _customServerApplyDisposer = null;
                }
                SetServerEnvironmentType(enviromentType);
            }).AddTo(gameObject);

            // This assignment comes after the subscription, so a changed index runs the handler.
            // For the current environment, SetServerEnvironmentType returns at once. FindIndex
            // yields -1 if no name matches.
            ServiceList.value = serverEnvList.FindIndex(s => _serviceEnv.Environment.ToString().Equals(s));
        }

        private void SetServerEnvironmentType(ServerEnvironmentType type)
        {
            // Reselecting the current environment does nothing, which stops the dropdown's initial
            // assignment from reloading the scene.
            if(_serviceEnv.Environment == type)
            {
                return;
            }

            _serviceEnv.Environment = type;

            // The descriptions are recomputed for the new environment, and their platform URL and
            // game server addresses are copied back onto the environment object.
            ServiceEnvironmentDescriptions.Instance.UpdateValues(_serviceEnv);

            _serviceEnv.PlatformUrl = ServiceEnvironmentDescriptions.Instance.PlatformApiUrl;
            _serviceEnv.GameServerAddresses = ServiceEnvironmentDescriptions.Instance.GameServerAddresses;

            // The login manager is refreshed and destroyed, then the splash scene reloads, so
            // startup runs again against the new server.
            if (LoginSceneManager.Instance != null)
            {
                LoginSceneManager.Instance.UpdateEnv();
                LoginSceneManager.Instance.DestroyManager();
            }

            SceneManager.LoadScene(SceneNames.SceneSplash.ToString());
        }
    }
}
