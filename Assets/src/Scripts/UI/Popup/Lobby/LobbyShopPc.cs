/*
 * Builds the PC shop list in one pass during Initialize. Each market type gets a title, then its
 * items in rows of HorizontalItemCount, with gaps taken from the inspector fields. Row state
 * carries between calls in _lastItemYpos and _itemCount, so titles and items must be placed
 * strictly in order. The scroll content height is set from the last row at the end.
 */
using System.Collections.Generic;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Item;
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace Assets.Scripts.UI.Popup.Lobby
{
    /// <summary>
    /// PC shop layout driven by inspector spacing. Titles after the first and items use the
    /// running _lastItemYpos.
    /// </summary>
    public class LobbyShopPc : LobbyBase
    {
        public UIItemShopTitlePc ShopTitle;
        public UIItemShopItemPc ShopItem;
        public ScrollRectEx ScrollRect;

        public float StartTitleYpos;
        [Header("[Numerical Value]")]
        public int HorizontalItemCount = 5;
        public float TitleBetweenItemSize = 18f;
        public float ItemBetweenTitleSize = 36f;
        public float ItemBetweenItemSize = 12f;
        public float HorizontalItemBetweenItemSize = 5f;
        public float StartItemXpos = -360f;

        private Dictionary<ItemMarketType, ShopItem[]> _dictShopItem;
        private RectTransform _titleRectTransform;
        private RectTransform _itemRectTransform;

        /// <summary>
        /// Distance below the content top of the latest item row. It is kept positive and negated
        /// when applied.
        /// </summary>
        private float _lastItemYpos;
        /// <summary>
        /// Order index at which the next row starts. It is reset to HorizontalItemCount for each
        /// category and raised by that amount on each new row.
        /// </summary>
        private int _itemCount;

        public override void Initialize()
        {
            base.Initialize();

            // Without both templates nothing is built and the content size is left unchanged.
            if (ShopItem == null || ShopTitle == null) return;

            _dictShopItem = ManageObjectFacade.ClientConfigModel.Items;
            _itemRectTransform = ShopItem.GetComponent<RectTransform>();
            _titleRectTransform = ShopTitle.GetComponent<RectTransform>();

            int titleOrderIndex = 0;

            foreach (ItemMarketType itemMarketType in _dictShopItem.Keys)
            {
                var titleInstance = GetInstantiateObject(ShopTitle);
                Vector3 titlePosition = GetTitleLocalPosition(titleOrderIndex);
                titleInstance.transform.localPosition = titlePosition;
                titleInstance.GetComponent<UIItemShopTitlePc>().SetData(itemMarketType);

                titleOrderIndex++;
                _itemCount = HorizontalItemCount;

                for (int i = 0; i < _dictShopItem[itemMarketType].Length; i++)
                {
                    var itemInstance = GetInstantiateObject(ShopItem);
                    itemInstance.transform.localPosition = GetItemLocalPosition(titlePosition.y, i);
                    itemInstance.GetComponent<UIItemShopItemPc>().SetData(_dictShopItem[itemMarketType][i]);
                }
            }

            // Content height reaches the bottom of the last row plus the gap used before a title.
            float contentSize = _lastItemYpos + _itemRectTransform.rect.height + ItemBetweenTitleSize;
            ScrollRect.content.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentSize);
        }

        private Vector3 GetItemLocalPosition(float titleLocalPosY, int orderIndex)
        {
            float xpos = 0f;

            // The conditional gives orderIndex % HorizontalItemCount for non-negative input. With
            // width 100, gap 5 and start -360, column 2 sits at -360 + 2 × 105 = -150.
            int horizontalIndex = orderIndex >= HorizontalItemCount ? orderIndex % HorizontalItemCount : orderIndex;
            if (horizontalIndex == 0)
            {
                xpos = StartItemXpos;
            }
            else
            {
                xpos = StartItemXpos + (_itemRectTransform.rect.width * horizontalIndex + HorizontalItemBetweenItemSize * horizontalIndex);
            }

            // Item 0 sets the first row below its title, which relies on items being requested in
            // increasing order from 0.
            if (orderIndex == 0)
            {
                _lastItemYpos = Mathf.Abs(titleLocalPosY) + _titleRectTransform.rect.height + TitleBetweenItemSize;
            }
            else if (_itemCount / (float)orderIndex <= 1f)
            {
                _itemCount += HorizontalItemCount;
                _lastItemYpos += ItemBetweenItemSize + _itemRectTransform.rect.height;
            }

            return new Vector3(xpos, -_lastItemYpos, 0);
        }

        private Vector3 GetTitleLocalPosition(int titleOrderIndex)
        {
            if (titleOrderIndex == 0)
            {
                // The first title uses the inspector start position, since no item row exists yet.
                return new Vector3(0, StartTitleYpos, 0);
            }

            // The title goes below the last item row placed so far, plus one item height and the
            // gap before a title.
            float ypos = _lastItemYpos + _itemRectTransform.rect.height + ItemBetweenTitleSize;

            return new Vector3(0, -ypos, 0);
        }

        private GameObject GetInstantiateObject(Component component)
        {
            Component comp = Instantiate(component);
            // Clones are parented to the scroll content, renamed to the template name, given unit
            // scale and activated.
            comp.transform.SetParent(ScrollRect.content.transform);
            comp.name = component.name;
            comp.transform.localScale = Vector3.one;
            comp.gameObject.SetActive(true);
            return comp.gameObject;
        }
    }
}
