/*
 * Animates hole cards moving from the dealer position to a player's seat, and moving back when
 * folded, using a pool of Image objects parented to this transform. DealingCard takes a pooled
 * card-back image and tweens its rotation and a move to the seat's Holdem or Omaha anchor. When
 * the move completes, the real card goes to the seat through UpdateHoleCard and the image returns
 * to the pool. FoldCard runs the reverse move. When IsDealingMotion is false, cards are written
 * straight to the seat.
 */
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util.Display;
using Weltador.Common;
using Weltador.Holdem.Elements.Cards;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Observable = UniRx.Observable;

namespace Assets.TableData
{
    public class ClientGameTableDealerView : MonoBehaviour
    {
        #region Delegate

        // 핸드 딜링 모션
        public delegate void DealingCardAction(PlayerSeatMediator toPlayer, int index, Card card, bool isAni);

        public delegate void FoldCardAction(PlayerSeatMediator toPlayer, int index, Card card, bool isAni);

        #endregion

        private const float DealingCardScale = 0.3f;

        #region 상수 변수

        /// <summary>
        /// Pool of inactive card images: ReturnInstanceCard adds to it, and GetInstanceCard takes
        /// from it, creating a new image only when the pool is empty.
        /// </summary>
        private readonly Queue<Image> _cardQue = new Queue<Image>();

        private Vector3 m_RotateFrom = Vector3.zero;

        // 카드 딜링 로테이션 설정
        private Vector3 m_RotateTo = new Vector3(0f, 0f, 900f);
        /// <summary>
        /// Dealing and folding both spin the card from 0 to 900 degrees on Z, which is two and a
        /// half turns, over this time.
        /// </summary>
        private float m_RotateTime = 0.3f;
        private iTween.EaseType m_RotateEasyType = iTween.EaseType.easeInCubic;
        #endregion

        public bool IsDealingMotion { get; set; }

        /// <summary>
        ///     로컬
        ///     카드 object 풀링 반환
        /// </summary>
        /// <param name="cardImage"></param>
        private void ReturnInstanceCard(Image cardImage)
        {
            // Returned images are hidden and moved back to the dealer position, so a reused image
            // starts its next move from here.
            cardImage.gameObject.SetActive(false);
            cardImage.transform.position = transform.position;
            _cardQue.Enqueue(cardImage);
        }

        /// <summary>
        ///     카드 object 풀링 가져오기,
        ///     없으면 생성
        /// </summary>
        /// <returns></returns>
        private Image GetInstanceCard(Card card)
        {
            Image image;
            if (_cardQue.Count > 0)
            {
                image = _cardQue.Dequeue();
            }
            else
            {
                // New images are parented to this object and scaled on X and Y by
                // DealingCardScale; pooled images keep these settings.
                image = new GameObject("dealingCard").AddComponent<Image>();
                image.transform.SetParent(transform);
                image.transform.localScale = new Vector3(DealingCardScale, DealingCardScale, 1);
            }

            // Every image handed out shows the card back, and SetNativeSize resizes it to that
            // sprite on each reuse.
            image.sprite = ManageObjectFacade.SpritePool.GetCardSprite(Card.Back.Ordinal);
            image.SetNativeSize();

            return image;
        }

        /// <summary>
        ///     딜리오.
        /// </summary>
        /// <param name="toPlayer"></param>
        /// <param name="index"></param>
        /// <param name="card"></param>
        /// <param name="isAni"></param>
        public void DealingCard(PlayerSeatMediator toPlayer, int index, Card card, bool isAni)
        {
            // A null card, or a disabled dealing motion, skips the pool and updates the seat at
            // once, passing the card to UpdateHoleCard even when it is null.
            if (card == null || IsDealingMotion == false)
            {
                toPlayer.UpdateHoleCard(index, card);
                return;
            }

            //1. 카드 오브젝트 생성
            Image dealingCard = GetInstanceCard(card);
            dealingCard.gameObject.SetActive(true);
            // Staggers cards by index: index 0 starts at once, and index 2 starts after 0.2
            // seconds.
            float delay = index * 0.1f;
            // 카드 딜링 애니메이션 
            if (isAni)
            {
                //2. 카드회전
                TweenUtil.RotateTo(dealingCard.gameObject, m_RotateFrom, m_RotateTo, m_RotateTime,
                    m_RotateEasyType);

                //3. 플레이어 좌석으로 이동         
                var movePos = Vector3.zero;
                // The target stays at the world origin when the seat has no HUD view or its game
                // type is neither Holdem nor Omaha.
                if (toPlayer.HasHudView)
                {
                    switch (toPlayer.CurrentHudView.PlayerGameType)
                    {
                        case GameType.Holdem:
                            movePos = toPlayer.CurrentHudView.HoldemGameObject.transform.position;
                            break;

                        case GameType.Omaha:
                            movePos = toPlayer.CurrentHudView.OmahaGameObject.transform.position;
                            break;
                    }
                }

                // The completion callback receives seat, index, card and image, the order in which
                // DealingCardComplete unpacks them.
                TweenUtil.MoveWorldToWorld(dealingCard.gameObject, transform.position, movePos, 0.5f, delay,
                    iTween.EaseType.easeInQuad)
                    .SetCallback(DealingCardComplete, toPlayer, index, card, dealingCard);
            }
            else
            {
                // Without animation the image has still been taken from the pool and shown, so it
                // goes through the same completion path to be returned.
                DealingCardComplete(toPlayer, index, card, dealingCard);
            }
        }
        /// <summary>
        ///     폴딩.
        /// </summary>
        /// <param name="toPlayer"></param>
        /// <param name="index"></param>
        /// <param name="card"></param>
        /// <param name="isAni"></param>
        public void FoldCard(PlayerSeatMediator toPlayer, int index, Card card, bool isAni)
        {
            // Nothing happens when isAni is false; folding has no non-animated path here.
            if (isAni)
            {
                Image foldingCard = GetInstanceCard(card);
                float delay = index * 0.1f;

                if (toPlayer.HasHudView)
                {
                    switch (toPlayer.CurrentHudView.PlayerGameType)
                    {
                        case GameType.Holdem:
                            foldingCard.transform.position =
                                toPlayer.CurrentHudView.HoldemGameObject.transform.position;
                            break;

                        case GameType.Omaha:
                            foldingCard.transform.position = toPlayer.CurrentHudView.OmahaGameObject.transform.position;
                            break;
                    }
                }
                foldingCard.gameObject.SetActive(true);

                // 회전
                TweenUtil.RotateTo(foldingCard.gameObject, m_RotateFrom, m_RotateTo, m_RotateTime,
                    m_RotateEasyType);

                // 돌아가는 움직임
                TweenUtil.MoveWorldToWorld(foldingCard.gameObject, foldingCard.transform.position, transform.position,
                        0.5f,
                        0f,
                        iTween.EaseType.easeInQuad)
                    .SetCallback(() => { ReturnInstanceCard(foldingCard); });

                // After the index-based delay a cross-fade starts on the image. AddTo ties the
                // timer subscription to this GameObject's lifetime.
                Observable.Timer(TimeSpan.FromSeconds(delay))
                    .Subscribe(_ => { foldingCard.CrossFadeAlpha(1f, 0f, 0.5f, true); })
                    .AddTo(gameObject);
            }
        }



        /// <summary>
        ///     로컬
        /// </summary>
        public void DealingCardComplete(params object[] objects)
        {
            // Expects the arguments as seat, index, card and image; the index must be a boxed int
            // or the cast throws.
            var playerSeat = objects[0] as PlayerSeatMediator;
            int index = (int) objects[1];
            var card = objects[2] as Card;

            if (playerSeat != null)
            {
                playerSeat.UpdateHoleCard(index, card);
            }

            // The image goes back to the pool even when the seat is missing.
            ReturnInstanceCard(objects[3] as Image);
        }
    }
}
