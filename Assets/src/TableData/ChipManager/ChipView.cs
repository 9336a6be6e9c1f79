using System;
using System.Collections.Generic;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.TableData.ChipManager
{
    /// <summary>
    /// One stack of chip images that moves as a unit. State drives it: each move ends in its Done
    /// state, after which a state queued in NextStates (if any) is taken up. The owners listen to
    /// State and return the images once it reaches Destory.
    /// </summary>
    public class ChipView
    {
        public enum ViewType
        {
            PlayerPot,
            TablePot,
            WinnerPot
        }

        public enum ViewState
        {
            None,
            Pile,
            PileDone,
            Stack,
            StackDone,
            StackRandomDone,
            StackChange,
            StackChangeDone,
            CollectToTable,
            CollectDoneToTable,
            CollectToPlayer,
            PileToPlayer,
            Destory
        }

        private const float MoveTime = 0.3f;
        private const float ChipHeight = 4f;

        public readonly GameObject ChipObject;
        public readonly List<Image> Chips;
        public readonly ReactiveProperty<ViewState> State = new ReactiveProperty<ViewState>();
        public readonly Queue<ViewState> NextStates = new Queue<ViewState>();

        public Transform PlayerPotTransform;
        public Transform PlayerAvatarTransform;
        public Transform TablePotTransform;
        public ViewType Type;
        public bool IsAnimationChip;
        public int SeatViewIndex;
        public int PotIndex;
        public long Amount;
        public float CollectToPlayerDelayTime;
        /// <summary>
        /// The winner's earned amount, raised when animated winner chips set off toward them.
        /// </summary>
        public ReactiveProperty<long> WinnerEarnedAmountText;

        private IDisposable _stateDisposable;
        private int _moveId;
        private bool _isDisposed;

        public ChipView(GameObject chipObject, List<Image> chips)
        {
            ChipObject = chipObject;
            Chips = chips;
        }

        /// <summary>
        /// Player bets fly in from the avatar; bets already on the table and table pots are shown
        /// in place; winner chips wait at their start for the pot to be collected.
        /// </summary>
        public void StartAnimation()
        {
            _stateDisposable = State.Subscribe(OnState);
            ChipObject.SetActive(true);
            if (Type == ViewType.PlayerPot && IsAnimationChip)
            {
                if (PlayerAvatarTransform != null)
                    ChipObject.transform.position = PlayerAvatarTransform.position;
                State.Value = ViewState.Pile;
            }
            else if (Type != ViewType.WinnerPot)
            {
                State.Value = ViewState.StackRandomDone;
            }
        }

        /// <summary>
        /// Stops moves and state handling; State itself stays writable for the owners.
        /// </summary>
        public void Dispose()
        {
            _isDisposed = true;
            _moveId++;
            if (_stateDisposable != null)
            {
                _stateDisposable.Dispose();
                _stateDisposable = null;
            }
            TweenUtil.Clear(ChipObject);
        }

        private void OnState(ViewState state)
        {
            switch (state)
            {
                case ViewState.Pile:
                    Move(PlayerPotTransform, 0f, () => SetDone(ViewState.PileDone));
                    break;
                case ViewState.Stack:
                    // The random pile straightens into a column, bottom chip first.
                    for (int i = 0; i < Chips.Count; i++)
                    {
                        Chips[i].transform.localPosition = new Vector3(0f, ChipHeight * i, 0f);
                    }
                    SetDone(ViewState.StackDone);
                    break;
                case ViewState.CollectToTable:
                    Move(TablePotTransform, 0f, () => SetDone(ViewState.CollectDoneToTable));
                    break;
                case ViewState.CollectToPlayer:
                    if (IsAnimationChip && WinnerEarnedAmountText != null)
                        WinnerEarnedAmountText.Value += Amount;
                    Move(PlayerPotTransform, CollectToPlayerDelayTime, null);
                    break;
                case ViewState.PileToPlayer:
                    // Piled chips end at the winner; nothing is queued after that but their removal.
                    Move(PlayerAvatarTransform ?? PlayerPotTransform, 0f,
                        () => State.Value = NextStates.Count > 0 ? NextStates.Dequeue() : ViewState.Destory);
                    break;
            }
        }

        private void SetDone(ViewState done)
        {
            State.Value = done;
            if (NextStates.Count > 0)
                State.Value = NextStates.Dequeue();
        }

        /// <summary>
        /// A new move replaces the running one, whose callback is then dropped.
        /// </summary>
        private void Move(Transform target, float delay, Action onArrived)
        {
            var moveId = ++_moveId;
            TweenUtil.Clear(ChipObject);
            TweenUtil.MoveWorldToWorld(ChipObject, ChipObject.transform.position, target.position, MoveTime, delay, iTween.EaseType.easeOutQuad)
                .SetCallback(() =>
                {
                    if (!_isDisposed && moveId == _moveId && onArrived != null)
                        onArrived();
                });
        }
    }
}
