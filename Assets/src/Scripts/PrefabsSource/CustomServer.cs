/*
 * Lets a user point the client at a custom platform URL and game server endpoint from three input
 * fields. Saved values are restored from PlayerPrefs at start. Pressing Apply validates the IP and
 * port, switches the shared environment to Custom and recomputes derived settings. It then
 * persists the fields and refreshes the session socket connector.
 */
using System.Net;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Assets.Scripts.Network.Tcp.Socket;
using Assets.Scripts.Util;
using Debug = Assets.Scripts.Util.Debug;

namespace Assets.Scripts.PrefabsSource
{
    public class CustomServer : MonoBehaviour
    {
        public InputFieldExtension InputPlatform;
        public InputFieldExtension InputIp;
        public InputFieldExtension InputPort;

        public Button ApplyButton;

        private void Start()
        {
            ApplyButton.OnClickAsObservable().Subscribe(_ => ServiceEnvironmentApply()).AddTo(gameObject);

            LoadCustomServer();
        }

        private void LoadCustomServer()
        {
            // The current field text is the fallback, so on a first run the values set on the
            // prefab stay in place.
            InputPlatform.text = PlayerPrefs.GetString("CustomServerPlatformUrl", InputPlatform.text);
            InputIp.text = PlayerPrefs.GetString("CustomServerIp", InputIp.text);
            InputPort.text = PlayerPrefs.GetString("CustomServerPort", InputPort.text);

            Debug.Log(InputPlatform.text);
            Debug.Log(InputIp.text);
            Debug.Log(InputPort.text);
        }

        private void SaveCustomServer()
        {
            PlayerPrefs.SetString("CustomServerPlatformUrl", InputPlatform.text);
            PlayerPrefs.SetString("CustomServerIp", InputIp.text);
            PlayerPrefs.SetString("CustomServerPort", InputPort.text);
        }

        private void ServiceEnvironmentApply()
        {
            int port;
            // An unparsable port or IP aborts silently: nothing is changed or saved.
            if (!int.TryParse(InputPort.text, out port))
                return;

            IPAddress ip;
            if (!IPAddress.TryParse(InputIp.text, out ip))
                return;

            var instance = ServiceEnvironmentScript.Instance;
            var descriptions = ServiceEnvironmentDescriptions.Instance;
            instance.Environment = ServerEnvironmentType.Custom;
            instance.PlatformApiUrl = InputPlatform.text; 
            // Both the script and the descriptions get one address:port string; the Custom branch
            // of UpdateValues splits it on ':' to recover the address and port.
            descriptions.GameServerAddresses = instance.GameServerAddresses = new[] { new IPEndPoint(ip, port).ToString() };
            descriptions.UpdateValues(instance);

            // Saved only after both parses succeed, so PlayerPrefs is written only with values
            // that passed them.
            SaveCustomServer();

            SocketConnectorBuilder.UpdateSessionSocketConnector();
        }
    }
}
