using System.IO;
using System.Linq;
using Assets.Scripts.Common;
using UnityEngine;

namespace Assets.Scripts.Util
{
    /// <summary>
    /// Loads an asset by its Resources path: from a downloaded asset bundle named after the
    /// folder when there is one, else from Resources, as ResourceManager does.
    /// </summary>
    public static class ResourcesLoadExtensions
    {
        public static Object Load(this string path)
        {
            return Load<Object>(path);
        }

        public static T Load<T>(this string path) where T : Object
        {
            var folder = (Path.GetDirectoryName(path) ?? string.Empty).Replace('\\', '/').Replace('/', '_').ToLower();
            if (folder.Length > 0 && ABFactorySupport.BundleNames.Any(bundle => bundle.Contains(folder)))
            {
                var assetBundle = ABFactorySupport.GetAssetBundle(ABFactorySupport.SelectCountryCode.ToString().ToLower(), folder);
                var asset = assetBundle != null ? assetBundle.LoadAsset<T>(Path.GetFileName(path)) : null;
                if (asset != null)
                    return asset;
            }

            return Resources.Load<T>(path);
        }
    }
}
