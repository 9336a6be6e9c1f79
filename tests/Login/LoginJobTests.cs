/*
 * Drives the client's other login paths through the login managers and popups: refused logins,
 * guest expiry, WeChat, Facebook, auto login, sign-up with a first nickname, password reset and
 * the startup patch download. All tests share one ClientFixture in the "client" collection, whose
 * RunUntil pumps the client until a condition holds or a time limit passes, and whose Do types
 * into, clicks and lists the on-screen UI. Because the session carries over from test to test,
 * each one ends with alice back in: Restore only resets the state and saved account after a
 * refused attempt, while LoginAlice performs a real login when another account took over.
 */
using System;
using System.IO;
using ABFactory;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.Login;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup.Login;
using Assets.Scripts.UI.Popup.PopupView;
using Assets.Scripts.UI.Popup.SignUp;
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

        /// <summary>
        /// Read on each use, so a test that changes the environment sees the current brand.
        /// </summary>
        static LoginBrandType Brand { get { return ServiceProvider.Instance.LoginBrandType; } }
        static HeroModel Hero { get { return ManageObjectFacade.HeroModel; } }

        /// <summary>Waits for the alert, closes it (without its callback, which would close the session) and puts the session state back.</summary>
        SystemAlert ExpectAlert(string message)
        {
            // Waits within the fixture's limit of 10, then looks the alert up again to hand it to
            // the caller, who must close it.
            Assert.True(_f.RunUntil(() => SystemAlert.GetSystemAlert("AlertLabel", message) != null, 10), "no alert " + message);
            return SystemAlert.GetSystemAlert("AlertLabel", message);
        }

        void Restore()
        {
            // A refused attempt leaves the state at Logout; setting it back, without a new login,
            // keeps the earlier session object in place.
            Hero.LoginState = LoginState.LoggedIntoGame;
            // Saves alice again as the account later reads expect, such as the auto login test's
            // GetSaveAccount.
            ManageObjectFacade.LastSettingInfoModel.SaveAccount(Brand, true, "alice", "alice123", LoginPlatform.Normal);
        }

        /// <summary>A fresh login of alice, as the first one; the lobby is entered again.</summary>
        void LoginAlice()
        {
            // Set first so the wait below can only succeed once the new login completes; the
            // nickname check proves alice's account info, not another's, was loaded.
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
            // Kept to prove a refused login does not replace the logged-in session.
            var session = Hero.HeroAccountInfo.Value;
            // Each user of the data rows is refused by the server with the message of its row.
            MonoInstance<ConnectSystemManager>.Instance.GetToken(Brand, user, "refused1");
            var alert = ExpectAlert(message);
            Assert.Equal(LoginState.Logout, Hero.LoginState);
            // The certification rows show a second alert after OK, carrying the text in afterOk.
            if (afterOk != null)
            {
                // The certification web views run only on mobile with regulation on.
                alert.OkButton.onClick.Invoke();
                ExpectAlert(afterOk).DestroyDialog();
            }
            else
                alert.DestroyDialog();
            // Restore runs only after the alerts are closed, so the session state is set back
            // last.
            Restore();
            Assert.Same(session, Hero.HeroAccountInfo.Value);
        }

        [Fact]
        public void GuestExpiryEndsTheGuestAccount()
        {
            // Expires guest_user01, then runs the client for one full period (the condition is
            // never true) so the expiry completes before the next login.
            LoginSceneManager.Instance.Expire("guest_user01", "<EXPIRE_KEY_PLACEHOLDER>");
            _f.RunUntil(() => false, 1);
            // The expired guest's credentials are now refused like an unknown user.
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
            // Sets the token and user id FB hands back for this login; the finally clears them so
            // later tests see no Facebook session.
            FB.StandInToken = "fb-token";
            FB.StandInUserId = "fb1001";
            try
            {
                Hero.LoginState = LoginState.Logout;
                // The callback passes the result's access token on to the game's Facebook login,
                // which here logs in the account named Fiona.
                FB.LogInWithReadPermissions(null, result => LoginSceneManager.Instance.FacebookLogin(result.AccessToken));
                Assert.True(_f.RunUntil(() => Hero.LoginState == LoginState.LoggedIntoGame && Hero.HeroAccountInfo.Value.Account.NickName == "Fiona", 20));
                Assert.Equal(LoginPlatform.Facebook, ServiceProvider.Instance.LoginPlatform);
            }
            finally
            {
                FB.StandInToken = FB.StandInUserId = null;
                AccessToken.CurrentAccessToken = null;
                // Fiona is logged in at this point, so alice needs a real login, not just Restore.
                LoginAlice();
            }
        }

        [Fact]
        public void AutoLoginUsesTheSavedAccount()
        {
            // Expects the account that Restore and LoginAlice save.
            var saved = ManageObjectFacade.LastSettingInfoModel.GetSaveAccount(Brand, false);
            Assert.Equal("alice", saved.Id);
            Hero.LoginState = LoginState.Logout;
            var loggingIn = false;
            // Auto login is the mobile login's: the build is mobile while it starts.
            ServiceEnvironmentDescriptions.Instance.ProjectVersion = ProjectVersion.TwoaceM;
            try
            {
                // Of the four callbacks only the second is used: it marks that auto login chose to
                // log in and performs that login with the saved id and password.
                AutoLoginSystem.Instance.CheckAutoLogin((hide, account) => { }, () =>
                {
                    loggingIn = true;
                    LoginSceneManager.Instance.BrandLogin(Brand, saved.Id, saved.Password);
                }, () => { }, () => { });
            }
            finally { ServiceEnvironmentDescriptions.Instance.ProjectVersion = ProjectVersion.TwoacePc; AutoLoginSystem.Instance.Release(); }
            // Checked before any frame runs, so CheckAutoLogin must call the login callback before
            // it returns.
            Assert.True(loggingIn);
            Assert.True(_f.RunUntil(() => Hero.LoginState == LoginState.LoggedIntoGame && Hero.HeroAccountInfo.Value.Account.NickName == "Alice", 20));
        }
    

        /// <summary>The PC login popup's form; the popup is closed while alice is logged in, its buttons work as when open.</summary>
        static LoginView LoginForm { get { return ManageObjectFacade.PopupManager.Get(PopupStyle.Login).GetComponentInChildren<LoginView>(true); } }

        [Fact]
        public void SignUpThenTheNewAccountsNicknameLoadsItsLobby()
        {
            // A fresh address per run, so the sign-up never hits an account made by an earlier
            // run.
            var mail = "new" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            var thrown = 0;
            // Counts exceptions logged while the form is filled in; the handler is removed before
            // the submit, so only the typing and validation are covered.
            UnityEngine.Application.LogCallback count = (m, s, t) => { if (t == UnityEngine.LogType.Exception) thrown++; };
            UnityEngine.Application.logMessageReceived += count;
            LoginForm.NewAccountButton.onClick.Invoke();
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.SignUpGlobal), 3));
            // A field's error shows on its line.
            _f.Do("type EmailField nomail");
            // The show listing prints a field's error as "FieldName/Error: text", taken from the
            // string table.
            Assert.True(_f.RunUntil(() => _f.Do("show").Contains("EmailField/Error: " + StringTableHelper.FromStringTable("ErrorEmailInvalid")), 2));
            _f.Do("type EmailField " + mail);
            _f.Do("type PasswordField abc12345");
            _f.Do("type ConfirmPasswordField abc12345");
            // OK turns interactable only once all three fields pass validation.
            Assert.True(_f.RunUntil(() => UnityEngine.Object.FindObjectOfType<SignUpViewGlobal>().OkButton.interactable, 3));
            UnityEngine.Application.logMessageReceived -= count;
            Assert.Equal(0, thrown);
            _f.Do("click OkButton");
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.SignupComplete), 5));
            Assert.False(_f.IsOpen(PopupStyle.SignUpGlobal));
            // A completed sign-up puts the new address into the login form's id field.
            Assert.Equal(mail, LoginForm.InputFieldId.text);
            _f.Do("click OkButton");
            Assert.False(_f.IsOpen(PopupStyle.SignupComplete));

            // The new account has no nickname: the lobby waits for it. It is checked before it is sent: a bad word, a short one.
            Hero.LoginState = LoginState.Logout;
            LoginSceneManager.Instance.BrandLogin(Brand, mail, "abc12345");
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.PersonalSetting), 20));
            _f.Do("type NickNameField idiot");
            _f.Do("click ApplyButton");
            ExpectAlert("BadWordNickName").DestroyDialog();
            _f.Do("type NickNameField a");
            _f.Do("click ApplyButton");
            Assert.Contains("NickNameField/Error:", _f.Do("show"));
            // A good one closes the popup and the lobby loads: the new account's (empty) buddy list replaces alice's.
            Assert.NotEmpty(ManageObjectFacade.BuddyManager.BuddyList);
            _f.Do("type NickNameField N" + mail.Substring(3, 8));
            _f.Do("click ApplyButton");
            Assert.True(_f.RunUntil(() => !_f.IsOpen(PopupStyle.PersonalSetting) && ManageObjectFacade.BuddyManager.BuddyList.Count == 0, 5));
            LoginAlice();
            // Sign-up left the new address in the form, so alice's credentials are put back for
            // later tests.
            LoginForm.InputFieldId.text = "alice";
            LoginForm.InputFieldPassword.text = "alice123";
        }

        /// <summary>
        /// A known address gets the completion alert; an unknown one (null message) gets the
        /// ForgotPasswordErrorEmail text from the string table.
        /// </summary>
        [Theory]
        [InlineData("alice@example.com", "ForgotPasswordSendEmailComplete")]
        [InlineData("nobody@example.com", null)]
        public void ForgotPasswordAsksForTheResetMail(string mail, string message)
        {
            LoginForm.ForgotPasswordButton.onClick.Invoke();
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.ForgotPassword), 3));
            _f.Do("type EmailField " + mail);
            Assert.True(_f.RunUntil(() => UnityEngine.Object.FindObjectOfType<ForgotPasswordView>().OkButton.interactable, 3));
            _f.Do("click OkButton");
            ExpectAlert(message ?? StringTableHelper.FromStringTable("ForgotPasswordErrorEmail")).DestroyDialog();
            // A found address closes the form; an unknown one leaves it open for another try.
            Assert.Equal(message == null, _f.IsOpen(PopupStyle.ForgotPassword));
            // Hides the form in both cases so the next test starts without it.
            ManageObjectFacade.PopupManager.Hide(PopupStyle.ForgotPassword);
        }

        [Fact]
        public void PatchDownloaderFetchesTheBundlesFromTheStandIn()
        {
            // Adding the component starts the download; the test makes no other call.
            var patch = new UnityEngine.GameObject("PatchDownloader").AddComponent<PatchDownloader>();
            try
            {
                Assert.True(_f.RunUntil(() => patch.IsDone.Value, 10));
                Assert.Equal(ABFactoryDownload.ABDownloadState.Success, patch.AssetBundleDownload.DownLoadState);
                foreach (var bundle in new[] { "common_patch", "en_patch" })
                {
                    Assert.Contains(bundle, ABFactorySupport.BundleNames);
                    // Each saved bundle file must hold the bundle's name, which is what the server
                    // sends as its body.
                    Assert.Equal(bundle, File.ReadAllText(ABFactorySupport.GetSavePath(bundle)));
                }
            }
            finally
            {
                UnityEngine.Object.Destroy(patch.gameObject);
                // Clears the registered bundle names so later tests start with none.
                ABFactorySupport.ClearBundleNames();
            }
        }

        /// <summary>A bundle's revision file left empty (the app stopped while writing it): the startup patch still ends.</summary>
        [Fact]
        public void PatchDownloaderEndsWithAnEmptyRevisionFile()
        {
            // A bundle's revision file sits next to its save path with ".txt" added.
            var revision = ABFactorySupport.GetSavePath("common_patch") + ".txt";
            Directory.CreateDirectory(Path.GetDirectoryName(revision));
            File.WriteAllText(revision, string.Empty);
            var patch = new UnityEngine.GameObject("PatchDownloader").AddComponent<PatchDownloader>();
            try
            {
                Assert.True(_f.RunUntil(() => patch.IsDone.Value, 10));
            }
            finally
            {
                UnityEngine.Object.Destroy(patch.gameObject);
                ABFactorySupport.ClearBundleNames();
                // The empty revision file is removed even if the wait fails.
                File.Delete(revision);
            }
        }

        [Fact]
        public void ForgotPasswordShowsAMalformedAddressesErrorThenSendsAGoodOne()
        {
            // Same form as the test above, here checked for a malformed address before a good one.
            LoginForm.ForgotPasswordButton.onClick.Invoke();
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.ForgotPassword), 3));
            _f.Do("type EmailField nomail");
            Assert.True(_f.RunUntil(() => _f.Do("show").Contains("EmailField/Error: " + StringTableHelper.FromStringTable("ErrorEmailInvalid")), 2));
            _f.Do("type EmailField alice@example.com");
            Assert.True(_f.RunUntil(() => UnityEngine.Object.FindObjectOfType<ForgotPasswordView>().OkButton.interactable, 3));
            _f.Do("click OkButton");
            ExpectAlert("ForgotPasswordSendEmailComplete").DestroyDialog();
        }
    }
}
