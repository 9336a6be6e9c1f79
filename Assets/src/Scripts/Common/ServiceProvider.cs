/*
 * Exposes the run's service settings (brand, platform, environment, URLs, game servers) as
 * read-through properties of ServiceEnvironmentDescriptions.Instance. The first read that finds a
 * ServiceEnvironmentScript fills the descriptions from it once. Until a script is found, every
 * read returns the descriptions as they stand and tries the lookup again. GetRandAddress picks one
 * game server endpoint at random from the resulting list.
 */
using System;
using System.Net;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using UnityEngine;
using Random = System.Random;

namespace Assets.Scripts.Common
{
    /// <summary>
    /// The service settings of this run, read from ServiceEnvironmentDescriptions. On first use
    /// the descriptions are derived from the scene's ServiceEnvironmentScript; a Custom environment
    /// without a platform URL or game server takes the ones CustomServer saved.
    /// </summary>
    public class ServiceProvider : NonMonoInstance<ServiceProvider>
    {
        /// <summary>
        /// One generator kept for the provider's lifetime and shared by every GetRandAddress call.
        /// </summary>
        private readonly Random _random = new Random();

        /// <summary>
        /// Set only once Describe runs with a found script, so a missing ServiceEnvironmentScript
        /// leaves it false and the lookup repeats on the next read.
        /// </summary>
        private bool _isDescribed;

        private ServiceEnvironmentDescriptions Descriptions
        {
            get
            {
                var descriptions = ServiceEnvironmentDescriptions.Instance;
                if (!_isDescribed)
                {
                    // Falls back to searching the loaded scene when the static instance is null.
                    var env = ServiceEnvironmentScript.Instance;
                    if (env == null)
                        env = UnityEngine.Object.FindObjectOfType<ServiceEnvironmentScript>();
                    if (env != null)
                    {
                        _isDescribed = true;
                        Describe(descriptions, env);
                    }
                }
                return descriptions;
            }
        }

        private static void Describe(ServiceEnvironmentDescriptions descriptions, ServiceEnvironmentScript env)
        {
            // Only the Custom environment takes saved values; any other environment goes straight
            // to UpdateValues.
            if (env.Environment == ServerEnvironmentType.Custom)
            {
                // An empty URL is replaced by the saved one and written back onto the script; the
                // saved value may itself be empty.
                if (string.IsNullOrEmpty(env.PlatformApiUrl))
                    env.PlatformApiUrl = PlayerPrefs.GetString("CustomServerPlatformUrl", string.Empty);

                if (env.GameServerAddresses == null || env.GameServerAddresses.Length == 0)
                {
                    var ip = PlayerPrefs.GetString("CustomServerIp", string.Empty);
                    var port = PlayerPrefs.GetString("CustomServerPort", string.Empty);
                    // With a saved ip "host" and port "9000" the list becomes {"host:9000"}; with
                    // no saved ip it is an empty array.
                    env.GameServerAddresses = string.IsNullOrEmpty(ip) ? new string[0] : new[] { string.Format("{0}:{1}", ip, port) };
                }

                // The Custom branch of UpdateValues reads the addresses from the descriptions.
                descriptions.GameServerAddresses = env.GameServerAddresses;
            }

            descriptions.UpdateValues(env);
        }

        public ProjectVersion ProjectVersion { get { return Descriptions.ProjectVersion; } }

        public LoginBrandType LoginBrandType { get { return Descriptions.LoginBrandType; } }

        public LoginPlatform LoginPlatform
        {
            get { return Descriptions.LoginPlatform; }
            set { Descriptions.LoginPlatform = value; }
        }

        public ServerEnvironmentType Environment { get { return Descriptions.Environment; } }

        public string EnvironmentName { get { return Descriptions.EnvironmentName; } }

        public bool IsLive { get { return ServerEnvironmentSupport.IsLive(Environment); } }

        public PublishTarget PublishTarget { get { return Descriptions.PublishTarget; } }

        public string BundleIdentifier { get { return Application.identifier; } }

        public string BrandName { get { return LoginBrandType.ToString(); } }

        public string PlatformUrl { get { return Descriptions.PlatformUrl; } }

        public string PlatformApiUrl { get { return Descriptions.PlatformApiUrl; } }

        public string AuthenticationUrl { get { return Descriptions.AuthenticationUrl; } }

        public string PlatformFbLoginForRedirectUri { get { return Descriptions.PlatformFbLoginForRedirectUri; } }

        public string PlatformRedirectUriForWeChatLogin { get { return Descriptions.PlatformRedirectUriForWeChatLogin; } }

        /// <summary>
        /// One of the game servers, picked at random to spread the sessions.
        /// </summary>
        public IPEndPoint GetRandAddress()
        {
            // A null or empty list is reported with the environment name rather than indexed.
            var addresses = Descriptions.GameServerAddressesList;
            if (addresses == null || addresses.Count == 0)
                throw new InvalidOperationException("No game server address for " + EnvironmentName);

            // Next(n) returns 0 to n-1, so with three addresses any of indexes 0, 1 and 2 can be
            // chosen.
            return addresses[_random.Next(addresses.Count)];
        }
    }
}
