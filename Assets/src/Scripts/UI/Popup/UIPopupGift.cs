/*
 * Shows the gift box items held by the lobby view model in a recycled list and lets the player
 * claim one item or all of them through the socket sender. Initialize wires the buttons once. Show
 * subscribes to the collection's count and to GiftItemBroker, and Hide disposes those
 * subscriptions. TakeItem plays an animation for each claimed id and removes that item, after
 * which the count subscription resizes the list. A take-all is marked only by the Take All button
 * being non-interactable, and TakeItem reads that state.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using UniRx;

using Norsatix.Services.Protocol.Account;

using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Assets.Scripts.Services;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Item;
using Assets.Scripts.UI.Popup.Gift;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupGift : LobbySub
    {
        /// <summary>
        /// Static, so any code can publish a long[] of ids to it. It reaches TakeItem only while
        /// the popup is shown. A null or empty array re-enables the buttons instead of removing
        /// items.
        /// </summary>
        public static readonly IMessageBroker GiftItemBroker = new MessageBroker();

        [SerializeField]
        private Transform _hideCheckTransform;

        private GiftView _giftView;

        private CompositeDisposable _disposable;

        private List<GiftBoxItem> _giftBoxItem;
        
        public override void Initialize()
        {
            base.Initialize();

            SetHideCheckTransform(_hideCheckTransform);

            _giftView = GetComponentInChildren<GiftView>();
            // The list fills each row by passing its index to UpdateItem, which reads GiftBoxItems
            // at that same index.
            _giftView.GiftList.UpdateItem = UpdateItem;

            _giftView.ButtonClose.onClick.AsObservable().Subscribe(_ =>
            {
                Hide();
            }).AddTo(gameObject);

            _giftView.ButtonTakeAll.onClick.AsObservable().Subscribe(_ =>
            {
                if (ManageObjectFacade.LobbyViewModel.GiftBoxItems.Count == 0) return;

                OnTakeAll();
                // Disabling the button here also acts as the take-all flag that TakeItem checks.
                _giftView.ButtonTakeAll.interactable = false;
            }).AddTo(gameObject);

            // Row buttons are hooked only the first time IsCreated becomes true. Each click reads
            // the row's current GiftBoxItem, so a reused row sends the id of whatever item it
            // shows at that moment.
            _giftView.GiftList.IsCreated.ObserveEveryValueChanged(v => v.Value).Where(x => x).Take(1).Subscribe(notUsed =>
            {
                for (int i=0; i< _giftView.GiftList.AutoCreateCount;i++)
                { 
                    var item = _giftView.GiftList.GetContext<UIItemGift>(i);
                    // ThrottleFrame(3) emits a click only after three frames pass with no further
                    // click, so a burst of taps sends one request.
                    item.TakeoutButton.OnClickAsObservable().ThrottleFrame(3).Subscribe(_ =>
                    {
                        SocketClientProtocolSender.Instance.TakeGift(new long[] {item.GiftBoxItem.ItemId } );
                        item.TakeoutButton.interactable = false;
                    }).AddTo(gameObject);
                }
            }).AddTo(gameObject);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            // Subscribing only when no subscription set exists keeps repeated Show calls from
            // stacking subscriptions. Hide resets the set, so the next Show subscribes again.
            if (_disposable == null)
            {
                _disposable = new CompositeDisposable();
                // ObserveCountChanged(true) also emits the current count on subscribe.
                // ThrottleFrame(1) merges several removals made in one frame into a single update.
                // Take All is shown only when there are two or more items.
                ManageObjectFacade.LobbyViewModel.GiftBoxItems.ObserveCountChanged(true).ThrottleFrame(1).Subscribe(count =>
                {
                    _giftView.GiftList.SetCount(count);
                    _giftView.NothingText.gameObject.SetActive(count <= 0);
                    _giftView.ButtonTakeAll.interactable = true;
                    _giftView.ButtonTakeAll.gameObject.SetActive(count > 1);
                }).AddTo(_disposable);

                GiftItemBroker.Receive<long[]>().Subscribe(TakeItem).AddTo(_disposable);
            }

            TakeItemAnimaion.ResetItem();
        }

        public override void Hide()
        {
            base.Hide();

            // The list is emptied on close, and the next Show refills it through the count
            // subscription.
            _giftView.GiftList.SetCount(0);

            if (_disposable == null) return;
            _disposable.Dispose();
            _disposable = null;
        }

		public void TakeItem(long[] ids)
		{
            if (ids==null || ids.Length == 0)
            {
                for (int i = 0; i < _giftView.GiftList.AutoCreateCount; i++)
                {
                    UIItemGift itemGift = _giftView.GiftList.GetContext<UIItemGift>(i);
                    if (itemGift.gameObject.activeSelf)
                    {
                        itemGift.TakeoutButton.interactable = true;
                    }
                }

                _giftView.ButtonTakeAll.interactable = true;

                return;
            }

            // This must be read before any removal, because each removal can re-enable the button
            // through the count subscription.
            bool takeAll = !_giftView.ButtonTakeAll.interactable;

            foreach (var takeItemId in ids)
            {
                GiftBoxItem takeItem = ManageObjectFacade.LobbyViewModel.GiftBoxItems.FirstOrDefault(item => item.ItemId == takeItemId);
                if (takeItem != null)
                {
                    for (int i = 0; i < _giftView.GiftList.AutoCreateCount; i++)
                    {
                        UIItemGift itemGift = _giftView.GiftList.GetContext<UIItemGift>(i);
                        if (itemGift.GiftBoxItem == takeItem)
                        {
                            // For a take-all, the animation starts at the Take All button.
                            // Otherwise it starts at the row's icon.
                            TakeItemAnimaion.GetItem(itemGift.GiftBoxItem.ItemType, takeAll ? _giftView.ButtonTakeAll.transform.position : itemGift.IconImageTransform.position);
                            break;
                        }
                    }

                    // An id that is no longer in the collection is skipped, so a repeated id
                    // removes its item only once.
                    ManageObjectFacade.LobbyViewModel.GiftBoxItems.Remove(takeItem);
                }
            }

            // Hiding after a take-all also disposes the subscriptions.
            if (takeAll) Hide();
        }

        private void UpdateItem(int index, GameObject go)
        {
            var item = go.GetComponent<UIItemGift>();
            // Guards against the list asking for rows past the end of the collection.
            if (item != null && ManageObjectFacade.LobbyViewModel.GiftBoxItems.Count > index)
            {
                var giftBoxitem = item.GiftBoxItem = ManageObjectFacade.LobbyViewModel.GiftBoxItems[index];

                item.NameText.text = giftBoxitem.ItemName;

                if (giftBoxitem.GiftType.Equals(PlatformGiftType.RubyBackEvent))
                {
                    var rubyBackDate = ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(giftBoxitem.AcquisitionAt);
                    item.DescText.text = StringTableHelper.FromStringTable("RubyBackGiftItemTime", StringTimeLocale.GetDateTimeString(rubyBackDate));
                }
                else if (giftBoxitem.GiftType.Equals(PlatformGiftType.Donate))
                {
                    var acquisitionTime = ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(giftBoxitem.AcquisitionAt);
                    item.DescText.text = StringTableHelper.FromStringTable("GiftBoxDonateReceivedMessage", giftBoxitem.Sender, StringTimeLocale.GetDateTimeString(acquisitionTime));
                }
                else
                {
                    item.DescText.text = giftBoxitem.Message;
                }

                // Ruby amounts use contracted currency formatting. Other items show, for example,
                // an amount of 3 as "x3". The amount is hidden when it is below 1.
                item.AmountText.text = giftBoxitem.ItemType.Equals(PlatformItemType.Ruby) ? StringTableHelper.CurrencyFormatString(giftBoxitem.Amount, CurrencyFormat.Contraction) : string.Format("x{0}", giftBoxitem.Amount);
                item.AmountText.gameObject.SetActive(giftBoxitem.Amount >= 1);

                item.SetItemExpireDate(giftBoxitem.ExpiredDate);

                // The icon path is built from the item type's name. The icon is hidden when no
                // sprite loads.
                item.IconImage.sprite = ResourcesLoadExtensions.Load<Sprite>(string.Format("UI/Icon/Icon{0}", giftBoxitem.ItemType));
                item.IconImage.gameObject.SetActive(item.IconImage.sprite != null);
                item.TakeoutButton.interactable = true;
            }
        }

        private void OnTakeAll()
        {
            if (ManageObjectFacade.LobbyViewModel.GiftBoxItems.Count == 0)
            {
                return;
            }

            // Every current id goes out in one request. The items stay in the collection until ids
            // come back through GiftItemBroker to TakeItem.
            long[] itemids = ManageObjectFacade.LobbyViewModel.GiftBoxItems.Select(item => item.ItemId).ToArray();
            
            SocketClientProtocolSender.Instance.TakeGift(itemids);
        }
    }
}
