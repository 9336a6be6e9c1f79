/*
 * Decides whether the login screen should log in automatically from the account saved for the
 * current brand, and runs the matching platform callback. For Facebook and WeChat, it waits until
 * the platform reports its initialization. Failure paths change the saved account so that later
 * checks stop: a bad password blanks the platform, and a logout blanks the whole account. Almost
 * every public method returns at once for the TwoacePc project version. Pending waits live in
 * _dispose and are cancelled by Release or by the next check.
 */
using System;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI.Popup.Login;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Login
{
    public class AutoLoginSystem : NonMonoInstance<AutoLoginSystem>
    {
        private SaveAccount _accountInfo;
        private Action<bool, SaveAccount> _changeLoginWindow;
        private CompositeDisposable _dispose;
        private bool _isAccountDuplicateLogin = false;

        private ReactiveProperty<bool> _faceBookIsInitialized = new ReactiveProperty<bool>(false);
        private ReactiveProperty<bool> _weChatIsInitialized = new ReactiveProperty<bool>(false);

        /// <summary>
        /// 로그인 창이 유효한지, 딜레이가 없어 첫 화면이 로그인을 생략하고 보이니0.x초 후 우선 로그인 수행이 가능한지
        /// </summary>
        public void CheckAutoLogin(Action<bool, SaveAccount> changeLoginWindow, Action brandAutoLogin, Action faceBookAutoLogin, Action wechatAutoLogin)
        {
            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc)) { return; }

            _accountInfo = ManageObjectFacade.LastSettingInfoModel.GetSaveAccount(ServiceProvider.Instance.LoginBrandType, false);
            var loginType = (LoginPlatform)_accountInfo.LastLoginType;

            // The duplicate-login flag is consumed here, so it suppresses only one check.
            if (loginType.Equals(LoginPlatform.None) || _isAccountDuplicateLogin)
            {
                _isAccountDuplicateLogin = false;
                return;
            }

            if (_accountInfo == null) { return; }
            // All three callbacks are required, even though only the one for the saved platform is
            // used.
            if (brandAutoLogin == null || faceBookAutoLogin == null  || wechatAutoLogin == null) { return; }

            // Earlier platform waits are cancelled first, so a repeated check cannot fire two
            // logins.
            Dispose();

            _dispose = new CompositeDisposable();

            _changeLoginWindow = changeLoginWindow;
            // The window is told true with the account when auto-login starts; AutoLoginFail later
            // sends false.
            changeLoginWindow(true, _accountInfo);
            ManageObjectFacade.HeroModel.RecoveryLoginToken = Guid.Empty;

            switch (loginType)
            {
                case LoginPlatform.Normal:
                    brandAutoLogin();
                    break;
                case LoginPlatform.Facebook:
                    // The Value is watched and only true passes, so the Facebook login runs once
                    // initialization has completed, or as soon as it is seen if it already has.
                    _faceBookIsInitialized.ObserveEveryValueChanged(v => v.Value)
                                        .Where(v => v)
                                        .Subscribe(_ => faceBookAutoLogin())
                                        .AddTo(_dispose);
                    break;
                case LoginPlatform.WeChat:
                    _weChatIsInitialized.ObserveEveryValueChanged(v => v.Value)
                                        .Where(v => v)
                                        .Subscribe(_ => wechatAutoLogin())
                                        .AddTo(_dispose);
                    break;
            }
        }

        /// <summary>
        /// Normal Auto Login이 실패할경우
        /// </summary>
        public void InvalidPassword()
        {
            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc)) { return; }

            if (((LoginPlatform)_accountInfo.LastLoginType).Equals(LoginPlatform.None)) { return; }
            // The id is kept, but the password is emptied and the platform set to None, so the
            // next CheckAutoLogin stops at the None test.
            SetAccountInfo(_accountInfo.Id, string.Empty, LoginPlatform.None);
        }

        public void LogOut()
        {
            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc)) { return; }

            // Both id and password are cleared before the runtime state is reset.
            SetAccountInfo(string.Empty, string.Empty, LoginPlatform.None);
            Release();
        }

        public void AccountDuplicateLogin()
        {
            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc)) { return; }

            // Makes the next CheckAutoLogin return without logging in.
            _isAccountDuplicateLogin = true;
        }

        public void FaceBookOnInitComplete()
        {
            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc)) { return; }

            _faceBookIsInitialized.Value = true;
        }

        public void WeChatOnInitComplete()
        {
            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc)) { return; }

            _weChatIsInitialized.Value = true;
        }

        public void AutoLoginFail()
        {
            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc)) { return; }

            // Nothing happens unless CheckAutoLogin has stored a window callback and account that
            // Release has not cleared.
            if (_changeLoginWindow == null || _accountInfo == null) { return; }
            _changeLoginWindow(false, _accountInfo);
        }

        public void LoadSplashScene()
        {
            SceneManager.LoadScene(SceneNames.SceneSplash.ToString());
        }

        private void SetAccountInfo(string id, string password, LoginPlatform loginPlatform)
        {
            // The account is written and then read back, so _accountInfo matches what was stored.
            ManageObjectFacade.LastSettingInfoModel.SaveAccount(ServiceProvider.Instance.LoginBrandType, true, id, password, loginPlatform);
            _accountInfo = ManageObjectFacade.LastSettingInfoModel.GetSaveAccount(ServiceProvider.Instance.LoginBrandType, false);
        }

        public void Release()
        {
            _accountInfo = null;
            _changeLoginWindow = null;
            // The init flags are reset, so a later Facebook or WeChat wait needs a fresh
            // init-complete call.
            _faceBookIsInitialized.Value = false;
            _weChatIsInitialized.Value = false;
            Dispose();
        }

        private void Dispose()
        {
            // The null check lets Dispose run repeatedly, both from Release and before each check.
            if (_dispose != null)
            {
                _dispose.Dispose();
                _dispose = null;
            }
        }
    }
}
