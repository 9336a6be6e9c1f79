/*
 * Initialize fills the form from the current brand's saved account and wires every control once,
 * each subscription ending with the popup's GameObject, while Show only adds the auto-close tied
 * to CancelerObject. Password login goes through TryLogin, which checks both fields, calls
 * BrandLogin and then stores the remember choices; the Holdem Club popup receives BrandLogin as
 * its callback. Sign-up and forgot-password open the config's web pages unless
 * IsInternalInterlocking is set, in which case in-app popups chosen by publish target are used.
 */
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.Lobby;
using Assets.Scripts.Login;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Platform;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI.Popup.Login;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.UI.Popup
{
    /// <summary>
    /// The PC sign-in, laid over the lobby until the hero is logged in: account and password with
    /// the remember choices, sign-up, forgot password, terms, Holdem Club, and the browser
    /// sign-ins of Facebook and WeChat. The login scene manager does the platform requests.
    /// </summary>
    public class UIPopupLogin : PopupSub
    {
        [SerializeField] private LoginView _loginView;

        /// <summary>
        /// Read on every use, so the saved account, the login and the save all use the brand
        /// current at that moment.
        /// </summary>
        private LoginBrandType BrandType
        {
            get { return ServiceProvider.Instance.LoginBrandType; }
        }

        public override void Initialize()
        {
            base.Initialize();
            var config = ManageObjectFacade.ClientConfigModel;

            var saveAccount = ManageObjectFacade.LastSettingInfoModel.GetSaveAccount(BrandType, false);
            _loginView.InputFieldId.text = saveAccount.Id;
            _loginView.InputFieldPassword.text = saveAccount.Password;
            _loginView.RememberIdToggle.isOn = saveAccount.IsRememberId;
            // Set before the subscription below exists, so a saved remember-password choice does
            // not force remember-id on here.
            _loginView.RememberPwToggle.isOn = saveAccount.IsRemember;
            // Remembering the password remembers the account too.
            _loginView.RememberPwToggle.onValueChanged.AsObservable().Where(on => on)
                .Subscribe(_ => _loginView.RememberIdToggle.isOn = true).AddTo(gameObject);

            // The login button and Enter in the password field both submit; Enter in the id field
            // only moves focus to the password.
            _loginView.LoginButton.OnClickAsObservable().Subscribe(_ => TryLogin()).AddTo(gameObject);
            _loginView.InputFieldId.OnDone.AsObservable().Subscribe(_ => _loginView.InputFieldPassword.Select()).AddTo(gameObject);
            _loginView.InputFieldPassword.OnDone.AsObservable().Subscribe(_ => TryLogin()).AddTo(gameObject);
            // Close asks to quit the application instead of hiding the popup.
            _loginView.CloseButton.OnClickAsObservable().Subscribe(_ => LobbySceneManager.QuitApplicationAsk()).AddTo(gameObject);

            _loginView.NewAccountButton.OnClickAsObservable().Subscribe(_ =>
            {
                // config was read once at Initialize; all these handlers use that same object.
                if (!config.IsInternalInterlocking)
                {
                    Application.OpenURL(config.SignupUrl);
                    return;
                }

                // The new account's id goes into the id field, as in the mobile login.
                System.Action<string> complete = id => { _loginView.InputFieldId.text = id; _loginView.InputFieldPassword.text = string.Empty; };
                // Korea gets its own sign-up popup with fixed identity values; every other target
                // uses the global one.
                if (ServiceProvider.Instance.PublishTarget.Equals(PublishTarget.Korea))
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.SignUpKorea, new UIPopupSignUpKorea.SignUpData { Di = string.Empty, Name = "PcTest", BirthDay = "19740101", CompleteAction = complete });
                else
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.SignUpGlobal, new UIPopupSignUpGlobal.SignUpData { CompleteAction = complete });
            }).AddTo(gameObject);

            _loginView.ForgotPasswordButton.OnClickAsObservable().Subscribe(_ =>
            {
                if (!config.IsInternalInterlocking)
                {
                    Application.OpenURL(config.ForgotPasswordUrl);
                }
                else if (ServiceProvider.Instance.PublishTarget.Equals(PublishTarget.Global))
                {
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.ForgotPassword);
                }
                else
                {
                    SystemAlert.SetMessage("AlertLabel", "NOT_SUPPORTED_Environment", ButtonType.Ok).SetDialog(DialogType.Modal);
                }
            }).AddTo(gameObject);

            // The terms button shows only with internal interlocking and a non-empty TermsUrl; a
            // click opens that address in a web view popup.
            var hasTerms = config.IsInternalInterlocking && !string.IsNullOrEmpty(config.TermsUrl);
            _loginView.PolicyButton.gameObject.SetActive(hasTerms);
            _loginView.PolicyButton.OnClickAsObservable().Subscribe(_ =>
            {
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.WebViewBanner, new UIPopupWebView.WebViewData { SendUrl = config.TermsUrl });
            }).AddTo(gameObject);

            // As in the mobile login, the Holdem Club sign-in is wired but its button stays hidden.
            _loginView.HoldemClupLoginButton.gameObject.SetActive(false);
            _loginView.HoldemClupLoginButton.OnClickAsObservable().Subscribe(_ =>
            {
                // The popup gets BrandLogin to call with brand, id, password and platform;
                // BrandLogin ignores the platform.
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.LoginHc, new System.Action<LoginBrandType, string, string, LoginPlatform>(BrandLogin));
            }).AddTo(gameObject);

            _loginView.FacebookLoginButton.gameObject.SetActive(config.IsFacebookOn);
            _loginView.FacebookLoginButton.OnClickAsObservable().Subscribe(_ =>
            {
                // Each click starts a new browser sign-in whose subscription lasts until the
                // GameObject is destroyed; errors are only logged.
                FacebookExtensions.LoginOpenURL()
                    .Subscribe(response => LoginSceneManager.Instance.FacebookLogin(response), ex => UnityEngine.Debug.Log(ex))
                    .AddTo(gameObject);
            }).AddTo(gameObject);

            // WeChat is offered only for the apl brand.
            _loginView.WeChatLoginButton.gameObject.SetActive(BrandType.Equals(LoginBrandType.apl));
            _loginView.WeChatLoginButton.OnClickAsObservable().Subscribe(_ =>
            {
                WeChatExtensions.LoginOpenURL()
                    .Subscribe(response => LoginSceneManager.Instance.WeChatWebLogin(response.access_token, response.refresh_token), ex => UnityEngine.Debug.Log(ex))
                    .AddTo(gameObject);
            }).AddTo(gameObject);

            // Bound before the list is filled, so when SetLanguageList changes the dropdown's
            // value the handler runs too.
            _loginView.LanguageOption.BindingValueChanged(_loginView.LanguageDropdown);
            _loginView.LanguageOption.SetLanguageList(_loginView.LanguageDropdown);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            // Closes by itself once the session login has delivered the account.
            ManageObjectFacade.HeroModel.HeroAccountInfo.Where(info => info != null)
                .Subscribe(_ => Hide()).AddTo(CancelerObject);
        }

        private void TryLogin()
        {
            var id = _loginView.InputFieldId.text;
            var password = _loginView.InputFieldPassword.text;
            // An empty field takes focus and nothing is sent.
            if (string.IsNullOrEmpty(id))
            {
                _loginView.InputFieldId.Select();
                return;
            }

            if (string.IsNullOrEmpty(password))
            {
                _loginView.InputFieldPassword.Select();
                return;
            }

            BrandLogin(BrandType, id, password, LoginPlatform.Normal);
            // Stored after the login request, which saves the account as remembered, so the
            // choices on the form win.
            ManageObjectFacade.LastSettingInfoModel.SaveAccount(BrandType, _loginView.RememberIdToggle.isOn, _loginView.RememberPwToggle.isOn, id, password, LoginPlatform.Normal);
        }

        private void BrandLogin(LoginBrandType brandType, string id, string password, LoginPlatform platform)
        {
            LoginSceneManager.Instance.BrandLogin(brandType, id, password);
        }
    }
}
