/*
 * Shows a tournament's prize pool, paid-place count, rebuys used and add-on count by binding text
 * fields to a TourneyViewModel. UpdateTourney subscribes to the model, and the disposable
 * collection it creates holds every subscription until Dispose runs on rebinding or on OnDestroy.
 * Prize pool and paid places update when their values change. Rebuys and add-ons are recomputed on
 * a one-second timer. SetData binds first, then Init resets the rebuy and add-on texts to "-", so
 * those show "-" until the next tick.
 */
using System.Linq;
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.UI.Popup.Tournament
{
    public class TotalPrizePoolView : MonoBehaviour
    {
        [Header("[TotalPrizePoolGroup]")]
        public TextExtension TotalPrizePoolText;
        public TextExtension PlacePaidText;
        public TextExtension RebuyCountText;
        public TextExtension AddonsCountText;

        private CompositeDisposable _disposable;
        private TourneyViewModel _tourneyViewModel;

        private void OnDestroy()
        {
            Dispose();
        }

        public void SetData(TourneyViewModel data)
        {
            UpdateTourney(data);

            Init();
        }

        public void UpdateTourney(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
                return;

            // A model with the same TourneyId is ignored, even if it is a different instance, so
            // the existing subscriptions stay bound to the first object.
            if (_tourneyViewModel != null && _tourneyViewModel.TourneyId.Equals(tourneyViewModel.TourneyId))
                return;

            // Drops the subscriptions to the previous tournament before new ones are made, so old
            // and new models never both write to the texts.
            Dispose();

            _disposable = new CompositeDisposable();
            _tourneyViewModel = tourneyViewModel;

            tourneyViewModel.TotalPrizePool.ObserveEveryValueChanged(v => v.Value)
                .Subscribe(value =>
                    {
                        TotalPrizePoolText.text = StringTableHelper.CurrencyCommaString(value, true);
                    })
                .AddTo(_disposable);

            tourneyViewModel.PrizePools.ObserveEveryValueChanged(v => v.Value)
                .Subscribe(_ =>
                    {
                        UpdateTotalPlacePaids(tourneyViewModel);
                    })
                .AddTo(_disposable);

            // The timer is tied to both the disposable collection and the GameObject's lifetime,
            // and it skips ticks while the object is inactive in the hierarchy.
            _disposable.Add(Observable.Interval(System.TimeSpan.FromSeconds(1))
                .Where(_ => gameObject.activeInHierarchy)
                .Subscribe(_ =>
                    {
                        UpdateTotalRebuys(tourneyViewModel);
                        UpdateTotalAddons(tourneyViewModel);
                    })
                .AddTo(gameObject));

            // Fills the texts at once instead of waiting for the first change or tick.
            UpdateTotalPlacePaids(tourneyViewModel);
            UpdateTotalRebuys(tourneyViewModel);
            UpdateTotalAddons(tourneyViewModel);
        }

        private void Dispose()
        {
            if (_disposable != null)
            {
                _disposable.Dispose();
                // Setting the field to null makes repeated calls do nothing.
                _disposable = null;
            }
        }

        private void UpdateTotalPlacePaids(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
            {
                PlacePaidText.text = "Error";
                return;
            }

            if (tourneyViewModel.PrizePools == null
                || tourneyViewModel.PrizePools.Value == null
                || tourneyViewModel.PrizePools.Value.Length == 0)
            {
                PlacePaidText.text = "-";
                return;
            }

            // The place count equals the number of prize pool entries.
            var totalPlace = tourneyViewModel.PrizePools.Value.Length;

            PlacePaidText.text = totalPlace > 0 ? totalPlace.ToString() : "-";
        }

        private void UpdateTotalRebuys(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
            {
                RebuyCountText.text = "Error";
                return;
            }

            // Rebuys used equal the rebuys all players could make minus those they still have,
            // e.g. RebuyCount 2 with 3 players gives 6, and remaining counts 2+1+0 give 3, so 3 is
            // shown.
            var totalAllPotential = tourneyViewModel.RebuyCount*tourneyViewModel.AllPlayers.Values.Count;
            var totalRemaining = tourneyViewModel.AllPlayers.Values.Sum(player => player.RemainingRebuyCount.Value);
            
            var totalRebuy = totalAllPotential - totalRemaining;
            RebuyCountText.text = totalRebuy > 0 && !tourneyViewModel.AllPlayers.Values.Count.Equals(0) ? totalRebuy.ToString() : "-";
        }

        private void UpdateTotalAddons(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
            {
                AddonsCountText.text = "Error";
                return;
            }
            // Counts players with any positive add-on amount, not the total amount.
            var totalBuildIn = tourneyViewModel.AllPlayers.Values.Count(player => player.AddOnAmount.Value > 0);
            
            AddonsCountText.text = totalBuildIn > 0 ? totalBuildIn.ToString() : "-";
            
        }

        private void Init()
        {
            RebuyCountText.text = "-";
            AddonsCountText.text = "-";
        }
    }
}
