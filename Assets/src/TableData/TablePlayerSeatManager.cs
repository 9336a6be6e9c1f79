using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameDataModels.Table;
using UniRx;
using UnityEngine;

namespace Assets.TableData
{
    /// <summary>
    /// Root of a seat ring prefab ("UI/GameTable/{n}ring"). Its PlayerSeatMediator children are the
    /// seats on screen in view order; the ring is turned so that the local player sits at the
    /// seat whose SeatType is Hero (view 0 when there is none).
    /// </summary>
    public class TablePlayerSeatManager : MonoBehaviour
    {
        /// <summary>
        /// Table seat index of an empty seat the user clicked; -1 for none.
        /// </summary>
        public readonly ReactiveProperty<int> ReserveIndex = new ReactiveProperty<int>(-1);

        public readonly Subject<Unit> OnHandRank = new Subject<Unit>();

        public List<TablePlayerViewModel> PlayerViewModels { get; set; }

        public TableViewModel TableViewModel { get; set; }

        public ClientGameTableDealerView.DealingCardAction DealingCard { get; set; }

        public ClientGameTableDealerView.FoldCardAction FoldCard { get; set; }

        public PlayerSeatMediator[] PlayerSeats { get; private set; }

        private CompositeDisposable _disposable;

        private void Awake()
        {
            PlayerSeats = GetComponentsInChildren<PlayerSeatMediator>(true);
            for (int i = 0; i < PlayerSeats.Length; i++)
            {
                var seat = PlayerSeats[i];
                seat.SeatViewIndex = i;
                seat.HudNumber = PlayerSeats.Length;
                seat.OnHandRank = () => OnHandRank.OnNext(Unit.Default);
                seat.CreatePlayerHud(seat.SeatType);
                seat.HasNotPlayer.OnClickAsObservable()
                    .Where(_ => seat.PlayerViewModel != null)
                    .Subscribe(_ => ReserveIndex.Value = seat.PlayerViewModel.SeatIndex)
                    .AddTo(this);
            }
        }

        private void OnDestroy()
        {
            DisposeSubscriptions();
        }

        /// <summary>
        /// Hands each seat its table data and the player it shows.
        /// </summary>
        public void UpdatePlayerSeatMediators()
        {
            var heroView = Math.Max(0, Array.FindIndex(PlayerSeats, seat => seat.SeatType == SeatPositionType.Hero));
            var localPlayer = PlayerViewModels.FirstOrDefault(model => model.IsLocalPlayer.Value);
            var heroSeatIndex = localPlayer == null ? heroView : localPlayer.SeatIndex;
            var count = PlayerViewModels.Count;

            for (int view = 0; view < PlayerSeats.Length; view++)
            {
                var seat = PlayerSeats[view];
                seat.TableViewModel = TableViewModel;
                seat.DealingCard = DealingCard;
                seat.FoldCard = FoldCard;
                seat.PlayerViewModel = view < count ? PlayerViewModels[((view - heroView + heroSeatIndex) % count + count) % count] : null;
            }
        }

        /// <summary>
        /// Binds the seats; a change of the local player turns the ring and binds them again.
        /// </summary>
        public void OnSubscribe()
        {
            DisposeSubscriptions();
            _disposable = new CompositeDisposable();

            foreach (var seat in PlayerSeats)
            {
                seat.OnSubscribe();
            }

            foreach (var model in PlayerViewModels)
            {
                var playerViewModel = model;
                playerViewModel.IsLocalPlayer
                    .ObserveEveryValueChanged(v => v.Value)
                    .Skip(1)
                    .Subscribe(_ =>
                    {
                        UpdatePlayerSeatMediators();
                        foreach (var seat in PlayerSeats)
                        {
                            seat.OnSubscribe();
                        }
                    })
                    .AddTo(_disposable);

                // A seat request ends when the reservation on that seat is cleared or taken up, so
                // the same seat can be picked again.
                playerViewModel.ReserveUserId
                    .ObserveEveryValueChanged(v => v.Value)
                    .Where(id => id == Guid.Empty && playerViewModel.SeatIndex == ReserveIndex.Value)
                    .Subscribe(_ => ReserveIndex.Value = -1)
                    .AddTo(_disposable);
            }
        }

        public void OnUnSubscribe()
        {
            DisposeSubscriptions();
            foreach (var seat in PlayerSeats)
            {
                seat.Clear();
            }
        }

        private void DisposeSubscriptions()
        {
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
        }
    }
}
