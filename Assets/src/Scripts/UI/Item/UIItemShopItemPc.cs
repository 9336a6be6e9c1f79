/*
 * Shows one shop entry for the PC layout and opens the purchase popup when clicked. SetData stores
 * the ShopItem and writes the name, icon, background, currency mark, prices and bonus line. The
 * click handler in Awake reads that stored item later. A null item hides the whole entry. Prices
 * for platform items are plain numbers, while other markets get the currency symbol and comma
 * formatting.
 */
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol;
using System;
using System.Globalization;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Norsatix.Services.Protocol.Account;

namespace Assets.Scripts.UI.Item
{
    public class UIItemShopItemPc : MonoBehaviour
    {
        public Button ShopItem;
        public Image ItemImage;
        public GameObject PeriodDayObject;
        public TextExtension PeriodDay; // 활성화 시점은 딱히 없었던것으로 보임
        public TextExtension TitleText;
        public GameObject PlusChipBg;
        public TextExtension PlusNumberText;
        public GameObject ShowForSale;
        public Image RubyImage;
        public GameObject DisableGameObject;

        public Image ItemBgImage;

        public Sprite ItemBgChip;
        public Sprite ItemBgRuby;

        public TextExtension ItemNameText;

        public GameObject CurrencyRuby;
        public GameObject CurrencyChip;

        public TextExtension OriginPrice;
        public TextExtension SalePrice;

        /// <summary>
        /// Last item passed to SetData; the click handler sends it to the purchase popup.
        /// </summary>
        private ShopItem _shopItem;

        private void Awake()
        {
            // Purchase state is set to Ready before the popup opens, so the popup starts from that
            // state.
            ShopItem
                .OnPointerClickAsObservable()
                .Subscribe(_ =>
                {
                    ManageObjectFacade.LobbyViewModel.StatePurchase.Value = StatePurchase.Ready;
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PurchaseItem, _shopItem);
                }).AddTo(gameObject);
        }

        public void SetData(ShopItem shopItem)
        {
            _shopItem = shopItem;
            // Deactivating the object on null also stops it from receiving clicks, so a null item
            // is never sent to the popup.
            gameObject.SetActive(shopItem != null);
            if (shopItem == null) { return; }

            ItemNameText.text = shopItem.Name;

            SetItemImage(shopItem);

            SetCurrency(shopItem);

            SetPrice(shopItem);

            // Chips get a localized "Chips" unit here as well, so both listed types use "+ amount
            // unit"; only unlisted types drop the unit.
            if (PlusChipBg)
            {
                PlusChipBg.SetActive(shopItem.ItemBonusAmount > 0);

                string vitemText = string.Empty;

                switch (shopItem.ItemType)
                {
                    case PlatformItemType.Chips:
                        vitemText = "Chips";
                        break;
                    case PlatformItemType.Ruby:
                        vitemText = "Ruby";
                        break;
                }
                if (string.IsNullOrEmpty(vitemText))
                    PlusNumberText.text = string.Format("+ {0}", StringTableHelper.VirtualCurrencyFormatString(shopItem.ItemBonusAmount, CurrencyFormat.Contraction));
                else
                    PlusNumberText.text = string.Format("+ {0} {1}", StringTableHelper.VirtualCurrencyFormatString(shopItem.ItemBonusAmount, CurrencyFormat.Contraction), StringTableHelper.FromStringTable(vitemText));
            }

            if (DisableGameObject)
            {
                DisableGameObject.SetActive(shopItem.Status.Equals(ItemStatus.SoldOut));
            }

            if (PeriodDayObject)
            {
                PeriodDayObject.SetActive(false);
            }
        }

        private void SetItemImage(ShopItem shopItem)
        {
            ItemImage.sprite = ResourceManager.LoadShopItem(shopItem.IconId);

            if (ItemImage.sprite != null)
            {
                ItemImage.gameObject.SetActive(true);
            }
            else
            {
                ItemImage.gameObject.SetActive(false);
            }

            // Ruby items get the ruby background; Chips and every other type get the chip one.
            switch (shopItem.ItemType)
            {
                case PlatformItemType.Ruby:
                    ItemBgImage.sprite = ItemBgRuby;
                    break;
                case PlatformItemType.Chips:
                default:
                    ItemBgImage.sprite = ItemBgChip;
                    break;
            }
        }

        private void SetCurrency(ShopItem shopItem)
        {
            // Only the marks change here; other markets show no currency mark at all in this
            // method, and their symbol is added by SetPrice.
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

        private void SetPrice(ShopItem shopItem)
        {
            string symbol = string.Empty;
            // Platform prices carry no prefix; other markets prefix CurrencySymbol.
            if (!shopItem.MarketType.Equals(ItemMarketType.Platform))
            {
                symbol = shopItem.CurrencySymbol;
            }

            // Platform prices use the invariant culture's plain ToString; other markets go through
            // CurrencyCommaString.
            var orgString = shopItem.MarketType == ItemMarketType.Platform ? shopItem.OriginalPrice.ToString(CultureInfo.InvariantCulture) : StringTableHelper.CurrencyCommaString(shopItem.OriginalPrice);
            var saleString = shopItem.MarketType == ItemMarketType.Platform ? shopItem.SalesPrice.ToString(CultureInfo.InvariantCulture) : StringTableHelper.CurrencyCommaString(shopItem.SalesPrice);

            OriginPrice.text = $"{symbol}{orgString}";
            SalePrice.text = $"{symbol}{saleString}";

            // Strings are compared without the symbol, so the sale marker shows only when the
            // printed numbers differ.
            ShowForSale.SetActive(!orgString.Equals(saleString));
        }
    }
}
