/*
 * Loads and caches Unity asset bundles from the client save folder, keyed by full file path, and
 * also loads each bundle's dependencies as listed in the platformData manifest. GetAssetBundle
 * resolves a logical name to a bundle file name, either from the registered BundleNames list or by
 * prefixing the selected country code. It then returns the cached bundle or calls LoadAssetBundle.
 * LoadAssetBundle caches the new bundle before loading its dependencies, and on first use it loads
 * the manifest once into the singleton instance. Unload and RemoveAllBundle release bundles and
 * drop them from the cache; all state is static except the manifest, which lives on a persistent
 * GameObject created on demand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using UnityEngine;
using Debug = Assets.Scripts.Util.Debug;

namespace Assets.Scripts.Common
{
    public class ABFactorySupport : MonoBehaviour
    {
        /// <summary>
        /// Created on demand by Instance and kept across scene loads, so the manifest it holds
        /// survives them.
        /// </summary>
        private static ABFactorySupport _instance;
        /// <summary>
        /// Loaded once from the platformData bundle; it stays null if that bundle or its manifest
        /// is missing, and then dependencies are never loaded.
        /// </summary>
        private AssetBundleManifest _abManifest;
        private CountryCode _selectCountryCode = CountryCode.EN;

        /// <summary>
        /// Bundle names starting with this prefix are treated by ResourceManager.GetAssetBundlePath
        /// as shared across countries.
        /// </summary>
        public static string CommonPrefix = "Common";
        /// <summary>
        /// Known bundle file names; GetAssetBundle searches them by substring, so the first match
        /// wins when several names contain the same text.
        /// </summary>
        public static List<string> BundleNames = new List<string>();

        /// <summary>
        /// Builds a project-relative path that includes ServiceProvider's ProjectVersion; for
        /// example, version 3 gives "Assets/Asset_3/AssetBundleDatabase".
        /// </summary>
        public static string PathFtpSaveFileRoot
        {
            get
            {
                return string.Format("Assets/Asset_{0}/AssetBundleDatabase", 
                    NonMonoInstance<ServiceProvider>.Instance.ProjectVersion
                    );
            }
        }

        /// <summary>
        /// A reference wrapper, so Unload can null the bundle held by a cache entry.
        /// </summary>
        private class AssetBundleRef
        {
            public AssetBundle AssetBundle;
        }

        /// <summary>
        /// Keyed by full save path rather than bundle name, so two names that resolve to the same
        /// path share one entry.
        /// </summary>
        private static readonly Dictionary<string, AssetBundleRef> DictAssetBundleRefs =
            new Dictionary<string, AssetBundleRef>();

        public static ABFactorySupport Instance
        {
            get
            {
                // When no instance exists yet, a new GameObject is created and marked
                // DontDestroyOnLoad.
                if (_instance != null) 
                    return _instance;

                Debug.Log("[test]AssetFactorySupport Instance create null ");
                _instance = new GameObject("AssetFactorySupport").AddComponent<ABFactorySupport>();

                DontDestroyOnLoad(_instance.gameObject);

                return _instance;
            }
        }

        /// <summary>
        /// 클라이언트 데이터 루트
        /// </summary>
        public static string PathSaveData { get; private set; }

        public static void ClearBundleNames()
        {
            BundleNames.Clear();
        }

        public static void AddBundleNames(IEnumerable<string> bundleNames)
        {
            foreach (var bundleName in bundleNames)
            {
                // Names already present are skipped, so repeated calls don't add duplicates.
                if (!BundleNames.Contains(bundleName))
                {
                    BundleNames.Add(bundleName);
                }
            }
        }

        public static AssetBundle GetAssetBundle(string prefix, string assetbundleName)
        {
            // Takes the first registered name containing the lower-cased request; for example,
            // "Lobby" matches "enlobby" if that name is listed.
            string selectAssetBundleName = BundleNames.Find((bundle => bundle.Contains(assetbundleName.ToLower())));
            if (selectAssetBundleName == null)
            {
                // Used when nothing matches: the country code plus the requested name, lower-cased
                // and cut at the first dot; with country EN and "Cards.png" this gives "encards".
                string name = string.Format("{0}{1}", SelectCountryCode.ToString().ToLower(), assetbundleName);
                string[] split = name.Split('.');
                selectAssetBundleName = split[0].ToLower();
            }

            string path = GetSavePath(selectAssetBundleName);
            
            var savePath = path;
            AssetBundleRef assetBundleRef;
            
            // A cached bundle is returned as is; only a path not seen before goes to
            // LoadAssetBundle.
            return DictAssetBundleRefs.TryGetValue(savePath, out assetBundleRef) ? assetBundleRef.AssetBundle : LoadAssetBundle(selectAssetBundleName);
        }

        private static AssetBundle LoadAssetBundle(string name)
        {
            string path = GetSavePath(name);

            var savePath = path;
            // Returns null for a path that is already cached; GetAssetBundle checks the cache
            // first, so this branch is normally not reached.
            if (DictAssetBundleRefs.ContainsKey(savePath))
                return null;

            var bundleRef = new AssetBundleRef();

            // LoadFromFile returns null when the file cannot be loaded; the error is logged, but
            // the null entry is still cached, so later requests for this path return null without
            // loading again.
            bundleRef.AssetBundle = AssetBundle.LoadFromFile(path);
            if (bundleRef.AssetBundle == null)
            {
                Debug.LogError("LoadAssetBundle fail : " + path);
            }
				
            // The entry is added before dependencies are loaded, so a dependency that leads back
            // here finds the cached entry instead of loading it again.
            DictAssetBundleRefs.Add(savePath, bundleRef);


            // Loaded only once; every asset in platformData is loaded as a manifest in turn, and
            // the last one is kept.
            if (Instance._abManifest == null)
            {
                AssetBundle assetBundle = AssetBundle.LoadFromFile(GetSavePath("platformData"));
                if(assetBundle != null)
                {
                    string[] allAsset = assetBundle.GetAllAssetNames();
                    foreach(var assetName in allAsset )
                    {
                        Instance._abManifest = assetBundle.LoadAsset<AssetBundleManifest> (assetName);
                        Debug.Log("manifest : " + Instance._abManifest );
                    }
                }
            }


            //의존성이 없을경우에는 _abMainifest 이 비어 있을 것이기 때문에 바로 리턴해준다.
            if (Instance._abManifest == null)
            {
                return bundleRef.AssetBundle;
            }

            // Each dependency goes through GetAssetBundle, which resolves and caches it the same
            // way; the returned bundles are not stored here.
            string[] assetBundleList = Instance._abManifest.GetAllDependencies(name);
            foreach (var assetBundle in assetBundleList)
            {
                GetAssetBundle(SelectCountryCode.ToString().ToLower(), assetBundle);
            }

            return bundleRef.AssetBundle;
        }

        public static void Unload(string name, bool allObjects)
        {
            string path = GetSavePath(name);
            
            var savePath = path;
            AssetBundleRef assetBundleRef;
   
            if (!DictAssetBundleRefs.TryGetValue(savePath, out assetBundleRef))
                return;

            // An entry whose bundle is already null is left in the cache.
            if (assetBundleRef.AssetBundle == null)
                return;
			
            // With allObjects true, objects already loaded from the bundle are destroyed too; with
            // false, they stay alive.
            assetBundleRef.AssetBundle.Unload(allObjects);
            assetBundleRef.AssetBundle = null;
            DictAssetBundleRefs.Remove(savePath);
        }
        
        public static void RemoveAllBundle()
        {
            try
            {
                // Keys is a live view of the dictionary; the loop only changes fields of the
                // entries, and Clear runs after the loop ends.
                Dictionary<string, AssetBundleRef>.KeyCollection keyColl = DictAssetBundleRefs.Keys;
                
                        
                if (keyColl.Count <= 0)
                {
                    return;
                }

                foreach (string key in keyColl)
                {
                    var savePath = key;
                    AssetBundleRef assetBundleRef;
   
                    if (!DictAssetBundleRefs.TryGetValue(savePath, out assetBundleRef))
                        continue;

                    if (assetBundleRef.AssetBundle == null)
                        continue;
			
                    // Unload(true) also destroys every object loaded from these bundles.
                    assetBundleRef.AssetBundle.Unload(true);
                    assetBundleRef.AssetBundle = null;
                }
                DictAssetBundleRefs.Clear();
            }
            catch (Exception ex)
            {
                Debug.Log("RemoveAllBundle error " + ex);
            }
        }

        /// <summary>
        /// 클라이언트 데이터 루트 + 파일 경로
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static string GetSavePath(string @file = "")
        {
            // The root is computed once and cached in PathSaveData; with the default empty file
            // name, the root itself is returned.
            if (string.IsNullOrEmpty(PathSaveData))
            {
                PathSaveData = ClientPathExtentions.GetSavePathRoot();
            }
            return Path.Combine(PathSaveData, file);
        }

        public static CountryCode SelectCountryCode
        {
            // Read from the last saved game option on every call, so a country change takes effect
            // at the next lookup.
            get { return ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode; }
        }
    }
}
