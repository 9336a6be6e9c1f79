/*
 * Runs an Xmta purchase. After an account token arrives, it builds a purchase page URL from the
 * user id, item id, bundle identifier and a language code derived from the player's country
 * setting, logs it, and opens it. On mobile the page shows in an in-app web view popup, otherwise
 * through Application.OpenURL. Messages posted back from the page are logged and saved to a text
 * file; nothing here calls BillingProxy's callbacks.
 */
using System;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Platform;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;
using Debug = Assets.Scripts.Util.Debug;

namespace Assets.Scripts.Billing
{
    public class XmtaBillingManager : IBillingManager
    {
        /// <summary>
        /// Pending token subscription, replaced on each purchase.
        /// </summary>
        private IDisposable _disposable;

        public void Initialize(System.Collections.Generic.List<ShopItem> itemList)
        {
        }

        public void Purchase(ShopItem item)
        {
            // Cancels any earlier pending token request, so only the latest purchase proceeds;
            // Take(1) then limits PurchaseItem to one run.
            Dispose();
            _disposable = PlatformTokenExtension.GetAccountToken(180)
                .Take(1)
                .Subscribe(token =>
                {
                    PurchaseItem(item, token.HashToken, token.ReverseHashToken);
                });
        }

        private void PurchaseItem(ShopItem item, string hashToken, string reverseHashToken)
        {
            // Both tokens must be non-empty to continue, even though neither goes into the URL
            // built below; otherwise it returns silently.
            if (string.IsNullOrEmpty(hashToken) || string.IsNullOrEmpty(reverseHashToken)) return;
            // The language code comes from the saved game option's country code, not from the
            // device locale.
            var langCode = LocaleInfo.LanguageCodeByCountryCode(ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode);
            var itemPurchasePageurl = PlatformApiDefine.GetItemPurchaseXmtaPageUrl(ItemMarketType.Xmta,
                ManageObjectFacade.HeroModel.UserId, item.Id.ToString(),
                new PurchaseXmtaRequest(NonMonoInstance<ServiceProvider>.Instance.BundleIdentifier, langCode));
            Debug.Log(string.Format("Item Purchase Request ===> XmtaBillingManager.PurchaseItem [itemPurchasePageUrl: {0}]", itemPurchasePageurl));

            if (Application.isMobilePlatform)
            {
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.WebView,
                    new UIPopupWebView.WebViewData
                    {
                        Layout = UIPopupWebView.WebViewData.LayoutType.Default,
                        Title = StringTableHelper.FromStringTable("PurchaseWaiting"),
                        SendUrl = itemPurchasePageurl,
                        ReceivedMessage = uniWeb =>
                        {
                            // Each argument of a page message becomes a key = value line, logged
                            // and written to the file.
                            var s = new System.Text.StringBuilder();
                            foreach (var pairArgs in uniWeb.Message.args)
                            {
                                Debug.Log(pairArgs.Key + " = " + pairArgs.Value);
                                s.AppendLine(pairArgs.Key + " = " + pairArgs.Value);
                            }
                            Debug.Log("================================");
                            SaveFiles.SaveTextField("sprite.txt", s.ToString(), false);
                        }
                    });
            }
            else
            {
                Application.OpenURL(itemPurchasePageurl);
            }
        }

        private void Dispose()
        {
            if (_disposable != null) _disposable.Dispose();
            _disposable = null;
        }
    }
}
