/*
 * Lists the currently open game tables as buttons while their count equals
 * MultiTableManager.MaxGameTableCount, and keeps a pending join request. Show stores the request
 * and, until Release, refreshes the buttons whenever the number of open tables changes. Picking a
 * button asks that table to end normally. Once its connection flag reads false, the stored request
 * goes to OnConnect and the popup hides.
 */
using System;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Popup.PopupView;
using Assets.Scripts.Util;
using Assets.TableData;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupMaxTable : PopupSub
    {
        /// <summary>
        /// Assigned from outside and read only here. It is invoked without a null check, so it must
        /// be set before a table is picked.
        /// </summary>
        public static Action<TableJoinRequesetItem> OnConnect { private get; set; }

        [SerializeField] private Transform _hideCheckTransform;

        private TableJoinRequesetItem _requestItem;
        /// <summary>
        /// Holds the subscriptions for one showing. Release disposes it and sets it to null, and
        /// Show creates a new one.
        /// </summary>
        private CompositeDisposable _disposables;

        private MaxTableView _maxTableView;

        public override void Initialize() {
            base.Initialize();
            SetHideCheckTransform(_hideCheckTransform);

            _maxTableView = GetComponentInChildren<MaxTableView>();
            _maxTableView.ButtonClose.onClick.AsObservable().Subscribe(_ => Hide()).AddTo(gameObject);

            for (var i = 0; i < _maxTableView.TableButtons.Length; ++i)
            {
                var tableButton = _maxTableView.TableButtons[i];
                // Copies the loop index so each click handler keeps its own value instead of the
                // shared loop variable.
                var refI = i;
                tableButton.onClick.AsObservable().Subscribe(_ => OnChangeTable(refI)).AddTo(gameObject);
            }
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            // Without a join request there is nothing to resume, so the popup closes at once.
            if (data.Length < 1 || !(data[0] is TableJoinRequesetItem))
            {
                Hide();
                return;
            }

            _requestItem = (TableJoinRequesetItem)data[0];

            // Drops any subscriptions left from an earlier Show before new ones are made.
            Release();

            // ObserveCountChanged(true) also emits the current count right away, so the buttons
            // are filled on show and again on each change.
            _disposables = new CompositeDisposable();

            // ui갱신
            ManageObjectFacade.MultiTableManager.OpenedTableList.ObserveCountChanged(true).Subscribe(_ => { UpdateTableButtons(); }).AddTo(_disposables);
        }

        public void UpdateTableButtons() {
            var openTables = ManageObjectFacade.MultiTableManager.OpenedTableList;
            var count = openTables.Count;

            // With fewer open tables the buttons keep their last state. At the maximum, buttons at
            // index count or above are hidden.
            if (count == MultiTableManager.MaxGameTableCount) {
                for (var i = 0; i < _maxTableView.TableButtons.Length; ++i) {
                    var button = _maxTableView.TableButtons[i];
                    button.gameObject.SetActive(i < count);

                    var text = button.GetComponentInChildren<TextExtension>();
                    if (text != null && i < count) {
                        text.text = MakeTableText(openTables[i]);
                    }
                }
            }
        }

        /// <summary>
        /// The button index maps directly into OpenedTableList, matching the labels from
        /// UpdateTableButtons.
        /// </summary>
        private void OnChangeTable(int i) {
            var table = ManageObjectFacade.MultiTableManager.OpenedTableList[i];
            // The watch is set up before termination is requested. Its first emission is the
            // current value, so a table that is already disconnected triggers at once, and Take(1)
            // limits this to one OnConnect call.
            _disposables.Add(table.TableViewModel.IsConnectTable.ObserveEveryValueChanged(v => v.Value).Where(x => x == false).Take(1).Subscribe(_ => {
                OnConnect(_requestItem);
                Release();
                Hide();
            }).AddTo(gameObject));
            table.NormalTerminationTable(NormalTerminationType.Request);
        }

        /// <summary>
        /// Tourney tables show their brand name and private tables show their name. Any other table
        /// shows "small/big game type", with contracted currency formatting.
        /// </summary>
        private string MakeTableText(ClientGameTable table) {
            if (table.TableViewModel.IsTourney) {
                return table.TourneyViewModel.TourneyBrandName;
            }

            if (table.TableViewModel.IsPrivate) {
                return table.PrivateTableViewModel.Name;
            }

            return $"{StringTableHelper.CurrencyFormatString(table.TableViewModel.Stake.SmallBlind, CurrencyFormat.Contraction)}/{StringTableHelper.CurrencyFormatString(table.TableViewModel.Stake.BigBlind, CurrencyFormat.Contraction)} {StringTableHelper.GameTypeString(table.TableViewModel.TableType.GameType)}";
        }

        /// <summary>
        /// Safe to call repeatedly, since the null check skips an already released composite.
        /// </summary>
        private void Release() {
            if (_disposables != null) {
                _disposables.Dispose();
                _disposables = null;
            }
        }
    }
}
