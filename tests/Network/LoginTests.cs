using Assets.Scripts.Common;
using Assets.Scripts.Login;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using Tests.Support;
using Xunit;

namespace Tests.Network
{
    [Collection("client")]
    public class LoginTests
    {
        readonly ClientFixture _client;

        public LoginTests(ClientFixture client) { _client = client; }

        /// <summary>The fixture's login went through the platform's loginTokens and the session server's Login.</summary>
        [Fact]
        public void LoginRoundTripFillsTheHero()
        {
            Assert.Equal(LoginState.LoggedIntoGame, ManageObjectFacade.HeroModel.LoginState);
            Assert.Equal("Alice", ManageObjectFacade.HeroModel.NickName);
        }

        /// <summary>The platform refuses a wrong password with its error code; the right one then logs in again.</summary>
        [Fact]
        public void WrongPasswordIsRefusedWithThePlatformsError()
        {
            var connect = MonoInstance<ConnectSystemManager>.Instance;
            connect.GetToken(ServiceProvider.Instance.LoginBrandType, "alice", "wrong");
            Assert.True(_client.RunUntil(() => SystemAlert.GetSystemAlert("AlertLabel", "INVALID_USERNAME_OR_PASSWORD") != null, 10));
            Assert.Equal(LoginState.Logout, ManageObjectFacade.HeroModel.LoginState);
            SystemAlert.LastClose();

            connect.GetToken(ServiceProvider.Instance.LoginBrandType, "alice", "alice123");
            Assert.True(_client.RunUntil(() => ManageObjectFacade.HeroModel.LoginState == LoginState.LoggedIntoGame, 10));
        }
    }
}
