using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.TableUI.CardUI;
using Weltador.Holdem.Elements.Cards;
using UnityEngine;

namespace Assets.TableData
{
    /// <summary>
    /// role: front End component
    /// community card View
    /// </summary>
    public class ClientGameTableCommunityCardsView : MonoBehaviour
    {
        // 배팅 완료 후 카드 모션 시간
        [Range(0, 2)] public float CardMoveTime = 0.5f;

        /// <summary>
        /// 플랍카드 이징 셋팅
        /// </summary>
        public iTween.EaseType EaseType = iTween.EaseType.easeOutQuad;

        public Transform DealerTransform;

        /// <summary>
        /// check Make 이펙트 시간에 따른 카드 포지션
        /// </summary>
        public Vector3 RingPosition7 = Vector3.zero;

        public Vector3 RingPosition9 = Vector3.zero;

        public Vector3 RingScale7 = Vector3.zero;

        public Vector3 RingScale9 = Vector3.zero;

        // 카드 make 이펙트 오브젝트
        public GameObject[] CommunityCardEffects;

        /// <summary>
        /// 체크메이크 이펙트 오브젝트
        /// </summary>
        public GameObject[] CommunityCardMadeEffects;

        /// <summary>
        /// 공개 커뮤니카드 Sprite 리스트
        /// </summary>
        public CommunityCard[] CommunityCards = new CommunityCard[5];

        /// <summary>
        /// 플랍카드 모션 완료 이벤트
        /// </summary>
        public CallbackMotionCompleteCard MotionCompleteCard;

        /// <summary>
        /// Copies the shared motion settings into every card once. Changes to these fields after
        /// Awake do not reach the cards, and a null slot in CommunityCards throws here.
        /// </summary>
        private void Awake()
        {
            // Card Animation Duration 초기화
            foreach (var card in CommunityCards)
            {
                card.CardMoveTime = CardMoveTime;
                card.EaseType = EaseType;
                card.DealerTransform = DealerTransform;
            }
        }

        /// <summary>
        /// 공개 커뮤니카드 위치에 해당하는 오브젝트 가져오기
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private CommunityCard GetCard(int index)
        {
            // Not bounds-checked: index must be a valid slot of CommunityCards, 0 to 4 with the
            // default five.
            return CommunityCards[index];
        }

        /// <summary>
        /// 커뮤니카드를 없애는 처리
        /// </summary>
        /// <param name="index"></param>
        public void HideCard(int index)
        {
            CommunityCards[index].Hide();
            // Unlike CardMadeEffectActiveShow, this requires CommunityCardMadeEffects to have an
            // entry at index.
            CommunityCardMadeEffects[index].SetActive(false);
        }

        /// <summary>
        /// 공개 커뮤니카드 업데이트
        /// </summary>
        /// <param name="index"></param>
        /// <param name="card"></param>
        public void UpdateCard(int index, Card card, bool isAni)
        {
            // A face-down card empties the slot instead of drawing the back sprite.
            if (card.IsBack())
            {
                HideCard(index);
            }
            else
            {
                CommunityCard tableCard = GetCard(index);
                tableCard.Sprite =
                    ManageObjectFacade.SpritePool.GetCardSprite(card.Ordinal);
                // Animates only on the first reveal. Once Status is AnimationDone, later updates
                // of the same slot show the card without motion.
                tableCard.OpenCard(isAni &&
                                   tableCard.Status.Equals(CommunityCard.CommunityCardStatus.AnimationReady));
                tableCard.Status = CommunityCard.CommunityCardStatus.AnimationDone;
            }
        }

        /// <summary>
        /// 커뮤니카드 쉐이드 업데이트
        /// </summary>
        /// <param name="index"></param>
        /// <param name="isShaded"></param>
        public void UpdateShaded(int index, bool isShaded)
        {
            CommunityCard tableCard = GetCard(index);
            // Only the first shade change animates; it needs ShadeStatus to be ShadeReady.
            tableCard.ShadedCard(isShaded,
                tableCard.ShadeStatus.Equals(CommunityCard.CommunityCardShadeStatus.ShadeReady));
        }

        /// <summary>
        /// 카드 위치 조정
        /// </summary>
        /// <param name="maxPlayer"></param>
        public void SetPosition(uint maxPlayer = 7)
        {
            // The TwoacePc build only rescales the board, and any maxPlayer other than 7 gets
            // RingScale9. Other builds only move it, and values other than 7 and 9 leave the
            // position as it was.
            if (ServiceEnvironmentDescriptions.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                // localScale 
                if (maxPlayer.Equals(7u))
                {
                    transform.localScale = RingScale7;
                }
                else
                {
                    transform.localScale = RingScale9;
                }
            }
            else
            {
                switch (maxPlayer)
                {
                    case 7:
                        transform.localPosition = RingPosition7;
                        break;
                    case 9:
                        transform.localPosition = RingPosition9;
                        break;
                }
            }
        }

        /// <summary>
        /// 공개 커뮤니티 카드 이펙트 활성화
        /// </summary>
        public void CardEffectActiveShow(int index, bool value)
        {
            // Indexes past the end and empty slots are ignored.
            if (CommunityCardEffects.Length <= index)
            {
                return;
            }

            var effect = CommunityCardEffects[index];
            if (effect == null) return;
            effect.SetActive(value);
        }

        /// <summary>
        /// 공개 커뮤니카드 모션 완료 
        /// </summary>
        public void CommunityCardMotionComplete(int index)
        {
            var card = GetCard(index);
            // Replaces the card's callback rather than adding to it. The field is read when the
            // card finishes, so a handler assigned later is still the one called.
            card.MotionCompleteCard = () =>
            {
                if (MotionCompleteCard != null)
                {
                    MotionCompleteCard();
                }
            };
        }

        /// <summary>
        /// 카드 만들어진 Made 이펙트 효과 활성화
        /// </summary>
        public void CardMadeEffectActiveShow(int index, bool value)
        {
            if (CommunityCardMadeEffects.Length <= index)
            {
                return;
            }

            var effect = CommunityCardMadeEffects[index];
            if (effect == null) return;
            effect.SetActive(value);

            if (value)
            {
                var animator = effect.GetComponent<Animator>();
                if (animator)
                {
                    // Rewinds the effect animation so it replays from the start each time it is
                    // shown.
                    animator.SetTime(0);
                }
            }
        }

        #region Delegate

        public delegate void CallbackMotionCompleteCard();

        #endregion
    }
}
