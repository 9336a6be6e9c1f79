/*
 * Fills one shop entry from a ShopItem in a fixed order. It writes the name, icon, currency mark,
 * prices, bonus amount, sold-out cover and period, then the bonus-percent badge. Optional parts
 * are checked for assignment before use, so the same component can serve prefabs that lack them.
 * When the client config enables regulation, the badge is hidden and the percentage is not
 * computed.
 */
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol;
using UnityEngine;
using UnityEngine.UI;
using Norsatix.Services.Protocol.Account;

namespace Assets.Scripts.UI.Item
{
    public class UIItemShopItem : MonoBehaviour
    {
        public Button ShopItem;
        public GameObject PeriodDayObject;
        public Text PeriodDay;
        public Text ItemNameText;
        public Text OriginPrice;
        public GameObject PlusNumberObject;
        public Text PlusNumber;
        public Image DiscountImage;
        public GameObject ShowForSale;
        public Image ItemImage;
        public Text SalePrice;
        public GameObject CurrencyRuby;
        public GameObject CurrencyChip;
        public Text CurrencySimbolText;
        public GameObject DisableGameObject;

        public Image BonusPercentBg;
        public TextExtension BonusPercentText;

        /// <summary>
        /// Badge backgrounds by bonus percent: index 0 up to 100, index 1 up to 200, index 2 above
        /// that.
        /// </summary>
        public Sprite[] BonusPercentBgSpriteList = new Sprite[3];

        public void SetData(ShopItem shopItem)
        {
            ItemNameText.text = shopItem.Name;

            SetItemImage(shopItem);

            SetCurrency(shopItem);

            SetPrice(shopItem);

            // PlusNumber is shown only when the bonus is above zero, but its text is written
            // either way.
            if (PlusNumberObject)
            {
                PlusNumber.gameObject.SetActive(shopItem.ItemBonusAmount > 0);

                string vitemText = string.Empty;

                // Chips and any unlisted type leave vitemText empty, which selects the unit-less
                // format below.
                switch (shopItem.ItemType)
                {
                    case PlatformItemType.Chips:
                        vitemText = string.Empty;
                        break;
                    case PlatformItemType.Ruby:
                        vitemText = "Ruby";
                        break;
                }
                // Chips show "+" and the contracted amount with no space or unit. Ruby shows "+ ",
                // the amount and the localized "Ruby" label.
                if(string.IsNullOrEmpty(vitemText))
                    PlusNumber.text = string.Format("+{0}", StringTableHelper.VirtualCurrencyFormatString(shopItem.ItemBonusAmount, CurrencyFormat.Contraction));
                else
                    PlusNumber.text = string.Format("+ {0} {1}", StringTableHelper.VirtualCurrencyFormatString(shopItem.ItemBonusAmount, CurrencyFormat.Contraction), StringTableHelper.FromStringTable(vitemText));
            }

            if (DisableGameObject)
            {
                DisableGameObject.SetActive(shopItem.Status.Equals(ItemStatus.SoldOut));
            }

            if (PeriodDayObject)
            {
                PeriodDayObject.SetActive(false);
            }

            // This is the final step, so returning here skips only the percent badge.
            if (ManageObjectFacade.ClientConfigModel.EnableRegulation)
            {
                BonusPercentBg.gameObject.SetActive(false);
                return;
            }

            if (BonusPercentBg != null && BonusPercentText != null)
            {
                var bonusAmount = shopItem.ItemBonusAmount;
                var itemAmount = shopItem.ItemAmount;

                // A zero or negative bonus hides the badge before any division happens.
                if (bonusAmount <= 0)
                {
                    BonusPercentBg.gameObject.SetActive(false);
                    return;
                }

                // Example: bonus 1 on 300 gives 0.33 and rounds up to 1, and bonus 50 on 200 gives
                // 25. Bonus 250 on 100 gives 250, which falls in the top tier.
                var percent = Mathf.CeilToInt((((float)bonusAmount / itemAmount) * 100));

                if (percent <= 0)
                {
                    BonusPercentBg.gameObject.SetActive(false);
                }
                else
                {
                    BonusPercentBg.gameObject.SetActive(true);
                    BonusPercentText.text = percent.ToString();
                }

                // The background is chosen even when the badge was just hidden.
                if (percent <= 100)
                {
                    BonusPercentBg.sprite = BonusPercentBgSpriteList[0];
                }
                else if (percent <= 200)
                {
                    BonusPercentBg.sprite = BonusPercentBgSpriteList[1];
                }
                else
                {
                    BonusPercentBg.sprite = BonusPercentBgSpriteList[2];
                }
            }
        }

        private void SetItemImage(ShopItem shopItem)
        {
            // The icon object is hidden when no sprite loads for IconId.
            ItemImage.sprite = ResourceManager.LoadShopItem(shopItem.IconId);

            if (ItemImage.sprite != null)
            {
                ItemImage.gameObject.SetActive(true);
            }
            else
            {
                ItemImage.gameObject.SetActive(false);
            }
        }

        private void SetCurrency(ShopItem shopItem)
        {
            // Platform items show the ruby or chip mark that matches the payment method and hide
            // the text symbol. Other markets show CurrencySymbol as text instead.
            if (shopItem.MarketType.Equals(ItemMarketType.Platform))
            {
                CurrencyRuby.SetActive(shopItem.MethodType == ItemPaymentMethod.RUBY);
                CurrencyChip.SetActive(shopItem.MethodType == ItemPaymentMethod.CHIP);
                CurrencySimbolText.gameObject.SetActive(false);
            }
            else
            {
                CurrencyRuby.SetActive(false);
                CurrencyChip.SetActive(false);
                CurrencySimbolText.gameObject.SetActive(true);
                CurrencySimbolText.text = shopItem.CurrencySymbol;
            }
        }

        private void SetPrice(ShopItem shopItem)
        {
            var str_OriginPrice = StringTableHelper.CurrencyCommaString(shopItem.OriginalPrice);
            var str_SalePrice = StringTableHelper.CurrencyCommaString(shopItem.SalesPrice);

            OriginPrice.text = str_OriginPrice;
            SalePrice.text = str_SalePrice;

            // The comparison is on formatted strings, so the sale marker appears only when the two
            // prices print differently.
            ShowForSale.SetActive(!str_OriginPrice.Equals(str_SalePrice));
        }
    }
}
