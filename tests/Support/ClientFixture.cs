// The client and the game server stand-in, started once for the test run: the stand-in in this process on free
// loopback ports, the client's PC build through the Player's scene registry, logged in as alice.
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Support
{
    [CollectionDefinition("client")]
    public class ClientCollection : ICollectionFixture<ClientFixture> { }

    public sealed class ClientFixture : IDisposable
    {
        readonly IDisposable _standIn;
        /// <summary>The stand-in's session address and platform API, for a second client.</summary>
        public readonly string Server, Platform;

        public ClientFixture()
        {
            Application.persistentDataPath = Directory.CreateTempSubdirectory("poker-tests").FullName;
            _standIn = Player.Host.StartStandIn(out Server, out Platform);
            Player.Host.Setup(Server, Platform, ProjectVersion.TwoacePc);
            SceneManager.LoadScene(Player.Host.FirstScene);
            if (!RunUntil(() => IsOpen(PopupStyle.Login), 30))
                throw new InvalidOperationException("the login popup did not open");
            Do("type InputFieldId alice");
            Do("type InputFieldPassword alice123");
            Do("click LoginButton");
            if (!RunUntil(() => ManageObjectFacade.HeroModel.LoginState == LoginState.LoggedIntoGame, 30))
                throw new InvalidOperationException("the login did not finish");
            // The home page's image notice opens with the lobby: kept shut for the day, as a user would.
            if (RunUntil(() => UnityEngine.Object.FindObjectOfType<Assets.Scripts.UI.Popup.UIPopupNotice>() != null, 10))
            {
                Do("toggle _noticeImageView/TodayToggle");
                Do("click _noticeImageView/CloseButton");
            }
        }

        /// <summary>A new login of the account, as the first one; its lobby is entered again.</summary>
        public void LogIn(string name, string password, string nickName)
        {
            ManageObjectFacade.HeroModel.LoginState = LoginState.Logout;
            Assets.Scripts.Login.LoginSceneManager.Instance.BrandLogin(Assets.Scripts.Common.ServiceProvider.Instance.LoginBrandType, name, password);
            Assert.True(RunUntil(() => ManageObjectFacade.HeroModel.LoginState == LoginState.LoggedIntoGame && ManageObjectFacade.HeroModel.HeroAccountInfo.Value.Account.NickName == nickName, 20));
        }

        /// <summary>
        /// Back to the lobby's home page with no table, popup or alert left open by an earlier test: every test
        /// that opens tables starts from here, so one test's failure doesn't become the next one's.
        /// </summary>
        public void Home()
        {
            var tables = ManageObjectFacade.MultiTableManager;
            if (tables.OpenTableCount > 0)
            {
                tables.TerminateOpenedTable();
                RunUntil(() => tables.OpenTableCount == 0, 5);
            }
            while (SystemAlert.LastAlert() != null)
                SystemAlert.LastClose();
            foreach (var popup in ManageObjectFacade.PopupManager.GetPopupListAll().Where(p => p != null && p.IsActive && !(p is PcLobbyBase) && !(p is Assets.Scripts.UI.Popup.UIPopupLobbyPc)).ToList())
                popup.Hide();
            ManageObjectFacade.FlowManager.Change(PopupStyle.Lobby, LobbyName.Home);
            UniRx.MessageBroker.Default.Publish(SubPageMain.SubMainTab.Home);
            RunUntil(() => false, 0.3f);
        }

        /// <summary>Opens the named lobby table at a seat and waits for its buy-in popup.</summary>
        public Assets.Scripts.UI.Popup.UIPopupBuyIn Join(string name, int seat)
        {
            var tables = ManageObjectFacade.LobbyTableListModel.OriginTableForLobbyFromServer;
            Assert.True(RunUntil(() => tables.Values.Any(t => t.Name.Id == name)));
            ManageObjectFacade.MultiTableManager.JoinTableForLobby(tables.Values.First(t => t.Name.Id == name), seat);
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectsOfType<Assets.Scripts.UI.Popup.UIPopupBuyIn>().Any(p => p.IsActive)), name);
            return UnityEngine.Object.FindObjectsOfType<Assets.Scripts.UI.Popup.UIPopupBuyIn>().Last(p => p.IsActive);
        }

        /// <summary>The client's copy of the server's config (a test may lower MaxMultiTableCount, and restores it).</summary>
        public Assets.Scripts.GameDataModels.DefaultConfig ServerConfig
        {
            get
            {
                return ((Assets.Scripts.GameDataModels.DefaultConfigOrigin)typeof(Assets.Scripts.GameDataModels.ClientConfigModel)
                    .GetProperty("DefaultConfigOrigin", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .GetValue(ManageObjectFacade.ClientConfigModel)).DefaultConfig;
            }
        }

        /// <summary>Runs frames until the condition holds or the seconds pass; returns the condition.</summary>
        public bool RunUntil(Func<bool> condition, float seconds = 10)
        {
            var end = Time.realtimeSinceStartup + seconds;
            PlayerLoop.Run(() => condition() || Time.realtimeSinceStartup > end);
            return condition();
        }

        /// <summary>A Player command (click, type, toggle, select, show); fails on an unknown target.</summary>
        public string Do(string command)
        {
            var output = Player.Host.Do(command);
            Assert.DoesNotContain("no active", output);
            return output;
        }

        public bool IsOpen(PopupStyle style)
        {
            return ManageObjectFacade.PopupManager != null &&
                   ManageObjectFacade.PopupManager.GetPopupListAll().Any(p => p != null && p.IsActive && p.GetType().Name.StartsWith("UIPopup" + style));
        }

        /// <summary>No PlayerLoop.Quit: the PC lobby ends the process on quit (PcLobbySceneManager.OnApplicationQuit).</summary>
        public void Dispose()
        {
            _standIn.Dispose();
        }
    }
}
