/*
 * Loads the block's prefab under a parent, then shows one card image per best-hand card, a
 * placeholder when there is no hand, and the biggest pot as formatted currency.
 */
using System.Collections.Generic;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.UI;
using Card = Weltador.Holdem.Elements.Cards.Card;

namespace Assets.Scripts.UI.Item
{
    /// <summary>
    /// Profile block with a player's best hand and biggest pot won, filled from
    /// GetUserExtraInfoResponse. Created under a profile popup by InstantiateUserExtraInfo.
    /// </summary>
    public class UIItemUserExtraInfo : MonoBehaviour
    {
        public const string PrefabPath = "UI/Item/UIItemUserExtraInfo";

        public Image[] BestHandCards;
        public GameObject NoBestHandObject;
        public TextExtension BiggestWonText;

        public static UIItemUserExtraInfo InstantiateUserExtraInfo(Transform parent)
        {
            // SetParent keeps the world transform by default, so scale and position are reset to
            // put the block at the parent's origin at unit size.
            var go = Instantiate(ResourcesLoadExtensions.Load<GameObject>(PrefabPath));
            go.transform.SetParent(parent);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            return go.GetComponent<UIItemUserExtraInfo>();
        }

        /// <summary>
        /// Clears the block until the reply arrives.
        /// </summary>
        public void Init()
        {
            UpdateuserExtraInfo(null, 0);
        }

        public void UpdateuserExtraInfo(List<Card> bestHand, long biggestWon)
        {
            // A null or empty list counts as no hand: the placeholder shows and every card image
            // is hidden.
            var hasHand = bestHand != null && bestHand.Count > 0;
            NoBestHandObject.SetActive(!hasHand);
            for (var i = 0; i < BestHandCards.Length; i++)
            {
                // With five images and three cards, images 0 to 2 show and 3 to 4 are hidden;
                // cards beyond the number of images are ignored.
                var shown = hasHand && i < bestHand.Count;
                BestHandCards[i].gameObject.SetActive(shown);
                if (shown)
                {
                    BestHandCards[i].sprite = ManageObjectFacade.SpritePool.GetCardSprite(bestHand[i].Ordinal);
                }
            }

            // Init passes 0, so the text shows zero in currency format rather than staying blank.
            BiggestWonText.text = StringTableHelper.CurrencyFormatString(biggestWon, CurrencyFormat.All);
        }
    }
}
