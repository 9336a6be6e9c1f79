using Assets.Scripts.Common;
using UnityEngine;

namespace Assets.Scripts.Config
{
    /// <summary>
    /// Fixed values of the client.
    /// </summary>
    public static class ClientConstant
    {
        /// <summary>
        /// The reference resolution the UI is laid out for.
        /// </summary>
        public static readonly Vector2 ScreenSize = new Vector2(1280f, 720f);

        /// <summary>
        /// Where the asset bundles are downloaded from: under the platform's address.
        /// </summary>
        public static string AssetBundleDataPath
        {
            get { return string.Format("{0}/AssetBundles", (ServiceProvider.Instance.PlatformUrl ?? string.Empty).TrimEnd('/')); }
        }

        private static int _checkInterval;

        /// <summary>
        /// Seconds to wait before the next poll: 1 s at first, one more each call, up to maxSeconds.
        /// </summary>
        public static int GetCheckInterval(int maxSeconds)
        {
            _checkInterval = Mathf.Min(_checkInterval + 1, maxSeconds);
            return _checkInterval;
        }

        public static void ResetCheckInterval()
        {
            _checkInterval = 0;
        }
    }
}
