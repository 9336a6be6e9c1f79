/*
 * Builds SocketConnector components and manages one shared session connector, found by a fixed
 * GameObject name. GetSessionSocketConnector looks that object up by name. On first use it creates
 * the object with a random address from ServiceProvider and keeps it across scene loads.
 * UpdateSessionSocketConnector points the existing or newly created connector at a fresh random
 * address.
 */
using Assets.Scripts.Common;
using Assets.Scripts.Network.Tcp.Utils;
using Assets.Scripts.Util;
using UnityEngine;

namespace Assets.Scripts.Network.Tcp.Socket
{
    public static class SocketConnectorBuilder
    {
        private const string SessionSocketConnectorGameObjectName = "session_socket_connector";

        public static SocketConnector Create(string ip, int port, GameObject parentGameObject, SocketLifeCycle lifeCycleOption)
        {
            // The connector is added to the given object, so its lifetime follows that object;
            // Persistent also keeps the object across scene loads, while DependentGameObject
            // leaves it to be destroyed with its scene.
            SocketConnector socketConnector = parentGameObject.AddComponent<SocketConnector>();
            socketConnector.IpAddress = ip;
            socketConnector.Port = port;
            switch (lifeCycleOption)
            {
            case SocketLifeCycle.Persistent:
                Object.DontDestroyOnLoad(parentGameObject);
                break;
            case SocketLifeCycle.DependentGameObject:
                break;
            }
            return socketConnector;
        }

        /// <summary>
        /// get the session socket connector, creating it if it does not exist.
        /// </summary>
        /// <returns>socket connector</returns>
        public static SocketConnector GetSessionSocketConnector()
        {
            var sessionGameObject = GameObject.Find(SessionSocketConnectorGameObjectName);
            // if not exist, generate a new one
            if (sessionGameObject != null)
            {
                // If an object with this name exists but has no SocketConnector, GetComponent
                // returns null and no new connector is created.
                return sessionGameObject.GetComponent<SocketConnector>();
            }
            return CreateSessionSocketConnector();
        }

        /// <summary>
        /// create a session socket connector
        /// </summary>
        private static SocketConnector CreateSessionSocketConnector()
        {
            var sessionGameObject = new GameObject(SessionSocketConnectorGameObjectName);
            var addr = NonMonoInstance<ServiceProvider>.Instance.GetRandAddress();
            return Create(addr.Address.ToString(), addr.Port, sessionGameObject, SocketLifeCycle.Persistent);
        }

        public static void UpdateSessionSocketConnector()
        {
            Assets.Scripts.Util.Debug.Log("UpdateSessionSocketConnector");
            var addr = NonMonoInstance<ServiceProvider>.Instance.GetRandAddress();

            var sessionSocketConnector = GetSessionSocketConnector();
            // Only the stored address and port change here; this method does nothing to a
            // connection that is already open.
            sessionSocketConnector.IpAddress = addr.Address.ToString();
            sessionSocketConnector.Port = addr.Port;
        }
    }
}
