/*
 * Turns table and tournament view-model changes into on-table notice messages. Binding starts from
 * the table's connection flag: connecting builds either a private-table or a tournament
 * subscription set, and disconnecting tears them down and hides every notice. Each group lives in
 * its own CompositeDisposable so it can be rebuilt on its own. The one-second break countdown is
 * held apart so it can be cancelled alone. TableViewModel, and whichever of the private-table or
 * tournament view models matches the table, must be assigned before binding runs; destroy releases
 * all four disposables.
 */
using System;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol;
using UniRx;
using UnityEngine;
using Assets.Scripts.GameDataModels.PrivateTable;

namespace Assets.TableData
{
    public class ClientGameTableNoticeMediator : MonoBehaviour
    {
        public Scripts.TableUI.ClientGameTableMessageView GameTableNoticeMessageView;

        /// <summary>
        /// Owns the connection-flag subscription and is replaced on every BindTableViewModel call.
        /// </summary>
        private CompositeDisposable _disposable;
        /// <summary>
        /// Holds the tournament notice subscriptions, including the leave timer started after
        /// completion, and is rebuilt on each connect.
        /// </summary>
        private CompositeDisposable _tourneyViewModelDisposable;
        private CompositeDisposable _privateTableViewModelDisposable;
        /// <summary>
        /// Holds the running break countdown, kept separate so pause end or a new break can cancel
        /// just this timer.
        /// </summary>
        private IDisposable _breakTimeDisposable;
        /// <summary>
        /// Edge flag that folds the three private-table triggers into one expiry recalculation:
        /// triggers set it true and the handler sets it back to false.
        /// </summary>
        private readonly ReactiveProperty<bool> _expireTimeUpdater = new ReactiveProperty<bool>();

        public TableViewModel TableViewModel { get; set; }

        public TourneyViewModel TourneyViewModel { get; set; }

        public PrivateTableViewModel PrivateTableViewModel { get; set; }

        /// <summary>
        /// Binding runs in both Awake and Start; BindTableViewModel disposes its previous
        /// subscription first, so the second call replaces the first instead of adding to it.
        /// </summary>
        void Awake()
        {
            OnSubscribe();
        }

        void Start()
        {
            OnSubscribe();
        }

        void OnDestroy()
        {
            OnUnSubscribe();
        }

        public void OnSubscribe()
        {
            BindTableViewModel();
        }

        public void OnUnSubscribe()
        {
            DisposeAll();
        }

        /// <summary>
        /// Each helper checks for null and clears its field, so calling this more than once is
        /// harmless.
        /// </summary>
        private void DisposeAll()
        {
            Dispose();
            DisposeTourneyViewModel();
            DisposePrivateTableViewModel();
            BreakTimeDispose();
        }

        private void Dispose()
        {
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
        }

        private void DisposeTourneyViewModel()
        {
            if (_tourneyViewModelDisposable != null)
            {
                _tourneyViewModelDisposable.Dispose();
                _tourneyViewModelDisposable = null;
            }
        }

        private void DisposePrivateTableViewModel()
        {
            if (_privateTableViewModelDisposable != null)
            {
                _privateTableViewModelDisposable.Dispose();
                _privateTableViewModelDisposable = null;
            }
        }

        private void BreakTimeDispose()
        {
            if (_breakTimeDisposable != null)
            {
                _breakTimeDisposable.Dispose();
                _breakTimeDisposable = null;
            }
        }

        /// <summary>
        /// ObserveEveryValueChanged polls the flag each frame and emits the current value first, so
        /// an already connected table subscribes at once and each later flip switches between
        /// DoSubscribe and DoUnsubscribe.
        /// </summary>
        private void BindTableViewModel()
        {
            Dispose();

            _disposable = new CompositeDisposable();
            TableViewModel.IsConnectTable
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(isConnectTable =>
                {
                    if (isConnectTable)
                    {
                        DoSubscribe();
                    }
                    else
                    {
                        DoUnsubscribe();
                    }
                })
                .AddTo(_disposable);
        }

        /// <summary>
        /// A private table is checked before a tournament, so a table flagged as both gets only
        /// private-table notices, and a table that is neither gets none.
        /// </summary>
        private void DoSubscribe()
        {
            if (TableViewModel == null)
            {
                return;
            }

            // Clearing both groups first keeps a reconnect from stacking a second set of handlers
            // on top of the first.
            DisposeTourneyViewModel();
            DisposePrivateTableViewModel();

            if (TableViewModel.IsPrivate)
            {
                _privateTableViewModelDisposable = new CompositeDisposable();

                // UpdateExpireTime 이벤트 가 2가지 경우 발생
                // 1. 게임이 진행/종료 할때 갱신
                // 2. 1분마다 갱신 (서버에서 핸들링)
                // ThrottleFrame(2)는 두가지 이벤트가 발생 할 경우 1번만 호출 하도록 한것입니다.
                _expireTimeUpdater.Value = false;

                // Each trigger emits once at subscribe time as well, so the expiry notice is
                // evaluated right after connecting and not only on later changes.
                TableViewModel.IsPlaying
                    .ObserveEveryValueChanged(v => v.Value)
                    .ThrottleFrame(2)
                    .Subscribe(_ => { _expireTimeUpdater.Value = true; })
                    .AddTo(_privateTableViewModelDisposable);

                PrivateTableViewModel.ReaminExpireMinute
                    .ObserveEveryValueChanged(v => v.Value)
                    .ThrottleFrame(2)
                    .Subscribe(_ => { _expireTimeUpdater.Value = true; })
                    .AddTo(_privateTableViewModelDisposable);

                PrivateTableViewModel.IsPaused
                    .ObserveEveryValueChanged(v => v.Value)
                    .ThrottleFrame(2)
                    .Subscribe(_ => { _expireTimeUpdater.Value = true; })
                    .AddTo(_privateTableViewModelDisposable);

                // The flag was reset to false just above, so the first polled value is filtered
                // out; the handler resets it again so the next trigger counts as a fresh change.
                _expireTimeUpdater.ObserveEveryValueChanged(v => v.Value)
                                  .Where(v => v)
                                  .Subscribe(_ =>
                                  {
                                      _expireTimeUpdater.Value = false;

                                      var remianMinute = PrivateTableViewModel.ReaminExpireMinute.Value;
                                      var time = TimeSpan.FromMinutes(remianMinute);

                                      // The countdown is suppressed while a hand plays, while
                                      // paused, once time has run out, or when 24 hours or more
                                      // remain. Example: 90 minutes on an idle, unpaused table
                                      // skip this branch and show the close notice for 1:30, while
                                      // 1440 minutes give TotalHours 24 and land here.
                                      if (TableViewModel.IsPlaying.Value ||
                                          PrivateTableViewModel.IsPaused.Value ||
                                          remianMinute <= 0 ||
                                          time.TotalHours >= 24)
                                      {
                                          // Only a non-owner of a paused table sees the pause
                                          // notice; the owner, like every other suppressed case,
                                          // just has the current message hidden.
                                          if (PrivateTableViewModel.IsPaused.Value &&
                                              !PrivateTableViewModel.IsOwner)
                                          {
                                              GameTableNoticeMessageView.EnqueueMessage("PrivateTablePause");
                                          }
                                          else
                                          {
                                              GameTableNoticeMessageView.HideCurrentMessage();
                                          }
                                      }
                                      else
                                      {
                                          GameTableNoticeMessageView.EnqueueMessage("PrivateNoticeWillCloseTime",
                                              new object[] { time.FromStringTable() }, false);
                                      }
                                  })
                    .AddTo(_privateTableViewModelDisposable);
            }
            else if (TableViewModel.IsTourney)
            {
                _tourneyViewModelDisposable = new CompositeDisposable();

                TourneyViewModel.IsStartSeating
                    .Where(x => x)
                    .Subscribe(_ =>
                    {
                        GameTableNoticeMessageView.EnqueueMessage("TourneyNoticeSeating", TourneyViewModel.IsObserving);
                    })
                    .AddTo(_tourneyViewModelDisposable);

                TourneyViewModel.StakeChanged
                    .Where(x => x)
                    .Subscribe(_ =>
                    {
                        var blindStructure = TourneyViewModel.CurrentBlindStructure.Value;
                        // A missing structure or level 1 gives no notice; from level 2 up, the
                        // small blind, big blind and ante fill the message.
                        if (blindStructure == null || blindStructure.Level == 1)
                        {
                            return;
                        }

                        GameTableNoticeMessageView.EnqueueMessage("TourneyNoticeBlindStructureUp",
                                                        new object[]
                                                        {
                                                            blindStructure.SmallBlind,
                                                            blindStructure.BigBlind,
                                                            blindStructure.Ante
                                                        },
                                                        true);

                    })
                    .AddTo(_tourneyViewModelDisposable);

                // A true value announces the break, and a false one only cancels any running
                // countdown.
                TourneyViewModel.IsPauseBreakTime
                                .Subscribe(isPauseBreakTime =>
                                {
                                    if (isPauseBreakTime)
                                    {
                                        GameTableNoticeMessageView.EnqueueMessage("TourneyNoticeBreak", true);
                                    }
                                    else
                                    {
                                        BreakTimeDispose();
                                    }
                                })
                                .AddTo(_tourneyViewModelDisposable);

                // 메세지우선순위때문에 Http가 Tcp더 늦을경우에 고려.
                TourneyViewModel.IsStartBreakTime
                    .Where(v => v)
                    .Subscribe(isStartBreakTime =>
                    {
                        // Resetting the flag lets the next break start set it true again and be
                        // observed as a change.
                        TourneyViewModel.IsStartBreakTime.Value = false;

                        var remainTime =
                            ManageObjectFacade.TimeZoneService.GetTimeSpanByBetweenTime(
                                TourneyViewModel.BreakTime);

                        // Any earlier countdown is cancelled first, so at most one runs.
                        BreakTimeDispose();

                        // 브레이크 시작하는 순간에 브레이크인 경우는 보여 주지 않는다.
                        if (remainTime <= TimeSpan.Zero)
                        {
                            return;
                        }

                        // Ticks each second until remainTime elapses, and TakeUntil then completes
                        // the sequence, which enqueues the break-end notice. Disposing it earlier,
                        // on pause end, a new break or teardown, stops the ticks and skips that
                        // end notice.
                        _breakTimeDisposable =
                        Observable
                            .Interval(TimeSpan.FromSeconds(1))
                            .TakeUntil(Observable.Timer(remainTime))
                            .Subscribe(_ =>
                            {
                                // 시작 시간이 미래인지 체크 (게임 시작하기직전)
                                var rt = ManageObjectFacade.TimeZoneService
                                    .GetTimeSpanByBetweenTime(
                                        TourneyViewModel.BreakStartTime
                                                        .Value);

                                // While the start span is zero or positive the tick does nothing,
                                // so no countdown shows before the break begins.
                                if (rt >= TimeSpan.Zero)
                                {
                                    return;
                                }

                                remainTime =
                                    ManageObjectFacade.TimeZoneService
                                        .GetTimeSpanByBetweenTime(
                                        TourneyViewModel.BreakTime);

                                if (remainTime <= TimeSpan.Zero)
                                {
                                    return;
                                }

                                // Replaces the current message each tick instead of queuing.
                                // Example: 125 seconds left give TotalMinutes 2 and Seconds 5,
                                // formatted as a new line and 02:05; minutes do not wrap at 60.
                                GameTableNoticeMessageView.ChangeCurrentMessage("TourneyNoticeBreakTime",
                                                    new object[]
                                                    {
                                                        string.Format("\n{0:00}:{1:00}",
                                                            (int)remainTime.TotalMinutes,
                                                            remainTime.Seconds)
                                                    },
                                                    false);
                            },
                                () =>
                                {
                                    GameTableNoticeMessageView.EnqueueMessage("TourneyNoticeBreakTimeEnd", true);
                                });
                    })
                    .AddTo(_tourneyViewModelDisposable);

                TourneyViewModel.TourneyEntryStatus
                    .ObserveEveryValueChanged(v => v.Value)
                    .Subscribe(status =>
                    {
                        switch (status)
                        {
                                // 테이블에선 시작을 true로 만드는게 Tcp.LevelStart 메세지를 받을 때입니다.
                            case TourneyEntryStatus.Running:
                                // The start notice needs a local player who has not dropped out
                                // and a seating flag still set; clearing that flag below keeps it
                                // from firing again until seating is flagged anew.
                                bool isAlreadyTourneyStart =
                                    TourneyViewModel.LocalTourneyPlayer.Value != null &&
                                    TourneyViewModel.LocalTourneyPlayer.Value.IsDroppedOut.Value == false &&
                                    TourneyViewModel.IsStartSeating.Value;
                                if (!isAlreadyTourneyStart)
                                {
                                    return;
                                }

                                TourneyViewModel.IsStartSeating.Value = false;
                                GameTableNoticeMessageView.EnqueueMessage("TourneyNoticeStarted", true);
                                ManageObjectFacade.SoundManager
                                                  .PlaySound(SoundType.TourneyStart, TableViewModel.SoundGroupId);
                                break;
                            case TourneyEntryStatus.Completed:
                                GameTableNoticeMessageView.EnqueueMessage("TourneyNoticeCompleted");
                                // Ten seconds after completion the table is left; the timer joins
                                // the tournament group, so disconnecting or destroying first
                                // cancels the leave.
                                Observable.Timer(TimeSpan.FromSeconds(10))
                                          .Subscribe(_ =>
                                          {
                                              ManageObjectFacade.MultiTableManager
                                                                .LeaveTable(TableViewModel
                                                                                .TableId);
                                          })
                                          .AddTo(_tourneyViewModelDisposable);
                                break;
                        }
                    })
                    .AddTo(_tourneyViewModelDisposable);

                // The final-table notice goes only to players who have not dropped out.
                TableViewModel.IsFinalTable
                    .Where(v => v.Equals(true) && !TourneyViewModel.IsDroppedOut.Value)
                    .Subscribe(_ =>
                    {
                        GameTableNoticeMessageView.EnqueueMessage("TourneyNoticeFinalTable", true);
                    })
                    .AddTo(_tourneyViewModelDisposable);
            }
        }

        /// <summary>
        /// Drops both notice groups and hides all messages; the separately held break countdown is
        /// stopped only by BreakTimeDispose.
        /// </summary>
        private void DoUnsubscribe()
        {
            DisposeTourneyViewModel();
            DisposePrivateTableViewModel();
            GameTableNoticeMessageView.HideAllMessage();
        }
    }
}
