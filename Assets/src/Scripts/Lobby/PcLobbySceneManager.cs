/*
 * Sets up and runs the PC lobby scene, which also does the work of a splash screen. Awake loads
 * the string and bad-word tables, starts the client config loader and, once the config reports
 * complete, activates the lobby objects and switches the flow to the Home lobby. It also registers
 * LoginComplete with ConnectSystemManager. After login, LoginComplete creates the session socket,
 * binds the protocol handlers, starts a ping timer and reaches InitializeLobby, either directly or
 * through the nickname popup. InitializeLobby then sends the batch of lobby data requests.
 */
using System;
using System.Linq;
using Assets.Scripts.Common;
using Assets.Scripts.Login;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Popup.Lobby;
using Norsatix.Services.Protocol;
using Weltador.Common;
using UniRx;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.Network.Tcp.Socket;
using Assets.Scripts.Services;
using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = Assets.Scripts.Util.Debug;

namespace Assets.Scripts.Lobby
{
    /// <summary>
    /// pc 로비
    /// </summary>
    public class PcLobbySceneManager : LobbySceneManager
    {
        private LoginSceneManager _sceneManager;

        private void Awake()
        {
            ManageObjectFacade.ActiveGlobalObjects();
            // The PC scene is its own splash: it loads the tables and asks for the config itself.
            StringTable.Init("Data/string_table");
            BadWordTable.Init("Data/BadWords");
            ManageObjectFacade.InitClientConfigLoader();

            // Only a true value acts, and it acts each time one arrives; AddTo ties the
            // subscription to this GameObject's lifetime.
            ClientConfigModel.ConfigLoadComplete.Subscribe(on =>
            {
                if (on)
                {
                    InitLobbyScene();
                    SystemLoading.Hide(this);
                    ManageObjectFacade.LobbyViewModel.CurrentLobby.Value = LobbyName.Home;

                    // The flow is only changed when it is not already Lobby, so a repeated
                    // completion does not restart it.
                    if (ManageObjectFacade.FlowManager.CurStyle != PopupStyle.Lobby)
                    {
                        ManageObjectFacade.FlowManager.Change(PopupStyle.Lobby);
                    }
                }
            }).AddTo(gameObject);

            // From here on, the session connect system calls LoginComplete when a PC login
            // finishes.
            ConnectSystemManager.Instance.SetPcLoginCompleteActionCallback(LoginComplete);
        }

        private void LoginComplete()
        {
            // With no account info nothing is set up, but the loading overlay owned by
            // ConnectSystemManager below is still hidden.
            if (ManageObjectFacade.HeroModel.HeroAccountInfo.Value != null)
            {
                SessionSocketConnector = SocketConnectorBuilder.GetSessionSocketConnector();
                // The disconnect handler is attached before the protocols are bound, so a drop
                // during setup still returns to the splash scene.
                SessionSocketConnector.OnDisconnected = OnSessionConnectorDisconnected;

                BindProtocols();
                BindNotifyProtocols();

                if (string.IsNullOrEmpty(ManageObjectFacade.HeroModel.NickName))
                {
                    // An empty nickname first opens the personal setting popup in Inceptive mode,
                    // one frame later, with InitializeLobby passed as its Action argument.
                    Observable.NextFrame().Subscribe(_ => ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PersonalSetting, UIPopupPersonalSetting.SettingType.Inceptive, (Action)InitializeLobby)).AddTo(gameObject);
                }
                else
                {
                    InitializeLobby();
                }

                SessionSocketConnector.IsLockNetworkTask = true;
                // The timer is started with 0 and 10,000 (ten seconds in milliseconds), and the
                // handler is attached right after.
                _statusCheckTimer.Start(0, 10 * 1000);
                _statusCheckTimer.TimerEvent += (timer, o) =>
                {
                    long now = DateTime.UtcNow.Ticks;
                    SocketClientProtocolSender.Instance.Ping(_lastPingTime);
                    // Ticks are 100 ns, so dividing by 10,000 gives milliseconds: 250,000 elapsed
                    // ticks become 25. This times only the Ping call itself, and the next ping
                    // reports it.
                    _lastPingTime = (int)(DateTime.UtcNow.Ticks - now) / 10000;
                };
            }

            SystemLoading.Hide(ConnectSystemManager.Instance.gameObject);
        }

        private void OnSessionConnectorDisconnected(int resultCode)
        {
            // Every disconnect reloads the PC splash scene, whatever the result code.
            SceneManager.LoadScene(SceneNames.SceneSplashPc.ToString());
        }

        public override void InitLobbyScene()
        {
            ManageObjectFacade.ActiveLobbyObjects();
        }

        protected override void InitializeLobby()
        {
            // The small loading overlay is hidden again on the next frame.
            SystemLoading.Show(SystemLoading.LoadingSize.Small, this);
            Observable.NextFrame().Subscribe(loading => SystemLoading.Hide(this)).AddTo(gameObject);

            Debug.Log("PcLobbySceneManager.InitializeLobby");
            // Skip(2).Take(1) runs the request batch exactly once, on the third update after this
            // call.
            Observable.EveryUpdate().Skip(2).Take(1).Subscribe(x =>
            {
                SocketClientProtocolSender.Instance.EnterLobby();
                SocketClientProtocolSender.Instance.GetLobbyPlayers();
                SocketClientProtocolSender.Instance.GetTableTypes();
                SocketClientProtocolSender.Instance.GetBuddyList();
                SocketClientProtocolSender.Instance.GetTables(TableInformationType.Ring);
                // The reconnect information is requested once, one frame after the tourney
                // collection's count first changes.
                ManageObjectFacade.TourneyService.Tourneys.ObserveCountChanged().ThrottleFrame(1).Take(1).Subscribe(_ =>
                {
                    SocketClientProtocolSender.Instance.GetTourneyReconnectInformation();
                }).AddTo(gameObject);
                ManageObjectFacade.TourneyService.TourneyBrands.ObserveEveryValueChanged(v => v).ThrottleFrame(1).Take(1).Subscribe(_ =>
                {
                    SocketClientProtocolSender.Instance.GetTourneyList(ManageObjectFacade.TourneyService.IncludeCompletedTourney.Value);
                }).AddTo(gameObject);
                SocketClientProtocolSender.Instance.GetTourneyBrandList();
                SocketClientProtocolSender.Instance.GetPrivateTableTemplate();
                SocketClientProtocolSender.Instance.GetUserTables();
                SocketClientProtocolSender.Instance.GetGiftList();
                SocketClientProtocolSender.Instance.GetTicketTemplates();
            }).AddTo(gameObject);

            if (ManageObjectFacade.ClientConfigModel.EnableRegulation)
            {
                // The count starts at 0, so the alarm reports 60 minutes first, then 120 when
                // count is 1, and so on.
                Observable.Interval(TimeSpan.FromMinutes(60))
                      .Subscribe(count => PeriodMessage.SetMessage("UseTimeAlarm", StringTableHelper.FromStringTable(TimeSpan.FromMinutes(60 * (count + 1)), false)))
                      .AddTo(gameObject);
            }
        }


        private void OnApplicationQuit()
        {
            // Quitting kills the current process outright.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
    }
}
