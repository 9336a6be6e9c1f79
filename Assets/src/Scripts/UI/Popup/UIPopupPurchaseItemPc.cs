/*
 * Drives the PC purchase confirmation popup for one shop item. Show takes a ShopItem, fills the
 * currency icon, price label and a cloned preview, resets the shared StatePurchase to Ready, and
 * binds the view to that state. Pressing OK runs PurchaseItem. Platform items are first checked
 * against the ruby balance when needed and then exchanged over the socket. Other market types go
 * through BillingProxy and, on success, the inherited SendReceipt. The state changes made along
 * the way redraw the description and swap the Cancel/OK pair for the ConfirmOk button. Close,
 * Cancel and ConfirmOk all reset the state to None and hide the popup.
 */
using System;
using Assets.Scripts.Billing;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Item;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol.Account;
using UniRx;
using UnityEngine;
using Debug = Assets.Scripts.Util.Debug;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupPurchaseItemPc : UIPopupPurchaseItemCore
    {
        /// <summary>
        /// Template that CreateShopItem clones once into _itemContainerTransform as the preview.
        /// </summary>
        [SerializeField] private UIItemShopItemPc _originItem;
        [SerializeField] private Button _buttonClose;
        [SerializeField] private Button _buttonOk;
        /// <summary>
        /// Shown only in the result states (Fail, Success, ExceededTheLimit). In Ready and Wait,
        /// ButtonCancel and _buttonOk are shown instead.
        /// </summary>
        [SerializeField] private Button ConfirmOk;
        [SerializeField] private Button ButtonCancel;
        [SerializeField] private TextExtension _textDesc;
        [SerializeField] private Transform _hideCheckTransform;
        [SerializeField] private Transform _itemContainerTransform;

        [SerializeField] private TextExtension _buttonOkText;
        public GameObject CurrencyRuby;
        public GameObject CurrencyChip;

        /// <summary>
        /// The clone of _originItem, created on the first Initialize and reused by every later
        /// Show.
        /// </summary>
        private UIItemShopItemPc _purchaseItem;
        private ShopItem _shopItem;
        private StatePurchase _statePurchase;

        public override void Initialize()
        {
            base.Initialize();
            SetHideCheckTransform(_hideCheckTransform);
            
            // ThrottleFirst lets the first click through and drops further clicks for half a
            // second. On OK this keeps a double tap from starting two purchases.
            _buttonClose.onClick.AsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                .Subscribe(_ => Close())
                .AddTo(gameObject);

            _buttonOk.onClick.AsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                .Subscribe(_ => PurchaseItem())
                .AddTo(gameObject);

            ButtonCancel.onClick.AsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                .Subscribe(_ => Close())
                .AddTo(gameObject);

            ConfirmOk.onClick.AsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                .Subscribe(_ => Close())
                .AddTo(gameObject);

            // Unity's bool conversion is false for a null or destroyed object, so a clone is
            // created only when none is usable.
            if (!_purchaseItem)
            {
                _purchaseItem = CreateShopItem();
            }
            // The preview only displays the item; it must not react to clicks.
            _purchaseItem.ShopItem.interactable = false;
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            // With no ShopItem as the first argument the popup hides again without touching
            // _shopItem or the state.
            if (data.Length < 1 || !(data[0] is ShopItem))
            {
                Hide();
                return;
            }

            _shopItem = (ShopItem)data[0];
            SetCurrency(_shopItem);
            SetPrice(_shopItem);
            _purchaseItem.SetData(_shopItem);
            // Each open starts Ready, so OK and Cancel show again after a finished purchase.
            LobbyViewModel.StatePurchase.Value = StatePurchase.Ready;
            
            // ObserveEveryValueChanged emits the current value on subscribe, so the Ready text and
            // buttons appear at once.
            Binding();
        }

        void SetCurrency(ShopItem shopItem)
        {
            // Platform items show the ruby or chip icon matching MethodType. Other markets show
            // neither icon, because SetPrice puts their currency symbol into the text.
            if (shopItem.MarketType.Equals(ItemMarketType.Platform))
            {
                CurrencyRuby.SetActive(shopItem.MethodType == ItemPaymentMethod.RUBY);
                CurrencyChip.SetActive(shopItem.MethodType == ItemPaymentMethod.CHIP);
            }
            else
            {
                CurrencyRuby.SetActive(false);
                CurrencyChip.SetActive(false);
            }
        }

        void SetPrice(ShopItem shopItem)
        {
            var symbol = String.Empty;
            if (!shopItem.MarketType.Equals(ItemMarketType.Platform))
            {
                symbol = shopItem.CurrencySymbol;
            }
            // RECEIPT items print SalesPrice as is, while other types go through
            // CurrencyCommaString. For example, a non-Platform RECEIPT item with symbol "$" and
            // price 4.99 reads "$4.99".
            var price = shopItem.ItemType == PlatformItemType.RECEIPT ? shopItem.SalesPrice.ToString() : StringTableHelper.CurrencyCommaString(shopItem.SalesPrice);
            _buttonOkText.text = string.Format("{0}{1}", symbol, price);
        }

        void Close()
        {
            // None is set before Hide so the next open or any other observer does not pick up this
            // purchase's result.
            LobbyViewModel.StatePurchase.Value = StatePurchase.None;
            Hide();
        }

        /// <summary>
        /// Maps each StatePurchase value to description text and button visibility. The
        /// subscription is added to CancelerObject.
        /// </summary>
        void Binding()
        {
            LobbyViewModel.StatePurchase
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(state =>
                {
                    switch (state)
                    {
                        case StatePurchase.Ready:
                            // Ruby items are exchanged rather than bought, so they use the
                            // exchange wording. The Fail and Success cases below make the same
                            // split.
                            if (_shopItem.MethodType.Equals(ItemPaymentMethod.RUBY))
                            {
                                _textDesc.text = StringTableHelper.FromStringTable("ShopExchangeItemDesc", _shopItem.Name);
                            }
                            else
                            {
                                _textDesc.text = StringTableHelper.FromStringTable("ShopPurchaseItemDesc", _shopItem.Name);
                            }
                            ButtonCancel.gameObject.SetActive(true);
                            _buttonOk.gameObject.SetActive(true);
                            ConfirmOk.gameObject.SetActive(false);
                            break;
                        case StatePurchase.Wait:
                            _textDesc.text = StringTableHelper.FromStringTable("PurchaseWaiting");
                            ButtonCancel.gameObject.SetActive(true);
                            _buttonOk.gameObject.SetActive(true);
                            ConfirmOk.gameObject.SetActive(false);
                            break;
                        case StatePurchase.Fail:
                            if (_shopItem.MethodType.Equals(ItemPaymentMethod.RUBY))
                            {
                                _textDesc.text = StringTableHelper.FromStringTable("ClientErrorException");
                            }
                            else
                            {
                                _textDesc.text = StringTableHelper.FromStringTable("PurchaseFailed");
                            }
                            ButtonCancel.gameObject.SetActive(false);
                            _buttonOk.gameObject.SetActive(false);
                            ConfirmOk.gameObject.SetActive(true);
                            break;
                        case StatePurchase.Success:
                            if (_shopItem.MethodType.Equals(ItemPaymentMethod.RUBY))
                            {
                                _textDesc.text = StringTableHelper.FromStringTable("ShopExchangeCompleteItem");
                            }
                            else
                            {
                                _textDesc.text = StringTableHelper.FromStringTable("PurchaseComplete");
                            }
                            ButtonCancel.gameObject.SetActive(false);
                            _buttonOk.gameObject.SetActive(false);
                            ConfirmOk.gameObject.SetActive(true);
                            break;
                        case StatePurchase.NotEnough:
                            Hide();
                            SystemAlert.SetMessage("AlertLabel", "BALANCE_RUBY_NOT_ENOUGH", ButtonType.Ok).SetDialog(DialogType.Modal); //메시지 나오기 이전에 구매팝업 팝업이 꺼짐
                            break;
                        case StatePurchase.ExceededTheLimit:
                            _textDesc.text = StringTableHelper.FromStringTable("ExceededTheLimitOnPurchases"); //구매 한도를 초과하셨습니다.
                            ButtonCancel.gameObject.SetActive(false);
                            _buttonOk.gameObject.SetActive(false);
                            ConfirmOk.gameObject.SetActive(true);
                            break;
                    }

                })
                .AddTo(CancelerObject);
        }

        /// <summary>
        /// Starts the purchase for _shopItem. Only Platform items paid in RUBY are checked against
        /// the balance: a price of 500 against 300 rubies sets NotEnough and returns before Wait.
        /// Chip items skip the check.
        /// </summary>
        void PurchaseItem()
        {
            if (_shopItem.MarketType.Equals(ItemMarketType.Platform) && _shopItem.MethodType.Equals(ItemPaymentMethod.RUBY))
            {
                var rubySalesPrice = _shopItem.SalesPrice;
                var rubyHeroMoney = (decimal)ManageObjectFacade.HeroModel.Ruby.Value;

                if (rubyHeroMoney < rubySalesPrice)
                {
                    LobbyViewModel.StatePurchase.Value = StatePurchase.NotEnough;
                    return;
                }
            }

            // Wait is set before either path dispatches, so the view shows the waiting text while
            // the request is out.
            LobbyViewModel.StatePurchase.Value = StatePurchase.Wait;

            var purchaseItemId = _shopItem.Id;

            if (_shopItem.MarketType == ItemMarketType.Platform)
            {
                // Nothing in this method sets a result state for this path, so the view changes
                // only when StatePurchase next changes.
                SocketClientProtocolSender.Instance.ItemExchange(purchaseItemId);
            }
            else
            {
                // For an unsupported market an alert is raised and the method returns, leaving the
                // state at Wait.
                if (!BillingProxy.IsEnablePurchase(_shopItem.MarketType))
                {
                    SystemAlert.SetMessage("AlertLabel", "Not Supported MarketType", ButtonType.Ok, null,
                    (buttonType, isTimeOut) =>
                    {

                    }).SetDialog(DialogType.Modal);
                    return;
                }

                // The popup is hidden before control passes to the store flow.
                Hide();

                BillingProxy.PurchaseProduct(_shopItem, response =>
                {
                    if (response.IsSuccess)
                    {
                        // Success hands the store's order data to SendReceipt, which sets Fail or
                        // Success. A store failure shows its message in an alert and leaves the
                        // state unchanged.
                        SendReceipt(purchaseItemId, _shopItem.MarketType, response.OrderId, response.OrigianlJson, response.Receipt);
                    }
                    else
                    {
                        SystemAlert.SetMessage("AlertLabel", response.Message, ButtonType.Ok, null,
                        (buttonType, isTimeOut) =>
                        {
                            Debug.Log(response.Message);
                        }).SetDialog(DialogType.Modal);
                    }
                });
                
            }
        }

        /// <summary>
        /// Clones the template with its name kept, since Instantiate appends "(Clone)". It centres
        /// the anchors, pivot and position in the container and activates the clone in case the
        /// template is inactive.
        /// </summary>
        private UIItemShopItemPc CreateShopItem()
        {
            var item = Instantiate(_originItem);
            item.name = _originItem.name;
            item.transform.SetParent(_itemContainerTransform);
            item.transform.localScale = Vector3.one;
            var rt = item.GetComponent<RectTransform>();
            rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0.5f, 0.5f);
            rt.anchoredPosition = Vector2.zero;
            item.gameObject.SetActive(true);
            return item.GetComponent<UIItemShopItemPc>();
        }
    }
}
