/*
 * Holds the chips shown in one table pot and drives them from a single State value. AddChipView
 * queues chips and first drops the queued chips that the new one supersedes. Setting State to
 * Collect or Pile sends winner chips to a player and destroys the rest, while Destory resets the
 * pot through CleanUp, which returns State to None and empties the queue.
 */
using System.Collections.Generic;
using UniRx;

namespace Assets.TableData.ChipManager
{
    public class TablePotChipView
    {
        public enum ViewState
        {
            None,
            Pile,
            Collect,
            Destory
        }

        public readonly int Index;
        public long TablePotAmount;
        public int TargetSeatViewIndex = -1;
        public ReactiveProperty<ViewState> State = new ReactiveProperty<ViewState>();

        /// <summary>
        /// Chips in arrival order; Collect leaves them queued, while Pile and ClearQueue drain it.
        /// </summary>
        private readonly Queue<ChipView> _chipViews = new Queue<ChipView>();
        private CompositeDisposable _disposable = new CompositeDisposable();

        public TablePotChipView(int index)
        {
            Index = index;
            State.Value = ViewState.None;
            BindView();
        }

        /// <summary>
        /// Subscriptions are rebuilt from scratch, so calling this again does not double the
        /// handlers. None has no case, so CleanUp's reset to None triggers nothing.
        /// </summary>
        public void BindView()
        {
            Dispose();
            _disposable = new CompositeDisposable();
            
            this.State
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(state =>
                {
                    switch (state)
                    {
                        case ViewState.Collect:
                            CollectPot();
                            break;
                        case ViewState.Pile:
                            PilePot();
                            break;
                        case ViewState.Destory:
                            CleanUp();
                            break;
                    }
                })
                .AddTo(_disposable);
        }

        /// <summary>
        /// _disposable is set to null so a second Dispose does nothing; BindView creates a new one.
        /// </summary>
        public void Dispose()
        {
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
        }

        public void CleanUp()
        {
            TargetSeatViewIndex = -1;
            TablePotAmount = 0;
            State.Value = ViewState.None;
            ClearQueue();
        }

        public void AddChipView(ChipView chipView)
        {
            if (chipView == null)
            {
                return;
            }
            // A table pot chip replaces everything queued.
            if (chipView.Type.Equals(ChipView.ViewType.TablePot))
            {
                ClearQueue();
            }
            // A winner chip drops only the non-winner chips at the front of the queue and stops at
            // the first winner chip: [TablePot, WinnerPot] plus a new WinnerPot becomes
            // [WinnerPot, WinnerPot].
            if (chipView.Type.Equals(ChipView.ViewType.WinnerPot))
            {
                while (_chipViews.Count > 0)
                {
                    var td = _chipViews.Peek();
                    if (td.Type.Equals(ChipView.ViewType.WinnerPot))
                    {
                        break;
                    }
                    td = _chipViews.Dequeue();

                    td.Dispose();
                    td.State.Value = ChipView.ViewState.Destory;
                }
            }
            chipView.StartAnimation();
            _chipViews.Enqueue(chipView);
        }

        /// <summary>
        /// Chips stay queued afterwards, so a later Pile, Destory or AddChipView still reaches
        /// them.
        /// </summary>
        private void CollectPot()
        {
            foreach (var chipView in _chipViews)
            {
                if (chipView.Type.Equals(ChipView.ViewType.WinnerPot))
                {
                    chipView.State.Value = ChipView.ViewState.CollectToPlayer;
                }
                else
                {
                    chipView.State.Value = ChipView.ViewState.Destory;
                }
            }
        }

        private void PilePot()
        {
            while (_chipViews.Count > 0)
            {
                var td = _chipViews.Dequeue();
                if (td.Type.Equals(ChipView.ViewType.WinnerPot))
                {
                    td.State.Value = ChipView.ViewState.PileToPlayer;
                    // Destory is queued to follow the pile animation because the chip has already
                    // left the queue and nothing here would destroy it later.
                    td.NextStates.Enqueue(ChipView.ViewState.Destory);
                }
                else
                {
                    td.State.Value = ChipView.ViewState.Destory;
                }
            }
        }

        private void ClearQueue()
        {
            while (_chipViews.Count > 0)
            {
                var td = _chipViews.Dequeue();
                td.Dispose();
                td.State.Value = ChipView.ViewState.Destory;
            }
        }
    }
}
