/*
 * Confirms and carries out the purchase of a single shop item. Show takes a ShopItem as data[0]
 * and fills in its price and description. For non-Platform items under regulation, it keeps OK
 * disabled until a GetPaymentUsageResponse arrives with the monthly limit figures. OK hides the
 * popup and picks a path. Platform items are exchanged through the server after a ruby balance
 * check. Other items are checked against the monthly limit and then paid for through the Grac
 * shortcut or BillingProxy. LobbyViewModel.StatePurchase is moved through Ready, Wait,
 * ExceededTheLimit or None along the way.
 */
using Assets.Scripts.Billing;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.UI.Popup.PopupView;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol;
using Norsatix.Services.Protocol.GameTable;
using System;
using UniRx;
using UnityEngine;
using Debug = Assets.Scripts.Util.Debug;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupPurchaseItem : UIPopupPurchaseItemCore
    {
        private PurchaseItemView _purchaseItemView;

        [SerializeField]
        private Transform _hideCheckTransform;

        private ShopItem _shopItem;
        /// <summary>
        /// Null until the usage response arrives. It is reset to null on each Show that needs the
        /// limit check.
        /// </summary>
        private GetPaymentUsageResponse _paymentUsage;
        private ShopItem _buyShopItem;

        public UIPopupPurchaseItem()
            : base()
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            SetHideCheckTransform(_hideCheckTransform);
            _purchaseItemView = GetComponentInChildren<PurchaseItemView>();

            _purchaseItemView.ButtonClose.onClick.AsObservable().Subscribe(_ =>
            {
                Close();
            }).AddTo(gameObject);

            _purchaseItemView.ButtonCancel.onClick.AsObservable().Subscribe(_ =>
            {
                Close();
            }).AddTo(gameObject);

            _purchaseItemView.ButtonOk.onClick.AsObservable().Subscribe(_ =>
            {
                PurchaseItem(_shopItem);
            }).AddTo(gameObject);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            // Without a ShopItem as the first argument the popup hides itself at once.
            if (data.Length < 1 || !(data[0] is ShopItem))
            {
                Hide();
                return;
            }

            LobbyViewModel.StatePurchase.Value = StatePurchase.Ready;
            _shopItem = (ShopItem)data[0];
            // RUBY prices show as a plain number. Other prices use comma-formatted currency.
            _purchaseItemView.TextPay.text = _shopItem.MethodType == ItemPaymentMethod.RUBY ? _shopItem.SalesPrice.ToString() : StringTableHelper.CurrencyCommaString(_shopItem.SalesPrice, false);
            _purchaseItemView.SetCurrency(_shopItem);

            if (_shopItem.MethodType.Equals(ItemPaymentMethod.RUBY))
            {
                _purchaseItemView.TextDesc.text = StringTableHelper.FromStringTable("ShopExchangeItemDesc", _shopItem.Name);
            }
            else
            {
                _purchaseItemView.TextDesc.text = StringTableHelper.FromStringTable("ShopPurchaseItemDesc", _shopItem.Name);
            }

            // The monthly limit panel appears only for non-Platform items while regulation is
            // enabled.
            if (_shopItem.MarketType.Equals(ItemMarketType.Platform) || !ManageObjectFacade.ClientConfigModel.EnableRegulation)
            {
                _purchaseItemView.TextPayLimitedGameObject.SetActive(false);
                _purchaseItemView.ButtonOk.enabled = true;
            }
            else
            {
                _purchaseItemView.TextPayLimitedGameObject.SetActive(true);
                _purchaseItemView.LoadingGameObject.SetActive(true);
                _purchaseItemView.TextPayLimitedTextFields.SetActive(false);
                // OK stays disabled until the usage arrives, because PurchaseItem reads
                // _paymentUsage for these items.
                _purchaseItemView.ButtonOk.enabled = false;
                _paymentUsage = null;

                // The subscription is made before the request is sent, so the reply cannot arrive
                // unobserved. It is tied to CancelerObject.
                MessageBroker.Default.Receive<GetPaymentUsageResponse>().Subscribe(paymentUsage =>
                {
                    _purchaseItemView.LoadingGameObject.SetActive(false);
                    _purchaseItemView.TextPayLimitedTextFields.SetActive(true);
                    _purchaseItemView.ButtonOk.enabled = true;

                    //Limit
                    _purchaseItemView.TextPayLimitedMonth.text = StringTableHelper.FromStringTable("UIPopupPurchaseItemPayLimited", StringTableHelper.CurrencyCommaString(paymentUsage.MonthlyTotal, false));
                    _purchaseItemView.TextPayLimitedUsed.text = StringTableHelper.FromStringTable("UIPopupPurchaseItemPayLimited", StringTableHelper.CurrencyCommaString(paymentUsage.MonthlyUsage, false));
                    // Remaining equals total minus usage. For example, a total of 50000 with 12000
                    // used shows 38000.
                    _purchaseItemView.TextPayLimited.text = StringTableHelper.FromStringTable("UIPopupPurchaseItemPayLimited", StringTableHelper.CurrencyCommaString(paymentUsage.MonthlyTotal - paymentUsage.MonthlyUsage, false));
                    _paymentUsage = paymentUsage;
                }).AddTo(CancelerObject);

                SocketClientProtocolSender.Instance.GetPaymentUsage();
            }
        }

        private void Close()
        {
            // Cancelling returns the purchase state to None.
            LobbyViewModel.StatePurchase.Value = StatePurchase.None;
            Hide();
        }

        private void PurchaseItem(ShopItem shopItemPurchase)
        {
            _buyShopItem = shopItemPurchase;
            // The popup closes before any check, so a failure alert or limit popup appears on its
            // own.
            Hide();

            if (_buyShopItem.MarketType.Equals(ItemMarketType.Platform))
            {
                if (_buyShopItem.MethodType.Equals(ItemPaymentMethod.RUBY))
                {
                    if ((decimal)ManageObjectFacade.HeroModel.Ruby.Value < _buyShopItem.SalesPrice)
                    {
                        SystemAlert.SetMessage("AlertLabel", "BALANCE_RUBY_NOT_ENOUGH", ButtonType.Ok)
                            .SetDialog(DialogType.Modal);
                        return;
                    }
                }
            }
            else
            {
                if (ManageObjectFacade.ClientConfigModel.EnableRegulation)
                {
                    // For example, usage 45000 plus price 10000 gives 55000. That exceeds a 50000
                    // total, so the limit popup opens instead. A sum exactly equal to the total is
                    // allowed.
                    if (((decimal)_paymentUsage.MonthlyUsage + _buyShopItem.SalesPrice) > (decimal)_paymentUsage.MonthlyTotal)
                    {
                        LobbyViewModel.StatePurchase.Value = StatePurchase.ExceededTheLimit;
                        ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PurchaseMsg, _buyShopItem);
                        return;
                    }
                }
            }

            LobbyViewModel.StatePurchase.Value = StatePurchase.Wait;
            int id = _buyShopItem.Id;
            if (_buyShopItem.MarketType == ItemMarketType.Platform)
            {
                SocketClientProtocolSender.Instance.ItemExchange(id);
                // The result popup opens on the next frame, without waiting for a reply to the
                // exchange request.
                Observable.NextFrame().Subscribe(_
                    => ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PurchaseMsg, _buyShopItem)).AddTo(gameObject);
                return;
            }

            // Markets that BillingProxy does not enable get an alert here. StatePurchase has
            // already been set to Wait.
            if(BillingProxy.IsEnablePurchase(_buyShopItem.MarketType) == false)
            {
                SystemAlert.SetMessage("AlertLabel", "Not Supported MarketType", ButtonType.Ok, null, (_, __) => { })
                .SetDialog(DialogType.Modal);
                return;
            }

            if (NonMonoInstance<ServiceProvider>.Instance.Environment.Equals(ServerEnvironmentType.Grac))
            {
                // In the Grac environment no store purchase runs. A receipt made of fixed strings
                // is sent and the result popup opens at once.
                SendReceipt(id, _buyShopItem.MarketType, "grac_pay", string.Empty, "grac_pay");
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PurchaseMsg, _buyShopItem);
            }
            else
            {
                Debug.Log("[test] BillingProxy.PurchaseProduct " + _buyShopItem.Name);
                BuyItem(_buyShopItem);
            }
        }

        private void BuyItem(ShopItem shopItem)
        {
            // The id is taken before the asynchronous purchase, for use in its callback.
            int purchaseItemId = shopItem.Id;
            BillingProxy.PurchaseProduct(shopItem, (response =>
            {
                Debug.Log("[test] Response : " + response.IsSuccess);
                if (response.IsSuccess)
                {             
                    Debug.Log(string.Format("Item Successful ===> UIPopupPurchaseItem.BuyItem [response]"));
                    // On success the order id, the original JSON and the receipt go to the server,
                    // and the result popup opens.
                    SendReceipt(purchaseItemId, shopItem.MarketType, response.OrderId, response.OrigianlJson, response.Receipt);
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PurchaseMsg, shopItem);
                }
                else
                {
                    SystemAlert.SetMessage("AlertLabel", response.Message, ButtonType.Ok, null, (buttonType, isTimeOut) =>
                    {
                        Debug.Log(response.Message);
                    })
                        .SetDialog(DialogType.Modal);
                }
            }));

            // Registered after PurchaseProduct is started; the error handler only logs.
            BillingProxy.SetError((response =>
            {
                Debug.Log("[test] SetError " + response);
            }));
        }
    }
}
