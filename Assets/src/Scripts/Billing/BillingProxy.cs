/*
 * Picks one billing backend per market type and forwards purchases to it, reporting results
 * through two static callback delegates. Initialize must run first: it picks the manager from the
 * market type, platform, server environment and login brand. When no real manager fits, it falls
 * back to one that only shows an alert. Each purchase first resets both delegates, then wires in
 * the caller's callback only for in-app managers.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.Util;
using UnityEngine;
using Debug = Assets.Scripts.Util.Debug;

namespace Assets.Scripts.Billing
{
    /// <summary>
    /// Outcome passed to OnBillingCompleted and OnErrorReceived; the local error handler reads only
    /// ErrorCode and Message.
    /// </summary>
    public class BillingResponse
    {
        public string OrderId;
        public string Receipt;
        public string OrigianlJson;
        public long Time;
        public bool IsSuccess;
        public int ErrorCode;
        public string Message;
    }

    public static class BillingProxy
    {
        /// <summary>
        /// True for the four market types whatever the platform, so it can be true where
        /// GetBillingManager gives null, e.g. AppStore on Android with another login brand.
        /// </summary>
        public static bool IsEnablePurchase(ItemMarketType marketType)
        {
            switch (marketType)
            {
                case ItemMarketType.GooglePlay:
                case ItemMarketType.AppStore:
                case ItemMarketType.Stripe:
                case ItemMarketType.Xmta: return true;
            }

            return false;
        }

        /// <summary>
        /// Set only by Initialize; PurchaseProduct uses it with no null check, so Initialize must
        /// be called before any purchase.
        /// </summary>
        private static IBillingManager _billingManager;

        public static bool Initialize(ItemMarketType itemMarketType, List<ShopItem> shopItemList)
        {
            // A null from GetBillingManager becomes a DummyBillingManager, so unsupported setups
            // still accept purchases and answer with an alert.
            _billingManager = GetBillingManager(itemMarketType) ?? new DummyBillingManager();
            if (_billingManager == null)
            {
                Debug.LogError(string.Format("[BillingProxy::Initialize][ItemMarketType : {0}] Invalid BilllingManager!!", itemMarketType));
                return false;
            }

            OnErrorReceived = ErrorReceived;
            _billingManager.Initialize(shopItemList);
            return true;
        }

        /// <summary>
        /// Google Play and App Store share one branch. It gives an in-app manager on iPhone for the
        /// Liveios or LivePelvinex environments, or on Android for the three listed login brands;
        /// any other case returns null.
        /// </summary>
        private static IBillingManager GetBillingManager(ItemMarketType itemMarketType)
        {
            switch (itemMarketType)
            {
                case ItemMarketType.GooglePlay:
                case ItemMarketType.AppStore:
                    var isAdHocBuildType = Application.platform == RuntimePlatform.IPhonePlayer && (NonMonoInstance<ServiceProvider>.Instance.Environment == PrefabsSource.ServerEnvironmentType.Liveios || NonMonoInstance<ServiceProvider>.Instance.Environment == PrefabsSource.ServerEnvironmentType.LivePelvinex);
                    var isInAppTestType = Application.platform == RuntimePlatform.Android;
                    if (isAdHocBuildType) return new InAppBillingManager();
                    if (isInAppTestType)
                    {
                        var loginBrand = NonMonoInstance<ServiceProvider>.Instance.LoginBrandType;
                        switch (loginBrand)
                        {
                            case PrefabsSource.LoginBrandType.calmevik_glb:
                            case PrefabsSource.LoginBrandType.hc:
                            case PrefabsSource.LoginBrandType.apl:
                                return new InAppBillingManager();
                        }
                    }

                    return null;
                case ItemMarketType.Stripe:
                    return new StripeBillingManager();
                case ItemMarketType.Xmta:
                    return new XmtaBillingManager();
            }

            return null;
        }

        public delegate void ActionLoadStore();

        public static Action<BillingResponse> OnBillingCompleted = null;

        public static Action<BillingResponse> OnErrorReceived;

        public static void DelegateInit()
        {
            OnBillingCompleted = PurchaseCompleted;
            OnErrorReceived = ErrorReceived;
        }

        /// <summary>
        /// Adds rather than replaces, but the next PurchaseProduct resets OnErrorReceived through
        /// DelegateInit, dropping handlers added here before it.
        /// </summary>
        public static void SetError(Action<BillingResponse> onPurchaseError)
        {
            OnErrorReceived += onPurchaseError;
        }

        public static void PurchaseProduct(ShopItem item, Action<BillingResponse> onPurchaseCompleted)
        {
            // Resetting first removes the previous caller's callback from OnErrorReceived, so it
            // does not fire for this purchase.
            DelegateInit();
            // For Stripe, Xmta or dummy managers onPurchaseCompleted is not registered, so only
            // the local handlers stay attached.
            if (_billingManager is IInAppBillingManager)
            {
                OnBillingCompleted = onPurchaseCompleted;
                // A refused purchase reaches the caller too, whose callback shows it (IsSuccess false).
                OnErrorReceived += onPurchaseCompleted;
            }

            _billingManager.Purchase(item);
        }

        #region 구매 성공 처리 핸들러

        private static void ErrorReceived(BillingResponse response)
        {
            Debug.Log(string.Format("{0} : {1}", response.ErrorCode, response.Message));
        }

        /// <summary>
        /// Empty handler that DelegateInit installs as the default completion callback.
        /// </summary>
        private static void PurchaseCompleted(BillingResponse response)
        {
        }

        #endregion 
    }
}
