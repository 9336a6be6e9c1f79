/*
 * Holds one card face that stays hidden until opened. A cardOrdinal of -1 marks an empty slot, so
 * OpenCard reveals the face only after SetCard.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.ManageObject;

namespace Assets.Scripts.TableUI.CardUI
{
    public class RabbitCard : MonoBehaviour
    {
        public Image FrontImage;
        int cardOrdinal = -1;

        /// <summary>
        /// Card Sprite setting
        /// just save ordinal number
        /// </summary>
        /// <param name="ordinal"></param>
        public void SetCard(int ordinal)
        {
            cardOrdinal = ordinal;

            // The sprite is assigned now but the face stays hidden, so a later OpenCard only needs
            // to toggle it.
            FrontImage.sprite = ManageObjectFacade.SpritePool.GetCardSprite(ordinal);

            ShowCard(false);
        }

        /// <summary>
        /// FrontImage on/off
        /// </summary>
        /// <param name="on"></param>
        public void ShowCard(bool on)
        {
            FrontImage.gameObject.SetActive(on);
        }

        public void OpenCard()
        {
            if (cardOrdinal > -1) ShowCard(true);
        }

        public void SetEmptyCard()
        {
            cardOrdinal = -1;
            FrontImage.gameObject.SetActive(false);
        }
    }
}
