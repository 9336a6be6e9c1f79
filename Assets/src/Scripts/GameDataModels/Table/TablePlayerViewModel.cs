/*
 * Keeps one poker seat's state as UniRx reactive properties that views bind to, plus small view
 * models for pocket cards, bet piles, pot winners and table previews. The TablePlayerViewModel
 * constructor wires a chain of subscriptions. Stack drives all-in, all-in drives the last action,
 * and the last action drives a status and text-key pair. Sit-out drives a one-second kick-out
 * countdown, bubble messages clear themselves after a delay, and turn-to-act starts a basic
 * betting timer followed by an extra one. OnSitIn, OnSitOut and OnLeaveSeat overwrite these
 * properties, so the order of their assignments decides which subscriptions fire. The
 * constructor's subscriptions, timers and the cards' Init subscriptions all go into one
 * CompositeDisposable, which Dispose releases.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.ManageObject;
using Assets.TableData;
using Norsatix.Services.Protocol.Account;
using Weltador.Common;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Utility;
using UniRx;

namespace Assets.Scripts.GameDataModels.Table
{
    public class TablePlayerViewModel
    {
        /// <summary>
        /// Collects the constructor's subscriptions, every timer it starts and the pocket cards'
        /// Init subscriptions, so one Dispose call stops them all.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// Handles to whichever betting, bubble or kick-out timer is running. They are kept apart
        /// so each can be cancelled and replaced on its own, and null means no timer of that kind
        /// is running.
        /// </summary>
        private IDisposable _bettingTimeTypeDisposable;
        private IDisposable _bubbleTypeDisposable;
        private IDisposable _kickOutDisposable;
 
        /// <summary>
        /// HoleCardCount depends on the game type: Omaha gets 4, while Holdem, ShortDeck and
        /// UnKnown get 2. Any other value leaves it at 0, and then no card view models are created.
        /// </summary>
        public TablePlayerViewModel(int seatIndex, GameType gameType = GameType.UnKnown)
        {
            this.SeatIndex = seatIndex;
            GameType = gameType;
 
            // Guid.Empty marks the seat as vacant, which is what HasPlayer checks.
            this.UserId.Value = Guid.Empty;
            switch (gameType)
            {
                case GameType.Omaha:
                    HoleCardCount = 4;
                    break;
                case GameType.UnKnown:
                    HoleCardCount = 2;
                    break;
                case GameType.Holdem:
                case GameType.ShortDeck:
                    HoleCardCount = 2;
                    break;
            }

            for (int i = 0; i < HoleCardCount; i++)
            {
                // Each card receives the seat's disposables, so its Init subscriptions end when
                // the seat is disposed.
                CardViewModel cardViewModel = new CardViewModel(_disposables);
                cardViewModel.Init();
                PocketCardViewModels.Add(cardViewModel);
            }
            
            // A stack at or below zero marks the seat all-in. ReactiveProperty replays its current
            // value on subscribe, so a new seat with the default stack of 0 starts with IsAllIn
            // true.
            this.Stack.Subscribe(stack =>
            {
                this.IsAllIn.Value = stack <= 0;
            })
                .AddTo(_disposables);

            // Entering all-in sets LastAction to AllIn. Leaving it sets LastAction to None, which
            // overwrites any action shown before.
            this.IsAllIn.Subscribe(isAllIn => LastAction.Value = isAllIn ? LastActionStatus.AllIn : LastActionStatus.None)
                .AddTo(_disposables);

            // Turns each action into a status and text-key pair for display. AllIn maps to None
            // with an empty key, so no action label appears for it. Statuses not listed here leave
            // LastActionType unchanged.
            this.LastAction.Subscribe(lastAction =>
                {
                    switch (lastAction)
                    {
                        case LastActionStatus.None:
                            LastActionType.Value = new Pair<LastActionStatus, string>(lastAction, string.Empty);
                            break;
                        case LastActionStatus.AllIn:
                            LastActionType.Value = new Pair<LastActionStatus, string>(LastActionStatus.None, string.Empty);
                            break;
						case LastActionStatus.Check:
                            LastActionType.Value = new Pair<LastActionStatus, string>(lastAction, "HandSummaryCheck");
                            break;
                        case LastActionStatus.Call:
							LastActionType.Value = new Pair<LastActionStatus, string>(lastAction, "HandSummaryCall");
                            break;
                        case LastActionStatus.Ante:
							LastActionType.Value = new Pair<LastActionStatus, string>(lastAction, "TourneyAnte");
                            break;
                        case LastActionStatus.Raise:
							LastActionType.Value = new Pair<LastActionStatus, string>(lastAction, "HandSummaryRaise");
							break;
                        case LastActionStatus.Bet:
							LastActionType.Value = new Pair<LastActionStatus, string>(lastAction, "HandSummaryBet");
							break;
                        case LastActionStatus.Fold:
							LastActionType.Value = new Pair<LastActionStatus, string>(lastAction, "HandSummaryFold");
							break;
                        case LastActionStatus.WaitForBigBlind:
							LastActionType.Value = new Pair<LastActionStatus, string>(lastAction, "LabelWaitForBigBlind");
							break;
                        case LastActionStatus.WaitForStraddle:
							LastActionType.Value = new Pair<LastActionStatus, string>(lastAction, "WaitForStraddle");
							break;
                        case LastActionStatus.Straddle:
							LastActionType.Value = new Pair<LastActionStatus, string>(lastAction, "Straddle");
							break;
                        case LastActionStatus.SmallBlind:
							LastActionType.Value = new Pair<LastActionStatus, string>(lastAction, "HandSummarySmallBlind");
							break;
                        case LastActionStatus.BigBlind:
							LastActionType.Value = new Pair<LastActionStatus, string>(lastAction, "HandSummaryBigBlind");
                            break;
                    }
                })
                .AddTo(_disposables);

            // A null sit-out value counts as sat out. If the seat is not sat out, or the player
            // status is LeftTable, any countdown stops. Otherwise the remaining seconds are
            // refreshed at once and then every second. The null check keeps a second interval from
            // starting while one is running.
            this.IsSitOut.Subscribe(isSitOut =>
                {
                    bool result = isSitOut ?? true;
                    if (!result || PlayerStatus.Value.Equals(GamePlayerStatus.LeftTable))
                    {
                        KickoutTimerDispose();
                        return;
                    }

                    UpdateKickOutRemainingSeconds();

                    if (_kickOutDisposable == null)
                    {
                        _kickOutDisposable =
                            Observable.Interval(TimeSpan.FromSeconds(1d))
                                      .Subscribe(time =>
                                      {
                                          UpdateKickOutRemainingSeconds();
                                      })
                                      .AddTo(_disposables);
                    }
                })
                .AddTo(_disposables);

            // Null messages are filtered out because the timer itself writes null to clear the
            // bubble. Each new message cancels the previous timer. A voice message then stays up
            // for 10 seconds and any other kind for 3, after which the first tick clears it.
            this.BubbleMessage
                .Where(message=>message!=null)
                .Subscribe(bubbleType =>
                    {
                        if (_bubbleTypeDisposable != null)
                        {
                            _bubbleTypeDisposable.Dispose();
                            _bubbleTypeDisposable = null;
                        }

                        float time = bubbleType.SendBubbleType == SendBubbleType.Voice ? 10f : 3f;
                        _bubbleTypeDisposable = Observable.Interval(TimeSpan.FromSeconds(time)).Subscribe(_ => BubbleMessage.Value = null)
                            .AddTo(_disposables);
                    })
                .AddTo(_disposables);

            // Losing the turn sets Unknown, which makes the handler below cancel any running
            // betting timer without starting a new one.
            this.IsTurnToAct.Subscribe(isTurn => BettingTimeType.Value = isTurn ? BettingTimeTypes.Basic : BettingTimeTypes.Unknown)
                .AddTo(_disposables);

            // Basic waits BettingTime minus Tick seconds, then resets Tick and switches to Extra.
            // Extra waits SandGlassTime minus Tick, then switches to Unknown. Example: BettingTime
            // 15 and Tick 5 reach Extra after 10 s, and SandGlassTime 30 then runs the full 30 s
            // because Tick is 0. BettingTime, SandGlassTime and Tick are read when the phase
            // starts, so set them before IsTurnToAct turns true.
            this.BettingTimeType.Subscribe(type =>
                {
                    if (_bettingTimeTypeDisposable != null)
                    {
                        _bettingTimeTypeDisposable.Dispose();
                        _bettingTimeTypeDisposable = null;
                    }

                    if (type.Equals(BettingTimeTypes.Basic))
                    {
                        // Setting BettingTimeType inside the timer re-enters this handler, which
                        // disposes the timer that is firing before the next phase starts.
                        float time = (this.BettingTime - Tick.Value);
                        _bettingTimeTypeDisposable =
                            Observable.Interval(TimeSpan.FromSeconds(time))
                                .Subscribe(_ =>
                                {
                                    IsRecoveryTimeBank = false;
                                    Tick.Value = 0;
                                    BettingTimeType.Value = BettingTimeTypes.Extra;
                                })
                                .AddTo(_disposables);
                    }
                    else if (type.Equals(BettingTimeTypes.Extra))
                    {
                        float time = (this.SandGlassTime - Tick.Value);
                        _bettingTimeTypeDisposable =
                            Observable.Interval(TimeSpan.FromSeconds(time))
                                .Subscribe(_ =>
                                {
                                    IsRecoveryTimeBank = false;
                                    Tick.Value = 0;
                                    BettingTimeType.Value = BettingTimeTypes.Unknown;
                                })
                                .AddTo(_disposables);
                    }
                })
                .AddTo(_disposables);
        }

        /// <summary>
        /// Runs the base constructor first so the subscriptions exist. The assignments below then
        /// fire them; for example, setting Stack recomputes IsAllIn.
        /// </summary>
        public TablePlayerViewModel(int seatIndex, Norsatix.Services.Protocol.HandHistory.Player player, GameType gameType = GameType.UnKnown)
            : this(seatIndex, gameType)
        {
            this.UserId.Value = player.Id;
            this.NickName.Value = player.NickName;
            this.IsLocalPlayer.Value = ManageObjectFacade.HeroModel.UserId.Equals(player.Id);
            // Assigning IsSitOut here triggers the kick-out handler. A true or null value can
            // start the countdown.
            this.IsSitOut.Value = player.IsSittingOut;
            this.IsDealt = player.IsDealtPlayer;
            // The starting stack is the initial balance plus the amount earned; for example, 1000
            // + 250 gives 1250, which is stored in both Stack and GameStartAmount.
            this.Stack.Value = this.GameStartAmount = player.InitialBalance + player.TotalEarnedAmount;
            this.CountryCode = player.CountryCode;
            this.AvatarId.Value = player.AvatarId;
            this.Rank = player.Rank;
            this.RemainingRebuyCount = player.RebuyAmount;
            this.ReserveUserId.Value = Guid.Empty;
            this.IsFolded.Value = false;
            // Cards are copied by index, so the hole card array must not be longer than
            // HoleCardCount, or indexing PocketCardViewModels throws.
            for(int i = 0, count = player.HoleCards.Length; i < count; i++)
            {
                this.PocketCardViewModels[i].Card.Value = player.HoleCards[i];
            }
            this.ShowWinner.Value = player.IsWinner;
            this.IsDealer.Value = player.PositionType.Equals(PlayerPositionType.Dealer);
            this.IsLastHand = true;
            this.IsWinner = false;
        }

        public int SeatIndex { get; set; }

        /// <summary>
        /// Returns the buddy manager's record when it has one. Otherwise it builds a record from
        /// the seat's current values, with BuddyStatus None and IsOnline true.
        /// </summary>
        public BuddyInformation GetBuddyInformation()
        {
            var userId = UserId.Value;

            var buddyInfo = ManageObjectFacade.BuddyManager.GetBuddyInformation(userId);
            if (buddyInfo != null)
            {
                return buddyInfo;
            }

            return new BuddyInformation
            {
                UserId = userId,
                NickName = NickName.Value,
                AvatarId = AvatarId.Value,
                AvatarType = AvatarType.Value,
                AvatarUrl = AvatarUrl.Value,
                BuddyStatus = BuddyStatus.None,
                IsOnline = true
            };
        }

        public bool HasPlayer
        {
            get { return this.UserId.Value != Guid.Empty; }
        }

        /// <summary>
        /// Treats a null sit-out value as sat out, the same way the IsSitOut subscription does.
        /// </summary>
        public bool IsPlayerSitOut {
            get {
                bool? result = IsSitOut.Value;
                return result ?? true;
            }
        }

        /// <summary>
        /// Reads from the time zone service how many seconds remain until KickOutEndTime. While a
        /// timer is running, a result of zero or below stops it, and KickoutTimerDispose then pins
        /// the display to 0.
        /// </summary>
        private void UpdateKickOutRemainingSeconds()
        {
            var remainingSeconds = ManageObjectFacade.TimeZoneService.GetSecondsByBetweenTime(KickOutEndTime.Value);
            KickOutRemainingSeconds.Value = remainingSeconds;

            if (remainingSeconds <= 0)
            {
                KickoutTimerDispose();
            }
        }

        /// <summary>
        /// Does nothing when no timer exists, so KickOutRemainingSeconds is reset to 0 only if a
        /// countdown was running.
        /// </summary>
        private void KickoutTimerDispose()
        {
            if (_kickOutDisposable == null)
            {
                return;
            }

            _kickOutDisposable.Dispose();
            _kickOutDisposable = null;

            KickOutRemainingSeconds.Value = 0;
        }

        /// <summary>
        /// IsDealt is true only when the player is sitting in and not waiting to join. For a
        /// tourney sit-out, IsSitOut is left unchanged; otherwise it is set to the inverse of
        /// IsSittingIn.
        /// </summary>
        public void OnSitIn(Guid userId, SeatedPlayer seatedPlayer)
        {
            this.UserId.Value = userId;
            this.IsLocalPlayer.Value = ManageObjectFacade.HeroModel.UserId.Equals(userId);
            this.PlayerId = seatedPlayer.Id;
            this.NickName.Value = seatedPlayer.Name;
            this.IsDealt = seatedPlayer.IsSittingIn && !seatedPlayer.IsWaitForJoin;
            this.Stack.Value = this.GameStartAmount = seatedPlayer.StackValue;
            this.CountryCode = seatedPlayer.CountryCode;
            this.AvatarId.Value = seatedPlayer.AvatarId;
            this.Rank = seatedPlayer.Rank;
            this.RemainingRebuyCount = seatedPlayer.RemainingRebuyCount;
            this.ReserveUserId.Value = Guid.Empty;
            this.IsSittingIn.Value = seatedPlayer.IsSittingIn;
            this.IsWaiting.Value = seatedPlayer.IsWaiting;
            this.IsTourneySitOut = seatedPlayer.IsTourneySitOut;

            if (!IsTourneySitOut)
            {
                this.IsSitOut.Value = !seatedPlayer.IsSittingIn;
            }

            this.BetPileViewModel.OnSitIn();

            // A player who is not sitting in goes through OnSitOut. That zeroes the
            // GameStartAmount just assigned and sets PlayerStatus to SittingOut.
            if (!seatedPlayer.IsSittingIn)
            {
                this.OnSitOut();
            }
        }

        /// <summary>
        /// IsSitOut becomes true before KickOutEndTime is updated. The handler's first refresh
        /// therefore uses the old end time, and the new one is read on the next one-second tick.
        /// When kickOutTime is null, the previous end time is kept. A seat already sat out gets no
        /// new notification, because the value does not change.
        /// </summary>
        public void OnSitOut(DateTime? kickOutTime = null)
        {
            this.LastAction.Value = LastActionStatus.None;
            this.IsSitOut.Value = true;
            this.GameStartAmount = 0;
            this.IsStraddle.Value = false;
            if (kickOutTime != null)
            {
                KickOutEndTime.Value = kickOutTime.Value;
            }
            this.IsSittingIn.Value = false;
            this.IsWaiting.Value = false;
            this.PlayerStatus.Value = GamePlayerStatus.SittingOut;
        }

        /// <summary>
        /// Clears only the first HoleCardCount pocket cards. The later assignments are ordered with
        /// their subscriptions in mind.
        /// </summary>
        public void OnLeaveSeat()
        {
            for(int i = 0; i < this.HoleCardCount; i++)
            {
                this.PocketCardViewModels[i].Card.Value = null;
            }

            // A null sit-out value counts as sat out, so unless the status is LeftTable the
            // handler may start a countdown here. KickoutTimerDispose at the end stops it.
            this.IsSitOut.Value = null;
            this.PlayerId = null;
            this.IsDealt = false;
            // Setting the stack to 0 can make the seat all-in, which sets LastAction to AllIn. The
            // next line then puts LastAction back to None.
            this.Stack.Value = 0;
            this.LastAction.Value = LastActionStatus.None;
            this.ChangeAmount = 0;
            this.GameStartAmount = 0;
            this.Rank = 0;
            this.CountryCode = string.Empty;
            this.SitOutState.Value = Weltador.Common.SitOutState.StandUp;
            this.IsStraddle.Value = false;
            // UserId is cleared near the end, so HasPlayer turns false only after the other fields
            // are reset.
            this.UserId.Value = Guid.Empty;
            this.IsLocalPlayer.Value = false;
            this.BubbleMessage.Value = null;
            KickoutTimerDispose();
            this.IsWinner = false;

        }

        public override string ToString()
        {
            return $"UserId:{UserId},NickName:{NickName},SeatIndex:{SeatIndex}";
        }

        /// <summary>
        /// The class does not implement IDisposable, so owners must call this explicitly. Otherwise
        /// the timers keep ticking.
        /// </summary>
        public void Dispose()
        {
            _disposables.Dispose();
        }

        #region Props

        public ReactiveProperty<int> SeatViewIndex = new ReactiveProperty<int>();
        public ReactiveProperty<Guid> ReserveUserId = new ReactiveProperty<Guid>();
        public ReactiveProperty<Guid> UserId = new ReactiveProperty<Guid>();
        public int Rank;
        public ReactiveProperty<string> NickName = new ReactiveProperty<string>();
        public ReactiveProperty<int> AvatarId = new ReactiveProperty<int>();
        public ReactiveProperty<string> AvatarType = new ReactiveProperty<string>();
        public ReactiveProperty<string> AvatarUrl = new ReactiveProperty<string>();
        public ReactiveProperty<long> Stack = new ReactiveProperty<long>();
        public ReactiveProperty<bool> IsLocalPlayer = new ReactiveProperty<bool>();
        public double WinRatio;
        public string CountryCode;
        public GameType GameType;
        public List<CardViewModel> PocketCardViewModels = new List<CardViewModel>();
        public PotViewModel BetPileViewModel = new PotViewModel();
        public ReactiveProperty<LastActionStatus> LastAction = new ReactiveProperty<LastActionStatus>();
        public ReactiveProperty<Pair<LastActionStatus, string>> LastActionType = new ReactiveProperty<Pair<LastActionStatus, string>>();
        public ReactiveProperty<bool> IsTurnToAct = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> IsStraddle = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> IsAllIn = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> IsFolded = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> IsDealer = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> ShowWinner = new ReactiveProperty<bool>();
        public bool IsWinner;
        public ReactiveProperty<bool> ShowCard = new ReactiveProperty<bool>();
        public ReactiveProperty<bool?> IsSitOut = new ReactiveProperty<bool?>();
        public ReactiveProperty<bool> IsSittingIn = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> IsWaiting = new ReactiveProperty<bool>();
        public ReactiveProperty<GamePlayerStatus> PlayerStatus = new ReactiveProperty<GamePlayerStatus>();
        /// <summary>
        /// Set once by the constructor from the game type. It bounds the pocket card loops.
        /// </summary>
        public int HoleCardCount;
        public PlayerId PlayerId;
        public long GameStartAmount;
        public long ChangeAmount;
        public bool IsLastHand;
        public bool IsDealt;
        public bool IsTourneySitOut;
        public object RemainingRebuyCount;
        public ReactiveProperty<BubbleMessageModel> BubbleMessage = new ReactiveProperty<BubbleMessageModel>();
        public ReactiveProperty<bool> TakeSeatActiveShow = new ReactiveProperty<bool>();
        public ReactiveProperty<SitOutState> SitOutState = new ReactiveProperty<SitOutState>();

        /// <summary>
        /// Subtracted from BettingTime or SandGlassTime when a betting phase starts, and reset to 0
        /// whenever a phase times out.
        /// </summary>
        public ReactiveProperty<float> Tick = new ReactiveProperty<float>();
        public ReactiveProperty<BettingTimeTypes> BettingTimeType = new ReactiveProperty<BettingTimeTypes>(); 

        public DateTime ActionAskedTime;
        /// <summary>
        /// Lengths in seconds of the Basic and Extra betting phases, passed to
        /// TimeSpan.FromSeconds.
        /// </summary>
        public int BettingTime;
        public int SandGlassTime;
        /// <summary>
        /// Cleared whenever a betting phase times out.
        /// </summary>
        public bool IsRecoveryTimeBank;
        public ReactiveProperty<DateTime> KickOutEndTime = new ReactiveProperty<DateTime>();
        /// <summary>
        /// Starts at 0 and is refreshed every second while a sit-out countdown runs.
        /// </summary>
        public ReactiveProperty<int> KickOutRemainingSeconds = new ReactiveProperty<int>(0);

        public ReactiveProperty<ActionType> ActionType = new ReactiveProperty<ActionType>();
        public ReactiveProperty<long> PlayerWinEarnedAmount = new ReactiveProperty<long>();
        public ReactiveProperty<int> PlayHandCount = new ReactiveProperty<int>();
        public ReactiveProperty<bool> IsRubyBackFinalAward = new ReactiveProperty<bool>();

        #endregion

    }
    /// <summary>
    /// One card slot. Card holds the current card, and MotionCompleteCard holds the card the view
    /// should show once its motion finishes. Call Init after construction to attach the
    /// subscriptions.
    /// </summary>
    public class CardViewModel
    {
        public ReactiveProperty<bool> IsShaded = new ReactiveProperty<bool>();
        public ReactiveProperty<Weltador.Holdem.Elements.Cards.Card> Card = new ReactiveProperty<Weltador.Holdem.Elements.Cards.Card>();
        public ReactiveProperty<Weltador.Holdem.Elements.Cards.Card> MotionCompleteCard = new ReactiveProperty<Weltador.Holdem.Elements.Cards.Card>();
        public ReactiveProperty<ShowCardStyle> ShowCard = new ReactiveProperty<ShowCardStyle>();

        public bool IsFolded;
        public bool IsGlimpsed;

        public enum ShowCardStyle
        {
            Dealing,
            ShowMuck,
            WinnerShowCard
        }

        public CardState State;

        /// <summary>
        /// Each style has its own bit, so states can be combined. All is ~(-1 &lt;&lt; 31): -1
        /// &lt;&lt; 31 is int.MinValue (0x80000000), and its complement 0x7FFFFFFF sets every bit
        /// except the sign bit.
        /// </summary>
        [Flags]
        public enum CardState
        {
            Normal = 0,
            Dealing = 1 << 0,
            ShowMuck = 1 << 1,
            WinnerShowCard = 1 << 2,
            FoldCard = 1 << 3,
            All = ~(-1 << 31),
        }

        private readonly UniRx.CompositeDisposable _disposer;

        /// <summary>
        /// When disposer is null, the subscriptions made in Init are never tracked or disposed.
        /// </summary>
        public CardViewModel(UniRx.CompositeDisposable disposer = null)
        {
            _disposer = disposer;
        }

        /// <summary>
        /// True for an empty slot or a face-down card.
        /// </summary>
        public bool UnknownCard => Card.Value == null || Card.Value.Equals(Weltador.Holdem.Elements.Cards.Card.Back);

        /// <summary>
        /// Forces a notification so subscribers react even when the card is the same as before.
        /// </summary>
        public void SetMotionComplete()
        {
            MotionCompleteCard.SetValueAndForceNotify(Card.Value);
        }

        /// <summary>
        /// Clears the card first. Without a sprite pool it returns before subscribing, so
        /// MotionCompleteCard does not follow Card.
        /// </summary>
        public void Init()
        {
            Card.Value = null;

            if (ManageObjectFacade.SpritePool == null)
            {
                return;
            }

            // ObserveEveryValueChanged polls the deck colour setting. On a change, it re-emits
            // Card and MotionCompleteCard so views redraw with the new deck.
            var disposable = ManageObjectFacade.SpritePool.Is4ColorDeck.ObserveEveryValueChanged(v => v.Value)
                                            .Subscribe(v =>
                                            {
                                                if (Card == null)
                                                {
                                                    return;
                                                }

                                                this.Card.SetValueAndForceNotify(Card.Value);
                                                this.SetMotionComplete();
                                            });

            ManageObjectFacade.SpritePool.InitCardDeck();

            // Empty and face-down cards go straight to MotionCompleteCard. Face-up cards get there
            // only through SetMotionComplete.
            var motionDisposable = Card.Where(card => card == null || card.IsBack())
                .Subscribe(card =>
                {
                    this.MotionCompleteCard.SetValueAndForceNotify(card);
                });

            if (_disposer != null)
            {
                _disposer.Add(disposable);
                _disposer.Add(motionDisposable);
            }
        }
    }
    /// <summary>
    /// Bet pile state for a seat. Id is a fresh Guid per instance.
    /// </summary>
    public class PotViewModel
    {
        public Guid Id = Guid.NewGuid();
        public ReactiveProperty<long> Amount = new ReactiveProperty<long>();
        public ReactiveProperty<long> AmountTextValue = new ReactiveProperty<long>();
        public PlayerPositionType PotBettingType;
        public ReactiveProperty<long> UncalledAmount = new ReactiveProperty<long>();
        public long AlternativeAmount;
        public ReactiveProperty<bool> DecideWinner = new ReactiveProperty<bool>();
        public List<WinnerPotViewModel> WinnerPotList = new List<WinnerPotViewModel>();
        public ReactiveProperty<long> ReserveBetAmount = new ReactiveProperty<long>();
        public ReactiveProperty<bool> ReturnReserveBetAmount = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> StartTablePotCollectChips = new ReactiveProperty<bool>();
        public IDisposable TablePotDisposable;
        /// <summary>
        /// Resets the amounts, flags and winner list, and disposes any pot timer handle so it
        /// cannot fire after cleanup.
        /// </summary>
        public void Cleanup()
        {
            this.PotBettingType = PlayerPositionType.None;
            this.Amount.Value = 0;
            this.UncalledAmount.Value = 0;
            this.AlternativeAmount = 0;
            DecideWinner.Value = false;
            WinnerPotList.Clear();
            ReserveBetAmount.Value = 0;
            ReturnReserveBetAmount.Value = false;
            StartTablePotCollectChips.Value = false;
            if (TablePotDisposable != null)
            {
                TablePotDisposable.Dispose();
                TablePotDisposable = null;
            }
        }

        /// <summary>
        /// Sitting in and leaving only reset the betting position type; the amounts stay as they
        /// were.
        /// </summary>
        public void OnSitIn()
        {
            this.PotBettingType = PlayerPositionType.None;
        }

        public void OnLeaveSeat()
        {
            this.PotBettingType = PlayerPositionType.None;
        }
    }
    /// <summary>
    /// One winner's share of a pot. SeatIndex is not set by the constructor and stays 0 unless
    /// assigned.
    /// </summary>
    public class WinnerPotViewModel
    {
        public Guid UserId;
        public long GainedAmount;
        public int SeatIndex;

        public WinnerPotViewModel(Guid userId, long gainedAmount)
        {
            UserId = userId;
            GainedAmount = gainedAmount;
        }
    }
    /// <summary>
    /// Plain data describing a table for preview, with blinds and buy-in limits; it has no
    /// behavior.
    /// </summary>
    public class TablePreviewViewModel
    {
        public Guid TableId;
        public long SmallBlind;
        public long BigBlind;
        public long MinBuyinAmount;
        public long MaxBuyinAmount;
        public Norsatix.Services.Protocol.GameTable.TableType TableType;
        public string TableName;
        public int RoomNumber;
    }
    /// <summary>
    /// A second plain data record for a table preview, without a room number.
    /// </summary>
    public class PreviewTableViewModel
    {
        public Guid TableId;
        public Norsatix.Services.Protocol.GameTable.TableType TableType;
        public long SmallBlind;
        public long BigBlind;
        public long MinBuyIn;
        public long MaxBuyIn;
        public string TableName;
    }
}
