/*
 * SetRabbitCards puts the given cards into slots from a state-dependent offset and queues their
 * slot indexes. Each reveal, whether from the animation's ShowCard signal or from OpenRabbitCards,
 * shows the next queued slot. The back button raises OnRabbitCard and starts the move animation.
 * UnActiveRabbitCards hides everything and resets the queue, and Start wires the handlers and then
 * hides all.
 */
using System.Collections.Generic;
using Assets.Scripts.Common;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.TableUI.CardUI;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;
using Card = Weltador.Holdem.Elements.Cards.Card;

namespace Assets.TableData
{
    public class ClientGameTableRabbitCardsView : MonoBehaviour
    {
        public BoolReactiveProperty OnRabbitCard = new BoolReactiveProperty(false);

        [SerializeField] private RabbitCard[] _rabbitCards;
        [SerializeField] private RabbitCardAnimation _rabbitCardAni;

        public Vector3 RingPosition7 = Vector3.zero;
        public Vector3 RingPosition9 = Vector3.zero;
        public Vector3 RingScale7 = Vector3.zero;
        public Vector3 RingScale9 = Vector3.zero;

        /// <summary>
        /// Slot indexes waiting to be revealed, in fill order; _openCardIndex points at the next
        /// one, and only UnActiveRabbitCards resets the two.
        /// </summary>
        private List<int> _openRabbitCardIndex = new List<int>();
        private int _openCardIndex;

        void Start()
        {
            _rabbitCardAni.BackButton
                          .onClick.AsObservable()
                          .Subscribe(_ =>
                          {
                              OnRabbitCard.Value = true;

                              _rabbitCardAni.DisableButton();
                              _rabbitCardAni.SetAniState(RabbitCardAniState.E_MOVE);
                          }).AddTo(gameObject);


            _rabbitCardAni.ShowCard
                          .ObserveEveryValueChanged(open => open.Value)
                          .Where(open => open)
                          .Subscribe(open =>
                          {
                              // Resetting the signal lets the animation raise it again for the
                              // next card, since only changes are observed.
                              _rabbitCardAni.ShowCard.Value = false;
                              _rabbitCards[_openRabbitCardIndex[_openCardIndex++]].ShowCard(true);
                          })
                          .AddTo(gameObject);

            UnActiveRabbitCards();
        }

        /// <summary>
        /// 래빗카드 비활성화
        /// </summary>
        public void UnActiveRabbitCards()
        {
            for(int i=0, count=_rabbitCards.Length; i<count; i++)
            {
                _rabbitCards[i].ShowCard(false);
            }

            _rabbitCardAni.gameObject.SetActive(false);
            _openRabbitCardIndex.Clear();
            _openCardIndex = 0;
        }


        /// 래빗 카드 열기 버튼
        /// 뚜껑 열기
        public void OpenRabbitCards()
        {
            // Clears the flag the back button sets, then reveals the next queued slot.
            OnRabbitCard.Value = false;

            _rabbitCards[_openRabbitCardIndex[_openCardIndex]].ShowCard(true);
            _openCardIndex++;
        }

        /// <summary>
        /// 래빗카드 정보 갱신
        /// </summary>
        /// <param name="cards"> 갱신할 래빗카드 목록</param>
        public void SetRabbitCards(List<Card> cards, Weltador.Common.GameHoldemState state, uint maxPlayer)
        {
            // One project version scales the row for 7 or 9 seats and the others reposition it;
            // any seat count other than 7 uses the 9-seat values.
            if(NonMonoInstance<ServiceProvider>.Instance.ProjectVersion.Equals(ProjectVersion.CalmevikPc))
            {
                if (maxPlayer.Equals(7u)) transform.localScale = RingScale7;
                else transform.localScale = RingScale9;
            }
            else
            {
                if (maxPlayer == 7) transform.localPosition = RingPosition7;
                else transform.localPosition = RingPosition9;
            }


            for (int i = 0, count = _rabbitCards.Length; i < count; i++)
            {
                _rabbitCards[i].SetEmptyCard();
            }

            int offset;
            int targetPos;
            // The state picks the first slot to fill and the animation target. Example: Flop gives
            // offset 3, so two cards go to slots 3 and 4 and indexes 3 and 4 are queued; other
            // states return after only emptying the slots.
            switch (state)
            {
                case Weltador.Common.GameHoldemState.PreFlop:
                    offset = 0;
                    targetPos = 2;
                    break;
                case Weltador.Common.GameHoldemState.Flop:
                    offset = 3;
                    targetPos = 1;
                    break;
                case Weltador.Common.GameHoldemState.Turn:
                    offset = 4;
                    targetPos = 0;
                    break;
                default:
                    return;
            }

            for (int i = 0, count = cards.Count; i < count; i++)
            {
                _rabbitCards[i + offset].SetCard(cards[i].Ordinal);
                _openRabbitCardIndex.Add(i + offset);
            }

            _rabbitCardAni.gameObject.SetActive(true);
            _rabbitCardAni.transform.position = _rabbitCards[offset].transform.position;

            // The gap between the first two slots is the step the animation moves by, and
            // Mathf.Abs keeps it positive whichever way the row runs.
            var offsetX = _rabbitCards[1].transform.localPosition.x - _rabbitCards[0].transform.localPosition.x;
            _rabbitCardAni.SetTargetPos(Mathf.Abs(offsetX), targetPos);
        }
    }
}
