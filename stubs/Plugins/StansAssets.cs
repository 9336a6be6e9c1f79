// Stands in for Stan's Assets (Ultimate Mobile, SA.Common): the texture loader does a real HTTP
// load; camera and push are plain (the camera and gallery answer a blank picture, no push service on this platform); the
// billing stand-in has no store and ANSWERS UNPAID: every purchase finishes with isSuccess false.
// Only a test's own call (UM_InAppPurchaseManager.AnswerNextPurchase, internal) can make it answer otherwise.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Tests")]

namespace SA.Common.Pattern
{
    /// <summary>One live component of type T, made on first use and kept across scene loads.</summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<T>();
                }
                return _instance;
            }
        }
    }
}

namespace SA.Common.Models
{
    /// <summary>Loads an image over HTTP into a Texture2D on its own object, then destroys itself.</summary>
    public class WWWTextureLoader : MonoBehaviour
    {
        public static readonly Dictionary<string, Texture2D> LocalCache = new Dictionary<string, Texture2D>();

        /// <summary>The texture, or null when the load failed.</summary>
        public event Action<Texture2D> OnLoad = delegate { };

        public static WWWTextureLoader Create() { return new GameObject("WWWTextureLoader").AddComponent<WWWTextureLoader>(); }

        public void LoadTexture(string url, bool useCache = true)
        {
            Texture2D cached;
            if (useCache && LocalCache.TryGetValue(url, out cached)) Finish(cached);
            else StartCoroutine(Load(url, useCache));
        }

        IEnumerator Load(string url, bool useCache)
        {
            var www = new WWW(url);
            while (!www.isDone) yield return null;
            Texture2D texture = null;
            if (string.IsNullOrEmpty(www.error))
            {
                texture = new Texture2D(2, 2);
                if (!texture.LoadImage(www.bytes)) texture = null;
                else if (useCache) LocalCache[url] = texture;
            }
            Finish(texture);
        }

        void Finish(Texture2D texture)
        {
            OnLoad(texture);
            Destroy(gameObject);
        }
    }
}

public static class Texture2DExtensions
{
    public static Sprite ToSprite(this Texture2D texture)
    {
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}

public class UM_ImagePickResult
{
    public Texture2D image;
}

public class UM_ImageSaveResult
{
    public bool IsSucceeded;
}

/// <summary>A plain camera and gallery: a pick answers a blank picture; a save writes a PNG under persistentDataPath/Gallery.</summary>
public class UM_Camera : SA.Common.Pattern.Singleton<UM_Camera>
{
    public event Action<UM_ImagePickResult> OnImagePicked = delegate { };
    public event Action<UM_ImageSaveResult> OnImageSaved = delegate { };

    public void GetImageFromGallery() { OnImagePicked(new UM_ImagePickResult { image = new Texture2D(256, 256) }); }
    public void GetImageFromCamera() { GetImageFromGallery(); }

    public void SaveImageToGalalry(Texture2D texture)
    {
        var folder = Path.Combine(Application.persistentDataPath, "Gallery");
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".png"), texture.EncodeToPNG());
        OnImageSaved(new UM_ImageSaveResult { IsSucceeded = true });
    }
}

public class UM_PushRegistrationResult
{
    public string deviceId;
    public bool IsSucceeded;
}

/// <summary>No push service here: asking for the device push id answers failed.</summary>
public class UM_NotificationController : SA.Common.Pattern.Singleton<UM_NotificationController>
{
    public static event Action<UM_PushRegistrationResult> OnPushIdLoadResult = delegate { };

    public void RetrieveDevicePushId() { OnPushIdLoadResult(new UM_PushRegistrationResult { IsSucceeded = false }); }
}

/// <summary>No push service here: no message is ever launched or received.</summary>
public class GoogleCloudMessageService : SA.Common.Pattern.Singleton<GoogleCloudMessageService>
{
    public static event Action<string, Dictionary<string, object>> ActionGCMPushLaunched = delegate { };
    public static event Action<string, Dictionary<string, object>> ActionGCMPushReceived = delegate { };

    public void Init() { }
}

public enum UM_InAppType { CONSUMABLE }

public class UM_InAppProduct
{
    public string id, IOSId, AndroidId;
    public UM_InAppType Type;
}

public class UltimateMobileSettings
{
    public static readonly UltimateMobileSettings Instance = new UltimateMobileSettings();
    public readonly List<UM_InAppProduct> InAppProducts = new List<UM_InAppProduct>();
    public void AddProduct(UM_InAppProduct product) { InAppProducts.Add(product); }
}

public class UM_BillingConnectionResult
{
    public bool isSuccess;
    public string message;
}

public class UM_PurchaseError
{
    public int Code;
    public string Message;
}

public class UM_IOSPurchaseInfo
{
    public string ProductIdentifier, Receipt;
    public UM_PurchaseError Error;
}

public class UM_GooglePurchaseInfo
{
    public string OrderId, Token, OriginalJson;
    public long Time;
}

public class UM_PurchaseResult
{
    public bool isSuccess;
    public int ResponceCode;
    public UM_IOSPurchaseInfo IOS_PurchaseInfo = new UM_IOSPurchaseInfo();
    public UM_GooglePurchaseInfo Google_PurchaseInfo = new UM_GooglePurchaseInfo();
}

public class UM_InAppPurchaseManager
{
    /// <summary>The store's "user canceled" code: the purchase was not paid.</summary>
    const int NotPaid = 1;
    static UM_PurchaseResult _testAnswer;

    public static readonly UM_InAppPurchaseManager Client = new UM_InAppPurchaseManager();

    public event Action<UM_BillingConnectionResult> OnServiceConnected = delegate { };
    public event Action<UM_PurchaseResult> OnPurchaseFinished = delegate { };
    public bool IsConnected { get; private set; }

    /// <summary>The products live in UltimateMobileSettings; with no platform store there is nothing to hand them to.</summary>
    public static void UpdatePlatfromsInAppSettings() { }

    /// <summary>For tests only: the next purchase finishes with this result instead of unpaid.</summary>
    internal static void AnswerNextPurchase(UM_PurchaseResult result) { _testAnswer = result; }

    public void Connect()
    {
        IsConnected = true;
        OnServiceConnected(new UM_BillingConnectionResult { isSuccess = true, message = "billing stand-in connected" });
    }

    public void Purchase(string productId)
    {
        var result = _testAnswer ?? new UM_PurchaseResult
        {
            isSuccess = false,
            ResponceCode = NotPaid,
            IOS_PurchaseInfo = new UM_IOSPurchaseInfo { ProductIdentifier = productId, Error = new UM_PurchaseError { Code = NotPaid, Message = "not paid" } }
        };
        _testAnswer = null;
        OnPurchaseFinished(result);
    }
}
