using System;
using UnityEngine;

namespace Assets.Scripts.Network.Tcp.Socket
{
    /// <summary>
    /// Holds one ClientSocket on a game object and runs its callbacks on the main loop: the
    /// connect result, then the received packets through their binders while IsLockNetworkTask is
    /// true (false holds them back until it is set again), then a disconnect.
    /// </summary>
    public class SocketConnector : MonoBehaviour
    {
        public string IpAddress;
        public int Port;

        /// <summary>
        /// true: received packets are dispatched; false: they wait in the queue.
        /// </summary>
        public bool IsLockNetworkTask = true;

        public ClientSocket.DispatchEventFunctor OnConnected;
        public ClientSocket.DispatchEventFunctor OnDisconnected;

        private readonly ClientSocket _socket = new ClientSocket();

        public ClientSocket Socket
        {
            get { return _socket; }
        }

        public void Connect(ClientSocket.DispatchEventFunctor onConnected, ClientSocket.DispatchEventFunctor onDisconnected)
        {
            OnConnected = onConnected;
            OnDisconnected = onDisconnected;
            _socket.Connect(IpAddress, Port);
        }

        public void Close()
        {
            _socket.Close();
        }

        private void Update()
        {
            int result;
            if (_socket.TakeConnectResult(out result) && OnConnected != null)
                OnConnected(result);

            while (IsLockNetworkTask)
            {
                try
                {
                    if (!_socket.DispatchNext())
                        break;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            if (_socket.TakeDisconnectResult(out result) && OnDisconnected != null)
                OnDisconnected(result);
        }

        private void OnDestroy()
        {
            _socket.Close();
        }
    }
}
