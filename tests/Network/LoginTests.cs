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
            Assert.Equal("alice", ManageObjectFacade.HeroModel.NickName);
        }

        [Fact]
        public void WrongPasswordIsRefusedWithAnAlert()
        {
            var before = SystemAlert.LastAlert();
            MonoInstance<ConnectSystemManager>.Instance.GetToken(ServiceProvider.Instance.LoginBrandType, "alice", "wrong");
            Assert.True(_client.RunUntil(() => SystemAlert.LastAlert() != before, 10));
            SystemAlert.LastClose();
            Assert.Equal(LoginState.LoggedIntoGame, ManageObjectFacade.HeroModel.LoginState);
        }
    }
}
