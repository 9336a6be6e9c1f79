// The host's part of the Unity player (Unity itself is not served anywhere): which root components each scene holds,
// the server settings, the frame loop, and plain text commands from standard input in place of mouse and screen.
extern alias server;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Assets.Scripts.Lobby;
using Assets.Scripts.Login;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI;
using Assets.Scripts.Util;
using Assets.Scripts.WeChat;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static class Host
    {
        const string Usage = "usage: Player (--standin | --server IP:PORT --platform http://IP:PORT/api/v2) [--version TwoacePc|TwoaceM] [--brand NAME] [--log]\n" +
                             "commands: click NAME [PLACE] | type NAME TEXT | toggle NAME | select NAME INDEX | scroll NAME POSITION | show | wait SECONDS | quit";
        static string s_Server, s_PlatformApiUrl;
        static ProjectVersion s_Version;
        static LoginBrandType? s_Brand;

        /// <summary>Registers the scenes the code loads, each with the root components it holds.</summary>
        public static void Setup(string server, string platformApiUrl, ProjectVersion version)
        {
            s_Server = server; s_PlatformApiUrl = platformApiUrl; s_Version = version;
            SceneManager.Register(SceneNames.SceneSplash.ToString(), () => { Environment(); Root("SplashAndLoading", typeof(SplashAndLoading)); });
            SceneManager.Register(SceneNames.SceneLogin.ToString(), () =>
            {
                Environment();
                // The Android build's WeChat manager talks to the WeChat plug-in.
                Root("WeChatManager", s_Version == ProjectVersion.TwoaceM ? typeof(AndroidWeChatManager) : typeof(WeChatManager));
                Root("LoginScene", typeof(LoginSceneManager), typeof(LoginSceneUIMediator));
            });
            SceneManager.Register(SceneNames.SceneLobby.ToString(), () => Root("LobbyScene", typeof(LobbySceneManager)));
            SceneManager.Register(SceneNames.SceneSplashPc.ToString(), () =>
            {
                Environment();
                Root("WeChatManager", typeof(WeChatManager));
                Root("PcLobbyScene", typeof(PcLobbySceneManager), typeof(LoginSceneManager));
            });
        }

        public static string FirstScene { get { return (s_Version == ProjectVersion.TwoaceM ? SceneNames.SceneSplash : SceneNames.SceneSplashPc).ToString(); } }

        /// <summary>The settings object of every scene; a second one destroys itself, so the first one's values hold.</summary>
        static void Environment()
        {
            var env = Root("ServiceEnvironment", typeof(ServiceEnvironmentScript)).GetComponent<ServiceEnvironmentScript>();
            env.Environment = ServerEnvironmentType.Custom;
            env.ProjectVersion = s_Version;
            if (s_Brand != null) env.LoginBrandType = s_Brand.Value;
            env.PlatformApiUrl = s_PlatformApiUrl;
            env.PlatformUrl = s_PlatformApiUrl.Split(new[] { "api" }, StringSplitOptions.None)[0];
            env.GameServerAddresses = new[] { s_Server };
        }

        static GameObject Root(string name, params Type[] components)
        {
            var go = new GameObject(name);
            foreach (var t in components) go.AddComponent(t);
            return go;
        }

        static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

        /// <summary>
        /// Not on screen: a camera or raycaster is off on the object, one of its parents, or beside one of them (an open table
        /// stays active with its own turned off while another table is shown, ClientGameTable.SetEnabled).
        /// </summary>
        static bool Hidden(Transform t)
        {
            for (; t != null; t = t.parent)
                if (t.Cast<Transform>().Append(t).Any(o => o.GetComponents<Behaviour>().Any(b => (b is Camera || b is GraphicRaycaster) && !b.enabled))) return true;
            return false;
        }

        /// <summary>
        /// The newest active component on screen of that type whose object is named NAME, or whose path ends in NAME (A/B/C);
        /// with a place, the one at that place (from 0) among them, in the order show lists them.
        /// </summary>
        static T Find<T>(string name, int place = -1) where T : Component
        {
            var found = UnityEngine.Object.FindObjectsOfType<T>().Where(c => ("/" + PathOf(c.transform)).EndsWith("/" + name) && !Hidden(c.transform));
            if (place < 0) return found.LastOrDefault();
            var order = Order();
            return found.OrderBy(c => order(c.transform), StringComparer.Ordinal).ElementAtOrDefault(place);
        }

        /// <summary>An object's place in the hierarchy, as on screen (ordinal): the roots in theirs, each object's children in theirs.</summary>
        static Func<Transform, string> Order()
        {
            var roots = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToList();
            Func<Transform, string> key = null;
            key = t => t.parent == null ? roots.IndexOf(t).ToString("D6") : key(t.parent) + "/" + t.GetSiblingIndex().ToString("D6");
            return key;
        }

        /// <summary>Runs one command; returns what it prints.</summary>
        public static string Do(string line)
        {
            var a = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) return "";
            string name = a.Length > 1 ? a[1] : "", arg = a.Length > 2 ? a[2] : "";
            switch (a[0])
            {
                case "click":
                    // As a mouse click: to the named button, else to the first object from the named one upwards that takes a click
                    // (`is null`: the object that took it may be destroyed by now); a place after the name picks one of several so named.
                    int place;
                    if (!int.TryParse(arg, out place)) place = -1;
                    var target = Find<Button>(name, place)?.gameObject ?? Find<Transform>(name, place)?.gameObject;
                    // Under the pointer (hovered): the named object and its parents, as a row's list reads it.
                    var pointer = new PointerEventData(EventSystem.current) { hovered = target == null ? new List<GameObject>() : target.GetComponentsInParent<Transform>(true).Select(t => t.gameObject).ToList() };
                    if (ExecuteEvents.ExecuteHierarchy(target, pointer, ExecuteEvents.pointerClickHandler) is null) break;
                    return "";
                case "type":
                    // As a user: the field selected and focused, the text, then Return, which ends the edit.
                    var field = Find<InputField>(name);
                    if (field != null) { field.Select(); field.ActivateInputField(); field.text = arg; Input.PressKey(KeyCode.Return); field.DeactivateInputField(); return ""; }
                    var tmpField = Find<TMP_InputField>(name);
                    if (tmpField == null) break;
                    tmpField.Select(); tmpField.ActivateInputField(); tmpField.text = arg; Input.PressKey(KeyCode.Return); tmpField.DeactivateInputField();
                    return "";
                case "toggle":
                    var toggle = Find<Toggle>(name);
                    if (toggle == null) break;
                    toggle.isOn = !toggle.isOn;
                    return name + " " + (toggle.isOn ? "on" : "off") + "\n";
                case "select":
                    int index;
                    if (!int.TryParse(arg, out index)) return Usage + "\n";
                    var dropdown = Find<Dropdown>(name);
                    if (dropdown != null) { dropdown.value = index; return ""; }
                    var tmpDropdown = Find<TMP_Dropdown>(name);
                    if (tmpDropdown == null) break;
                    tmpDropdown.value = index;
                    return "";
                case "scroll":
                    float to;
                    if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out to)) return Usage + "\n";
                    var scroll = Find<ScrollRect>(name);
                    if (scroll == null) break;
                    // 0 shows the first rows (top, or left), 1 the last; the lists follow through onValueChanged.
                    if (scroll.vertical) scroll.verticalNormalizedPosition = 1 - to; else scroll.horizontalNormalizedPosition = to;
                    return "";
                case "show": return Show();
                default: return Usage + "\n";
            }
            return "no active " + a[0] + " target named " + name + "\n";
        }

        /// <summary>
        /// The active scene, the active objects on screen (in the hierarchy's order) with a text, a control, a click handler or an image's sprite, and the open popups. Each object
        /// goes by the end of its path (PARENT/NAME, longer where another shown object's path ends the same).
        /// </summary>
        static string Show()
        {
            var s = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
            var shown = new List<(Component c, string path, string text)>();
            foreach (var c in UnityEngine.Object.FindObjectsOfType<Component>())
            {
                string text = c is Text t ? t.text : c is TMP_Text tmp ? tmp.text : c is InputField f ? f.text : c is TMP_InputField tf ? tf.text
                    : c is Toggle tg ? (tg.isOn ? "on" : "off") : c is Dropdown d ? d.value.ToString()
                    : c is TMP_Dropdown td ? td.value.ToString() : c is Image img && img.sprite != null ? img.sprite.name : c is IPointerClickHandler ? ""
                    : c is ScrollRect sr ? (sr.vertical ? 1 - sr.verticalNormalizedPosition : sr.horizontalNormalizedPosition).ToString("0.##", CultureInfo.InvariantCulture) : null;
                if (text == null || (text == "" && !(c is IPointerClickHandler)) || Hidden(c.transform)) continue;
                shown.Add((c, "/" + PathOf(c.transform), text));
            }
            var order = Order();
            foreach (var (c, path, text) in shown.OrderBy(o => order(o.c.transform), StringComparer.Ordinal))
            {
                int i = path.LastIndexOf('/', Math.Max(path.LastIndexOf('/') - 1, 0));
                while (i > 0 && shown.Any(o => o.path != path && o.path.EndsWith(path.Substring(i)))) i = path.LastIndexOf('/', i - 1);
                s.Append("  ").Append(c.GetType().Name).Append(' ').Append(path.Substring(Math.Max(i, 0) + 1)).Append(text == "" ? "" : ": " + text.Replace("\n", " ")).Append('\n');
            }
            if (ManageObjectFacade.PopupManager != null)
                foreach (var p in ManageObjectFacade.PopupManager.GetPopupListAll().Where(p => p != null && p.IsActive))
                    s.Append("popup ").Append(p.GetType().Name).Append('\n');
            return s.ToString();
        }

        static string Option(string[] args, string name, string fallback)
        {
            var i = Array.IndexOf(args, name);
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
        }

        public static int Main(string[] args)
        {
            string server = Option(args, "--server", null), platform = Option(args, "--platform", null);
            if (args.Contains("--standin")) StartStandIn(out server, out platform);
            ProjectVersion version;
            LoginBrandType brand = 0;
            if (server == null || platform == null || !Enum.TryParse(Option(args, "--version", "TwoacePc"), out version)
                || (args.Contains("--brand") && !Enum.TryParse(Option(args, "--brand", ""), out brand))) { Console.Error.WriteLine(Usage); return 2; }
            if (args.Contains("--brand")) s_Brand = brand;
            // The mobile build runs as on a phone.
            if (version == ProjectVersion.TwoaceM) Application.platform = RuntimePlatform.Android;
            UnityEngine.Debug.WriteToConsole = args.Contains("--log");
            if (!args.Contains("--log"))
                Application.logMessageReceivedThreaded += (text, stack, type) => { if (type != LogType.Log && type != LogType.Warning) Console.Error.WriteLine(type + ": " + text); };

            Setup(server, platform, version);
            SceneManager.LoadScene(FirstScene);

            // Commands are read on their own thread and run between frames; `wait` holds the next command back while frames run.
            var commands = new BlockingCollection<string>();
            new Thread(() => { string l; while ((l = Console.ReadLine()) != null) commands.Add(l); commands.Add("quit"); }) { IsBackground = true }.Start();
            float resume = 0;
            PlayerLoop.Run(() =>
            {
                string line;
                if (Time.realtimeSinceStartup < resume || !commands.TryTake(out line)) return false;
                var a = line.Trim().Split(' ');
                if (a[0] == "quit") return true;
                float seconds;
                if (a[0] == "wait" && a.Length > 1 && float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) resume = Time.realtimeSinceStartup + seconds;
                else try { Console.Write(Do(line)); } catch (Exception e) { UnityEngine.Debug.LogException(e); } // as Unity logs a throw in an input handler and goes on
                return false;
            });
            PlayerLoop.Quit();
            return 0;
        }

        /// <summary>
        /// Starts the game server stand-in (stubs/GameServer) in this process on free loopback ports; the socket AES key and IV,
        /// unless set already, are fresh random settings shared with it through the environment.
        /// </summary>
        public static IDisposable StartStandIn(out string server, out string platformApiUrl)
        {
            foreach (var setting in new[] { ("POKER_SOCKET_AES_KEY", 32), ("POKER_SOCKET_AES_IV", 16) })
                if (string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable(setting.Item1)))
                    System.Environment.SetEnvironmentVariable(setting.Item1, Convert.ToBase64String(System.Security.Cryptography.RandomNumberGenerator.GetBytes(setting.Item2)));
            int http = FreePort(), session = FreePort(), table = FreePort();
            server = IPAddress.Loopback + ":" + session;
            platformApiUrl = "http://" + IPAddress.Loopback + ":" + http + "/api/v2";
            return server::GameServer.StandIn.Start(http, session, table);
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}
