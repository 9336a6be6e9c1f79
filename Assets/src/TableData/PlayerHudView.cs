/*
 * Drives one seat's heads-up display at a poker table: name and balance widgets, betting timer,
 * chat bubble, last-action badge, won-amount texts and the hole cards with their tweens.
 * SetHoleCard picks the Holdem or Omaha set of card images, transforms and effects and stores it
 * in private arrays. Most card methods (ShadedCard, OpenCard, HeroCardThrow, UpdateHoleCard,
 * FoldCard, the effect toggles and ClearPlayerHudView) then read only those arrays, so SetHoleCard
 * must run first. Card animations report back through MotionCompleteCard and CardUpdateComplete.
 * Won-amount texts are recycled through a queue and a list of active clones.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Assets.Scripts.UI.Popup.GameTable;
using Weltador.Common;
using Weltador.Holdem.Elements.Cards;
using Weltador.Holdem.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.TableData
{
    public class PlayerHudView : MonoBehaviour
    {
        /// <summary>
        /// Both delegates receive a hole-card index. MotionCompleteCard is also invoked with -1
        /// after the hero's Holdem reveal motion ends and, once per card, when another seat folds.
        /// </summary>
        public delegate void CallbackMotionCompleteCard(int index);
        public delegate void CallbackCardUpdateComplete(int index);

        #region ===== Variables =====

        [Header("[ User Info ]")]
        public TextExtension NickName;
        public TextExtension Balance;
        public GameObject RankFiled;
        public TextExtension Rank;
        public Image AvatarImage;
        public GameObject AvatarGameObject;
        public GameObject WinGameObject;
        public GameObject ShowCardObject;
        public GameObject SitOutIcon;
        public GameObject AllinRing;
        public GameObject AllinIcon;
        public GameObject BubbleObject;
        public GameObject ChatIcon;
        public SpriteAnimation Emoticon;
        public Toggle VoiceToggle;
        public Button HandRankButton;
        public Animator TurnEffect;

        [Header("[ Last Action ]")]
        public GameObject LastAction;
        public Sprite ActionFieldCall;
        public Sprite ActionFieldRaise;
        public Sprite ActionFieldFold;
        public Sprite ActionFieldStraddle;

        [Header("[ Timer ]")]
        public GameObject KickoutTimer;
        public TimeBankAvatar PlayerTimeBank;

        [Header("[ Holdem Hole Card ]")]
        public GameObject HoldemGameObject;
        public Transform[] HoldemOpenCardTransforms;
        public Transform[] HoldemCardTransforms;
        public Image[] HoldemCards;
        public GameObject[] HoldemCardEffects;
        public GameObject[] HoldemCardMadeEffects;

        [Header("[ Omaha Hole Card ]")]
        public GameObject OmahaGameObject;
        public Transform[] OmahaOpenCardTransforms;
        public Transform[] OmahaCardTransforms;
        public Image[] OmahaCards;
        public GameObject[] OmahaCardEffects;
        public GameObject[] OmahaCardMadeEffects;

        [Header("[ Show Card Tween ]")]
        public float FirstCardAngle;
        public float CardAngleDiff;
        public iTween.EaseType RotateEaseType;
        public Vector2 FirstCardPos;
        public Vector2 CardPosDIff;
        public iTween.EaseType MoveEaseType;
        public float ShowCardScale;
        public float ShowCardScaleTime;
        public iTween.EaseType ScaleEaseType;
        public float CardTimeDiff;

        /// <summary>
        /// These five arrays alias the Holdem or Omaha inspector arrays chosen by SetHoleCard. They
        /// stay null until that call, and the same index addresses one card across all five.
        /// </summary>
        private Transform[] _showCardTransforms;
        private Transform[] _defaultCardTransforms;
        private Image[] _holeCardImages;
        private GameObject[] _holeCardEffects;
        private GameObject[] _holeCardMadeEffects;


        public TextExtension TotalEarnedAmount;
        public Color WinColor;
        public Color LoseColor;
        public GameObject EarnedAmountTextPrefab;
        public Transform EarnedAmountTextParent;
        /// <summary>
        /// Pool of inactive won-amount texts, refilled by ClearEarnedAmountText and drained by
        /// GetEarnedAmountTextPrefab.
        /// </summary>
        private readonly Queue<GameObject> _earnedAmountTextPool = new Queue<GameObject>();
        /// <summary>
        /// Clones currently shown by SetWinnerEarnedAmount. ClearEarnedAmountText moves them back
        /// into the pool.
        /// </summary>
        private readonly List<GameObject> _earnedAmountTextContainer = new List<GameObject>();

        public CallbackMotionCompleteCard MotionCompleteCard;
        public CallbackCardUpdateComplete CardUpdateComplete;

        /// <summary>
        /// Hero seats get lighter fade colours, the reveal motion in UpdateHoleCard and the
        /// CardUpdateComplete callback.
        /// </summary>
        public SeatPositionType SeatPositionType { get; set; }
        public Weltador.Common.GameType PlayerGameType { get; set; }

        public AnimationFrameEventHandler AnimationFrameEvent;

        private Image _lastActionImage;
        private TextExtension _lastActionText;

        public TablePlayerViewModel TablePlayerViewModel { get; set; }

        #endregion ===== End of Variables =====



        #region ===== MonoBehaviour Functions =====

        /// <summary>
        /// Awake shows BubbleObject and Start hides it again, so the bubble is enabled once during
        /// startup.
        /// </summary>
        void Awake()
        {
            BubbleObject.SetActive(true);
            AllinIcon.gameObject.SetActive(false);
            AllinRing.gameObject.SetActive(false);

            // Для ПК отличается анимация действий и сами действия потому будет у них своя реализация
            if (ServiceEnvironmentDescriptions.Instance.ProjectVersion.Equals(ProjectVersion.CalmevikPc))
            {
                // On PC the Image is taken from LastAction itself. If LastAction is missing, both
                // cached fields stay null and SetLastAction returns early for any status other
                // than None.
                if (LastAction != null)
                {
                    _lastActionImage = LastAction.transform.GetComponent<Image>();
                    _lastActionText = LastAction.GetComponentInChildren<TextExtension>();
                }
            }
            else
            {
                // On other versions the badge is wired only when LastAction has an Animator.
                // Without one the cached fields stay null, and SetLastAction does nothing except
                // hide the badge for None.
                if (LastAction != null && LastAction.GetComponent<Animator>() != null)
                {
                    AnimationFrameEvent = LastAction.GetComponent<AnimationFrameEventHandler>();
                    _lastActionImage = LastAction.GetComponentInChildren<Image>();
                    _lastActionText = LastAction.GetComponentInChildren<TextExtension>();
                }
            }

            // Resets every Holdem and Omaha card to the back sprite and hides it, before any game
            // type has been chosen.
            InitPlayerHudViewHoleCard();
        }


        void Start()
        {
            BubbleObject.SetActive(false);
            KickoutTimer.gameObject.SetActive(false);
            TotalEarnedAmount.gameObject.SetActive(false);
        }

        #endregion ===== End of MonoBehaviour Functions =====


        #region ===== View Action Functions =====

        /// <summary>
        /// Resets both card sets, hides the all-in, timer and total widgets, and hides the
        /// made-hand effects of the active set. _holeCardMadeEffects must already be set by
        /// SetHoleCard.
        /// </summary>
        public void ClearPlayerHudView()
        {
            foreach (var card in HoldemCards)
            {
                ClearHoleCard(card);
                // Runs once per card, so if either array has entries, this HUD's own GameObject
                // ends up inactive after the call.
                gameObject.SetActive(false);
            }

            foreach (var card in OmahaCards)
            {
                ClearHoleCard(card);
                gameObject.SetActive(false);
            }

            AllinIcon.gameObject.SetActive(false);
            AllinRing.gameObject.SetActive(false);
            KickoutTimer.gameObject.SetActive(false);
            TotalEarnedAmount.gameObject.SetActive(false);
            
            for(int i = 0; i < _holeCardMadeEffects.Length; ++i)
                _holeCardMadeEffects[i].SetActive(false);
        }

        /// <summary>
        /// Returns every shown won-amount clone to the pool, deactivated, and empties the active
        /// list. Clones are never destroyed here.
        /// </summary>
        public void ClearEarnedAmountText()
        {
            foreach (var earnedAmount in _earnedAmountTextContainer)
            {
                earnedAmount.SetActive(false);
                _earnedAmountTextPool.Enqueue(earnedAmount);
            }
            _earnedAmountTextContainer.Clear();
        }

        public void SetTotalEarnedAmount(long amount, bool isVirtual)
        {
            if (TotalEarnedAmount == null)
                return;

            // A zero amount hides the total. Example: -1500 shows "-" plus the contracted form of
            // 1500 in LoseColor, and +1500 shows "+" in WinColor.
            TotalEarnedAmount.gameObject.SetActive(!amount.Equals(0));
            TotalEarnedAmount.text = string.Format("{0}{1}", amount > 0 ? "+" : "-",
                isVirtual
                    ? Math.Abs(amount).VirtualCurrencyFormatString(CurrencyFormat.Contraction)
                    : Math.Abs(amount).CurrencyFormatString(CurrencyFormat.Contraction));
            TotalEarnedAmount.color = (amount > 0) ? WinColor : LoseColor;
        }

        /// <summary>
        /// Adds one floating text per call, so repeated wins in a hand stack up until
        /// ClearEarnedAmountText. Zero adds nothing.
        /// </summary>
        public void SetWinnerEarnedAmount(long amount, bool isVirtual)
        {
            if (amount.Equals(0))
                return;

            var earnedTextClone = GetEarnedAmountTextPrefab();
            if (earnedTextClone != null)
            {
                // Pooled clones keep their previous parent and transform, so they are re-parented
                // and reset to local origin and unit scale on every reuse.
                earnedTextClone.transform.SetParent(EarnedAmountTextParent);
                earnedTextClone.transform.localPosition = Vector3.zero;
                earnedTextClone.transform.localScale = Vector3.one;
                // The text always carries a plus sign followed by the magnitude.
                earnedTextClone.GetComponent<TextExtension>().text = string.Format("+{0}",
                    isVirtual
                        ? Math.Abs(amount).VirtualCurrencyFormatString(CurrencyFormat.Contraction)
                        : Math.Abs(amount).CurrencyFormatString(CurrencyFormat.Contraction));
                earnedTextClone.SetActive(true);
                _earnedAmountTextContainer.Add(earnedTextClone);
            }
        }

        /// <summary>
        /// Any type other than Holdem is treated as Omaha. The chosen type is stored because
        /// UpdateHoleCard tests it for the hero reveal motion.
        /// </summary>
        public void SetHoleCard(Weltador.Common.GameType type)
        {
            PlayerGameType = type;
            if (type.Equals(Weltador.Common.GameType.Holdem))
            {
                HoldemGameObject.SetActive(true);
                OmahaGameObject.SetActive(false);

                _showCardTransforms = HoldemOpenCardTransforms;
                _defaultCardTransforms = HoldemCardTransforms;
                _holeCardImages = HoldemCards;
                _holeCardEffects = HoldemCardEffects;
                _holeCardMadeEffects = HoldemCardMadeEffects;
            }
            else
            {
                HoldemGameObject.SetActive(false);
                OmahaGameObject.SetActive(true);

                _showCardTransforms = OmahaOpenCardTransforms;
                _defaultCardTransforms = OmahaCardTransforms;
                _holeCardImages = OmahaCards;
                _holeCardEffects = OmahaCardEffects;
                _holeCardMadeEffects = OmahaCardMadeEffects;
            }
        }

        public void OnUnSubscribe()
        {
            if (PlayerTimeBank != null)
            {
                PlayerTimeBank.OnUnSubscribe();
            }
        }

        /// <summary>
        /// Returns without changing anything if either the time bank or the turn effect is missing.
        /// </summary>
        public void SetBettingTime(float bettingTime, float remainingBettingTime, BettingTimeTypes type)
        {
            if (PlayerTimeBank == null)
            {
                return;
            }

            if (TurnEffect == null)
            {
                return;
            }

            // Unknown hides the turn glow, and Basic or Extra show it. Any other value leaves the
            // glow as it was, but the time bank is still updated.
            switch (type)
            {
                case BettingTimeTypes.Unknown:
                    TurnEffect.gameObject.SetActive(false);
                    break;
                case BettingTimeTypes.Basic:
                    TurnEffect.gameObject.SetActive(true);
                    break;
                case BettingTimeTypes.Extra:
                    TurnEffect.gameObject.SetActive(true);
                    break;
            }
            PlayerTimeBank.SetValue(bettingTime, remainingBettingTime, type);
        }

        /// <summary>
        /// A null model hides the bubble. Otherwise the chat icon, emoticon and voice toggle are
        /// each shown only for their own bubble type.
        /// </summary>
        public void SetBubbleMessage(BubbleMessageModel bubbleMessageModel)
        {
            if (BubbleObject == null)
            {
                return;
            }

            BubbleObject.SetActive(bubbleMessageModel != null);
            if (bubbleMessageModel != null)
            {
                if (ChatIcon != null)
                {
                    ChatIcon.SetActive(bubbleMessageModel.SendBubbleType.Equals(SendBubbleType.Text));
                }

                if (Emoticon != null)
                {
                    if (bubbleMessageModel.SendBubbleType.Equals(SendBubbleType.Emoticon))
                    {
                        // If the pool has no emoticon for this category and index, the emoticon
                        // widget is stopped and hidden as for non-emoticon bubbles.
                        var emoticon = ManageObjectFacade.EmoticonPool.GetEmoticon(bubbleMessageModel.CategoryId, bubbleMessageModel.Index);
                       
                        if (emoticon != null)
                        {
                            Emoticon.gameObject.SetActive(true);
                            Emoticon.Sprites = emoticon.Sprites;
                            // Static emoticons only receive sprites. Play is called only for
                            // animated ones.
                            if (emoticon.IsAnimation)
                            {
                                Emoticon.Play(true);
                            }
                        }
                        else
                        {
                            Emoticon.Stop();
                            Emoticon.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        Emoticon.Stop();
                        Emoticon.gameObject.SetActive(false);
                    }
                }

                if (VoiceToggle != null)
                {
                    if (bubbleMessageModel.SendBubbleType.Equals(SendBubbleType.Voice))
                    {
                        VoiceToggle.gameObject.SetActive(true);
                    }
                    else
                    {
                        // The toggle is switched off as well as hidden, so a later voice bubble
                        // starts unpressed.
                        VoiceToggle.gameObject.SetActive(false);
                        VoiceToggle.isOn = false;
                    }
                }
            }
        }

        /// <summary>
        /// Indices outside the active card set are ignored. Shading fades to grey, and white
        /// restores the card. With isAni the fade takes 0.5 s, otherwise it is instant, ignoring
        /// time scale and leaving alpha untouched.
        /// </summary>
        public void ShadedCard(int index, bool isShaded, bool isAni)
        {
            if (_holeCardImages == null || _holeCardImages.Length <= index)
            {
                return;
            }

            var card = _holeCardImages[index];
            if (card == null)
            {
                return;
            }

            card.CrossFadeColor(isShaded ? Color.gray :  Color.white , isAni ? 0.5f : 0f, true, false);
        }

        public void OpenCard(int index, Weltador.Holdem.Elements.Cards.Card card, bool isAni)
        {
            if (_showCardTransforms == null || index >= _showCardTransforms.Length)
            {
                return;
            }

            if (card == null)
            {
                return;
            }

            var holeCard = _holeCardImages[index];
            var showCardTransform = _showCardTransforms[index];
            var defaultCardTransform = _defaultCardTransforms[index];

            // World positions of the card's resting slot and of its open (showdown) slot.
            var cpos = defaultCardTransform.TransformPoint(Vector3.zero);
            var pos = showCardTransform.TransformPoint(Vector3.zero);
            // The open slot's scale is divided by the resting slot's x scale, so the card, whose
            // local scale is relative to the resting slot, ends at the open slot's size. Example:
            // open (1.2,1.2,1) and resting x 0.8 give (1.5,1.5,1.25).
            var openScale = showCardTransform.transform.localScale/defaultCardTransform.transform.localScale.x;
            // Zero width at the open height is the mid-point of the flip, where the face is
            // swapped in.
            var reverseScale = new Vector3(0, openScale.y);

            if (isAni)
            {
                // The animated path shows the back first, moves the card to the open slot and
                // squeezes it to zero width. In the callback it sets the real face and widens it
                // to openScale, so the face appears only after the edge-on moment.
                UpdateHoleCard(index, Card.Back, true);
                TweenUtil.MoveWorldToWorld(holeCard.gameObject, cpos, pos, 0.3f, 0, iTween.EaseType.easeOutQuad);
                TweenUtil.ScaleTo(holeCard.gameObject, Vector3.one, reverseScale, 0.3f, iTween.EaseType.easeInQuad).
                    SetCallback(() =>
                    {
                        UpdateHoleCard(index, card, true);
                        TweenUtil.ScaleTo(holeCard.gameObject, reverseScale, openScale, 0.3f, iTween.EaseType.easeOutQuad);
                    });
            }
            else
            {
                UpdateHoleCard(index, card, true);
                holeCard.transform.position = pos;
                holeCard.transform.localScale = openScale;
            }
        }

        /// <summary>
        /// The sprite is set directly rather than through UpdateHoleCard, so no completion
        /// callbacks fire. _holeCardImages must already be set.
        /// </summary>
        public void HeroCardThrow(Weltador.Holdem.Elements.Cards.Card card, int index, bool isAni = true)
        {
            if (_holeCardImages.Length <= index)
            {
                return;
            }

            var firstCardPos = FirstCardPos;
            var firstCardAngle = FirstCardAngle;

            var holeCard = _holeCardImages[index];
            holeCard.sprite = ManageObjectFacade.SpritePool.GetCardSprite(card.Ordinal);
            var cardTransform = _defaultCardTransforms[index];
            var cpos = cardTransform.TransformPoint(Vector3.zero);

            // Each card is offset by (index + 1) steps from the first pose. Example: index 1 gives
            // FirstCardPos + 2·CardPosDIff and FirstCardAngle + 2·CardAngleDiff.
            firstCardPos += (CardPosDIff*(index + 1));
            firstCardAngle += (CardAngleDiff*(index + 1));

            // Later cards get larger values to stagger the throw: index 2 gives 0.3 +
            // 2·CardTimeDiff. With isAni false every timing becomes 0.
            var delay = isAni ? 0.3f + CardTimeDiff*index : 0;
            var moveTime = isAni ? 0.3f : 0;
            var scaleTime = isAni ? ShowCardScaleTime : 0;

            if(!holeCard.gameObject.activeSelf)
                holeCard.gameObject.SetActive(true);

            // Travels from the resting slot's world position to the computed local pose, while the
            // rotation and the scale to ShowCardScale run as separate tweens.
            TweenUtil.MoveWorldToLocal(holeCard.gameObject, cpos, firstCardPos, delay, 0, MoveEaseType);
            TweenUtil.RotateTo(holeCard.gameObject, holeCard.transform.eulerAngles, new Vector3(0, 0, firstCardAngle), moveTime, 0,
                RotateEaseType);
            TweenUtil.ScaleTo(holeCard.gameObject, holeCard.transform.localScale, ShowCardScale*Vector3.one, scaleTime, 0,
                ScaleEaseType);
        }

        /// <summary>
        /// Only folding has an effect. Passing false leaves the cards as they are.
        /// </summary>
        public void SetFoldStatus(bool isFolded, bool isAni)
        {
            if(isFolded)
                FoldCard(isAni);
        }

        public void SetFadeAvatarImage(bool value, bool useMotionTime=false)
        {
            // Faded avatars get a lighter grey on the hero seat (0.45) than on other seats (0.22).
            // value false restores white.
            Color avatarCol = (SeatPositionType == SeatPositionType.Hero) ?
                              ((value) ? new Color(0.45f, 0.45f, 0.45f) : Color.white) :
                              ((value) ? new Color(0.22f, 0.22f, 0.22f) : Color.white);
            
            AvatarImage.CrossFadeColor(avatarCol, useMotionTime ? 0.5f : 0f, true, false);
        }

        /// <summary>
        /// A null card clears the slot and hides its made-hand effect. A back card shows the back
        /// sprite. Any other card shows its face and then either runs the hero reveal motion or
        /// reports completion at once.
        /// </summary>
        public void UpdateHoleCard(int index, Weltador.Holdem.Elements.Cards.Card card, bool isAni=true)
        {
            if (_holeCardImages == null || _holeCardImages.Length <= index)
            {
                return;
            }

            if (card == null)
            {
                ClearHoleCard(_holeCardImages[index]);
                CardMadeEffectActiveShow(index,false);
                return;
            }

            if (card.IsBack())
            {
                // -1 is the sprite index the code uses for the card back, the same one used by
                // InitPlayerHudViewHoleCard.
                _holeCardImages[index].sprite = ManageObjectFacade.SpritePool.GetCardSprite(-1);
                _holeCardImages[index].gameObject.SetActive(true);
                return;
            }

            var holeCard = _holeCardImages[index];
            holeCard.sprite = ManageObjectFacade.SpritePool.GetCardSprite(card.Ordinal);

            // The reveal motion applies only to animated Holdem cards on the hero seat.
            if (isAni && PlayerGameType.Equals(Weltador.Common.GameType.Holdem) && SeatPositionType.Equals(SeatPositionType.Hero))
            {
                // Earlier cards only get their face sprite here and are not activated. The motion
                // starts when the last card arrives.
                if (index != _holeCardImages.Length - 1)
                {
                    return;
                }

                var showImage = _holeCardImages[0];
                if (showImage == null)
                {
                    return;
                }

                // The last card's own pose is saved before it is snapped onto the first card, so
                // the tween can rotate it back there.
                var angle = holeCard.transform.eulerAngles;
                var cpos = holeCard.transform.position;

                holeCard.transform.eulerAngles = showImage.transform.eulerAngles;
                holeCard.transform.position = showImage.transform.position;
                showImage.gameObject.SetActive(true);
                holeCard.gameObject.SetActive(true);

                // Rotates back over 0.6 s, then moves to the slot's local origin over 0.3 s. Only
                // then is MotionCompleteCard invoked, with -1 rather than an index.
                TweenUtil.RotateTo(holeCard.gameObject, holeCard.transform.eulerAngles, angle, 0.6f, iTween.EaseType.linear)
                    .SetCallback(() =>
                    {
                        TweenUtil.MoveWorldToLocal(holeCard.gameObject, holeCard.transform.position, Vector3.zero, 0.3f, 0, iTween.EaseType.easeOutExpo)
                            .SetCallback(() =>
                            {
                                if (MotionCompleteCard != null)
                                    MotionCompleteCard(-1);
                            });
                    });
            }
            else
            {
                holeCard.gameObject.SetActive(true);

                if (MotionCompleteCard != null)
                    MotionCompleteCard(index);

                // CardUpdateComplete fires only for the hero seat, while MotionCompleteCard fires
                // for every seat.
                if (CardUpdateComplete != null)
                {
                    if (SeatPositionType.Equals(SeatPositionType.Hero))
                        CardUpdateComplete(index);
                }
            }
        }

        /// <summary>
        /// Left holds the status and Right holds the string-table key of the label. None hides the
        /// badge.
        /// </summary>
        public void SetLastAction(Weltador.Holdem.Utility.Pair<LastActionStatus, string> lastAction)
        {
            if(LastAction == null)
            {
                return;
            }

            if (lastAction.Left.Equals(LastActionStatus.None))
            {
                //콜, 레이즈, 벳, 폴드 등의 간단한 액션 정보를 보여주는 것인데
                LastAction.SetActive(false);
            }
            else
            {
                if (_lastActionImage == null || _lastActionText == null)
                {
                    return;
                }

                // The badge is turned off before its sprite and text change and turned on again at
                // the end, so any Animator on it restarts from its entry state.
                LastAction.SetActive(false);
                switch (lastAction.Left)
                {
                    // Unlisted statuses share the call sprite through the default label in this
                    // group.
                    case LastActionStatus.Call:
                    case LastActionStatus.Check:
                    case LastActionStatus.AllIn:
                    case LastActionStatus.Show:
                    case LastActionStatus.Muck:
                    default:
                        _lastActionImage.sprite = ActionFieldCall;
                        break;
                    case LastActionStatus.Raise:
                    case LastActionStatus.Bet:
                        _lastActionImage.sprite = ActionFieldRaise;
                        break;
                    case LastActionStatus.Fold:
                    case LastActionStatus.WaitForBigBlind:
                        _lastActionImage.sprite = ActionFieldFold;
                        break;
                    case LastActionStatus.WaitForStraddle:
                    case LastActionStatus.Straddle:
                        _lastActionImage.sprite = ActionFieldStraddle;
                        break;
                }

                _lastActionText.text = StringTableHelper.FromStringTable(lastAction.Right);
                LastAction.SetActive(true);
            }
        }

        #endregion ===== End of View Action Functions =====



        #region ===== Inner Functions =====

        /// <summary>
        /// Indices past the active effect array and empty slots are ignored. SetHoleCard must have
        /// run.
        /// </summary>
        public void CardEffectActiveShow(int index, bool value)
        {
            if (_holeCardEffects.Length <= index)
                return;

            var holeCardEffects = _holeCardEffects[index];
            if (holeCardEffects == null)
                return;

            holeCardEffects.SetActive(value);
        }

        public void CardMadeEffectActiveShow(int index, bool value)
        {
            if (_holeCardMadeEffects.Length <= index)
                return;

            var holeCardMadeEffects = _holeCardMadeEffects[index];
            if (holeCardMadeEffects == null)
                return;

            holeCardMadeEffects.SetActive(value);

            // On show, the Animator is rewound to time 0 so the effect plays from its start each
            // time.
            if (value)
            {
                Animator anim = holeCardMadeEffects.GetComponent<Animator>();
                if (anim)
                    anim.SetTime(0);
            }
        }

        /// <summary>
        /// Runs from Awake for both card sets, since the game type is not known yet.
        /// </summary>
        private void InitPlayerHudViewHoleCard()
        {
            foreach (var holeCard in HoldemCards)
            {
                ClearHoleCard(holeCard, ManageObjectFacade.SpritePool.GetCardSprite(-1));
            }

            foreach (var holeCard in OmahaCards)
            {
                ClearHoleCard(holeCard, ManageObjectFacade.SpritePool.GetCardSprite(-1));
            }
        }

        /// <summary>
        /// Puts a card back at its slot's local origin with no rotation, unit scale and an instant
        /// white tint, then hides it. Without backImage the current sprite is kept.
        /// </summary>
        private void ClearHoleCard(Image card, Sprite backImage=null)
        {
            if (card == null)
            {
                return;
            }

            card.gameObject.Stop(false);
            card.gameObject.Clear();
            card.transform.localPosition = Vector3.zero;
            card.transform.localEulerAngles = Vector3.zero;
            card.transform.localScale = Vector3.one;
            card.CrossFadeColor(Color.white, 0f, true, false);

            if (backImage != null)
            {
                card.sprite = backImage;
            }

            card.gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs on every card of the active set. The hero's cards stay in place and only dim to 0.7
        /// grey. Other seats' cards slide to the world point for local offset (0,-110,0) and dim to
        /// 0.3 grey.
        /// </summary>
        private void FoldCard(bool isAni)
        {
            var fadeColor = SeatPositionType == SeatPositionType.Hero ? 
                            new Color(0.7f, 0.7f, 0.7f) : 
                            new Color(0.3f, 0.3f, 0.3f);

            foreach (var holeCard in _holeCardImages)
            {
                if (SeatPositionType.Equals(SeatPositionType.Hero))
                {
                    holeCard.CrossFadeColor(fadeColor, isAni ? 0.5f : 0f, true, false);
                }
                else
                {
                    holeCard.gameObject.Stop(false);

                    // Invoked once per card for non-hero seats, each time with -1.
                    if (MotionCompleteCard != null)
                        MotionCompleteCard(-1);

                    var opos = holeCard.transform.LocalToWorldPosition(new Vector3(0, -110, 0));
                    if (isAni)
                    {
                        TweenUtil.MoveLocalToWorld(holeCard.gameObject, Vector3.zero, opos, 0.3f, 0, iTween.EaseType.easeOutQuad);
                    }
                    else
                    {
                        holeCard.transform.position = opos;
                    }
                    holeCard.CrossFadeColor(fadeColor, isAni ? 0.5f : 0f, true, false);
                }
            }
        }

        /// <summary>
        /// Returns a pooled clone when one is available, otherwise a new instance. Either way it is
        /// inactive, so the caller positions and fills it before showing it. Returns null when no
        /// prefab is assigned.
        /// </summary>
        private GameObject GetEarnedAmountTextPrefab()
        {
            if (EarnedAmountTextPrefab == null)
                return null;

            if (_earnedAmountTextPool.Count > 0)
            {
                var earnedGameObject = _earnedAmountTextPool.Dequeue();
                earnedGameObject.SetActive(false);
                return earnedGameObject;
            }

            var earnedGameObjectClone = Instantiate<GameObject>(EarnedAmountTextPrefab);
            earnedGameObjectClone.SetActive(false);
            return earnedGameObjectClone;
        }
        #endregion ===== End of Inner Functions =====
    }
}
