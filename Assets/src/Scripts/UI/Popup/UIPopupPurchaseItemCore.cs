/*
 * Sends a completed store purchase's receipt to the platform store API and records the outcome in
 * the shared lobby purchase state. SendReceipt Base64-encodes the raw purchase JSON and packs it
 * into a RequestStore together with the bundle identifier and the user's GUID. It then POSTs the
 * request asynchronously. An error sets StatePurchase to Fail, and normal completion sets it to
 * Success. Popups bound to that state then redraw. The subscription is tied to this component's
 * gameObject lifetime through AddTo.
 */
using System;
using System.Text;
using Assets.Scripts.Billing;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Platform;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol.Account;
using Weltador.Common.Utilities;
using UniRx;
using UnityEngine;
using Debug = Assets.Scripts.Util.Debug;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupPurchaseItemCore : LobbySub
    {
        /// <summary>
        /// iOS, Android 공통으로 보내는 영수증 처리
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="marketType"></param>
        /// <param name="orderId"></param>
        /// <param name="originalJson"></param>
        /// <param name="receipt"></param>
        protected void SendReceipt(int itemId, ItemMarketType marketType, string orderId, string originalJson, string receipt)
        {
            // A null originalJson is sent as an empty string. Otherwise its UTF-8 bytes are
            // Base64-encoded, so "{}" is sent as "e30=".
            var parseOriginalJson = originalJson == null ? string.Empty : Convert.ToBase64String(Encoding.UTF8.GetBytes(originalJson));

            var store = new RequestStore(
                itemId,
                marketType.ToString(),
                orderId,
                parseOriginalJson,
                NonMonoInstance<ServiceProvider>.Instance.BundleIdentifier,
                receipt,
                GuidHelper.GetValue(ManageObjectFacade.HeroModel.UserId)
                );

            var apiUri = PlatformApiDefine.Store();
            Debug.Log("[test] apiUri : " + apiUri +"|" + store.itemId +"|" + store.receipt);
            // The response body is only logged. The success state is set in the completion
            // callback, not on the response itself.
            ObservableWWW.Post(apiUri, store.GetBytes(), PlatformApiDefine.GetDefaultHeader())
                .Subscribe(Debug.Log
                , ex =>
                {
                    var wwwEx = (WWWErrorException) ex;
                    var error = ApiException.CreateFromJson(wwwEx.WWW.text);
                    Debug.Log("[test]eee wwwEx.StatusCode : " + wwwEx.StatusCode + "|" + error);

                    // Fail is set before the switch, so every error marks the purchase failed
                    // whatever its result code. Only ALREADY_PURCHASED_ORDER adds a modal alert on
                    // top.
                    ManageObjectFacade.LobbyViewModel.StatePurchase.Value = StatePurchase.Fail;
                    switch (error.ResultCode)
                    {
                        case PlatformResultCode.ALREADY_PURCHASED_ORDER:
                            {
                                SystemAlert.SetMessage("AlertLabel", "ALREADY_PURCHASED_ORDER", ButtonType.Ok
                                ).SetDialog(DialogType.Modal);

                                break;
                            }
                    }
                }
                , () =>
                {
                    Debug.Log("[test]onCompleted ");
                    
                    // This runs only if the POST finished without an error, which makes it the
                    // single place this path reports Success.
                    ManageObjectFacade.LobbyViewModel.StatePurchase.Value = StatePurchase.Success;
                }
                ).AddTo(gameObject);
        }


    }
}
