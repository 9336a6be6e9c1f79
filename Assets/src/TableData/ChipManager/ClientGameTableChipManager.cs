/*
 * Draws and animates the chip stacks on a poker-style table: each seat's bet pile, each side pot,
 * and the payout from a pot to its winners. BindViewEvent subscribes to reactive values on the
 * table, pot and player view models, and each change calls SetPlayerPot, SetTablePot or
 * SetWinnerTablePot. Each of these builds a ChipView from pooled chip images, places it at a seat
 * or pot transform, and registers a handler for that view's State in _tableChipViews. When a view
 * reaches Destory its images and container go back to local queues for reuse. Init must run after
 * the view models and transforms are assigned; OnSubscribe clears the table and rebinds one frame
 * later, and Clear hands everything back to ManageObjectFacade.ChipPool. While the table is
 * catching up, handlers redraw stacks at once instead of waiting for collect animations.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using System;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Assets.Scripts.ManageObject;
using Assets.Scripts.GameDataModels.Table;
using Debug = Assets.Scripts.Util.Debug;

namespace Assets.TableData.ChipManager
{
    /// <summary>
    /// Every public entry point reads TableViewModel, and through it ChipAnimationTransforms and
    /// PlayerViewModels, so these must be assigned before Init or any Set call.
    /// </summary>
    public class ClientGameTableChipManager
    {
        /// <summary>
        /// Fresh chip containers and returned chip images are parented here, so chips outside any
        /// stack sit under this transform with zero local position and unit scale.
        /// </summary>
        public Transform TableChipParent { get; set; }

        public TableViewModel TableViewModel { get; set; }

        public List<TablePlayerViewModel> PlayerViewModels { get; set; }

        /// <summary>
        /// Read through TableViewModel on every access, so a null TableViewModel throws here.
        /// </summary>
        public ChipAnimationTransforms ChipAnimationTransforms
        {
            get { return TableViewModel.ChipAnimationTransforms; }
        }

        /// <summary>
        /// Passed to ChipPool.GetPrices with each amount, so the same amount can break into
        /// different chips at different stakes.
        /// </summary>
        public long SmallBlind
        {
            get { return TableViewModel.Stake.SmallBlind; }
        }

        /// <summary>
        /// Private tables draw virtual chips; this flag goes to every SetChip call.
        /// </summary>
        public bool IsVirtualChip
        {
            get { return TableViewModel.IsPrivate; }
        }

        /// <summary>
        /// imagePoolは before で扱っているchipのimageが入る
        /// 基本Returnして使う
        /// </summary>
        private readonly Queue<Image> _imagePool = new Queue<Image>();

        /// <summary>
        /// chipObjectPoolは before で扱っているchipのObjectが入る
        /// 基本Returnして使う
        /// </summary>
        private readonly Queue<GameObject> _chipObjectPool = new Queue<GameObject>();

        /// <summary>
        /// Maps each live ChipView to the subscription on its State. Entries leave only through
        /// RemoveChipView, CleanupChips or Clear, and Dictionary.Add throws if the same view is
        /// registered twice.
        /// </summary>
        private readonly Dictionary<ChipView, System.IDisposable> _tableChipViews = new Dictionary<ChipView, System.IDisposable>();

        /// <summary>
        /// Indexed by seat view index and filled once with MaxPlayers entries, so SetPlayerPot and
        /// FetchPlayerPot ignore seat indexes at or above that count.
        /// </summary>
        private readonly List<PlayerPotChipView> _playerPots = new List<PlayerPotChipView>();

        /// <summary>
        /// Created on first use by SetTablePot or SetWinnerTablePot and found by Index, not by list
        /// position, so list order is creation order.
        /// </summary>
        private readonly List<TablePotChipView> _tablePots = new List<TablePotChipView>();

        /// <summary>
        /// Counts animated winner payouts within one showdown, so each payout starts 0.1 later than
        /// the previous one; reset when pot 0 is processed.
        /// </summary>
        private int _delayCount;

        /// <summary>
        /// Holds every subscription made by BindViewEvent and by the Set methods; it is null
        /// between Dispose and the next BindViewEvent.
        /// </summary>
        private CompositeDisposable _disposable;

        /// <summary>
        /// Non-null only while the deferred bind started by OnSubscribe has not yet run.
        /// </summary>
        private IDisposable _viewBindDisposable;

        /// <summary>
        /// Number of player pots still travelling to the table. Non-catch-up table pot redraws wait
        /// until this reaches 0.
        /// </summary>
        private readonly ReactiveProperty<int> _remainCollectPlayerPots = new ReactiveProperty<int>();

        private IDisposable _fetchTablePotDisposable;

        /// <summary>
        /// Player pots must exist before any binding, because both bind methods iterate
        /// _playerPots. The handlers are bound once here and again one frame later by OnSubscribe.
        /// </summary>
        public void Init()
        {
            CreatePlayerPotChipView((int)TableViewModel.MaxPlayers);
            OnSubscribe();
        }

        public void OnSubscribe()
        {
            // UniRx ReactiveProperty pushes its current value to each new subscriber, so the
            // rebound handlers replay current amounts; clearing first keeps them from stacking on
            // old chips.
            CleanupChips();

            // Binding is deferred to the end of the next frame. The callback disposes its own
            // subscription so it runs only once.
            _viewBindDisposable = Observable.NextFrame(FrameCountType.EndOfFrame)
                .Subscribe(_ =>
                {
                    if (_viewBindDisposable != null)
                    {
                        _viewBindDisposable.Dispose();
                        _viewBindDisposable = null;
                    }
                    BindViewEvent();
                    BindPotChipViewEvent();
                });
        }

        public void OnUnSubscribe()
        {
            // Pot views and chip views are disposed here, but chips are not returned to any pool
            // and _tableChipViews is not emptied; Clear does both.
            Dispose(); // 何回もSubscribeすると_disposableにCompositeDisposableが入るので

            _playerPots.ForEach(view => view.Dispose());
            _tablePots.ForEach(view => view.Dispose());
            foreach (var tableChipViewPair in _tableChipViews)
            {
                tableChipViewPair.Key.Dispose();
                tableChipViewPair.Value.Dispose();
            }
        }

        /// <summary>
        /// ClientGameTable を sdunsubscribeした時に持ち回ってるchipを回収する
        /// </summary>
        public void Clear()
        {
            // Unlike CleanupChips, this disposes and drops the pot views and sends chips to the
            // shared ManageObjectFacade.ChipPool instead of the local queues. It then drains both
            // local queues into the same pool.
            _playerPots.ForEach(view => view.Dispose());
            _playerPots.Clear();
            _tablePots.ForEach(view => view.Dispose());
            _tablePots.Clear();
            foreach (var tableChipViewPair in _tableChipViews)
            {
                tableChipViewPair.Key.Dispose();
                tableChipViewPair.Value.Dispose();

                // Views still in the dictionary were never passed through ReturnChipObject, so
                // their chips go straight to the shared pool.
                ManageObjectFacade.ChipPool.ReturnChip(tableChipViewPair.Key.Chips);
                ManageObjectFacade.ChipPool.ReturnChipObject(tableChipViewPair.Key.ChipObject);
            }
            _tableChipViews.Clear();

            // Empties the local queues filled by RemoveChipView and ChangeChipView.
            while(_imagePool.Count > 0)
            {
                ManageObjectFacade.ChipPool.ReturnChip(_imagePool.Dequeue());
            }

            while(_chipObjectPool.Count > 0)
            {
                ManageObjectFacade.ChipPool.ReturnChipObject(_chipObjectPool.Dequeue());
            }
        }

        /// <summary>
        /// 表示されてるチップをクリアする
        /// </summary>
        public void CleanupChips()
        {
            // If the counter was non-zero, setting it to 0 releases every table pot redraw waiting
            // in BindViewEvent.
            _remainCollectPlayerPots.Value = 0;
            // Pot views are cleaned but kept, so their seat and pot slots survive for the next
            // bind.
            _playerPots.ForEach(view => view.CleanUp());
            _tablePots.ForEach(view => view.CleanUp());
            foreach (var tableChipViewPair in _tableChipViews)
            {
                tableChipViewPair.Key.Dispose();
                tableChipViewPair.Value.Dispose();

                // Chips of live views go to the shared pool here, not to the local queues used by
                // RemoveChipView.
                ManageObjectFacade.ChipPool.ReturnChip(tableChipViewPair.Key.Chips);
                ManageObjectFacade.ChipPool.ReturnChipObject(tableChipViewPair.Key.ChipObject);
            }
            _tableChipViews.Clear();
        }

        /// <summary>
        /// 席に対応するポットにBetした合計額をStackして表示する
        /// </summary>
        /// <param name="seatIndex">Seat index.</param>
        /// <param name="amount">Amount.</param>
        /// <param name="amountTextValue"></param>
        /// <param name="isUncalledChip"></param>
        /// <param name="isAnimationChip">true:アニメーションさせるチップ false:初期にベットされているチップ</param>
        public void SetPlayerPot(int seatIndex, long amount, ReactiveProperty<long> amountTextValue, bool isUncalledChip = false, bool isAnimationChip = false)
        {
            // The seat index must fall inside both transform arrays and inside _playerPots;
            // otherwise nothing is drawn and the text is left unchanged.
            if(ChipAnimationTransforms.PlayerPotPositions == null || ChipAnimationTransforms.PlayerPotPositions.Length <= seatIndex)
            {
                return;
            }

            if(ChipAnimationTransforms.PlayerAvatarPositions == null || ChipAnimationTransforms.PlayerAvatarPositions.Length <= seatIndex)
            {
                return;
            }

            if (_playerPots.Count <= seatIndex)
            {
                return;
            }

            var playerPot = _playerPots[seatIndex];
            if (playerPot == null)
            {
                return;
            }

            // A zero amount draws nothing. While catching up, the seat's pile is removed at once;
            // otherwise only the text is zeroed and existing chips are left to their own state
            // handlers.
            if (amount == 0)
            {
                if (TableViewModel.IsCatchingUp.Value)
                {
                    playerPot.RemoveBettingPot();
                }
                else
                {
                    amountTextValue.Value = 0;
                }
                return;
            }

            // An uncalled return replaces the seat's whole pile, so the old pile is removed and
            // the new stack is drawn for the full amount.
            if (isUncalledChip)
            {
                playerPot.RemoveBettingPot();
            }

            // 差分で更新されるので（全額が来る訳ではない）
            long differenceAmount = 0;
            if (isUncalledChip)
            {
                differenceAmount = amount;
            }
            else
            {
                // Example: the pot already holds 200 and the new total is 500, so a stack worth
                // 300 is added; if the pot held 0, the full 500 is drawn.
                differenceAmount = playerPot.PlayerPotAmount > 0 ? (amount - playerPot.PlayerPotAmount) : amount;
            }
            // The stored total is updated before the stack is built, so it holds the new amount
            // even when GetChipView returns null.
            playerPot.PlayerPotAmount = amount;

            var chipView = GetChipView(differenceAmount);
            if (chipView == null)
            {
                return;
            }
            chipView.PlayerPotTransform = ChipAnimationTransforms.PlayerPotPositions[seatIndex];
            chipView.PlayerAvatarTransform = ChipAnimationTransforms.PlayerAvatarPositions[seatIndex];
            // Bet chips from every seat use the first side pot position as their table target.
            chipView.TablePotTransform = ChipAnimationTransforms.TableSidePotPositions.First();

            chipView.IsAnimationChip = isAnimationChip;
            chipView.SeatViewIndex = seatIndex;
            // Amount is the seat total, not the difference drawn, so a later StackChange re-prices
            // this stack to the whole bet.
            chipView.Amount = amount;
            chipView.Type = ChipView.ViewType.PlayerPot;
            chipView.ChipObject.transform.position = chipView.PlayerPotTransform.LocalToWorldPosition(chipView.PlayerPotTransform.localPosition);
            chipView.ChipObject.SetActive(false);

            playerPot.AddChipView(chipView);

            // ReactiveProperty pushes the current state on subscribe, so this handler runs once
            // immediately and then on each state change.
            _tableChipViews.Add
            (
                chipView,
                chipView.State.Subscribe(state =>
                {
                    switch (state)
                    {
                        case ChipView.ViewState.StackChange:
                            // ChangeChipView sets StackChangeDone itself, which re-enters this
                            // handler before this call returns.
                            ChangeChipView(chipView);
                            break;
                        case ChipView.ViewState.StackChangeDone:
                            // プレイヤーベットタイミング以外のチップは、スタックするとステートStackという状態で停止させる。
                            // （以後チップは一切動かなくなる。）
                            // 初期にベットされているチップ(※１)がスタックチェンジ処理の対象となると、
                            // キャッチアップ時に初期ベットチップがアニメーションしてしまう。
                            // ※１ 初期にベットされているチップとは、ハンドイベントの直後に表示されるチップの事。
                            // 　　 それ以後にベットされるチップを、ここではアニメーションチップとしている。
                            // 　　　（精査はしていないが多分、初期にベットされているのはイベントのActionsの先頭からn個でプレイヤー数。）
                            if (chipView.IsAnimationChip)
                            {
                                chipView.State.Value = ChipView.ViewState.Stack;
                            }
                            break;
                        case ChipView.ViewState.StackDone:
                        case ChipView.ViewState.StackRandomDone:
                            break;
                        case ChipView.ViewState.CollectDoneToTable:
                            // どんどんボードにバックしていくモーション中は、ポット金額には何もしない。
                            _remainCollectPlayerPots.Value--;
                            break;
                        case ChipView.ViewState.Destory:
                            // チップ　完全　削除時に合計金額を０にして、ポット金額テキストを非表示にする。
                            amountTextValue.Value = 0;
                            // RemoveChipView disposes this very subscription and puts the chips
                            // back in the local queues.
                            RemoveChipView(chipView);
                            break;
                        default:
                            break;
                    }

                    // Runs after every case, including Destory, so the text ends at the seat's
                    // stored PlayerPotAmount.
                    amountTextValue.Value = _playerPots[chipView.SeatViewIndex].PlayerPotAmount;

                }).AddTo(_disposable)
            );
        }

        /// <summary>
        /// Table pot amounts are totals, so each call draws a new stack for the whole amount with
        /// no difference taken, and creates the pot view on first use.
        /// </summary>
        public void SetTablePot(int index, long amount, ReactiveProperty<long> amountTextValue)
        {
            if (ChipAnimationTransforms.TableSidePotPositions == null || ChipAnimationTransforms.TableSidePotPositions.Length <= index)
            {
                return;
            }

            var tablePot = _tablePots.FirstOrDefault(pot => pot.Index == index);
            if (tablePot == null)
            {
                // A newly created pot starts with its text hidden.
                amountTextValue.Value = 0;
                tablePot = new TablePotChipView(index);
                _tablePots.Add(tablePot);
            }

            // Same zero rule as SetPlayerPot: remove at once while catching up, otherwise only
            // zero the text.
            if (amount == 0)
            {
                if (TableViewModel.IsCatchingUp.Value)
                {
                    tablePot.CleanUp();
                }
                else
                {
                    amountTextValue.Value = 0;
                }
                return;
            }

            // Stored before GetChipView, so the text handlers below read the latest total even if
            // no stack is built.
            tablePot.TablePotAmount = amount;

            var chipView = GetChipView(amount);
            if (chipView == null)
            {
                return;
            }
            chipView.TablePotTransform = ChipAnimationTransforms.TableSidePotPositions[index];
            chipView.PotIndex = index;
            chipView.Amount = amount;
            chipView.Type = ChipView.ViewType.TablePot;
            chipView.ChipObject.transform.position = chipView.TablePotTransform.LocalToWorldPosition(chipView.TablePotTransform.localPosition);

            tablePot.AddChipView(chipView);

            _tableChipViews.Add(
                chipView,
                chipView.State.Subscribe(state =>
                {
                    // The amount text shows only once the stack has settled (StackRandomDone) or
                    // is destroyed. Every other state, including the one pushed on subscribe,
                    // hides it with 0.
                    switch (state)
                    {
                        case ChipView.ViewState.StackRandomDone:
                            amountTextValue.Value = tablePot.TablePotAmount;
                            break;
                        case ChipView.ViewState.Destory:
                            amountTextValue.Value = tablePot.TablePotAmount;
                            RemoveChipView(chipView);
                            break;
                        default:
                            amountTextValue.Value = 0;
                            break;
                    }
                }).AddTo(_disposable)
            );
        }

        /// <summary>
        /// Builds one chip stack per winner share of pot index, each headed from that pot to the
        /// winner's seat. isAni chooses between animating from the pot and placing the chips at the
        /// seat at once.
        /// </summary>
        public void SetWinnerTablePot(int index, List<WinnerPotViewModel> winnerPotList, ReactiveProperty<long> amountTextValue, bool isAni)
        {
            if (ChipAnimationTransforms.TableSidePotPositions.Length <= index)
            {
                return;
            }

            // Pot 0 restarts the stagger. Example: two animated winners of pot 0 and one of pot 1
            // get delays 0, 0.1 and 0.2.
            if (index == 0)
            {
                _delayCount = 0;
            }


            foreach (var winnerPot in winnerPotList)
            {
                // Winners whose seat has no pot position are skipped before any chips or pot view
                // are taken.
                if (ChipAnimationTransforms.PlayerPotPositions.Length <= winnerPot.SeatIndex)
                {
                    continue;
                }

                var chipView = GetChipView(winnerPot.GainedAmount);
                if (chipView == null)
                {
                    continue;
                }

                // The pot view is looked up per winner, so TargetSeatViewIndex and TablePotAmount
                // end up holding the last winner's seat and share.
                var tablePot = _tablePots.FirstOrDefault(pot => pot.Index == index);
                if (tablePot == null)
                {
                    amountTextValue.Value = 0;
                    tablePot = new TablePotChipView(index);
                    _tablePots.Add(tablePot);
                }
                tablePot.TargetSeatViewIndex = winnerPot.SeatIndex;

                tablePot.TablePotAmount = winnerPot.GainedAmount;

                chipView.PlayerPotTransform = ChipAnimationTransforms.PlayerPotPositions[winnerPot.SeatIndex];
                chipView.PlayerAvatarTransform = ChipAnimationTransforms.PlayerAvatarPositions[winnerPot.SeatIndex];
                chipView.TablePotTransform = ChipAnimationTransforms.TableSidePotPositions[index];
                // Ties the stack to the winning player's won-amount text, found by matching
                // UserId.
                chipView.WinnerEarnedAmountText = PlayerViewModels.Find(model => model.UserId.Value.Equals(winnerPot.UserId)).PlayerWinEarnedAmount;
                chipView.IsAnimationChip = isAni;
                chipView.PotIndex = index;
                chipView.Amount = winnerPot.GainedAmount;
                chipView.Type = ChipView.ViewType.WinnerPot;

                if (isAni)
                {
                    // SetWinnerTablePotは内部で時間をあげて呼び出されるので、チップがもらえるタイミングにタイムラグを設ける
                    chipView.CollectToPlayerDelayTime = 0.1f * _delayCount++;
                    chipView.ChipObject.transform.position = chipView.TablePotTransform.LocalToWorldPosition(chipView.TablePotTransform.localPosition);
                }
                else
                {
                    chipView.CollectToPlayerDelayTime = 0f;
                    // Without animation the stack starts at the seat's pot world position instead
                    // of at the pot.
                    chipView.ChipObject.transform.position = chipView.PlayerPotTransform.position;
                }

                tablePot.AddChipView(chipView);

                _tableChipViews.Add(
                    chipView,
                    chipView.State
                        .Subscribe(state =>
                        {
                            // Every state zeroes the pot text, because the pot is being paid out.
                            switch (state)
                            {
                                case ChipView.ViewState.CollectToPlayer:
                                    amountTextValue.Value = 0;
                                    break;
                                case ChipView.ViewState.Destory:
                                    amountTextValue.Value = 0;
                                    RemoveChipView(chipView);
                                    break;
                                default:
                                    amountTextValue.Value = 0;
                                    break;
                            }
                        }).AddTo(_disposable)
                );
            }
        }

        private void Dispose()
        {
            // Disposing the container ends every subscription added to it, including chip view
            // state handlers and deferred frame callbacks.
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null; // Clear後にBindViewEvent()を呼び出しても作り直されない為
            }
        }

        private void BindPotChipViewEvent()
        {
            // Only pot views that exist when this runs are bound here; FetchTablePot binds the
            // table pot it rebuilds.
            _playerPots.ForEach(view => view.BindView());
            _tablePots.ForEach(view => view.BindView());
        }

        private void BindViewEvent()
        {
            // 何回もBindViewEventを呼ぶと_disposableにCompositeDisposableが入るので
            Dispose();

            // A new container on each bind, so Dispose above can drop the previous set in one
            // call.
            _disposable = new CompositeDisposable();
            //ポットを回収ボタン押下
            TableViewModel.CollectPiles
                .Where(v => v)
                .Subscribe(_ =>
                {
                    // While catching up, every player pot is collected at once. The counter is
                    // forced to 0 with a notification, so waiting table pot redraws run even if it
                    // was already 0.
                    if (TableViewModel.IsCatchingUp.Value)
                    {
                        _playerPots.ForEach(playerPot =>
                        {
                            playerPot.CatchingUpCollectPot();
                        });
                        _remainCollectPlayerPots.SetValueAndForceNotify(0);
                    }
                    else
                    {
                        // Example: three seats hold bets, so the counter starts at 3; with none
                        // there is nothing to animate, so the flag is reset and the handler
                        // returns.
                        _remainCollectPlayerPots.Value = _playerPots.Count(playerPot => playerPot.PlayerPotAmount > 0);
                        if (_remainCollectPlayerPots.Value <= 0)
                        {
                            TableViewModel.CollectPiles.Value = false;
                            return;
                        }
                        _playerPots.ForEach(playerPot =>
                        {
                            playerPot.State.Value = PlayerPotChipView.ViewState.Collect;
                        });
                    }
                    // Resetting to false lets the next true fire again, because ReactiveProperty
                    // does not notify when a value is set to the value it already holds.
                    TableViewModel.CollectPiles.Value = false;

                })
                .AddTo(_disposable);

            for (int i = 0; i < TableViewModel.PotViewModels.Count; i++)
            {
                // Copies the loop value so each closure keeps its own pot index instead of sharing
                // the loop variable.
                var refI = i;
                var potViewModel = TableViewModel.PotViewModels[i];
                //ポット金額表示の更新
                //プレイヤーのポットになくなったのを回収してから
                potViewModel.Amount
                    .Subscribe(amount =>
                    {
                        // While catching up the pot redraws at once; otherwise the redraw waits
                        // until the player pots have finished moving to the table.
                        if(TableViewModel.IsCatchingUp.Value)
                        {
                            SetTablePot(refI, amount, potViewModel.AmountTextValue);
                        }
                        else
                        {
                            // Drops the previous waiting redraw, so only the latest amount is
                            // drawn once collection ends.
                            if (potViewModel.TablePotDisposable != null)
                            {
                                potViewModel.TablePotDisposable.Dispose();
                                potViewModel.TablePotDisposable = null;
                            }
                            // ReactiveProperty replays its value, so if the counter is already 0
                            // this fires at once. It also stays subscribed and fires again each
                            // time the counter returns to 0.
                            potViewModel.TablePotDisposable = _remainCollectPlayerPots
                                .Where(v => v.Equals(0))
                                .Subscribe(_ =>
                                {
                                    _playerPots.ForEach(playerPot =>
                                    {
                                        // Clears the collected player piles before the table stack
                                        // is drawn.
                                        playerPot.RemoveCollectedPot();
                                    });
                                    SetTablePot(refI, amount, potViewModel.AmountTextValue);
                                })
                                .AddTo(_disposable);
                        }

                    })
                    .AddTo(_disposable);

                //ショーダウンの勝者
                potViewModel.DecideWinner
                    .ObserveEveryValueChanged(v => v.Value)
                    .Where(isDecide => isDecide &&
                                       !TableViewModel.IsCatchingUp.Value &&
                                       potViewModel.WinnerPotList.Count > 0 &&
                                       PlayerViewModels != null)
                    .Subscribe(decideWinner =>
                    {
                        try
                        {
                            //Model(WinnerPotViewModel) から Model(TablePlayerViewModel) を探して
                            //elm.UserId から elm.SeatIndex を求める
                            potViewModel.WinnerPotList.ForEach(winnerPot =>
                            {
                                // Seat indexes are refreshed from the current player models before
                                // the payout is placed.
                                winnerPot.SeatIndex = PlayerViewModels.Find(model => model.UserId.Value.Equals(winnerPot.UserId)).SeatViewIndex.Value;
                            });

                            // The payout animates only if chip collection into the pile has not
                            // started for this pot.
                            SetWinnerTablePot(refI, potViewModel.WinnerPotList, potViewModel.AmountTextValue, !potViewModel.StartTablePotCollectChips.Value);

                            var tablePot = _tablePots.FirstOrDefault(pot => pot.Index == refI);
                            if (tablePot != null)
                            {
                                tablePot.State.Value = TablePotChipView.ViewState.Collect;
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.Log(ex);
                        }

                    })
                    .AddTo(_disposable);

                //ポットを集める
                potViewModel.StartTablePotCollectChips
                    .ObserveEveryValueChanged(v => v.Value)
                    .Where(isStart => isStart &&
                                      !TableViewModel.IsCatchingUp.Value &&
                                      potViewModel.WinnerPotList.Count > 0 && 
                                      PlayerViewModels != null)
                    .Subscribe(_ =>
                    {
                        try
                        {
                            var tablePot = _tablePots.FirstOrDefault(pot => pot.Index == refI);
                            if (tablePot != null)
                            {
                                // Staggered by pot index: pot 0 gets 0, pot 2 gets 0.4.
                                tablePot.State.DelayValue(0.2f * refI, TablePotChipView.ViewState.Pile);
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.Log(ex);
                        }
                    })
                    .AddTo(_disposable);
            }

            foreach (var playerModelBase in PlayerViewModels)
            {
                var playerViewModel = playerModelBase;
                //チップ金額の更新
                playerModelBase.BetPileViewModel.Amount
                    .Subscribe(amount =>
                    {
                        // A positive uncalled amount marks this change as chips returned to the
                        // player, which are never animated; normal bets animate only outside
                        // catch-up.
                        var isUncalledChip = playerViewModel.BetPileViewModel.UncalledAmount.Value > 0;
                        SetPlayerPot(playerViewModel.SeatViewIndex.Value, amount, playerViewModel.BetPileViewModel.AmountTextValue, isUncalledChip, !TableViewModel.IsCatchingUp.Value && !isUncalledChip);
                        // Both are cleared after each update, so the next change to Amount counts
                        // as a normal bet.
                        playerViewModel.BetPileViewModel.UncalledAmount.Value = 0;
                        playerViewModel.BetPileViewModel.ReserveBetAmount.Value = 0;

                    })
                    .AddTo(_disposable);

                //キャッチアップ時
                //プレイヤーポットのチップの再表示
                playerModelBase.SeatViewIndex
                    .ObserveEveryValueChanged(v => v.Value)
                    .Subscribe(seatViewIndex =>
                    {
                        // Runs when a player's seat view index changes, redrawing that player's
                        // bet pile and any payout aimed at the seat.
                        FetchPlayerPot(seatViewIndex);
                        FetchTablePot(seatViewIndex);
                    })
                    .AddTo(_disposable);
            }
        }

        /// <summary>
        /// Removes the seat's current pile, then redraws the full bet of whoever now holds that
        /// seat index, without animation. A missing player or an amount of 0 or less leaves the
        /// seat empty.
        /// </summary>
        private void FetchPlayerPot(int seatIndex)
        {
            if (_playerPots.Count <= seatIndex)
            {
                return;
            }

            _playerPots[seatIndex].RemoveBettingPot();
            var playerModel = PlayerViewModels.FirstOrDefault(model => model.SeatViewIndex.Value == seatIndex);
            if (playerModel == null)
            {
                return;
            }
            var amount = playerModel.BetPileViewModel.Amount.Value;
            if (amount <= 0)
            {
                return;
            }
            SetPlayerPot(seatIndex, amount, playerModel.BetPileViewModel.AmountTextValue);
        }

        private void FetchTablePot(int seatIndex)
        {
            // Only a pot whose last recorded winner sits at this seat index is rebuilt.
            var tablePot = _tablePots.FirstOrDefault(pot => pot.TargetSeatViewIndex == seatIndex);
            if (tablePot != null)
            {
                if (TableViewModel.PotViewModels.Count <= tablePot.Index)
                {
                    return;
                }
                var potViewModel = TableViewModel.PotViewModels[tablePot.Index];
                if (potViewModel == null)
                {
                    return;
                }
                tablePot.CleanUp();
                // The rebuild runs on the next Update frame, after CleanUp, and is held by
                // _disposable, so unbinding first cancels it.
                Observable.NextFrame(FrameCountType.Update)
                    .Subscribe(_ =>
                    {
                        //Model(WinnerPotViewModel) から Model(TablePlayerViewModel) を探して
                        //elm.UserId から elm.SeatIndex を求める
                        var winnerPotList = potViewModel.WinnerPotList
                            .Where(winnerPot => PlayerViewModels.Any(model => model.UserId.Value.Equals(winnerPot.UserId)))
                            .ToList();
                        winnerPotList.ForEach(winnerPot =>
                        {
                            winnerPot.SeatIndex = PlayerViewModels.Find(model => model.UserId.Value.Equals(winnerPot.UserId)).SeatViewIndex.Value;
                        });

                        SetWinnerTablePot(tablePot.Index, winnerPotList, potViewModel.AmountTextValue, false);

                        // If pile collection has already started, the pot goes straight to Pile
                        // with the same per-index stagger; otherwise it goes to Collect.
                        if (potViewModel.StartTablePotCollectChips.Value)
                        {
                            tablePot.State.DelayValue(0.2f * tablePot.Index, TablePotChipView.ViewState.Pile);
                        }
                        else
                        {
                            tablePot.State.Value = TablePotChipView.ViewState.Collect;
                        }
                        tablePot.BindView();
                    }).AddTo(_disposable);
            }
        }

        private void CreatePlayerPotChipView(int maxPlayer)
        {
            // Creates one pot view per seat; Init passes MaxPlayers as the count.
            for (int i = 0; i < maxPlayer; i++)
            {
                _playerPots.Add(new PlayerPotChipView());
            }
            BindViewEvent();
        }

        /// <summary>
        /// amountの額でチップ(複数)を生成する
        /// </summary>
        /// <returns>The chip view.</returns>
        /// <param name="amount">Amount.</param>
        private ChipView GetChipView(long amount)
        {
            // Takes a container from the local queue if one is free, otherwise from the shared
            // pool.
            GameObject chipObject = GetChipObject();
            if (chipObject == null)
            {
                return null;
            }

            var prices = ManageObjectFacade.ChipPool.GetPrices(amount, SmallBlind);
            // With no prices for the amount, no stack is built and the caller receives null.
            if (prices.Count == 0)
            {
                return null;
            }

            var chips = new List<Image>();
            float offsetY = 0;
            // Prices are placed last to first, each 4 units above the previous one with up to 3
            // units of random jitter on x and y. Example: three prices sit near heights 0, 4 and
            // 8, with the last price at the bottom.
            for (int i = prices.Count - 1; i >= 0; i--)
            {
                var chip = GetChip();
                ManageObjectFacade.ChipPool.SetChip(chip, prices[i], IsVirtualChip);
                chip.transform.SetParent(chipObject.transform);
                chip.transform.localPosition = Vector3.zero;
                chip.transform.localScale = Vector3.one;
                Vector3 vec = Vector3.zero;
                vec.x = UnityEngine.Random.Range(-3f, 3f);
                vec.y = offsetY + UnityEngine.Random.Range(-3f, 3f);
                offsetY += 4.0f;
                chip.transform.localPosition = vec;
                chips.Add(chip);
            }

            return new ChipView(chipObject, chips);
        }

        /// <summary>
        ///  chipViewで持っているチップの額(amount)を変更する
        /// </summary>
        /// <param name="chipView">Chip view.</param>
        private void ChangeChipView(ChipView chipView)
        {
            if (chipView == null)
            {
                return;
            }

            var prices = ManageObjectFacade.ChipPool.GetPrices(chipView.Amount, SmallBlind);
            if (prices.Count == 0)
            {
                return;
            }

            int index = 0;
            float offsetY = 0;
            for (int i = prices.Count - 1; i >= 0; i--)
            {
                // If there are more prices than images, the extra prices get no image.
                if (index < chipView.Chips.Count)
                {
                    ManageObjectFacade.ChipPool.SetChip(chipView.Chips[index], prices[i], IsVirtualChip);
                }
                index++;
                offsetY += 4.0f;
            }
            // Surplus images are returned from the end. Example: 5 images and 3 prices give the
            // first 3 new prices, and images 4 and 3 go to the local queue.
            for (int i = chipView.Chips.Count - 1; i >= index; i--)
            {
                var removeI = i;
                ReturnChip(chipView.Chips[removeI]);
                chipView.Chips.RemoveAt(removeI);
            }
            // Setting this state re-enters the PlayerPot handler in SetPlayerPot.
            chipView.State.Value = ChipView.ViewState.StackChangeDone;
        }

        /// <summary>
        /// chipViewを削除する
        /// </summary>
        /// <param name="chipView">Chip view.</param>
        private void RemoveChipView(ChipView chipView)
        {
            if (chipView == null)
            {
                return;
            }
            // The view is disposed even when it is not registered; only registered views give back
            // their chips.
            chipView.Dispose();

            if (!_tableChipViews.ContainsKey(chipView))
            {
                return;
            }

            // Chips and container go to the local queues, so the next GetChipView reuses them
            // before asking the shared pool.
            ReturnChips(chipView.Chips);
            ReturnChipObject(chipView.ChipObject);
            // Disposes the state subscription that made this call.
            _tableChipViews[chipView].Dispose();
            _tableChipViews.Remove(chipView);
        }

        private GameObject GetChipObject()
        {
            // A reused container keeps the parent and reset transform set by ReturnChipObject; its
            // tweens are cleared before reuse.
            if (_chipObjectPool.Count > 0)
            {
                var chipObject = _chipObjectPool.Dequeue();
                chipObject.SetActive(true);
                TweenUtil.Clear(chipObject);
                return chipObject;
            }

            // Only new containers are parented to TableChipParent and reset here.
            var newChipObject = ManageObjectFacade.ChipPool.GetChipObject();
            newChipObject.transform.SetParent(TableChipParent);
            newChipObject.transform.localPosition = Vector3.zero;
            newChipObject.transform.localScale = Vector3.one;
            newChipObject.SetActive(true);
            return newChipObject;
        }

        private Image GetChip()
        {
            if (_imagePool.Count > 0)
            {
                var chip = _imagePool.Dequeue();
                chip.gameObject.SetActive(true);
                TweenUtil.Clear(chip.gameObject);
                return chip;
            }

            // The caller sets parent, position and scale on new chips.
            var newChip = ManageObjectFacade.ChipPool.GetChip();
            newChip.gameObject.SetActive(true);
            return newChip;
        }

        private void ReturnChipObject(GameObject chipObject)
        {
            if (chipObject == null)
            {
                return;
            }
            TweenUtil.Clear(chipObject.gameObject);
            // Resets position, scale and tweens so a reused container starts clean; its parent is
            // left unchanged.
            chipObject.transform.localPosition = Vector3.zero;
            chipObject.transform.localScale = Vector3.one;
            chipObject.SetActive(false);
            _chipObjectPool.Enqueue(chipObject);
        }

        private void ReturnChips(List<Image> chips)
        {
            chips.ForEach(chip =>
            {
                ReturnChip(chip);
            });
        }

        private void ReturnChip(Image chip)
        {
            if (chip == null)
            {
                return;
            }
            TweenUtil.Clear(chip.gameObject);
            // Reparenting detaches the chip from its container, so a pooled container holds no
            // chips.
            chip.gameObject.transform.SetParent(TableChipParent);
            chip.gameObject.transform.localPosition = Vector3.zero;
            chip.gameObject.transform.localScale = Vector3.one;
            chip.gameObject.SetActive(false);
            _imagePool.Enqueue(chip);
        }
    }
}
