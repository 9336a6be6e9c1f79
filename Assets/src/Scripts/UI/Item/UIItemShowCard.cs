/*
 * Shows a hand of cards as sprites in either the Holdem or the Omaha slot set.
 */
using System.Collections.Generic;
using Weltador.Common;
using Weltador.Holdem.Elements.Cards;
using UnityEngine;
using UnityEngine.UI;
using Card = Weltador.Holdem.Elements.Cards.Card;

namespace Assets.Scripts.UI.Item
{
    public class UIItemShowCard : MonoBehaviour
    {
        public GameObject HoldemObject;

        public GameObject OmahaObject;

        public List<Image> HoldemCards;
        public List<Image> OmahaCards;

        public void SetCard(GameType state, List<Card> cards, bool miniCard = false)
        {
            // Null or empty lists hide the whole object and leave the slots as they were.
            var visible = cards != null && cards.Count > 0;
            gameObject.SetActive(visible);
            if(!visible)
                return;

            bool isHoldem = state.Equals(GameType.Holdem);
            // Any type other than Holdem uses the Omaha slots.
            var cardObjectList = isHoldem ? HoldemCards : OmahaCards;
            HoldemObject.gameObject.SetActive(isHoldem);
            OmahaObject.gameObject.SetActive(!isHoldem);
                
            int count = cards.Count;
            // Card i goes into slot i, so the chosen list needs at least as many images as cards;
            // slots past the card count keep their old sprites.
            for (int i = 0; i < count; i++)
            {
                // miniCard picks the small sprite for the card's Ordinal instead of the full one.
                if (miniCard)
                {
                    cardObjectList[i].sprite = ManageObject.ManageObjectFacade.SpritePool.GetMiniCardSprite(cards[i].Ordinal);
                }
                else
                {
                    cardObjectList[i].sprite = ManageObject.ManageObjectFacade.SpritePool.GetCardSprite(cards[i].Ordinal);
                }
            }
        }
    }
}
