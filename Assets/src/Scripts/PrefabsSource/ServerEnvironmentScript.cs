/*
 * Defines the environment, brand and version choices and turns them into the client's server
 * addresses and URLs. ServiceEnvironmentScript is an inspector-configured component, and the first
 * instance to load is kept across scenes. ServiceEnvironmentDescriptions is a static singleton
 * whose UpdateValues reads such settings and fills the derived fields. For fixed environments a
 * switch picks protocol, host, port, external page URLs and game server endpoints. The platform,
 * API, error-log and Facebook callback URLs, the WeChat redirect and the log threshold are then
 * derived. Custom instead parses its first game server string and hands off to an overload that
 * splits the given API URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Net;
using Assets.Scripts.Platform;

namespace Assets.Scripts.PrefabsSource
{
    public enum ServerEnvironmentType
    {
        Live,

        Liveios,

        LivePelvinex,

        Uat,

        Dev,

        Almebex,

        Grac,
        
        Custom,

        LiveBepo
    }

    public sealed class ServerEnvironmentSupport
    {
        /// <summary>
        /// Only Live, Liveios and Grac count as live. LivePelvinex and Almebex do not.
        /// </summary>
        public static bool IsLive(ServerEnvironmentType type)
        {
            return type == ServerEnvironmentType.Live ||
                   type == ServerEnvironmentType.Liveios ||
                   type == ServerEnvironmentType.Grac;
        }

        public static PublishTarget GetPublishTarget(LoginBrandType type)
        {
            // Only hc maps to the Korea target. Every other brand, including renlebex, gets Global.
            return type == LoginBrandType.hc ? PublishTarget.Korea : PublishTarget.Global;
        }
    }

    public enum PlatformApiVersionType
    {
        v2,
    }

    public enum LogThresholdType
    {
        Info,
        Exception,
        Error
    }

    public enum ProjectVersion
    {
        PublishSight,
        TwoacePc,
        TwoaceM,
        CalmevikPc,
    }

    public enum LoginBrandType
    {
        calmevik,
        hc,
        renlebex,
        calmevik_glb,
        apl,
        almebex,
    }

    public enum DebugRuntimePlatform
    {
        IPhonePlayer,
        WindowsEditor,
        WindowsPlayer,
    }

    public class ServiceEnvironmentScript : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake; null until a ServiceEnvironmentScript has awoken.
        /// </summary>
        public static ServiceEnvironmentScript Instance { get; private set; }
        public PlatformApiVersionType PlatformApiVersion;
        public ServerEnvironmentType Environment;

        public LogThresholdType LogThreshold;

        public ProjectVersion ProjectVersion;
        [SerializeField]
        public LoginBrandType LoginBrandType = LoginBrandType.calmevik;

        public DebugRuntimePlatform DebugRuntimePlatform = DebugRuntimePlatform.WindowsPlayer;

        public string PlatformUrl;
        public string PlatformApiUrl;
        /// <summary>
        /// CustomServer sets this and the descriptions' copy to the same address:port string.
        /// </summary>
        public string[] GameServerAddresses;

        private void Awake()
        {
            if (Instance != null)
            {
                // Prevent duplicate instance, destroy self
                Destroy(gameObject);
            }
            else
            {
                // Keeps the first instance alive across scene loads.
                DontDestroyOnLoad(this);
                Instance = this;
            }
        }
    }

    public class ServiceEnvironmentDescriptions
    {
        /// <summary>
        /// The only instance, since the constructor is private; fields hold defaults until an
        /// UpdateValues call.
        /// </summary>
        public static ServiceEnvironmentDescriptions Instance = new ServiceEnvironmentDescriptions();

        /// <summary>
        /// Set only by the five-argument UpdateValues, from the brand.
        /// </summary>
        public PublishTarget PublishTarget { get; private set; }

        public ServerEnvironmentType Environment;
        public LoginPlatform LoginPlatform;
        public LoginBrandType LoginBrandType;
        public PlatformApiVersionType PlatformApiVersion;
        public ProjectVersion ProjectVersion;
        public string EnvironmentName;
        public string PlatformUrl;
        public string PlatformApiUrl;

        public string AuthenticationUrl;
        public string SpritePurchaseUrl;

        public string PlatformFbLoginForRedirectUri;
        public string PlatformErrorLogUrl;
        public string[] GameServerAddresses;
        /// <summary>
        /// Resolved endpoints; GameServerAddresses is derived from them as strings.
        /// </summary>
        public List<IPEndPoint> GameServerAddressesList;
        public string PlatformRedirectUriForWeChatLogin;

        private ServiceEnvironmentDescriptions()
        {
            ;
        }

        public void UpdateValues(ServiceEnvironmentScript env)
        {
            // Reads environment, brand, project version, API URL and log threshold from the
            // component.
            UpdateValues(env.Environment, env.LoginBrandType, env.ProjectVersion, env.PlatformApiUrl, env.LogThreshold);
        }

        /// <summary>
        /// Serves the Custom path: URLs come from platformApiUrl, and the single game endpoint
        /// comes from ipAddress and port.
        /// </summary>
        public void UpdateValues(ServerEnvironmentType environment, LoginBrandType loginBrandType, ProjectVersion projectVersion, string platformApiUrl, string ipAddress, int port)
        {
            this.Environment = environment;
            this.EnvironmentName = environment.ToString();
            this.LoginBrandType = loginBrandType;
            this.ProjectVersion = projectVersion;

            var domain = platformApiUrl.Split(new string[] { "api" }, StringSplitOptions.None);

            this.PlatformUrl = domain[0];
            this.PlatformApiUrl = platformApiUrl;
            
            this.PlatformErrorLogUrl = domain[0] + "api/error";
            PlatformFbLoginForRedirectUri = string.Format("{0}/account/fb/callback", PlatformApiUrl);

            // A bad or empty address makes IPAddress.Parse throw; the exception is swallowed and
            // both address fields keep their previous values.
            try
            {
                IPEndPoint[] addresses =
                {
                    new IPEndPoint(IPAddress.Parse(ipAddress), port)
                };
                
                this.GameServerAddresses = addresses.Select(e => e.ToString()).ToArray();
                this.GameServerAddressesList = addresses.ToList();
            }
            catch (Exception e)
            {
                ;
            }
        }

        public void UpdateValues(ServerEnvironmentType environment, LoginBrandType loginBrandType, ProjectVersion projectVersion)
        {
            // Passes an empty API URL and the Error threshold; fixed environments ignore the URL
            // because they build it from their host.
            UpdateValues(environment, loginBrandType, projectVersion, String.Empty, LogThresholdType.Error);
        }

        public void UpdateValues(ServerEnvironmentType environment, LoginBrandType loginBrandType, ProjectVersion projectVersion, string platformApiUrl, LogThresholdType logThreshold)
        {
            this.Environment = environment;
            this.EnvironmentName = environment.ToString();
            this.ProjectVersion = projectVersion;
            this.LoginBrandType = loginBrandType;
            // Set before the switch, so the Custom path gets it too.
            this.PublishTarget = ServerEnvironmentSupport.GetPublishTarget(loginBrandType);

            string protocol;
            string host;
            // 8443 is the default port. Grac and Almebex override it with 8000.
            int port = 8443;
            
            switch (this.Environment)
            {
                case ServerEnvironmentType.Dev:
                    protocol = "https://";
                    host = "dev-pv.example";
                    AuthenticationUrl = "https://dev-cs.example/system/module/CheckPlusSafe/checkplus_main.php";
                    SpritePurchaseUrl = "https://dev-crm.example:10080/";

                    GameServerAddressesList = new List<IPEndPoint>()
                    {
                        NetworkHelper.GetIPEndPointByDns("dev-game.example", 6124),
                        NetworkHelper.GetIPEndPointByDns("dev-game.example", 6125)
                    };
                    break;

                case ServerEnvironmentType.Uat:
                    protocol = "https://";
                    host = "uat-pv.example";
                    AuthenticationUrl = "https://uat-cs.example/system/module/CheckPlusSafe/checkplus_main.php";
                    SpritePurchaseUrl = "https://dev-crm.example:10080/";

                    GameServerAddressesList = new List<IPEndPoint>()
                    {
                        NetworkHelper.GetIPEndPointByDns("uat-game.example", 6124)
                    };
                    break;

                case ServerEnvironmentType.Live:
                case ServerEnvironmentType.Liveios:
                case ServerEnvironmentType.LivePelvinex:
                    protocol = "https://";
                    host = "pv.example";
                    AuthenticationUrl = "https://cs.example/system/module/CheckPlusSafe/checkplus_main.php";
                    SpritePurchaseUrl = "https://dev-crm.example:10080/";


                    GameServerAddressesList = new List<IPEndPoint>()
                    {
                        NetworkHelper.GetIPEndPointByDns("live-game.example", 6124),
                    };

                    break;
                case ServerEnvironmentType.Grac:
                    protocol = "http://";
                    host = "203.0.113.10";

                    port = 8000;

                    AuthenticationUrl = "http://203.0.113.10/system/module/CheckPlusSafe/checkplus_main.php";
                    SpritePurchaseUrl = "https://dev-crm.example:10080/";
                    GameServerAddressesList = new List<IPEndPoint>()
                    {
                        new IPEndPoint(IPAddress.Parse("203.0.113.11"), 6124)
                    };
                    break;
                case ServerEnvironmentType.Almebex:
                    protocol = "http://";
                    host = "203.0.113.20";

                    port = 8000;
                    AuthenticationUrl = "https://dev-cs.example/system/module/CheckPlusSafe/checkplus_main.php";
                    SpritePurchaseUrl = "https://dev-crm.example:10080/";
                    GameServerAddressesList = new List<IPEndPoint>()
                    {
                        new IPEndPoint(IPAddress.Parse("203.0.113.21"), 6124)
                    };
                    break;
                case ServerEnvironmentType.Custom:
                    AuthenticationUrl = "https://dev-cs.example/system/module/CheckPlusSafe/checkplus_main.php";
                    SpritePurchaseUrl = "https://dev-crm.example:10080/";
                    // Expects the first entry as "address:port". A null or empty array, a missing
                    // colon or a non-numeric port lands in the catch, which calls the same
                    // overload with an empty address, so only the URLs are updated.
                    try
                    {
                        var ipAndString = GameServerAddresses.Select(s => s.Split(Convert.ToChar(":"))).ToArray();

                        UpdateValues(environment, loginBrandType, projectVersion, platformApiUrl, ipAndString[0][0], int.Parse(ipAndString[0][1]));
                    } catch( Exception e)
                    {
                        UpdateValues(environment, loginBrandType, projectVersion, platformApiUrl, string.Empty, 0);
                    }

                    // Returns here, so the Custom path skips the URL formatting, WeChat redirect
                    // and log threshold below; those keep earlier values.
                    return;

                default:
                    // Unlisted values, LiveBepo among them, throw.
                    throw new InvalidOperationException(string.Format("Invalid environment type: {0}", Environment));
            }

            // The format is {protocol}{host}:{port}/ncl-client; Dev, for example, yields https,
            // its host and port 8443.
            this.PlatformUrl = string.Format("{0}{1}:{2}/ncl-client", protocol, host, port);
            // PlatformApiVersionType has only v2, so this appends /api/v2 to PlatformUrl.
            this.PlatformApiUrl = string.Format("{0}/api/{1}", PlatformUrl, PlatformApiVersion);
            // Same prefix as PlatformUrl with /api/error appended.
            this.PlatformErrorLogUrl = String.Format("{0}{1}:{2}/ncl-client/api/error", protocol, host, port);
            // Built from PlatformApiUrl, so it has to follow the line above.
            PlatformFbLoginForRedirectUri = string.Format("{0}/account/fb/callback", PlatformApiUrl);

            // Produces address:port strings from the endpoints chosen in the switch.
            this.GameServerAddresses = GameServerAddressesList.Select(e => e.ToString()).ToArray();

            // Only Dev, Uat and Live get a WeChat redirect URI. Liveios, LivePelvinex, Grac and
            // Almebex get an empty string.
            switch (Environment)
            {
                case ServerEnvironmentType.Dev:
                case ServerEnvironmentType.Custom:
                    PlatformRedirectUriForWeChatLogin = "http://wx-callback.example/wx/" + loginBrandType + "/callback/dev";
                    break;

                case ServerEnvironmentType.Uat:
                    PlatformRedirectUriForWeChatLogin = "http://wx-callback.example/wx/" + loginBrandType + "/callback/uat";
                    break;

                case ServerEnvironmentType.Live:
                    // Live has no environment suffix, while Dev and Uat append /dev and /uat; the
                    // brand name is part of the path.
                    PlatformRedirectUriForWeChatLogin = "http://wx-callback.example/wx/" + loginBrandType + "/callback";
                    break;

                default:
                    PlatformRedirectUriForWeChatLogin = String.Empty;
                    break;
            }

            // default(LogInfo) is the fallback when no LogInfo member has the threshold's name.
            var logLevel = default(LogInfo);

            try
            {
                // Maps by member name, so Info, Exception and Error each take effect only if
                // LogInfo has a member of the same name.
                logLevel = (LogInfo)Enum.Parse(typeof(LogInfo), logThreshold.ToString());
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("LogInfo parse error: " + logThreshold);
            }
            Logger.Threshold = logLevel;
        }
    }
}
