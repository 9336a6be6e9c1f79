/*
 * Drives the scrolling tournament list. It sizes a recycled list from the tournament service's
 * sorted array, fills rows on demand through UpdateItem, and keeps filled rows current as each
 * tournament's reactive values change. Init must run first so that the list calls back into
 * UpdateItem. OnShow subscribes to the sorted array and to the hide-completed controls. OnHide,
 * which OnDestroy also runs, disposes every subscription and forgets which rows and tournaments
 * were already observed. Rows are reused for different tournaments, so the per-tournament
 * observers find their row through a map from tournament id to row rather than holding the row
 * directly.
 */
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Item;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Norsatix.Services.Protocol;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.Tournament
{
    public class TourneyMediator : MonoBehaviour
    {
        public Text NothingText;
        public ReuseComponent TourneyListView;
        public Button HideCompletedButton;
        public Toggle HideCompletedToggle;
        /// <summary>
        /// The service is re-read on every access rather than cached. The property returns null
        /// when there is no tourney service.
        /// </summary>
        public ReactiveProperty<TourneyViewModel[]> SortedTourneys
        {
            get { return ManageObjectFacade.TourneyService != null ? ManageObjectFacade.TourneyService.SortedTourneys : null; }
        }
        private readonly Dictionary<Guid, UIItemTourney> _uiItemTourneys = new Dictionary<Guid, UIItemTourney>();
        /// <summary>
        /// Holds both row components and tournament ids, hence object. It records which of them
        /// already have subscriptions, so each one is subscribed once until OnHide clears the set.
        /// </summary>
        private readonly HashSet<object> _observables = new HashSet<object>();
        /// <summary>
        /// Every subscription made by OnShow and UpdateItem goes here, so OnHide can dispose them
        /// all together.
        /// </summary>
        private readonly List<IDisposable> _disposables = new List<IDisposable>();

        private void OnDestroy()
        {
            // Runs the same teardown as hiding, so no subscription outlives this component.
            OnHide();
        }

        public void Init()
        {
            // The list calls this back with an index and a row object whenever a row needs
            // content.
            TourneyListView.UpdateItem = UpdateItem;
        }

        public void OnShow()
        {
            Assets.Scripts.Util.Debug.Log("[test] OnShow");
            // The property is polled and emits when a different array is assigned. A null array is
            // skipped, so the row count and the empty-list text only change once real data exists.
            this.SortedTourneys.ObserveEveryValueChanged(v => v.Value)
                .Where(array => array != null)
                .Subscribe(_ =>
                {
                    TourneyListView.SetCount(SortedTourneys.Value.Length);

                    // The "nothing" text is visible only when the array is empty. For example,
                    // with 0 tournaments the text shows and the list gets 0 rows.
                    this.NothingText.gameObject.SetActive(SortedTourneys.Value.Length == 0);
                }).AddTo(_disposables);

            this.HideCompletedButton.OnPointerClickAsObservable().Subscribe(_ =>
            {
                // Clicking the button flips the toggle, which in turn fires the toggle observer
                // below.
                this.HideCompletedToggle.isOn = !this.HideCompletedToggle.isOn;
            }).AddTo(_disposables);

            HideCompletedToggle.OnValueChangedAsObservable().Subscribe(isOn =>
            {
                // A toggle that is on means completed tournaments are hidden, so the service flag
                // is set to its inverse. For example, isOn true sets IncludeCompletedTourney to
                // false.
                ManageObjectFacade.TourneyService.IncludeCompletedTourney.Value = !isOn;
            }).AddTo(_disposables);
        }

        public void OnHide()
        {
            _disposables.ForEach(x => x.Dispose());
            _disposables.Clear();
            // Clearing this set makes the UpdateItem calls after the next OnShow subscribe rows
            // and tournaments again, since their earlier subscriptions were just disposed.
            _observables.Clear();
        }

        private void UpdateItem(int index, GameObject go)
        {
            if (go == null)
            {
                return;
            }

            // Indices outside the current array are ignored. For example, with 5 tournaments an
            // index of 5 returns without touching the row.
            if (index < 0 || index >= SortedTourneys.Value.Length)
            {
                return;
            }

            var item = go.GetComponent<UIItemTourney>();
            var newTourney = SortedTourneys.Value[index];
            item.SetData(newTourney);

            // Maps each tournament to the row currently showing it. Live updates resolve the row
            // through this map, so they reach the row currently bound.
            foreach (var key in new List<Guid>(_uiItemTourneys.Keys))
            {
                // A reused row first drops its old tournament key, so at most one tournament maps
                // to a row. For example, if row A showed X and is rebound to Y, X is removed, and
                // X's observers then find no row and do nothing.
                if (_uiItemTourneys[key] == item)
                {
                    _uiItemTourneys.Remove(key);
                }
            }
            _uiItemTourneys[newTourney.TourneyId] = item;

            // The detail-button subscription is made once per row. It reads the row's
            // TourneyViewModel at click time rather than newTourney, so a reused row opens
            // whatever the row holds when clicked.
            if (!_observables.Contains(item))
            {
                _observables.Add(item);
                var capturedItem = item;

                item.DetailButton.OnClickAsObservable().Subscribe(_ =>
                {
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.TourneyInfo, capturedItem.TourneyViewModel);
                }).AddTo(_disposables);
            }

            // Value observers are made once per tournament id. Each looks up the current row
            // through the map every time it fires, rather than capturing a row.
            if (!_observables.Contains(newTourney.TourneyId))
            {
                _observables.Add(newTourney.TourneyId);
                var capturedTourneyId = newTourney.TourneyId;

                newTourney.TotalPrizePool.ObserveEveryValueChanged(v => v.Value).Subscribe(_ =>
                {
                    if (!_uiItemTourneys.ContainsKey(capturedTourneyId))
                    {
                        return;
                    }

                    _uiItemTourneys[capturedTourneyId].UpdatePrizeText();
                }).AddTo(_disposables);

                // A change of entry status refreshes the remaining time, the status tag and the
                // prize text of the row currently showing this tournament.
                newTourney.TourneyEntryStatus.ObserveEveryValueChanged(v => v.Value).Subscribe(status =>
                {
                    if (!_uiItemTourneys.ContainsKey(capturedTourneyId))
                    {
                        return;
                    }

                    _uiItemTourneys[capturedTourneyId].UpdateRemainTimeText();
                    _uiItemTourneys[capturedTourneyId].TourneyStatusTag.SetTourneyStatus(newTourney);
                    _uiItemTourneys[capturedTourneyId].UpdatePrizeText();
                }).AddTo(_disposables);

                // A change in whether registration is possible refreshes the time text and the
                // status tag, but not the prize.
                newTourney.CanRegister.ObserveEveryValueChanged(v => v.Value).Subscribe(_ =>
                {
                    if (!_uiItemTourneys.ContainsKey(capturedTourneyId))
                    {
                        return;
                    }

                    _uiItemTourneys[capturedTourneyId].UpdateRemainTimeText();
                    _uiItemTourneys[capturedTourneyId].TourneyStatusTag.SetTourneyStatus(newTourney);
                }).AddTo(_disposables);

                newTourney.IsRegistered.ObserveEveryValueChanged(v => v.Value).Subscribe(registered =>
                {
                    if (!_uiItemTourneys.ContainsKey(capturedTourneyId))
                    {
                        return;
                    }

                    _uiItemTourneys[capturedTourneyId].UpdateRemainTimeText();
                }).AddTo(_disposables);

                newTourney.IsDroppedOut.ObserveEveryValueChanged(v => v.Value).Subscribe(_ =>
                {
                    if (!_uiItemTourneys.ContainsKey(capturedTourneyId))
                    {
                        return;
                    }
                }).AddTo(_disposables);
            }
        }
    }
}
