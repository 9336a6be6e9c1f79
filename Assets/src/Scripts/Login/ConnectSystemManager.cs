/*
 * A scene singleton that fronts the session connection: Awake builds the session and table connect
 * systems and creates the session socket connector. Most public methods forward to the session
 * system; the table connect methods are empty.
 */
using System;
using Assets.Scripts.Common;
using Assets.Scripts.Network.Tcp.Socket;
using Assets.Scripts.Platform;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Login
{
    public class ConnectSystemManager : MonoInstance<ConnectSystemManager>
    {
        public enum ConnectType
        {
            SessionConnect,
            SessionReconnect,
            TableConnect,
            TableReconnect,
        }

        private SessionConnectSystem _sessionConnectSystem;
        private TableConnectSystem _tableConnectSystem;

        private void Awake()
        {
            _sessionConnectSystem = new SessionConnectSystem();
            _tableConnectSystem = new TableConnectSystem();
            // The connector exists only after Awake, so callers must not reach the session system
            // before then.
            _sessionConnectSystem.CreateSessionSocketConnector();
        }

        public void SetPcLoginCompleteActionCallback(Action loginComplete)
        {
            // PcLobbySceneManager registers its LoginComplete here, and the session system invokes
            // it when a PC login completes.
            _sessionConnectSystem.PcLoginComplete = loginComplete;
        }

        public void SessionSocketClose()
        {
            _sessionConnectSystem.SocketClose();
        }

        public void SetToken(Token token, ConnectType connectType)
        {
            switch(connectType)
            { 
                case ConnectType.SessionConnect:
                case ConnectType.SessionReconnect:
                    // Both session types store the token on the session system, while the table
                    // types store nothing.
                    _sessionConnectSystem.Token = token;
                    break;
                case ConnectType.TableConnect:
                case ConnectType.TableReconnect:
                    break;
            }
        }

        /// <summary>
        /// Session Socket Server에 접속
        /// </summary>
        public void ConnectToSessionServer()
        {
            _sessionConnectSystem.ConnectToServer();
        }

        public void ReconnectToSessionServer()
        {
            // Forwards a reconnect with the argument true.
            _sessionConnectSystem.ReconnectToServer(true);
        }

        public void ConnectToTableServer(SocketConnector socketConnector, ClientSocket.DispatchEventFunctor onConnected)
        {
        }

        public void ReconnectToTableServer()
        {
        }


        public void ReleaseSessionDisconnect()
        {
            _sessionConnectSystem.ReleaseDisconnectCallBack();
        }

        public void GetToken(LoginBrandType brandType, string username, string password)
        {
            _sessionConnectSystem.GetToken(brandType, username, password);
        }

        public void WWWPost(string apiUri, CoreRequest request)
        {
           // Forwards the post with false as the third argument.
           _sessionConnectSystem.WWWPost(apiUri, request, false);
        }
    }
}
