/*
 * Connects the game's shop catalogue to the store plugin's in-app purchase client and turns the
 * plugin's results into BillingResponse objects. Initialize must run first: it registers every App
 * Store or Google Play item as a consumable product, pushes those settings to the platforms and
 * opens the billing connection. Purchase then subscribes a one-shot finish handler and starts the
 * store flow. When the store answers, the handler hides the iOS loading overlay, copies
 * platform-specific receipt or error data into a response and hands it to BillingProxy as either a
 * completion or an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Weltador.Holdem;
using SA.Common.Models;
using UnityEngine;

namespace Assets.Scripts.Billing
{
    /// <summary>
    /// InApp purchase를 관리하는 Manager
    /// </summary>
    public class InAppBillingManager : IInAppBillingManager, IBillingManager
    {
        /// <summary>
        /// Maps each registered market product id to its shop item; Dictionary.Add throws on a
        /// repeated key, so each MarketProductId can be added only once per manager instance.
        /// </summary>
        private readonly Dictionary<string, ShopItem> _originItems = new Dictionary<string, ShopItem>();

        /// <summary>
        /// Caches the platform check; null means it has not been evaluated yet.
        /// </summary>
        private bool? _isIos;

        private bool IsIos
        {
            get
            {
                // Evaluated on first access and then reused for the life of the manager.
                if (_isIos == null)
                    _isIos = Application.platform.Equals(RuntimePlatform.IPhonePlayer);
                return (bool)_isIos;
            }
        }

        public void Initialize(List<ShopItem> itemList)
        {
            // Clears the plugin's product list first, so products from an earlier catalogue are
            // not kept alongside the new one.
            UltimateMobileSettings.Instance.InAppProducts.Clear();
            // Only App Store and Google Play items can be bought through the store plugin; items
            // of any other market type are skipped and never reach _originItems.
            foreach (var product in itemList.Where(product => product.MarketType.Equals(ItemMarketType.AppStore) || product.MarketType.Equals(ItemMarketType.GooglePlay)))
            {
                _originItems.Add(product.MarketProductId, product);

				// The same market id is used on both platforms, and every product is registered as
				// consumable, so it can be bought again after each purchase.
				var data = new UM_InAppProduct()
				{
					id = product.MarketProductId,
					IOSId = product.MarketProductId,
					AndroidId = product.MarketProductId,
					Type = UM_InAppType.CONSUMABLE
				};

				UltimateMobileSettings.Instance.AddProduct(data);
            }


			// Must follow the AddProduct loop so that the platform settings include the products
			// just added.
			UM_InAppPurchaseManager.UpdatePlatfromsInAppSettings();

			// The handler is attached before Connect so the connection result is not missed; the
			// handler detaches itself after the first result.
			UM_InAppPurchaseManager.Client.OnServiceConnected += OnBillingConnectFinishedAction;
			UM_InAppPurchaseManager.Client.Connect();
        }

        // 요청
        public void Purchase(ShopItem item)
        {
            // Only iOS shows the small loading overlay; OnPurchaseFlowFinishedAction hides it
            // again.
            if (IsIos)
            {
                SystemLoading.Show<InAppBillingManager>(SystemLoading.LoadingSize.Small, this);
            }

            SocketClientProtocolSender.Instance.ExceptZombieCheck();

            // Removing before adding keeps a single subscription even if Purchase is called again
            // before an earlier flow has finished.
            UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFlowFinishedAction;
            UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFlowFinishedAction;
            UM_InAppPurchaseManager.Client.Purchase(item.MarketProductId); //call from shop list 
            Debug.Log(string.Format("Item Purchase Request ===> InAppBillingManager.Purchase [ProductId: {0}]", item.MarketProductId));
        }

		private void OnPurchaseFlowFinishedAction (UM_PurchaseResult result)
		{
			// Hide runs for every result, including on Android, where no overlay was shown.
			SystemLoading.Hide<InAppBillingManager>(this);
			// Detaches the handler so it fires once per Purchase call.
			UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFlowFinishedAction;
			var response = new BillingResponse { IsSuccess = result.isSuccess };

			if (result.isSuccess)
			{
				Debug.Log(string.Format("Item approval successful ===> InAppBillingManager.OnPurchaseFlowFinishedAction"));
				// On platforms other than iPhone and Android, the success response is sent with
				// only IsSuccess set.
				switch (Application.platform)
				{
					// On iOS the product identifier goes into OrderId and the receipt into
					// Receipt.
					case RuntimePlatform.IPhonePlayer:
						response.OrderId = result.IOS_PurchaseInfo.ProductIdentifier;
						response.Receipt = result.IOS_PurchaseInfo.Receipt; 
						break;						
					// On Android the order id, purchase token, raw purchase JSON and purchase time
					// are all copied into the response.
					case RuntimePlatform.Android:
						response.OrderId = result.Google_PurchaseInfo.OrderId;
						response.Receipt = result.Google_PurchaseInfo.Token;
						response.OrigianlJson = result.Google_PurchaseInfo.OriginalJson;
						response.Time = result.Google_PurchaseInfo.Time;
						break;
				}
				BillingProxy.OnBillingCompleted(response);
			}
			else
			{
				Debug.Log(string.Format("Item approval failed ===> InAppBillingManager.OnPurchaseFlowFinishedAction"));
				switch (Application.platform)
				{
					case RuntimePlatform.IPhonePlayer:
						// An iOS failure that has no error object is reported with the response's
						// default ErrorCode and Message.
						if (result.IOS_PurchaseInfo.Error != null)
						{
							response.ErrorCode = result.IOS_PurchaseInfo.Error.Code;
							response.Message = result.IOS_PurchaseInfo.Error.Message;
						}
						break;
					case RuntimePlatform.Android:
						// Android failures carry the raw response code plus its readable name from
						// BillingResponseCode.
						response.ErrorCode = result.ResponceCode;
						response.Message = BillingResponseCode(result.ResponceCode);
						break;
				}
				BillingProxy.OnErrorReceived(response);
			}
		}

		private void OnBillingConnectFinishedAction (UM_BillingConnectionResult result)
		{

			// The connection result is handled only once; it is logged, and no retry or failure
			// path is started here.
			UM_InAppPurchaseManager.Client.OnServiceConnected -= OnBillingConnectFinishedAction;

			Debug.Log("IsConnected : " + UM_InAppPurchaseManager.Client.IsConnected);

			Debug.Log(result.isSuccess + " : " + result.message);
		}

		/// <summary>
		/// Turns an Android billing response code into its constant name for the error message; for
		/// example, 1 gives "BILLING_RESPONSE_RESULT_USER_CANCELED", and a code not listed, such as
		/// 2, gives "Unknown".
		/// </summary>
		private string BillingResponseCode(int code)
		{
			switch (code)
			{
				case 0: return "BILLING_RESPONSE_RESULT_OK";
				case 1: return "BILLING_RESPONSE_RESULT_USER_CANCELED";
				case 3: return "BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE"; // Billing API version is not supported for the type requested
				case 4: return "BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE";  // Requested product is not avaiable for the purchase
				case 5: return "BILLING_RESPONSE_RESULT_DEVELOPER_ERROR";           // Invalid arguments provided to the API
				case 6: return "BILLING_RESPONSE_RESULT_ERROR";             // Fatal error during the API action
				case 7: return "BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED";
				case 8: return "BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED";

				case -1000: return "BILLINGHELPER_ERROR_BASE";              // Unexpected response code from Google Play Billing
				case -1001: return "BILLINGHELPER_REMOTE_EXCEPTION";        // The Android Interface detected remote exception, check exception stacktrace in console details
				case -1002: return "BILLINGHELPER_BAD_RESPONSE";                // Unexpected type of result sent from Google Play Billing in onActivityResult
				case -1003: return "BILLINGHELPER_VERIFICATION_FAILED";     // The purchase SHA signature verification failed
				case -1004: return "BILLINGHELPER_SEND_INTENT_FAILED";      // The native interface could not start purchase, Google-Play service responded with error, check console details
				case -1005: return "BILLINGHELPERR_USER_CANCELLED";                // The purchase flow was cancelled by the user
				case -1006: return "BILLINGHELPER_UNKNOWN_PURCHASE_RESPONSE"; // Unknown purchase response recieved in handlePurchase(). Typically this error should not occur.
				case -1007: return "BILLINGHELPER_MISSING_TOKEN";               // PurchaseToken is missing for consumable purchase. Shouldn't throw this error in Unity.
				case -1008: return "BILLINGHELPER_UNKNOWN_ERROR";
				case -1009: return "BILLINGHELPER_SUBSCRIPTIONS_NOT_AVAILABLE";
				case -1010: return "BILLINGHELPER_INVALID_CONSUMPTION";     // Failed to consume already-owned product. Attempted consumption of more than the quantity owned.
			}

			return "Unknown";
		}
    }
}
