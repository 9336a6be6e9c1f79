/*
 * Drives a purchase message popup that shows the progress and result of buying one ShopItem. Show
 * keeps the item passed in and fills a lazily built preview. It then subscribes to the shared
 * StatePurchase, mapping each state to a description string. While the state is Wait, both buttons
 * are hidden and the inherited background hide check is locked. Close resets the state to None and
 * hides the popup. OK reopens the PurchaseItem sub popup with the same item when the balance was
 * not enough, and otherwise just hides.
 */
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Item;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;
using Debug = Assets.Scripts.Util.Debug;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup
{
	public class UIPopupPurchaseMsg : LobbySub
	{
        [SerializeField] private Button _buttonClose;
        [SerializeField] private Button _buttonOk;
        [SerializeField] private Text _textDesc;
        [SerializeField] private Transform _hideCheckTransform;
        [SerializeField] private UIItemShopItem _uiItemShopItem;
        private UIItemShopItem _purchaseItem;
        [SerializeField] private RectTransform _itemContainerTransform;
        private ShopItem _shopItem;
		private StatePurchase _statePurchase;

		void Start()
		{
			// These clicks are not throttled, unlike the buttons of the PC purchase popup.
			_buttonClose.onClick.AsObservable().Subscribe(_ =>
			{
				OnTapClose();
			}).AddTo(gameObject);

			_buttonOk.onClick.AsObservable().Subscribe(_ =>
			{
				OnTapOk();
			}).AddTo(gameObject);
		}

		public override void Initialize()
        {
            base.Initialize();
            SetHideCheckTransform(_hideCheckTransform);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            // Without a ShopItem argument the previous _shopItem is kept and shown again.
            if (data.Length > 0 && data[0] is ShopItem)
            {
                _shopItem = (ShopItem)data[0];
            }

            // Unity's bool conversion is false for a null or destroyed object, so the preview is
            // built once and then reused.
            if (!_purchaseItem)
            {
                _purchaseItem = CreateShopItem();
            }
            _purchaseItem.SetData(_shopItem);

			Debug.Log("[test] Show" + _shopItem.Name);
			LobbyViewModel.StatePurchase
				.ObserveEveryValueChanged(v => v.Value)
				.Subscribe(state =>
				{
					Debug.Log("[test] StatePurchase" + state);
					// Only Wait sets this. Ready, None and any unlisted state keep the current
					// text and show both buttons.
					var isWaitingState = false;
					switch (state)
					{
						case StatePurchase.Wait:
							_textDesc.text = StringTableHelper.FromStringTable("PurchaseWaiting");
							isWaitingState = true;
							break;
						case StatePurchase.Fail:
							_textDesc.text = StringTableHelper.FromStringTable(_shopItem.MethodType.Equals(ItemPaymentMethod.RUBY) ? "ClientErrorException" : "PurchaseFailed");
							break;
						case StatePurchase.Success:
							_textDesc.text = StringTableHelper.FromStringTable(_shopItem.MethodType.Equals(ItemPaymentMethod.RUBY) ? "ShopExchangeCompleteItem" : "PurchaseComplete");
							break;
						case StatePurchase.NotEnough:
							_textDesc.text = StringTableHelper.FromStringTable("NotEnoughRuby");
							break;
						case StatePurchase.ExceededTheLimit:
							_textDesc.text = StringTableHelper.FromStringTable("ExceededTheLimitOnPurchases");
							break;
					}
                    //wait일땐 버튼이 버튼 활성화 하지 않는다.
                    _buttonClose.gameObject.SetActive(!isWaitingState);
                    _buttonOk.gameObject.SetActive(!isWaitingState);
                    // The inherited hide check follows the same rule and is locked only while
                    // waiting.
                    BackgoundHideCheckLocked = isWaitingState;
                }).AddTo(CancelerObject);
		}

		void OnTapClose()
		{
			LobbyViewModel.StatePurchase.Value = StatePurchase.None;
			Hide();
		}

		void OnTapOk()
		{
			// A balance shortfall offers the purchase popup again for the same item without hiding
			// this popup. Any other state only hides, without resetting the state as OnTapClose
			// does.
			if (LobbyViewModel.StatePurchase.Value.Equals(StatePurchase.NotEnough))
			{
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PurchaseItem, _shopItem);
			}
			else
			{
				Hide();
			}
		}

		/// <summary>
		/// Clones the template and centres it in the container, the same way as the PC purchase
		/// popup's preview.
		/// </summary>
		private UIItemShopItem CreateShopItem()
        {
            var item = Instantiate(_uiItemShopItem);
            item.name = _uiItemShopItem.name;
            item.transform.SetParent(_itemContainerTransform);
            item.transform.localScale = Vector3.one;

            var rt = item.GetComponent<RectTransform>();
            rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0.5f, 0.5f);
            rt.anchoredPosition = Vector2.zero;

            item.gameObject.SetActive(true);

            return item.GetComponent<UIItemShopItem>();
        }
    }
}
