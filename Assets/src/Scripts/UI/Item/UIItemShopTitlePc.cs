/*
 * Sets the PC shop title to a localized string chosen by market type.
 */
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class UIItemShopTitlePc : MonoBehaviour
    {
        [SerializeField] private TextExtension _titleText;

        public void SetData(ItemMarketType type)
        {
            switch (type)
            {
                case ItemMarketType.Platform:
                    _titleText.text = StringTableHelper.FromStringTable("UIStoreExchagne");
                    break;

                // Every market other than Platform, including unlisted values, gets the
                // "UIStoreCash" title.
                default:
                    _titleText.text = StringTableHelper.FromStringTable("UIStoreCash");
                    break;
            }
        }
    }
}
