/*
 * Builds the shop's scrolling list once from the configured item table, giving each market type a
 * title row followed by a grid of item cells, stacked downward in the scroll content. Each
 * category's scroll offset is recorded so SetData or SetTypePosition can jump to it. Clicking a
 * cell sets the purchase state to Ready and opens the purchase popup for that item. While shown,
 * vertical scrolling is off whenever the lobby holds a horizontal slide.
 */
using System.Collections.Generic;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Item;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Assets.Scripts.UI.Popup.Lobby
{
    public class LobbyShop : LobbyBase
    {
        [SerializeField]
        [Header("Common")]
        private ScrollRect _scrollView;

        [SerializeField]
        private UIItemShopTitle _uiItemShopTitle;

        [SerializeField]
        private UIItemShopItem _uiItemShopItem;

        [SerializeField]
        private RectTransform ViewTransform;

        public ShopPosition LobbyShopPosition;
        public ShopPosition PopupShopPosition;
        /// <summary>
        /// Chosen in AddShopItems: the lobby layout when a UIPopupLobby parent exists, and the
        /// popup layout otherwise.
        /// </summary>
        private ShopPosition ShopPosition { get; set; }

        private ShopItem _selectShopItem;
        private Dictionary<ItemMarketType, ShopItem[]> _items;
        /// <summary>
        /// Content offset of each category's title, filled as titles are laid out. SetTypePosition
        /// ignores a type that was never laid out.
        /// </summary>
        private readonly Dictionary<ItemMarketType, float> _dictPosition = new Dictionary<ItemMarketType, float>();

        private void Start()
        {
            // Hides the item template, so clones start inactive and CreateShopItem activates them.
            _uiItemShopItem.gameObject.SetActive(false);
            AddShopItems();
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            _lobbyViewModel.HoldSlide
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe((slide) =>
                {
                    _scrollView.vertical = !(slide.Equals(SlideDirection.Horizon));
                })
                .AddTo(CancelerObject);
            
            // Repeat calls do nothing once _items is set, so the list is built only once.
            AddShopItems();
        }
        public override void SetData(params object[] data)
        {
            base.SetData(data);
            // Only an ItemMarketType in the first slot moves the scroll.
            if (data.Length > 0 && data[0] is ItemMarketType)
            {
                var type = (ItemMarketType)data[0];
                SetTypePosition(type);
            }
        }

        public void SetTypePosition(ItemMarketType type)
        {
            if (_dictPosition.ContainsKey(type))
            {
                _scrollView.content.anchoredPosition = new Vector3(
                        _scrollView.content.localPosition.x, _dictPosition[type], _scrollView.content.localPosition.z);
            }
        }

        private void SetViewTransform(ShopPosition shopPosition)
        {
            ViewTransform.sizeDelta = shopPosition.ViewSize;
            ViewTransform.localPosition = new Vector3(
                ViewTransform.localPosition.x, shopPosition.ViewYpos, ViewTransform.localPosition.z
            );
        }

        public void AddShopItems()
        {
            if (_items != null)
            {
                return;
            }

            _items = ManageObjectFacade.ClientConfigModel.Items;
            // ypos runs downward from 0 and grows more negative with each title and item row. Its
            // final magnitude becomes the content height.
            float ypos = 0f;

            var uiPopupLobby = GetComponentInParent<UIPopupLobby>();
            ShopPosition = uiPopupLobby ? LobbyShopPosition : PopupShopPosition;
            SetViewTransform(ShopPosition);

            foreach (ItemMarketType itemMarketType in _items.Keys)
            {
                GameObject titleObject = CreateShopItem(_uiItemShopTitle);
                var titleRectTransform = titleObject.GetComponent<RectTransform>();
                titleObject.transform.localPosition = new Vector3(0, ypos, 0);

                var itemShopTitle = titleObject.GetComponent<UIItemShopTitle>();
                itemShopTitle.SetData(itemMarketType);
                // Stores the title's offset as a positive y, which is the content position that
                // brings this title to the top.
                _dictPosition.Add(itemMarketType, -ypos);

                ypos += -titleRectTransform.rect.height;
                ShopItem[] listShopItem = _items[itemMarketType];
                RectTransform itemRectTransform = null;

                int itemsPerLine = 0;
                for (int i = 0; i < listShopItem.Length; i++)
                {
                    int index = i;

                    // ItemWidth is the column count, so item i sits in row i / ItemWidth and
                    // column i % ItemWidth below the title.
                    int lineCount = index / ShopPosition.ItemWidth;
                    itemsPerLine++;

                    GameObject itemObject = CreateShopItem(_uiItemShopItem);
                    var itemShopItem = itemObject.GetComponent<UIItemShopItem>();
                    itemShopItem.SetData(listShopItem[index]);

                    itemRectTransform = itemObject.GetComponent<RectTransform>();
                    float itemYpos = ypos + lineCount * -itemRectTransform.rect.height;

                    // padding - 좌, 우
                    float padding = i % ShopPosition.ItemWidth == 0 ? ShopPosition.ItemPadding : 0;
                    // The first column is pushed right by ItemPadding and the last column left by
                    // it. With a single column, this second rule wins.
                    padding = i % ShopPosition.ItemWidth == ShopPosition.ItemWidth - 1 ? -ShopPosition.ItemPadding : padding;
                    // Columns are centred on ItemWidth / 2. With 4 columns of width 100, the
                    // unpadded x values are -200, -100, 0 and 100.
                    itemObject.transform.localPosition = new Vector3(((i % ShopPosition.ItemWidth) - (ShopPosition.ItemWidth * 0.5f)) * itemRectTransform.rect.width + padding, itemYpos, 0);

                    // Each click buys the item that index picks from this category's array.
                    itemShopItem.ShopItem.onClick.AsObservable()
                        .Subscribe(_ => PurchaseItem(listShopItem[index]))
                        .AddTo(this.gameObject);
                }

                // A category with no items adds no rows, and layout moves on to the next category.
                if (itemRectTransform == null) continue;
                // Rounds the item count up to whole rows. For example, 5 items in 4 columns
                // becomes 8, so ypos drops by 2 item heights.
                var restItems = itemsPerLine % ShopPosition.ItemWidth;
                if (!restItems.Equals(0))
                {
                    itemsPerLine += ShopPosition.ItemWidth - restItems;
                }
                ypos += (int)(itemsPerLine / (float)ShopPosition.ItemWidth) * -itemRectTransform.rect.height;
            }

            var rtContent = _scrollView.content.GetComponent<RectTransform>();
            // Content height equals the total laid-out height.
            rtContent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, -ypos);
        }

        private void PurchaseItem(ShopItem shopShopItem)
        {
            _selectShopItem = shopShopItem;
            
            // The state is set before the purchase popup is added, with the chosen item passed as
            // its data.
            ManageObjectFacade.LobbyViewModel.StatePurchase.Value = StatePurchase.Ready;
            ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PurchaseItem, _selectShopItem);
        }

        private GameObject CreateShopItem(Component component)
        {
            Transform parent = _scrollView.content.transform;
            Component comp = Instantiate(component);
            // Copying the template name drops the suffix that Instantiate adds.
            comp.name = component.name;
            comp.transform.SetParent(parent ?? transform);
            // Scale is reset after reparenting so the clone keeps unit scale under the content.
            comp.transform.localScale = Vector3.one;
            comp.gameObject.SetActive(true);
            return comp.gameObject;
        }
    }
}
