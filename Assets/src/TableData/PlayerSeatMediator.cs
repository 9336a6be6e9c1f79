/*
 * Binds one table seat's UI to a player view model and a table view model through UniRx
 * subscriptions, and drives the seat's HUD, bet label, dealer marker and chair from them. Each
 * seat keeps two HUD views, one for the local player and one for any other player, both built by
 * CreatePlayerHud. CurrentHudView picks between them on every access by IsLocalPlayer, so each
 * handler draws on whichever one fits the current occupant. Callers set TableViewModel and
 * PlayerViewModel and then call OnSubscribe, which binds account, table and player streams in that
 * order into three CompositeDisposables; OnUnSubscribe or Clear disposes them. State flags on the
 * pocket card models record which animations have already run, so repeated pushes or catch-up
 * redraw cards without tweening again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services.HealthCheck;
using Assets.Scripts.TableUI.ChipUI;
using Assets.Scripts.UI;
using Assets.Scripts.Util;
using Weltador.Common;
using Weltador.Holdem.Elements.Cards;
using Weltador.Holdem.Utility;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Debug = Assets.Scripts.Util.Debug;

namespace Assets.TableData
{
    /// <summary>
    /// Awake needs Chips and Bet assigned in the scene; HudTransform and HeroHudTransform fall back
    /// to this object's transform when left unset.
    /// </summary>
    public class PlayerSeatMediator : MonoBehaviour
    {
        public delegate void HasPlayerCallback(TablePlayerViewModel player);

        /// <summary>
        /// Callbacks supplied from outside: DealingCard is invoked for pocket cards arriving in the
        /// Dealing style and FoldCard for each hole card when the player folds, both with this
        /// seat, the card index, the card and whether to tween.
        /// </summary>
        public ClientGameTableDealerView.DealingCardAction DealingCard;
        public ClientGameTableDealerView.FoldCardAction FoldCard;
        /// <summary>
        /// Copied into PlayerViewModel.SeatViewIndex on every bind and used to pick the chair
        /// sprite.
        /// </summary>
        public int SeatViewIndex;

        public Color ChipColor = Color.white;
        public Color VirtualChipColor = Color.gray;
        /// <summary>
        /// Public, private and tourney colors are applied to the bet label in BindTableViewModel
        /// and to the balance text in UpdateBalanceColor.
        /// </summary>
        public Color PublicChipColor = Color.white;
        public Color PrivateChipColor = Color.white;
        public Color TourneyChipColor = Color.white;

        /// <summary>
        /// When false, deal, fold and open animations driven by the card subscriptions are drawn
        /// without tweening.
        /// </summary>
        public bool IsTweenMotion = true;

        public SeatPositionType SeatType;
        public GameObject Chips;
        public GameObject Bet;
        public GameObject Dealer;
        public GameObject SeatReserve;
        public GameObject ChairObject;
        public Transform HudTransform;
        public Transform HeroHudTransform;
        public Button HasNotPlayer;

        /// <summary>
        /// HUD used while the local player sits here; built by CreatePlayerHud for the Hero seat
        /// type.
        /// </summary>
        private PlayerHudView _heroHudView;
        /// <summary>
        /// HUD used for every other player; CreatePlayerHud returns early once this exists, so it
        /// also marks that HUD building is done.
        /// </summary>
        private PlayerHudView _otherHudView;
        private CompositeDisposable _accountViewModelDisposable;
        private CompositeDisposable _tableViewModelDisposable;
        private CompositeDisposable _playerViewModelDisposable;
        private IDisposable _balanceDisplayOfSitout;
        private TablePlayerViewModel _playerViewModel;
        /// <summary>
        /// Hides the win marker one second after a win while the app is paused; stopped on
        /// unsubscribe and on destroy.
        /// </summary>
        private StatusCheckTimer _showWinnerTimer = new StatusCheckTimer();

        public ChipsForPile ChipsForPile { get; set; }

        public TextExtension BetText { get; set; }

        /// <summary>
        /// Invoked by the hero HUD's hand rank button; other code can only assign it.
        /// </summary>
        public HandRankOnEvent OnHandRank { private get; set; }

        /// <summary>
        /// Used only to pick the HUD prefab: outside the TwoacePc version a value above 7 loads the
        /// 9-seat variant.
        /// </summary>
        public int HudNumber { get; set; }

        public TableViewModel TableViewModel { get; set; }

        public TablePlayerViewModel PlayerViewModel
        {
            get { return _playerViewModel; }
            set { _playerViewModel = value; }
        }

        /// <summary>
        /// Resolved on each access, so when the occupant switches between local and other players,
        /// later handlers draw on the other HUD; null until CreatePlayerHud has built the matching
        /// view.
        /// </summary>
        public PlayerHudView CurrentHudView
        {
            get
            {
                return IsLocalPlayer ? _heroHudView : _otherHudView;
            }
        }

        public bool HasHudView
        {
            get
            {
                return CurrentHudView != null;
            }
        }

        /// <summary>
        /// False with no bound player, so hero-only handlers such as account and made-hand updates
        /// do nothing for an empty seat.
        /// </summary>
        public bool IsLocalPlayer
        {
            get
            {
                return PlayerViewModel != null && PlayerViewModel.IsLocalPlayer.Value;
            }
        }

        /// <summary>
        /// Loads the chip pile prefab from Resources and parents it under Chips at the origin. On a
        /// failed load it logs and returns before BetText is looked up, leaving both ChipsForPile
        /// and BetText null.
        /// </summary>
        private void Awake()
        {
            const string dir = "UI/GameTable/Chips";
            var prefab = ResourcesLoadExtensions.Load(dir) as GameObject;

            if (prefab == null)
            {
                Debug.LogError(string.Format("ResourcesLoad Failed - Path : {0}", dir));
                return;
            }

            var chips = Instantiate(prefab);

            if (chips != null)
            {
                chips.name = prefab.name;
                chips.transform.SetParent(Chips.transform);
                chips.transform.localPosition = Vector3.zero;
                ChipsForPile = chips.GetComponent<ChipsForPile>();
            }

            BetText = Bet.GetComponentInChildren<TextExtension>();
        }

        private void OnDestroy()
        {
            // Clear unsubscribes every stream and resets the HUDs, bet and dealer markers before
            // the object goes away.
            Clear();

            if (_showWinnerTimer != null)
                _showWinnerTimer.Stop();
        }

        /// <summary>
        /// Expects TableViewModel and PlayerViewModel to be assigned first; each Bind call disposes
        /// its own previous subscriptions, so calling this again rebinds instead of stacking
        /// handlers.
        /// </summary>
        public void OnSubscribe()
        {
            BindAccountViewModel();
            BindTableViewModel();
            BindPlayerViewModel();
        }

        public void OnUnSubscribe()
        {
            DisposeAll();

            // Only the HUD currently selected by IsLocalPlayer is told to unsubscribe.
            if (HasHudView)
            {
                CurrentHudView.OnUnSubscribe();
            }

            if (_showWinnerTimer != null)
                _showWinnerTimer.Stop();
        }

        public void Clear()
        {
            // Unsubscribing comes first so no handler reacts to the HUD reset that follows.
            OnUnSubscribe();
            ClearPlayerHudView();
            Bet.SetActive(false);
            Dealer.SetActive(false);
        }

        /// <summary>
        /// Redraws one pocket card. The animation runs only when the table is not catching up and
        /// this card's Dealing flag is still clear; a non-null card then sets that flag, so a
        /// second call for the same index draws it without tweening. A null card on the local
        /// player's seat also hides the rank field.
        /// </summary>
        public void UpdateHoleCard(int index, Card card)
        {
            if (HasHudView)
            {
                CurrentHudView.UpdateHoleCard(index, card, TableViewModel.IsCatchingUp.Value == false && (PlayerViewModel.PocketCardViewModels[index].State & CardViewModel.CardState.Dealing) == 0);

                if (card == null && PlayerViewModel.IsLocalPlayer.Value)
                    ShowRankfiled(false);

                if (card != null)
                    PlayerViewModel.PocketCardViewModels[index].State |= CardViewModel.CardState.Dealing;
            }
        }

        private void DisposeAll()
        {
            DisposeAccountViewModel();
            DisposeTableViewModel();
            DisposePlayerViewModel();
        }

        private void DisposeAccountViewModel()
        {
            if (_accountViewModelDisposable != null)
            {
                _accountViewModelDisposable.Dispose();
                _accountViewModelDisposable = null;
            }
        }

        private void DisposeTableViewModel()
        {
            if (_tableViewModelDisposable != null)
            {
                _tableViewModelDisposable.Dispose();
                _tableViewModelDisposable = null;
            }
        }

        private void DisposePlayerViewModel()
        {
            if (_playerViewModelDisposable != null)
            {
                _playerViewModelDisposable.Dispose();
                _playerViewModelDisposable = null;
            }
        }

        /// <summary>
        /// Copies avatar id, type and url from the account into the player model whenever the
        /// account value changes, but only while this seat holds the local player; the filter is
        /// checked on each emission, so a seat that becomes local later starts receiving updates.
        /// </summary>
        private void BindAccountViewModel()
        {
            DisposeAccountViewModel();
            _accountViewModelDisposable = new CompositeDisposable();

            // ObserveEveryValueChanged polls the selector once per frame and emits when the result
            // differs from the last one.
            ManageObjectFacade.HeroModel.AccountViewModel
            .ObserveEveryValueChanged(v => v.Value)
            .Where(_ => IsLocalPlayer)
            .Subscribe(model =>
            {
                PlayerViewModel.AvatarId.Value = model.AvatarId;
                PlayerViewModel.AvatarType.Value = model.AvatarType;
                PlayerViewModel.AvatarUrl.Value = model.AvatarUrl;
            })
            .AddTo(_accountViewModelDisposable);
        }

        private void BindTableViewModel()
        {
            DisposeTableViewModel();
            _tableViewModelDisposable = new CompositeDisposable();

            // With no table model nothing is bound, but the empty CompositeDisposable is still in
            // place for DisposeTableViewModel.
            if (TableViewModel == null)
                return;

            // The checks run in sequence, so if more than one table flag is true the later one
            // wins: tourney over private over public.
            if (BetText != null)
            {
                if (TableViewModel.IsPublicGame)
                    BetText.color = PublicChipColor;
                if (TableViewModel.IsPrivate)
                    BetText.color = PrivateChipColor;
                if (TableViewModel.IsTourney)
                    BetText.color = TourneyChipColor;
            }

            // Connecting lays out the hole card slots for the table's game type; disconnecting
            // wipes both HUDs.
            TableViewModel.IsConnectTable
            .ObserveEveryValueChanged(v => v.Value)
            .Subscribe(isConnectTable =>
            {
                if (isConnectTable)
                    SetPlayerHudViewHoleCard();
                else
                    ClearPlayerHudView();

            }).AddTo(_tableViewModelDisposable);

            // Fires when the table enters its win state outside catch-up. All-in visuals are
            // turned off, and for other players each real, non-back card in the ShowMuck style is
            // opened; the ShowMuck state flag makes the open tween play only the first time for
            // that card.
            TableViewModel.IsTalbeWinStatus
            .ObserveEveryValueChanged(v => v.Value)
            .Where(isTableWin => isTableWin == true && TableViewModel.IsCatchingUp.Value == false)
            .Subscribe(_ =>
            {
                AllInAniOff();

                // 오픈한 카드는 제외
                if (IsLocalPlayer)
                    return;

                // Iterates HoleCardCount entries, so PocketCardViewModels must hold at least that
                // many.
                var holdCardCount = PlayerViewModel.HoleCardCount;

                for (int i = 0; i < holdCardCount; ++i)
                {
                    var card = PlayerViewModel.PocketCardViewModels[i];

                    if (card == null)
                        continue;

                    if (card.Card.Value == null || card.Card.Value.Equals(Card.Back))
                        continue;

                    // 배서있는 경우만 처리
                    if (!card.ShowCard.Value.Equals(CardViewModel.ShowCardStyle.ShowMuck))
                        continue;

                    CurrentHudView.OpenCard(i, card.Card.Value, IsTweenMotion && (card.State & CardViewModel.CardState.ShowMuck) == 0);
                    PlayerViewModel.ShowCard.Value = true;
                    card.State |= CardViewModel.CardState.ShowMuck;
                }

            }).AddTo(_tableViewModelDisposable);

            // For the local player only, toggles the effect on each pocket card, keeping it off
            // for shaded cards even when the table turns the effect on.
            TableViewModel.CardEffectActiveShow
            .ObserveEveryValueChanged(v => v.Value)
            .Where(_ => HasHudView && IsLocalPlayer)
            .Subscribe(isActive =>
            {
                for (int i = 0; i < PlayerViewModel.PocketCardViewModels.Count; i++)
                {
                    var pocketCard = PlayerViewModel.PocketCardViewModels[i];
                    if (pocketCard == null)
                    {
                        continue;
                    }
                    CurrentHudView.CardEffectActiveShow(i, isActive && pocketCard.IsShaded.Value == false);
                }
            })
            .AddTo(_tableViewModelDisposable);
        }

        private void BindPlayerViewModel()
        {
            DisposePlayerViewModel();
            _playerViewModelDisposable = new CompositeDisposable();

            if (PlayerViewModel == null)
                return;

            // Writes this seat's view index into the model on every bind.
            PlayerViewModel.SeatViewIndex.Value = SeatViewIndex;

            // While connected, a non-empty user id activates the matching HUD and refreshes
            // avatar, nickname, stack and an empty last action; Guid.Empty clears both HUDs.
            // Changes while disconnected are skipped.
            PlayerViewModel.UserId
            .ObserveEveryValueChanged(v => v.Value)
            .Where(_ => TableViewModel != null && TableViewModel.IsConnectTable.Value)
            .Subscribe(userId =>
            {
                if (userId.Equals(Guid.Empty))
                {
                    ClearPlayerHudView();
                    return;
                }

                UpdatePlayerHudView();

                if (HasHudView)
                {
                    UpdateAvatar(PlayerViewModel.AvatarId.Value);
                    UpdateNickName(PlayerViewModel.NickName.Value);
                    UpdateStack(PlayerViewModel.Stack.Value);
                    UpdateLastAction();
                }
            }).AddTo(_playerViewModelDisposable);

            // The reserved marker follows the reservation id regardless of HUD or connection
            // state.
            PlayerViewModel.ReserveUserId
            .ObserveEveryValueChanged(v => v.Value)
            .Subscribe(reserveUserId => SeatReserve.SetActive(reserveUserId != Guid.Empty))
            .AddTo(_playerViewModelDisposable);

            // The take-seat button follows the flag. In the TwoacePc version the chair sprite is
            // chosen by stage and table size (2, 7 or 9 seats); any other size, or a missing
            // sprite, hides the chair instead.
            PlayerViewModel.TakeSeatActiveShow
            .ObserveEveryValueChanged(v => v.Value)
            .Where(_ => TableViewModel != null)
            .Subscribe(isActiveShow =>
            {
                HasNotPlayer.gameObject.SetActive(isActiveShow);

                if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
                {
                    if (ChairObject != null)
                    {
                        Sprite seatSprite = null;
                        switch (TableViewModel.TableType.MaxPlayers)
                        {
                            case 2:
                                seatSprite = ManageObjectFacade.SpritePool.GetTableChairSprite2ring(TableViewModel.StageId, SeatViewIndex);
                                break;
                            case 7:
                                seatSprite = ManageObjectFacade.SpritePool.GetTableChairSprite7ring(TableViewModel.StageId, SeatViewIndex);
                                break;
                            case 9:
                                seatSprite = ManageObjectFacade.SpritePool.GetTableChairSprite9ring(TableViewModel.StageId, SeatViewIndex);
                                break;
                        }

                        if (seatSprite == null)
                        {
                            ChairObject.SetActive(false);
                        }
                        else
                        {
                            ChairObject.GetComponent<Image>().sprite = seatSprite;
                            ChairObject.SetActive(isActiveShow);
                        }
                    }
                }
            }).AddTo(_playerViewModelDisposable);

            // The bet object hides at zero; the label uses GetStackString without the all-in
            // check, so a non-zero bet is always shown as an amount.
            PlayerViewModel.BetPileViewModel.AmountTextValue
            .Where(_ => HasHudView)
            .Subscribe(amount =>
            {
                Bet.SetActive(amount != 0);

                if (BetText != null)
                {
                    BetText.text = GetStackString(amount);
                }

            })
            .AddTo(_playerViewModelDisposable);

            // The dealer marker follows IsDealer only while a HUD exists.
            PlayerViewModel.IsDealer
            .ObserveEveryValueChanged(v => v.Value)
            .Where(_ => HasHudView)
            .Subscribe(Dealer.SetActive)
            .AddTo(_playerViewModelDisposable);

            // Index is copied per iteration so each closure keeps its own card position rather
            // than sharing the loop variable.
            for (int i = 0; i < PlayerViewModel.HoleCardCount; i++)
            {
                int index = i;
                CardViewModel pocketCard = PlayerViewModel.PocketCardViewModels[i];
                if (pocketCard == null)
                {
                    continue;
                }
                // Shading animates except while the table is catching up.
                pocketCard.IsShaded.ObserveEveryValueChanged(v => v.Value)
                    .Where(_ => HasHudView && TableViewModel != null)
                    .Subscribe(isShaded =>
                    {
                        CurrentHudView.ShadedCard(index, isShaded, !TableViewModel.IsCatchingUp.Value);
                    })
                    .AddTo(_playerViewModelDisposable);

                // Reacts to each card push for an occupied seat and dispatches on the card's
                // ShowCard style. Each style has its own State flag, so the tween plays once per
                // flag: a card pushed twice as WinnerShowCard tweens on the first push and opens
                // instantly on the second. For the local player the ShowMuck and WinnerShowCard
                // cases do nothing here; the ShowCard observer below throws the hero's mucked
                // card.
                pocketCard.Card.Where(_ => HasHudView && TableViewModel != null && PlayerViewModel.UserId.Value != Guid.Empty)
                .Subscribe(card =>
                {
                    bool isTween = !TableViewModel.IsCatchingUp.Value && IsTweenMotion;

                    switch (pocketCard.ShowCard.Value)
                    {
                        case CardViewModel.ShowCardStyle.Dealing:
                            DealingCard(this, index, card, (isTween && (pocketCard.State & CardViewModel.CardState.Dealing) == 0));
                            break;
                        case CardViewModel.ShowCardStyle.ShowMuck:
                            if (!PlayerViewModel.IsLocalPlayer.Value)
                            {
                                CurrentHudView.OpenCard(index, card, isTween && (pocketCard.State & CardViewModel.CardState.ShowMuck) == 0);
                                pocketCard.State |= CardViewModel.CardState.ShowMuck;
                                PlayerViewModel.ShowCard.Value = true;
                            }
                            break;
                        case CardViewModel.ShowCardStyle.WinnerShowCard:
                            if (!PlayerViewModel.IsLocalPlayer.Value)
                            {
                                CurrentHudView.OpenCard(index, card, isTween && (pocketCard.State & CardViewModel.CardState.WinnerShowCard) == 0);
                                pocketCard.State |= CardViewModel.CardState.WinnerShowCard;

                                // Tying the sound to the first card gives one sound per reveal
                                // instead of one per card.
                                if (index.Equals(0))
                                    ManageObjectFacade.SoundManager.PlaySound(SoundType.ShowCard);
                            }
                            break;
                    }

                })
                .AddTo(_playerViewModelDisposable);

                // For the local player, a change to ShowMuck throws the hero's card, animating
                // only if the ShowMuck flag was not yet set.
                pocketCard.ShowCard.ObserveEveryValueChanged(v => v.Value)
                    .Where(v => HasHudView && IsLocalPlayer)
                    .Subscribe(_ =>
                    {
                        switch (pocketCard.ShowCard.Value)
                        {
                            case CardViewModel.ShowCardStyle.ShowMuck:
                                CurrentHudView.HeroCardThrow(pocketCard.Card.Value, index, (pocketCard.State & CardViewModel.CardState.ShowMuck) == 0);
                                pocketCard.State |= CardViewModel.CardState.ShowMuck;

                                if (index.Equals(0))
                                    ManageObjectFacade.SoundManager.PlaySound(SoundType.ShowCard);

                                break;
                        }
                    })
                    .AddTo(_playerViewModelDisposable);
            }

            // The nickname color is reset to white on every change.
            PlayerViewModel.NickName
            .ObserveEveryValueChanged(v => v.Value)
            .Where(_ => HasHudView)
            .Subscribe(nickName =>
            {
                CurrentHudView.NickName.text = nickName;
                CurrentHudView.NickName.color = Color.white;
            })
            .AddTo(_playerViewModelDisposable);

            // On fold, each hole card goes to the FoldCard callback, tweening only outside
            // catch-up, with IsTweenMotion on and the first time its FoldCard flag is set.
            // Unfolding only updates the fold status and avatar fade.
            PlayerViewModel.IsFolded
            .ObserveEveryValueChanged(v => v.Value)
            .Where(_ => HasHudView && TableViewModel != null)
            .Subscribe(isFolded =>
            {
                CurrentHudView.SetFoldStatus(isFolded, !TableViewModel.IsCatchingUp.Value);
                CurrentHudView.SetFadeAvatarImage(isFolded, isFolded);

                if (isFolded)
                {
                    var holdCardCount = PlayerViewModel.HoleCardCount;

                    for (int i = 0; i < holdCardCount; ++i)
                    {
                        var index = i;
                        var card = PlayerViewModel.PocketCardViewModels[i];
                        bool isTween = !TableViewModel.IsCatchingUp.Value && IsTweenMotion;
                        FoldCard(this, index, card.Card.Value, (isTween && (card.State & CardViewModel.CardState.FoldCard) == 0));
                        card.State |= CardViewModel.CardState.FoldCard;
                    }
                }

            }).AddTo(_playerViewModelDisposable);

            PlayerViewModel.Stack
            .ObserveEveryValueChanged(v => v.Value)
            .Where(_ => HasHudView)
            .Subscribe(UpdateStack)
            .AddTo(_playerViewModelDisposable);

            // IsSitOut is nullable; a null value is drawn as sitting out.
            PlayerViewModel.IsSitOut
            .ObserveEveryValueChanged(v => v.Value)
            .Where(_ => HasHudView)
            .Subscribe(isSitout => UpdateSitoutState(isSitout ?? true))
            .AddTo(_playerViewModelDisposable);

            PlayerViewModel.BubbleMessage.ObserveEveryValueChanged(v => v.Value)
            .Where(_ => HasHudView)
            .Subscribe(bubbleMessage =>
            {
                CurrentHudView.SetBubbleMessage(bubbleMessage);
            }).AddTo(_playerViewModelDisposable);

            // During a last-hand view the action label is blanked instead of showing the stored
            // action.
            PlayerViewModel.LastActionType.ObserveEveryValueChanged(v => v.Value)
            .Where(_ => HasHudView)
            .Subscribe(lastAction =>
            {
                if (PlayerViewModel.IsLastHand)
                    CurrentHudView.SetLastAction(new Pair<LastActionStatus, string>(LastActionStatus.None, string.Empty));
                else
                    CurrentHudView.SetLastAction(lastAction);
            })
            .AddTo(_playerViewModelDisposable);

            // Remaining time is the betting time less one second, minus the time since the action
            // was asked, floored at zero. For example BettingTime 15 asked 4.5 seconds ago gives
            // seconds 14 and className 9.5; asked 20 seconds ago it gives 0.
            PlayerViewModel.BettingTimeType
            .Where(_ => HasHudView)
            .Subscribe(type =>
            {
                var seconds = PlayerViewModel.BettingTime - 1;
                var elapsedSeconds = (DateTime.UtcNow - PlayerViewModel.ActionAskedTime).TotalSeconds;
                var className = seconds - elapsedSeconds;
                CurrentHudView.SetBettingTime(seconds, className <= 0 ? 0 : (float)className, type);

            })
            .AddTo(_playerViewModelDisposable);

            PlayerViewModel.AvatarId
            .ObserveEveryValueChanged(v => v.Value)
            .Where(_ => HasHudView)
            .Subscribe(avatarId =>
            {
                CurrentHudView.AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(avatarId);
            })
            .AddTo(_playerViewModelDisposable);

            // A positive uncalled amount goes back into the stack and reduces the bet pile: with a
            // pile of 500 and 200 uncalled, the stack gains 200 and the pile becomes 300. With an
            // empty pile, the pile is set to the uncalled amount.
            PlayerViewModel.BetPileViewModel.UncalledAmount
            .Where(uncalledAmount => uncalledAmount > 0 && HasHudView)
            .Subscribe(uncalledAmount =>
            {
                PlayerViewModel.Stack.Value += uncalledAmount;
                PlayerViewModel.BetPileViewModel.Amount.Value = PlayerViewModel.BetPileViewModel.Amount.Value > 0 ? PlayerViewModel.BetPileViewModel.Amount.Value - uncalledAmount : uncalledAmount;
            })
            .AddTo(_playerViewModelDisposable);

            // Shows or hides the win marker outside catch-up. While the app is paused, a
            // one-second timer hides it again. Each pot that lists this player among its winners
            // gets StartTablePotCollectChips triggered through DelayValue with 0.2 and true. When
            // the flag turns off, the earned amount text is cleared and the earned amount reset to
            // zero.
            PlayerViewModel.ShowWinner
            .ObserveEveryValueChanged(v => v.Value)
            .Where(_ => HasHudView && TableViewModel != null && TableViewModel.IsCatchingUp.Value == false)
            .Subscribe(isWin =>
            {
                CurrentHudView.WinGameObject.SetActive(isWin);

                if (isWin)
                {
                    if (MonoInstance<AppStatusManager>.Instance.IsPaused)
                    {
                        if (_showWinnerTimer == null)
                        {
                            _showWinnerTimer = new StatusCheckTimer();
                        }

                        _showWinnerTimer.Start(1000);
                        // When it fires, the handler stops the timer and then hides the win marker
                        // of whichever HUD is current at that moment.
                        _showWinnerTimer.TimerEvent += (timer1, o) =>
                        {
                            _showWinnerTimer.Stop();
                            if (HasHudView)
                                CurrentHudView.WinGameObject.SetActive(false);
                        };
                    }

                    for (int i = 0; i < TableViewModel.PotViewModels.Count; i++)
                    {
                        var pot = TableViewModel.PotViewModels[i];
                        if (pot == null)
                        {
                            continue;
                        }
                        if (pot.WinnerPotList.Find(winnerPot => winnerPot.UserId == PlayerViewModel.UserId.Value) != null)
                        {
                            pot.StartTablePotCollectChips.DelayValue(0.2f, true);
                        }
                    }
                }
                else
                {
                    CurrentHudView.ClearEarnedAmountText();
                    PlayerViewModel.PlayerWinEarnedAmount.Value = 0L;
                }

            }).AddTo(_playerViewModelDisposable);

            // The show sound plays each time the marker turns on.
            PlayerViewModel.ShowCard
            .ObserveEveryValueChanged(v => v.Value)
            .Where(_ => HasHudView)
            .Subscribe(isShowCard =>
            {
                CurrentHudView.ShowCardObject.SetActive(isShowCard);

                if (isShowCard)
                    ManageObjectFacade.SoundManager.PlaySound(SoundType.ShowCard);
            })
            .AddTo(_playerViewModelDisposable);

            // Only while a hand is playing: a sitting-in player fades when waiting or folded, and
            // a player not sitting in always fades.
            PlayerViewModel.IsWaiting
            .ObserveEveryValueChanged(v => v.Value)
            .Where(_ => HasHudView && TableViewModel != null && TableViewModel.IsPlaying.Value)
            .Subscribe(isWaiting =>
            {
                if (PlayerViewModel.IsSittingIn.Value)
                    CurrentHudView.SetFadeAvatarImage(isWaiting || PlayerViewModel.IsFolded.Value);
                else
                    CurrentHudView.SetFadeAvatarImage(true);
            })
            .AddTo(_playerViewModelDisposable);

            // The earned amount is drawn according to the table's virtual chip setting.
            PlayerViewModel.PlayerWinEarnedAmount
            .ObserveEveryValueChanged(v => v.Value)
            .Where(_ => HasHudView && TableViewModel != null)
            .Subscribe(amount =>
            {
                CurrentHudView.SetWinnerEarnedAmount(amount, TableViewModel.IsVirtualChip);
            })
            .AddTo(_playerViewModelDisposable);

            // Recomputes the made-hand highlight and then sets the flag back to false so the next
            // true counts as a change for the per-frame poll; that reset also emits false, which
            // recomputes once more.
            TableViewModel.RefreshHoleCardMadeEffect
            .ObserveEveryValueChanged(v => v.Value)
            .Where(_ => IsLocalPlayer)
            .Subscribe(isActiveShow =>
            {
                CardMadeEffectActiveShow();
                TableViewModel.RefreshHoleCardMadeEffect.Value = false;
            })
            .AddTo(_playerViewModelDisposable);

            // Any change of this flag, true or false, clears the hero's card highlights, since
            // only IsLocalPlayer is filtered.
            TableViewModel.CardMadeEffectActiveHide
            .ObserveEveryValueChanged(v => v.Value)
            .Where(_ => IsLocalPlayer)
            .Subscribe(isActive =>
            {
                CardMadeEffectHide();
            })
            .AddTo(_playerViewModelDisposable);
        }

        /// <summary>
        /// Resets both HUDs regardless of which one is current.
        /// </summary>
        private void ClearPlayerHudView()
        {
            if (_otherHudView != null)
                _otherHudView.ClearPlayerHudView();

            if (_heroHudView != null)
                _heroHudView.ClearPlayerHudView();
        }

        /// <summary>
        /// Lays out hole card slots for the game type on both HUDs; the hero HUD's card update
        /// callback then asks the table to refresh community and hole card made-hand effects, but
        /// only while this seat's player is local.
        /// </summary>
        private void SetPlayerHudViewHoleCard()
        {
            if (TableViewModel == null)
                return;

            if (_otherHudView != null)
            {
                _otherHudView.SetHoleCard(TableViewModel.TableType.GameType);
            }

            if (_heroHudView != null)
            {
                _heroHudView.SetHoleCard(TableViewModel.TableType.GameType);
                _heroHudView.CardUpdateComplete = index =>
                {
                    if (_playerViewModel.IsLocalPlayer.Value)
                    {
                        TableViewModel.RefreshCommunityCardMadeEffect.Value = true;
                        TableViewModel.RefreshHoleCardMadeEffect.Value = true;
                    }
                };
            }
        }

        /// <summary>
        /// Activates the HUD that matches the occupant and hides both when there is no player. Each
        /// HUD's motion complete callback marks card motions done: a negative index means all
        /// cards, and an index past the list is ignored. The hero version also shows the rank field
        /// and requests made-hand refreshes after every motion.
        /// </summary>
        private void UpdatePlayerHudView()
        {
            if (PlayerViewModel == null)
                return;

            if (_otherHudView != null)
            {
                _otherHudView.gameObject.SetActive(PlayerViewModel.HasPlayer && !PlayerViewModel.IsLocalPlayer.Value);
                _otherHudView.MotionCompleteCard = index =>
                {
                    if (index < 0)
                    {
                        PlayerViewModel.PocketCardViewModels.ForEach(model => model.SetMotionComplete());
                        return;
                    }

                    if (index < PlayerViewModel.PocketCardViewModels.Count)
                        PlayerViewModel.PocketCardViewModels[index].SetMotionComplete();
                };
            }

            if (_heroHudView != null)
            {
                _heroHudView.gameObject.SetActive(PlayerViewModel.HasPlayer && PlayerViewModel.IsLocalPlayer.Value);
                _heroHudView.MotionCompleteCard = index =>
                {
                    if (index < 0)
                    {
                        PlayerViewModel.PocketCardViewModels.ForEach(model => model.SetMotionComplete());
                    }
                    else if (index < PlayerViewModel.PocketCardViewModels.Count)
                    {
                        PlayerViewModel.PocketCardViewModels[index].SetMotionComplete();
                    }

                    ShowRankfiled(true);

                    TableViewModel.RefreshCommunityCardMadeEffect.Value = true;
                    TableViewModel.RefreshHoleCardMadeEffect.Value = true;
                };
            }
        }

        /// <summary>
        /// Sitting out toggles the icon and avatar fade and also turns off all-in visuals.
        /// </summary>
        private void UpdateSitoutState(bool isSitOut)
        {
            if (!HasHudView)
                return;

            CurrentHudView.SitOutIcon.SetActive(isSitOut);
            CurrentHudView.SetFadeAvatarImage(isSitOut);

            AllInAniOff();
        }

        /// <summary>
        /// A zero stack is shown as the plain number 0, replacing the all-in text that UpdateStack
        /// writes, and the all-in ring and icon are hidden.
        /// </summary>
        private void AllInAniOff()
        {
            if (HasHudView && PlayerViewModel.Stack.Value == 0)
                CurrentHudView.Balance.text = "0";

            if (HasHudView)
            {
                CurrentHudView.AllinRing.SetActive(false);
                CurrentHudView.AllinIcon.SetActive(false);
            }
        }

        private void UpdateNickName(string nickName)
        {
            CurrentHudView.NickName.text = nickName;
            CurrentHudView.NickName.color = Color.white;
        }

        private void UpdateAvatar(int avatarId)
        {
            CurrentHudView.AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(avatarId);
        }

        /// <summary>
        /// Used when a player takes the seat, so the label starts with no action.
        /// </summary>
        private void UpdateLastAction()
        {
            CurrentHudView.SetLastAction(new Pair<LastActionStatus, string>(LastActionStatus.None, string.Empty));
        }

        /// <summary>
        /// A zero stack counts as all-in: with stack 0 the balance shows the all-in string and the
        /// ring and icon turn on, while any other stack shows the formatted amount and hides them.
        /// Color is reapplied afterwards.
        /// </summary>
        private void UpdateStack(long stack)
        {
            DisposeBalanceDisplayOfSitout();
            CurrentHudView.Balance.text = GetStackString(stack, true);
            CurrentHudView.AllinRing.SetActive(stack.Equals(0L));
            CurrentHudView.AllinIcon.SetActive(stack.Equals(0L));
            UpdateBalanceColor();
        }

        /// <summary>
        /// For the local player, evaluates the made hand from the valid community cards and all
        /// pocket cards, writes its description into the rank text and highlights each pocket card
        /// found among the made hand's ordered cards. Any exception during evaluation hides the
        /// rank field instead of propagating.
        /// </summary>
        private void CardMadeEffectActiveShow()
        {
            if (PlayerViewModel != null && PlayerViewModel.IsLocalPlayer.Value)
            {
                // Community cards failing IsValid are dropped; pocket cards are taken as they are.
                List<Card> communityCards = TableViewModel.CommunityCardViewModels.Where(model => model.Card.Value.IsValid()).Select(model => model.Card.Value).ToList();
                List<Card> holeCards = PlayerViewModel.PocketCardViewModels.Select(model => model.Card.Value).ToList();

                if (holeCards.Count != 0)
                {
                    try
                    {
                        HandManager handManager = new HandManager();
                        handManager.SetCard(communityCards, holeCards);

                        if (CurrentHudView != null)
                            CurrentHudView.Rank.text = handManager.GetMadeDescription().ToString();

                        for (int i = 0; i < PlayerViewModel.PocketCardViewModels.Count; i++)
                        {
                            CardViewModel pocketCard = PlayerViewModel.PocketCardViewModels[i];
                            if (pocketCard == null)
                            {
                                continue;
                            }
                            if (CurrentHudView != null)
                            {
                                CurrentHudView.CardMadeEffectActiveShow(i, handManager.GetMadeDescription().OrderedCards.Contains(pocketCard.Card.Value));
                                ShowRankfiled(true);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        ShowRankfiled(false);
                    }
                }
            }
        }

        /// <summary>
        /// Turns off the effect on every pocket card slot of the local player's HUD.
        /// </summary>
        private void CardMadeEffectHide()
        {
            if (PlayerViewModel != null && PlayerViewModel.IsLocalPlayer.Value)
            {
                for (int i = 0; i < PlayerViewModel.PocketCardViewModels.Count; i++)
                {
                    if (CurrentHudView == null)
                        break;

                    CurrentHudView.CardMadeEffectActiveShow(i, false);
                }
            }
        }

        private void ShowRankfiled(bool bShow)
        {
            if (CurrentHudView == null)
                return;

            CurrentHudView.RankFiled.SetActive(bShow);
        }

        /// <summary>
        /// In a last-hand view the color comes from the hand history's table type, with public as
        /// fallback. Otherwise the first matching flag wins in the order private, public, tourney;
        /// with none set the color is left unchanged.
        /// </summary>
        private void UpdateBalanceColor()
        {
            if (PlayerViewModel.IsLastHand)
            {
                if (TableViewModel.HandHistoryInfo.TableType.Equals(TableInformationType.Private))
                {
                    CurrentHudView.Balance.color = PrivateChipColor;
                }
                else if (TableViewModel.HandHistoryInfo.TableType.Equals(TableInformationType.Tourney))
                {
                    CurrentHudView.Balance.color = TourneyChipColor;
                }
                else
                {
                    CurrentHudView.Balance.color = PublicChipColor;
                }
            }
            else if (TableViewModel.IsPrivate)
            {
                CurrentHudView.Balance.color = PrivateChipColor;
            }
            else if (TableViewModel.IsPublicGame)
            {
                CurrentHudView.Balance.color = PublicChipColor;
            }
            else if (TableViewModel.IsTourney)
            {
                CurrentHudView.Balance.color = TourneyChipColor;
            }
        }

        private void DisposeBalanceDisplayOfSitout()
        {
            if (_balanceDisplayOfSitout != null)
            {
                _balanceDisplayOfSitout.Dispose();
                _balanceDisplayOfSitout = null;
            }
        }

        /// <summary>
        /// Zero with isAllInCheck returns the all-in text from the string table; otherwise virtual
        /// chip tables use the contracted virtual format and real chips use thousands separators,
        /// with the minus-sign-only variant for the local player. For example UpdateStack passing 0
        /// gets the all-in text, while the bet label passing 0 gets a formatted zero.
        /// </summary>
        private string GetStackString(long stack, bool isAllInCheck = false)
        {
            return stack == 0 && isAllInCheck ? StringTableHelper.FromStringTable("HandSummaryAllIn") : TableViewModel.IsVirtualChip ? StringTableHelper.VirtualCurrencyFormatString(stack, CurrencyFormat.Contraction) : StringTableHelper.CurrencyFormatString(stack, PlayerViewModel.IsLocalPlayer.Value ? CurrencyFormat.ThousandsSeparatorOnlyMinusSign : CurrencyFormat.ThousandsSeparator);
        }

        /// <summary>
        /// Builds the HUD for a seat type from a Resources prefab named from the seat type and a
        /// seat count. Building Hero stores it as the hero HUD and then recursively builds the Left
        /// HUD as the other view. Since the method returns once _otherHudView exists, building Left
        /// first means a later Hero call creates nothing.
        /// </summary>
        public void CreatePlayerHud(SeatPositionType seatType)
        {
            if (_otherHudView != null)
                return;

            // The seat count in the prefab name is always 7 for TwoacePc and otherwise 9 when
            // HudNumber is above 7; for Left with HudNumber 9 outside TwoacePc the path is
            // UI/GameTable/MainHud_Left_9.
            int default_seat = 0;
            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                default_seat = 7;
            }
            else
            {
                default_seat = HudNumber > 7 ? 9 : 7;
            }

            var hudName = string.Format("MainHud_{0}_{1}", seatType, default_seat);
            var path = string.Format("{0}{1}", "UI/GameTable/", hudName);
            var prefab = ResourcesLoadExtensions.Load(path) as GameObject;

            if (prefab == null)
                return;

            var hud = Instantiate(prefab);
            hud.name = prefab.name;

            // Only TwoacePc parents the hero HUD separately, under HeroHudTransform.
            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {

                if (seatType.Equals(SeatPositionType.Hero))
                    hud.transform.SetParent(HeroHudTransform ?? transform);
                else
                    hud.transform.SetParent(HudTransform ?? transform);
            }
            else
            {
                hud.transform.SetParent(HudTransform ?? transform);
            }
            hud.transform.localScale = Vector3.one;
            hud.transform.localPosition = Vector3.zero;

            var hudView = hud.GetComponent<PlayerHudView>();
            // New HUDs start hidden; UpdatePlayerHudView activates the matching one once a player
            // id appears.
            hudView.gameObject.SetActive(false);
            hudView.SeatPositionType = seatType;

            // The subscriptions below use AddTo(hudView), so they last as long as the HUD object
            // rather than the seat's bind cycle. Tapping the avatar opens the own profile for the
            // local player or the other player's profile, except on an empty seat or in a
            // last-hand view.
            hudView.AvatarImage.OnPointerClickAsObservable()
            .Where(_ => PlayerViewModel != null && PlayerViewModel.HasPlayer && !PlayerViewModel.IsLastHand)
            .Subscribe(_ =>
            {
                if (PlayerViewModel.IsLocalPlayer.Value)
                {
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Profile);
                }
                else
                {
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.OtherProfile, PlayerViewModel.GetBuddyInformation());
                }
            }).AddTo(hudView);

            // Turning the toggle on replays the current message only if it is a voice bubble: the
            // message is re-sent with a forced notify, its packets go to the voice chat player and
            // the toggle is locked. Otherwise the toggle is set back off, which re-enters this
            // handler with false, clearing the message and unlocking the toggle.
            hudView.VoiceToggle.onValueChanged.AsObservable()
            .Subscribe(isOn =>
            {
                if (isOn)
                {
                    var bubbleMsgModel = PlayerViewModel.BubbleMessage.Value;

                    if (bubbleMsgModel == null || bubbleMsgModel.SendBubbleType != SendBubbleType.Voice)
                    {
                        hudView.VoiceToggle.isOn = false;
                        PlayerViewModel.BubbleMessage.Value = null;
                        return;
                    }

                    PlayerViewModel.BubbleMessage.SetValueAndForceNotify(PlayerViewModel.BubbleMessage.Value);
                    ManageObjectFacade.SoundManager.VoiceChatPlayer.VoiceChatPackets.Value = PlayerViewModel.BubbleMessage.Value.VoiceChatPackets;

                    hudView.VoiceToggle.interactable = false;
                }
                else
                {
                    PlayerViewModel.BubbleMessage.Value = null;
                    hudView.VoiceToggle.interactable = true;
                }

            }).AddTo(hudView);

            // Pressing another player's emoticon stops and hides it; the local player's own
            // emoticon is left alone.
            hudView.Emoticon.Image.OnPointerDownAsObservable()
            .Where(_ => PlayerViewModel != null && PlayerViewModel.HasPlayer)
            .Subscribe(_ =>
            {
                if (!PlayerViewModel.IsLocalPlayer.Value)
                {
                    hudView.Emoticon.Stop();
                    hudView.Emoticon.gameObject.SetActive(false);
                }
            }).AddTo(hudView);

            // Only the hero HUD wires its hand rank button to OnHandRank.
            if (seatType.Equals(SeatPositionType.Hero))
            {
                hudView.HandRankButton.onClick.AsObservable()
                    .Subscribe(_ =>
                    {
                        if (OnHandRank != null)
                            OnHandRank();

                    }).AddTo(hudView);

                _heroHudView = hudView;
                CreatePlayerHud(SeatPositionType.Left);
            }
            else
            {
                _otherHudView = hudView;
            }

            if (!ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {

                // Outside TwoacePc, when the HUD's frame animation reaches End while the last
                // action is WaitForBigBlind, the last action object is hidden.
                if (hudView.AnimationFrameEvent != null)
                {
                    hudView.AnimationFrameEvent.State
                        .ObserveEveryValueChanged(v => v.Value)
                        .Where(v => PlayerViewModel != null && PlayerViewModel.HasPlayer && v.Equals(AnimationFrameState.End) && PlayerViewModel.LastAction.Value.Equals(LastActionStatus.WaitForBigBlind))
                        .Subscribe(_ => { hudView.LastAction.SetActive(false); })
                        .AddTo(hudView);
                }
            }
        }
    }
}
