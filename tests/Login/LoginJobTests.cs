using System;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.Login;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using Assets.Scripts.WeChat;
using Facebook.Unity;
using Tests.Support;
using Xunit;

namespace Tests.Login
{
    /// <summary>The other ways in, driven through the login managers against the stand-in; each test leaves alice logged in.</summary>
    [Collection("client")]
    public class LoginJobTests
    {
        readonly ClientFixture _f;
        public LoginJobTests(ClientFixture f) { _f = f; }

        static LoginBrandType Brand { get { return ServiceProvider.Instance.LoginBrandType; } }
        static HeroModel Hero { get { return ManageObjectFacade.HeroModel; } }

        /// <summary>Waits for the alert, closes it (without its callback, which would close the session) and puts the session state back.</summary>
        SystemAlert ExpectAlert(string message)
        {
            Assert.True(_f.RunUntil(() => SystemAlert.GetSystemAlert("AlertLabel", message) != null, 10), "no alert " + message);
            return SystemAlert.GetSystemAlert("AlertLabel", message);
        }

        void Restore()
        {
            Hero.LoginState = LoginState.LoggedIntoGame;
            ManageObjectFacade.LastSettingInfoModel.SaveAccount(Brand, true, "alice", "alice123", LoginPlatform.Normal);
        }

        /// <summary>A fresh login of alice, as the first one; the lobby is entered again.</summary>
        void LoginAlice()
        {
            Hero.LoginState = LoginState.Logout;
            LoginSceneManager.Instance.BrandLogin(Brand, "alice", "alice123");
            Assert.True(_f.RunUntil(() => Hero.LoginState == LoginState.LoggedIntoGame && Hero.HeroAccountInfo.Value.Account.NickName == "Alice", 20));
        }

        [Theory]
        [InlineData("account_suspended", "ClientErrorAccountLocked", null)]
        [InlineData("not_found_certification", "NotFoundCertification", "지원되지 않는 플랫폼 입니다.")]
        [InlineData("expired_certification", "ExpiredCertification", "지원되지 않는 플랫폼 입니다.")]
        [InlineData("nobody", "INVALID_USERNAME_OR_PASSWORD", null)]
        public void RefusedLoginShowsItsAlert(string user, string message, string afterOk)
        {
            var session = Hero.HeroAccountInfo.Value;
            MonoInstance<ConnectSystemManager>.Instance.GetToken(Brand, user, "refused1");
            var alert = ExpectAlert(message);
            Assert.Equal(LoginState.Logout, Hero.LoginState);
            if (afterOk != null)
            {
                // The certification web views run only on mobile with regulation on.
                alert.OkButton.onClick.Invoke();
                ExpectAlert(afterOk).DestroyDialog();
            }
            else
                alert.DestroyDialog();
            Restore();
            Assert.Same(session, Hero.HeroAccountInfo.Value);
        }

        [Fact]
        public void GuestExpiryEndsTheGuestAccount()
        {
            LoginSceneManager.Instance.Expire("guest_user01", "<EXPIRE_KEY_PLACEHOLDER>");
            _f.RunUntil(() => false, 1);
            MonoInstance<ConnectSystemManager>.Instance.GetToken(Brand, "guest_user01", "guest01");
            ExpectAlert("INVALID_USERNAME_OR_PASSWORD").DestroyDialog();
            Restore();
        }

        [Fact]
        public void WeChatReportsItCannotRunHere()
        {
            UnityEngine.Object.FindObjectOfType<WeChatManager>().LoginWeChat();
            ExpectAlert("ERR_UN_SUPPORT").DestroyDialog();
            Restore();
        }

        [Fact]
        public void FacebookSignInLogsInWithItsToken()
        {
            FB.StandInToken = "fb-token";
            FB.StandInUserId = "fb1001";
            try
            {
                Hero.LoginState = LoginState.Logout;
                FB.LogInWithReadPermissions(null, result => LoginSceneManager.Instance.FacebookLogin(result.AccessToken));
                Assert.True(_f.RunUntil(() => Hero.LoginState == LoginState.LoggedIntoGame && Hero.HeroAccountInfo.Value.Account.NickName == "Fiona", 20));
                Assert.Equal(LoginPlatform.Facebook, ServiceProvider.Instance.LoginPlatform);
            }
            finally
            {
                FB.StandInToken = FB.StandInUserId = null;
                AccessToken.CurrentAccessToken = null;
                LoginAlice();
            }
        }

        [Fact]
        public void AutoLoginUsesTheSavedAccount()
        {
            var saved = ManageObjectFacade.LastSettingInfoModel.GetSaveAccount(Brand, false);
            Assert.Equal("alice", saved.Id);
            Hero.LoginState = LoginState.Logout;
            var loggingIn = false;
            // Auto login is the mobile login's: the build is mobile while it starts.
            ServiceEnvironmentDescriptions.Instance.ProjectVersion = ProjectVersion.TwoaceM;
            try
            {
                AutoLoginSystem.Instance.CheckAutoLogin((hide, account) => { }, () =>
                {
                    loggingIn = true;
                    LoginSceneManager.Instance.BrandLogin(Brand, saved.Id, saved.Password);
                }, () => { }, () => { });
            }
            finally { ServiceEnvironmentDescriptions.Instance.ProjectVersion = ProjectVersion.TwoacePc; AutoLoginSystem.Instance.Release(); }
            Assert.True(loggingIn);
            Assert.True(_f.RunUntil(() => Hero.LoginState == LoginState.LoggedIntoGame && Hero.HeroAccountInfo.Value.Account.NickName == "Alice", 20));
        }
    }
}
