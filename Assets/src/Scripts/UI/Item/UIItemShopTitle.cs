/*
 * Picks the shop title sprite "TextShopTitle{index}" from the LobbyShopUI atlas by market type and
 * publish target.
 */
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class UIItemShopTitle : MonoBehaviour
    {
        [SerializeField] private Image _titleImage;

        public void SetData(ItemMarketType type)
        {
            int index;
            var publishTarget = NonMonoInstance<ServiceProvider>.Instance.PublishTarget;
            // Platform always uses 2; other markets use 3 for the Korea target and 1 otherwise.
            if (publishTarget.Equals(PublishTarget.Korea))
            {
                index = type.Equals(ItemMarketType.Platform) ? 2 : 3;
            }
            else
            {
                index = type.Equals(ItemMarketType.Platform) ? 2 : 1;
            }

            _titleImage.sprite = ResourceManager.LoadSprite(AtlasName.LobbyShopUI, $"TextShopTitle{index}");
        }
    }
}
