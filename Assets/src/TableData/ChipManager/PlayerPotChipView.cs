/*
 * Tracks the betting chips a player sends toward their pot, merges them into one stacked chip
 * view, and hands that stack to the table when the pot is collected. AddChipView registers each
 * chip in a dictionary with a subscription that routes the chip's state changes to StateChanged. A
 * chip that finishes piling is stacked after a 0.3 second delay, and a chip that finishes stacking
 * replaces the current player pot and leaves the dictionary. Setting State to Collect moves the
 * player pot to the collect slot only once the dictionary is empty, so chips still in flight land
 * first. The constructor calls BindView, which installs these triggers.
 */
using System;
using System.Collections.Generic;
using UniRx;

namespace Assets.TableData.ChipManager
{
    public class PlayerPotChipView
    {
        public enum ViewState
        {
            None,
            Collect
        }

        public long PlayerPotAmount;
        public ReactiveProperty<ViewState> State = new ReactiveProperty<ViewState>();

        /// <summary>
        /// Chips still animating toward the pot, each mapped to its StateChanged subscription; an
        /// empty dictionary is what lets a pending collect go ahead.
        /// </summary>
        private readonly ReactiveDictionary<ChipView, IDisposable> _disposableChipViews = new ReactiveDictionary<ChipView, IDisposable>();
        private CompositeDisposable _disposable = new CompositeDisposable();

        /// <summary>
        /// The chip that currently shows the player's stacked pot; each newer stacked chip destroys
        /// and replaces it.
        /// </summary>
        private ChipView _playerPotChipView;
        /// <summary>
        /// The stack handed off by CollectPot; it stays here until RemoveCollectedPot,
        /// CatchingUpCollectPot or CleanUp destroys it.
        /// </summary>
        private ChipView _collectPotChipView;
        /// <summary>
        /// Handle to the most recently started stack delay, so RemoveBettingPot and Dispose can
        /// cancel it.
        /// </summary>
        private IDisposable _bettingChipsStackTimeDisposable;

        public PlayerPotChipView()
        {
            BindView();
        }

        /// <summary>
        /// Tears down earlier subscriptions, including running stack timers, then installs two
        /// triggers for CollectPot that cover either order: State turning to Collect with no chips
        /// in flight, or the last in-flight chip leaving while State is still Collect. CollectPot
        /// resets State to None, so each collect request runs once.
        /// </summary>
        public void BindView()
        {
            //  初期化
            Dispose();
            _disposable = new CompositeDisposable();

            State.Value = ViewState.None;
            this.State
                .ObserveEveryValueChanged(v => v.Value)
                .Where(v => v.Equals(ViewState.Collect) && _disposableChipViews.Values.Count.Equals(0))
                .Subscribe(_ => CollectPot())
                .AddTo(_disposable);

            _disposableChipViews
                .ObserveCountChanged()
                .Where(v => v.Equals(0) && State.Value.Equals(ViewState.Collect))
                .Subscribe(_ => CollectPot())
                .AddTo(_disposable);
        }

        public void Dispose()
        {
            _disposable.Dispose();
            if (_bettingChipsStackTimeDisposable != null)
            {
                _bettingChipsStackTimeDisposable.Dispose();
                _bettingChipsStackTimeDisposable = null;
            }
        }

        /// <summary>
        /// Destroys every chip owned here: both pot chips and all in-flight ones. A pending stack
        /// timer is not cancelled, but its tick returns early because the chip is no longer in the
        /// dictionary.
        /// </summary>
        public void CleanUp()
        {
            PlayerPotAmount = 0;
            State.Value = ViewState.None;
            if (_playerPotChipView != null)
            {
                _playerPotChipView.Dispose();
                _playerPotChipView.State.Value = ChipView.ViewState.Destory;
                _playerPotChipView = null;
            }
            if (_collectPotChipView != null)
            {
                _collectPotChipView.Dispose();
                _collectPotChipView.State.Value = ChipView.ViewState.Destory;
                _collectPotChipView = null;
            }
            foreach (var chipView in _disposableChipViews)
            {
                // The subscription is disposed before the chip is set to Destory, so StateChanged
                // does not react to that change.
                chipView.Value.Dispose();
                chipView.Key.Dispose();
                chipView.Key.State.Value = ChipView.ViewState.Destory;
            }
            _disposableChipViews.Clear();
        }

        /// <summary>
        /// Like CleanUp, but the collected pot is kept and the latest stack delay is cancelled.
        /// </summary>
        public void RemoveBettingPot()
        {
            PlayerPotAmount = 0;
            State.Value = ViewState.None;
            if (_bettingChipsStackTimeDisposable != null)
            {
                _bettingChipsStackTimeDisposable.Dispose();
                _bettingChipsStackTimeDisposable = null;
            }
            if (_playerPotChipView != null)
            {
                _playerPotChipView.Dispose();
                _playerPotChipView.State.Value = ChipView.ViewState.Destory;
                _playerPotChipView = null;
            }
            foreach (var chipView in _disposableChipViews)
            {
                chipView.Value.Dispose();
                chipView.Key.Dispose();
                chipView.Key.State.Value = ChipView.ViewState.Destory;
            }
            _disposableChipViews.Clear();
        }

        public void RemoveCollectedPot()
        {
            if (_collectPotChipView != null)
            {
                _collectPotChipView.Dispose();
                _collectPotChipView.State.Value = ChipView.ViewState.Destory;
                _collectPotChipView = null;
            }
        }

        public void AddChipView(ChipView chipView)
        {
            if (chipView == null)
            {
                return;
            }
            chipView.StartAnimation();
            _disposableChipViews.Add(
                chipView,
                chipView.State
                    .ObserveEveryValueChanged(v => v.Value)
                    .Subscribe(_ => StateChanged(chipView)));
        }

        /// <summary>
        /// Jumps to the end of a collect by destroying both pot chips instead of animating them.
        /// With no player pot, only the amount and State are reset, and any collected pot stays in
        /// place.
        /// </summary>
        public void CatchingUpCollectPot()
        {
            PlayerPotAmount = 0;
            State.Value = ViewState.None;
            if (_playerPotChipView == null)
            {
                return;
            }
            if (_collectPotChipView != null)
            {
                _collectPotChipView.Dispose();
                _collectPotChipView.State.Value = ChipView.ViewState.Destory;
                _collectPotChipView = null;
            }
            _playerPotChipView.Dispose();
            _playerPotChipView.State.Value = ChipView.ViewState.Destory;
            _playerPotChipView = null;
        }

        /// <summary>
        /// Runs for each observed state of a tracked chip: PileDone starts a delayed stack, while
        /// StackDone and StackRandomDone make the chip the new player pot.
        /// </summary>
        private void StateChanged(ChipView chipView)
        {
            if (chipView.State.Value.Equals(ChipView.ViewState.PileDone))
            {
                // An Interval disposed on its first tick acts as a one-shot 0.3 second delay;
                // because it is added to _disposable, BindView or Dispose also cancels it.
                var stackTimer = new SingleAssignmentDisposable();
                _bettingChipsStackTimeDisposable = stackTimer;
                stackTimer.Disposable = Observable
                .Interval(TimeSpan.FromSeconds(0.3f))
                .Subscribe(_ =>
                {
                    stackTimer.Dispose();
                    // Clear the shared handle only if it still points at this timer: if chip A
                    // piles at 0 s and chip B at 0.1 s, A's tick at 0.3 s must leave B's handle in
                    // place.
                    if (_bettingChipsStackTimeDisposable == stackTimer)
                    {
                        _bettingChipsStackTimeDisposable = null;
                    }
                    // A chip no longer tracked was cleaned up and must stay destroyed.
                    if (!_disposableChipViews.ContainsKey(chipView))
                    {
                        return;
                    }
                    // With an existing pot, the arriving chip plays the change animation and the
                    // old pot is destroyed; otherwise the chip stacks plainly.
                    if (_playerPotChipView != null)
                    {
                        chipView.State.Value = ChipView.ViewState.StackChange;
                        _playerPotChipView.State.Value = ChipView.ViewState.Destory;
                        _playerPotChipView = null;
                    }
                    else
                    {
                        chipView.State.Value = ChipView.ViewState.Stack;
                    }
                })
                .AddTo(_disposable);
            }
            if (chipView.State.Value.Equals(ChipView.ViewState.StackDone))
            {
                if (_playerPotChipView != null)
                {
                    _playerPotChipView.State.Value = ChipView.ViewState.Destory;
                    _playerPotChipView = null;
                }
                // Assigned before Remove because removing the last tracked chip can fire the count
                // trigger and run CollectPot, which must find this chip as the pot.
                _playerPotChipView = chipView;
                if (_disposableChipViews.ContainsKey(chipView))
                {
                    _disposableChipViews[chipView].Dispose();
                    _disposableChipViews.Remove(chipView);
                }
            }
            if (chipView.State.Value.Equals(ChipView.ViewState.StackRandomDone))
            {
                if (_playerPotChipView != null)
                {
                    _playerPotChipView.State.Value = ChipView.ViewState.Destory;
                    _playerPotChipView = null;
                }
                _playerPotChipView = chipView;
                // Unlike StackDone, this path moves the chip on to StackChangeDone.
                _playerPotChipView.State.Value = ChipView.ViewState.StackChangeDone;
                if (_disposableChipViews.ContainsKey(chipView))
                {
                    _disposableChipViews[chipView].Dispose();
                    _disposableChipViews.Remove(chipView);
                }
            }
        }

        /// <summary>
        /// Moves the player pot into the collect slot and sends it to the table.
        /// </summary>
        private void CollectPot()
        {
            PlayerPotAmount = 0;
            State.Value = ViewState.None;
            if (_playerPotChipView == null)
            {
                return;
            }
            _collectPotChipView = _playerPotChipView;
            _playerPotChipView = null;
            // A chip still in a stack animation gets CollectToTable queued in NextStates so it
            // runs after the current animation; in any other state it is set at once.
            if (_collectPotChipView.State.Value.Equals(ChipView.ViewState.Stack)
                || _collectPotChipView.State.Value.Equals(ChipView.ViewState.StackChange))
            {
                _collectPotChipView.NextStates.Enqueue(ChipView.ViewState.CollectToTable);
            }
            else
            {
                _collectPotChipView.State.Value = ChipView.ViewState.CollectToTable;
            }
        }
    }
}
