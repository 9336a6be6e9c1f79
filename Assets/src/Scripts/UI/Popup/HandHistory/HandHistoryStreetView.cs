/*
 * Fills one row of a hand history street with the acting player's avatar and name, in either a
 * hero style or an other-player style, plus the cards shown and the best-hand cards with the hole
 * cards lifted. The three setters share visibility state through the active flags of ShowCard,
 * ShowBestObject and BettingBackground. SetPlayer reads whether the best-hand panel is active, so
 * SetShowCard and SetBestCards should run before it for the ring and message position to match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Weltador.Common;
using Assets.Scripts.UI.Item;
using Assets.Scripts;
using Assets.Scripts.TableUI.ChipUI;
using Weltador.Holdem.Elements.Cards;
using Weltador.Holdem;
using Norsatix.Services.Protocol.HandHistory;
using Action = System.Action;
using Debug = Assets.Scripts.Util.Debug;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using Weltador.Holdem.Elements;
using UniRx;
using Assets.Scripts.GameDataModels;

namespace Assets.Scripts.UI.Popup.HandHistory
{
    public class HandHistoryStreetView : MonoBehaviour
    {
        // ui
        //----------------------------------------
        public float MessagePos;
        public GameObject MessageGameObject;
        public TextExtension BettingMsg;
        public TextExtension BettingAmount;
        public TextExtension BestTitle;
        public TextExtension BestAmount;
        public RectTransform BettingBackground;
        public GameObject ShowBestObject;
        public GameObject AllIn;
        public List<GameObject> BackGroundPlayer;
        public List<GameObject> BackGroundHero;
        public GameObject RingOther;

        public Image AvatarOther;
        public TextExtension NameOther;

        public GameObject RingHero;

        public Image AvatarHero;
        public TextExtension NameHero;

        public List<Image> BestCards;
        public UIItemShowCard ShowCard;

        public void SetShowCard(GameType state, List<Card> cards)
        {
            // The betting background shows only when there are no cards to show; the cards go to
            // ShowCard either way.
            this.BettingBackground.gameObject.SetActive(cards == null || cards.Count == 0);
            this.ShowCard.SetCard(state, cards, true);
        }
        public void SetBestCards(List<Card> cards, List<Card> holCards)
        {
            // Best cards are shown only when a best-hand list exists and at least one hole card is
            // known; otherwise the panel is hidden and the method returns before touching any card
            // image.
            bool isCheckBestCards = cards != null && holCards.Count > 0;
            // The betting background stays visible only if neither the best-hand panel nor the
            // shown cards take up the row.
            this.BettingBackground.gameObject.SetActive(!isCheckBestCards && !this.ShowCard.gameObject.activeSelf);
            this.ShowBestObject.gameObject.SetActive(isCheckBestCards);
            if (isCheckBestCards == false)
            {
                return;
            }
            // BestCards needs at least as many images as there are best cards, one image per card
            // in order.
            int i = 0;
            int length = cards.Count;
            while (i < length)
            {
                BestCards[i].sprite = ManageObjectFacade.SpritePool.GetMiniCardSprite(cards[i].Ordinal);
                // A best card that matches a hole card by ordinal is raised to y 25, and every
                // other card sits at y 0, keeping its x and z.
                Card holeCard = holCards.Find(card => card.Ordinal.Equals(cards[i].Ordinal));

                float x = BestCards[i].transform.localPosition.x;
                float z = BestCards[i].transform.localPosition.z;
                BestCards[i].transform.localPosition = holeCard == null ? new Vector3(x, 0f, z) : new Vector3(x, 25, z);
                i++;
            }
        }
        public void SetPlayer(Sprite avatar, string nickname, bool isHero = false)
        {
            this.RingOther.SetActive(!isHero);
            // The hero ring appears only for the hero, and only while the best-hand panel is
            // active.
            this.RingHero.SetActive(isHero && this.ShowBestObject.gameObject.activeSelf);
            if (isHero)
            {
                this.AvatarHero.sprite = avatar;
                this.NameHero.text = nickname;
            }
            else
            {
                this.AvatarOther.sprite = avatar;
                this.NameOther.text = nickname;
            }

            // Only one background set is active: the player set for others and the hero set for
            // the hero.
            this.BackGroundPlayer.ForEach(background => background.SetActive(!isHero));
            this.BackGroundHero.ForEach(background => background.SetActive(isHero));

            var trMessageGo = this.MessageGameObject.GetComponent<RectTransform>();
            // The hero's message sits at y -12 and others sit at MessagePos, but an active
            // best-hand panel moves even the hero's message to MessagePos.
            float messagePos = isHero ? -12 : this.MessagePos;
            if (this.ShowBestObject.gameObject.activeSelf)
            {
                messagePos = this.MessagePos;
            }
            // Only y changes; x and z are copied from the current local position.
            trMessageGo.anchoredPosition = new Vector3(this.MessageGameObject.transform.localPosition.x, messagePos, this.MessageGameObject.transform.localPosition.z);
        }

    }
}
