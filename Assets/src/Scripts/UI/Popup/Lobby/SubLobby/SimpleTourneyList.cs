/*
 * Shows the tourneys from TourneyService.SortedTourneys in a recycled scroll list, keeps one
 * selected tourney highlighted, and lets the user hide or include completed tourneys. Initialize
 * wires the row click, double-click, selection and toggle handlers once, for the life of the game
 * object. Show then subscribes to the sorted list and a one-second tick, holding both in
 * _disposable so the next Show or OnDestroy releases them. A toggle change sets
 * _resetAnchoredPosition, so that one frame after the next list update the scroll position and
 * selection are restored from the cached index, view model and anchored position.
 */
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Item;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.Lobby.SubLobby
{
    public class SimpleTourneyList : PcLobbyBase
    {
        /// <summary>
        /// Recycled list whose rows UpdateTourneyItem fills from _tourneys by row index; only
        /// AutoCreateCount row objects exist.
        /// </summary>
        public ReuseComponent TourneyListReuseComponent;

        /// <summary>
        /// Current selection; each change sets isOn on every created row's FocusToggle, and it is
        /// reset to null when the sorted list becomes empty.
        /// </summary>
        public ReactiveProperty<TourneyViewModel> SelectTourneyViewModel = new ReactiveProperty<TourneyViewModel>();

        public Button InteractionButton;

        public Toggle HideCompletedToggle;
        
        public TextExtension HideCompletedText;

        public Color HideCompletedOnColor;

        public Color HideCompletedOffColor;

        /// <summary>
        /// Last non-empty array from SortedTourneys, indexed by row position; null while the list
        /// is empty.
        /// </summary>
        private TourneyViewModel[] _tourneys;

        /// <summary>
        /// Holds the subscriptions made in Show; disposed and recreated on each Show.
        /// </summary>
        private CompositeDisposable _disposable;

        /// <summary>
        /// Tourney remembered while completed tourneys are hidden, so it can be found again by
        /// TourneyId after the toggle changes the list.
        /// </summary>
        private TourneyViewModel _cacheNormalTourneyViewModel;

        /// <summary>
        /// Content position recorded on scroll while completed tourneys are hidden;
        /// ResetNormalTourneyList treats Vector2.zero as not yet recorded.
        /// </summary>
        private Vector2 _cacheAnchoredPosition = Vector2.zero;

        /// <summary>
        /// Index of the cached tourney in SortedTourneys; -1 until first set, and -1 again if
        /// IndexOf finds nothing.
        /// </summary>
        private int _cacheSelectedIndex = -1;

        /// <summary>
        /// Set by the hide toggle and consumed by the next SortedTourneys update in Show.
        /// </summary>
        private bool _resetAnchoredPosition;

        public override void Initialize()
        {
            base.Initialize();

            // Assigned before the rows exist so that every row is filled through
            // UpdateTourneyItem.
            TourneyListReuseComponent.UpdateItem = UpdateTourneyItem;
            // Waits for IsCreated to become true, and Take(1) wires the row handlers only once;
            // they are tied to gameObject rather than _disposable, so they survive repeated Show
            // calls.
            TourneyListReuseComponent.IsCreated.ObserveEveryValueChanged(v => v.Value).Where(x => x).Take(1).Subscribe(_ =>
            {
                for (int i = 0; i < TourneyListReuseComponent.AutoCreateCount; ++i)
                {
                    // Handlers read item.TourneyViewModel when they fire, so a recycled row always
                    // acts on the tourney it shows at that moment.
                    var index = i;
                    var item = TourneyListReuseComponent.GetContext<UIItemSimpleTourney>(index);
                    // The toggle cannot flip itself, so isOn changes only through the
                    // SelectTourneyViewModel subscription and UpdateTourneyItem.
                    item.FocusToggle.interactable = false;
                    item.FocusToggle.OnPointerClickAsObservable().Subscribe(__ =>
                    {
                        SelectTourneyViewModel.Value = item.TourneyViewModel;
                        if (HideCompletedToggle != null && HideCompletedToggle.isOn)
                        {
                            // The index and view model are cached only while completed tourneys
                            // are hidden; those are the values the restore uses after the toggle
                            // changes.
                            _cacheSelectedIndex = ManageObjectFacade.TourneyService.SortedTourneys.Value.ToList().IndexOf(item.TourneyViewModel);
                            _cacheNormalTourneyViewModel = item.TourneyViewModel;
                        }
                    }).AddTo(gameObject);
                    // A double-click does the same selection and caching as a single click, then
                    // opens the TourneyInfo sub-popup for the row's tourney.
                    item.FocusToggle.OnDoubleClick(200f)
                        .Subscribe(__ =>
                        {
                            SelectTourneyViewModel.Value = item.TourneyViewModel;

                            if (HideCompletedToggle != null && HideCompletedToggle.isOn)
                            {
                                _cacheSelectedIndex = ManageObjectFacade.TourneyService.SortedTourneys.Value.ToList().IndexOf(item.TourneyViewModel);
                                _cacheNormalTourneyViewModel = item.TourneyViewModel;
                            }

                            ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.TourneyInfo, item.TourneyViewModel);
                        })
                        .AddTo(gameObject);
                }

                // The scroll offset is cached only while completed tourneys are hidden, matching
                // the index cache above.
                TourneyListReuseComponent.ScrollRect.onValueChanged.AsObservable().Subscribe(value =>
                {
                    if (HideCompletedToggle != null && HideCompletedToggle.isOn)
                    {
                        _cacheAnchoredPosition = TourneyListReuseComponent.ScrollRect.content.anchoredPosition;
                    }
                }).AddTo(gameObject);

            }).AddTo(gameObject);

            // Ignored until the rows exist and when the selection is null, so clearing the
            // selection leaves the row highlights unchanged.
            SelectTourneyViewModel.ObserveEveryValueChanged(v => v.Value).Subscribe(selectTourney =>
            {
                if (!TourneyListReuseComponent.IsCreated.Value)
                {
                    return;
                }

                if (selectTourney == null)
                {
                    return;
                }

                for (int i = 0; i < TourneyListReuseComponent.AutoCreateCount; ++i)
                {
                    var uiItemSimpleTourney = TourneyListReuseComponent.GetContext<UIItemSimpleTourney>(i);
                    // A row without data is always unhighlighted; otherwise it is highlighted only
                    // when its view model equals the selection.
                    uiItemSimpleTourney.FocusToggle.isOn = uiItemSimpleTourney.TourneyViewModel != null && uiItemSimpleTourney.TourneyViewModel.Equals(selectTourney);
                }
            }).AddTo(gameObject);
            InteractionButton.onClick.AsObservable().Subscribe(_ =>
            {
                // The button only flips the toggle; the toggle's own handler below does the work.
                HideCompletedToggle.isOn = !HideCompletedToggle.isOn;
            }).AddTo(gameObject);
            HideCompletedToggle.OnValueChangedAsObservable().Subscribe(isOn =>
            {
                HideCompletedText.color = isOn ? HideCompletedOnColor : HideCompletedOffColor;
                // The service flag is the inverse of hiding, and the flag set on the next line
                // makes the following SortedTourneys change in Show run the scroll restore.
                ManageObjectFacade.TourneyService.IncludeCompletedTourney.Value = !isOn;
                _resetAnchoredPosition = true;

            }).AddTo(gameObject);
        }

        private void UpdateTourneyItem(int index, GameObject go)
        {
            // Rows may be asked to update before data arrives or after the list is cleared; the
            // index is expected to be below _tourneys.Length because SetCount uses the same
            // array's length.
            if (_tourneys == null || _tourneys.Length == 0)
            {
                return;
            }

            var tourney = _tourneys[index];
            var uiItemSimpleTourney = go.GetComponent<UIItemSimpleTourney>();
            uiItemSimpleTourney.SetData(tourney);
            // Resets the highlight on each refill so a recycled row does not keep a stale
            // highlight.
            uiItemSimpleTourney.FocusToggle.isOn = tourney.Equals(SelectTourneyViewModel.Value);
        }

        public override void ActiveLobby()
        {
            base.ActiveLobby();
        }

        public override void InactiveLobby()
        {
            base.InactiveLobby();

            // Empties the list while the lobby is inactive.
            TourneyListReuseComponent.SetCount(0);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            // Releases the previous Show subscriptions so repeated Show calls do not stack timers
            // or list observers.
            Dispose();

            // Clears the rows until the sorted-list observer refills them.
            TourneyListReuseComponent.SetCount(0);
            _disposable = new CompositeDisposable();
            // Once per second, and only while the panel is active, ticks each visible row.
            _disposable.Add(Observable.Interval(TimeSpan.FromSeconds(1)).Where(_ => gameObject.activeInHierarchy).Subscribe(_ =>
            {
                for (int i = 0; i < TourneyListReuseComponent.AutoCreateCount; ++i)
                {
                    var uiTourney = TourneyListReuseComponent.GetContext<UIItemSimpleTourney>(i);
                    if (uiTourney != null && uiTourney.gameObject.activeInHierarchy)
                    {
                        uiTourney.UpdateTick();
                    }
                }
            }).AddTo(gameObject));

            // ObserveEveryValueChanged compares the array reference, so this fires on the first
            // observed value and whenever a new array is assigned, not when elements change in
            // place.
            ManageObjectFacade.TourneyService.SortedTourneys.ObserveEveryValueChanged(v => v.Value).Subscribe(tourneys =>
            {
                // An empty or null list clears the rows, the selection and the data, then resets
                // the scroll position.
                if (tourneys == null || tourneys.Length == 0)
                {
                    TourneyListReuseComponent.SetCount(0);
                    SelectTourneyViewModel.Value = null;
                    _tourneys = null;

                    TourneyListReuseComponent.ResetPosition();
                    return;
                }

                TourneyListReuseComponent.SetCount(tourneys.Length);
                _tourneys = tourneys;

                // On the first data there is no selection, so the first tourney is selected,
                // cached as index 0, and the list scrolls to the top.
                if (SelectTourneyViewModel.Value == null)
                {
                    SelectTourneyViewModel.Value = tourneys[0];
                    _cacheSelectedIndex = 0;
                    _cacheNormalTourneyViewModel = tourneys[0];

                    TourneyListScrollingTop();
                }
                else
                {
                    // The existing selection object is kept when a tourney with the same TourneyId
                    // is still listed; otherwise the selection falls back to the first tourney.
                    var selectTourney = tourneys.FirstOrDefault(tourney => tourney.TourneyId == SelectTourneyViewModel.Value.TourneyId);
                    if (selectTourney == null)
                    {
                        SelectTourneyViewModel.Value = tourneys[0];
                    }
                }

                // The restore is deferred one frame after SetCount, and runs only when the hide
                // toggle has changed since the last restore.
                Observable.NextFrame().Subscribe(_ =>
                {
                    if (_resetAnchoredPosition)
                    {
                        _resetAnchoredPosition = false;
                        ResetTourneyListAnchoredPosition();
                    }
                }).AddTo(_disposable);
            }).AddTo(_disposable);
        }

        public override void Hide()
        {
            base.Hide();

            if (_tourneys == null || _tourneys.Length == 0)
            {
                return;
            }

            // When the panel hides, any tourney still being subscribed to, but neither registered
            // nor observed, is unsubscribed over the socket.
            foreach (var tourneyViewModel in _tourneys)
            {
                if (!tourneyViewModel.IsRegistered.Value && !tourneyViewModel.IsObserving && tourneyViewModel.IsSubscribing)
                {
                    SocketClientProtocolSender.Instance.UnsubscribeTourney(tourneyViewModel.TourneyId);
                }
            }
        }

        /// <summary>
        /// Safe to call repeatedly; nulling the field makes later calls return early.
        /// </summary>
        private void Dispose()
        {
            if (_disposable == null)
            {
                return;
            }

            _disposable.Dispose();
            _disposable = null;
        }

        private void OnDestroy()
        {
            Dispose();
        }

        /// <summary>
        /// Returns true only when the component, its ScrollRect and the ScrollRect's content are
        /// all non-null.
        /// </summary>
        private bool IsValidReuseComponent(ReuseComponent reuseComponent)
        {
            if (reuseComponent == null)
            {
                return false;
            }

            var scrollRect = reuseComponent.ScrollRect;

            if (scrollRect == null)
            {
                return false;
            }

            var content = reuseComponent.ScrollRect.content;
            if (content == null)
            {
                return false;
            }

            return true;
        }

        private void TourneyListScrollingTop()
        {
            if (IsValidReuseComponent(TourneyListReuseComponent))
            {
                // In a ScrollRect a vertical normalizedPosition of 1 is the top; x is kept as it
                // is.
                TourneyListReuseComponent.ScrollRect.normalizedPosition = new Vector2(TourneyListReuseComponent.ScrollRect.normalizedPosition.x, 1f);
            }
        }

        private void TourneyListScrollingBottom()
        {
            if (IsValidReuseComponent(TourneyListReuseComponent))
            {
                // A vertical normalizedPosition of 0 is the bottom of the ScrollRect.
                TourneyListReuseComponent.ScrollRect.normalizedPosition = new Vector2(TourneyListReuseComponent.ScrollRect.normalizedPosition.x, 0f);
            }
        }

        private void ResetTourneyListAnchoredPosition()
        {
            if (HideCompletedToggle == null)
            {
                return;
            }

            // Toggle on means completed tourneys are hidden, so the normal-list restore runs;
            // otherwise the completed-list restore runs.
            if (HideCompletedToggle.isOn)
            {
                ResetNormalTourneyList();
            }
            else
            {
                RestCompletedTourneyList();
            }
        }

        private void ResetNormalTourneyList()
        {
            if (ManageObjectFacade.TourneyService.SortedTourneys.Value == null)
            {
                return;
            }

            if (ManageObjectFacade.TourneyService.NormalTourneys == null)
            {
                return;
            }

            if (!IsValidReuseComponent(TourneyListReuseComponent))
            {
                return;
            }

            var content = TourneyListReuseComponent.ScrollRect.content;

            // Looks up the cached tourney by TourneyId in the new list; if it is gone, the first
            // row is selected and the list scrolls to the top.
            var tourney = _cacheNormalTourneyViewModel == null ? null : ManageObjectFacade.TourneyService.SortedTourneys.Value.FirstOrDefault(t => t.TourneyId == _cacheNormalTourneyViewModel.TourneyId);

            if (tourney == null)
            {
                SelectTourneyViewModel.Value = _tourneys[0];
                _cacheSelectedIndex = 0;
                _cacheNormalTourneyViewModel = _tourneys[0];

                TourneyListScrollingTop();

                return;
            }

            // A zero offset counts as never cached, so the current content position is taken
            // instead.
            if (_cacheAnchoredPosition == Vector2.zero)
            {
                _cacheAnchoredPosition = content.anchoredPosition;
            }

            var newIndex = ManageObjectFacade.TourneyService.SortedTourneys.Value.ToList().IndexOf(tourney);
            // Same index as before means the same row layout, so the exact cached offset and
            // selection are restored.
            if (_cacheSelectedIndex == newIndex)
            {
                content.anchoredPosition = _cacheAnchoredPosition;
                SelectTourneyViewModel.Value = ManageObjectFacade.TourneyService.SortedTourneys.Value[_cacheSelectedIndex];
            }
            else
            {
                var normalIndex = newIndex;
                // Near the top (index below MaxViewItemCount) the list scrolls to the top, near
                // the end it scrolls to the bottom, and otherwise y is row height times index; for
                // example, with 5 visible rows, 20 tourneys and index 8, 5 > 8 and 5 > 12 are both
                // false, so y = OnePointSize.y * 8.
                var reverseNormalIndex = ManageObjectFacade.TourneyService.SortedTourneys.Value.Length - newIndex;

                if (TourneyListReuseComponent.MaxViewItemCount > normalIndex)
                {
                    TourneyListScrollingTop();
                }
                else if (TourneyListReuseComponent.MaxViewItemCount > reverseNormalIndex)
                {
                    TourneyListScrollingBottom();
                }
                else
                {
                    var anchoredPositionY = TourneyListReuseComponent.OnePointSize.y * newIndex;
                    content.anchoredPosition = new Vector2(content.anchoredPosition.x, anchoredPositionY);
                }

                // The new index and offset are cached so that a later restore at the same index
                // takes the exact-offset branch.
                _cacheSelectedIndex = newIndex;
                _cacheAnchoredPosition = content.anchoredPosition;

                SelectTourneyViewModel.Value = _cacheNormalTourneyViewModel;
            }
        }

        private void RestCompletedTourneyList()
        {
            if (ManageObjectFacade.TourneyService.SortedTourneys.Value == null)
            {
                return;
            }

            if (ManageObjectFacade.TourneyService.CompletedTourneys == null)
            {
                return;
            }

            if (!IsValidReuseComponent(TourneyListReuseComponent))
            {
                return;
            }

            var content = TourneyListReuseComponent.ScrollRect.content;

            var tourney = _cacheNormalTourneyViewModel == null ? null : ManageObjectFacade.TourneyService.SortedTourneys.Value.FirstOrDefault(t => t.TourneyId == _cacheNormalTourneyViewModel.TourneyId);

            // If the cached tourney is gone, the cache moves to the first normal tourney when one
            // exists, the first listed tourney is selected, and the list scrolls to the top.
            if (tourney == null)
            {
                if (ManageObjectFacade.TourneyService.NormalTourneys != null && ManageObjectFacade.TourneyService.NormalTourneys.Length > 0)
                {
                    _cacheSelectedIndex = 0;
                    _cacheNormalTourneyViewModel = ManageObjectFacade.TourneyService.NormalTourneys[0];
                    SelectTourneyViewModel.Value = _tourneys[0];
                }
                else
                {
                    SelectTourneyViewModel.Value = _tourneys[0];
                }

                TourneyListScrollingTop();

                return;
            }

            // Positioning is adjusted only when normal tourneys exist and the cached tourney is
            // still the selected one; otherwise the list scrolls to the top.
            if (ManageObjectFacade.TourneyService.NormalTourneys != null && ManageObjectFacade.TourneyService.NormalTourneys.Length > 0)
            {
                if (tourney.TourneyId == SelectTourneyViewModel.Value.TourneyId)
                {
                    var newIndex = ManageObjectFacade.TourneyService.SortedTourneys.Value.ToList().IndexOf(tourney);
                    var normalIndex = newIndex;
                    var reverseNormalIndex = ManageObjectFacade.TourneyService.SortedTourneys.Value.Length - newIndex;

                    if (TourneyListReuseComponent.MaxViewItemCount > normalIndex)
                    {
                        TourneyListScrollingTop();
                    }
                    else if (TourneyListReuseComponent.MaxViewItemCount > reverseNormalIndex)
                    {
                        TourneyListScrollingBottom();
                    }
                    else
                    {
                        // In the middle case the index is recomputed within NormalTourneys; if it
                        // matches the cached index, content moves down by the height of all
                        // completed tourneys, for example 3 completed rows of height 80 add 240 to
                        // y.
                        newIndex = ManageObjectFacade.TourneyService.NormalTourneys.ToList().IndexOf(tourney);
                        if (_cacheSelectedIndex == newIndex)
                        {
                            var anchoredPositionY = TourneyListReuseComponent.OnePointSize.y * ManageObjectFacade.TourneyService.CompletedTourneys.Length;
                            content.anchoredPosition = new Vector2(content.anchoredPosition.x, content.anchoredPosition.y + anchoredPositionY);
                        }
                    }
                }
            }
            else
            {
                TourneyListScrollingTop();
            }
        }
    }
}
