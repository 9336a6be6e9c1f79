/*
 * Shows the cash-game tables of the selected game type in a recycled scroll list, with two tables
 * in each list item. The Holdem and Omaha toggles set CashGameType. Changes to CashGameType and a
 * new table list from the server both raise one rebuild signal, which is throttled before
 * ChangeTableListByGameType refills the shared _tableTypes list. ReuseComponent calls
 * UpdateCashGameTable for each visible item, and that method reads _tableTypes. Once the items
 * exist, the scroll moves to the row holding the table the player's balance can buy into.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Item;
using Assets.Scripts.Util.Display;
using Norsatix.Services.Protocol.GameTable;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Weltador.Common;
 
namespace Assets.Scripts.UI.Popup.Lobby
{
    public class SubMainCashGame : PcLobbyBase
    {
        /// <summary>
        /// Starts as UnKnown. ActiveLobby sets it to Holdem and InactiveLobby sets it back to
        /// UnKnown, and an UnKnown type produces an empty list on the next rebuild.
        /// </summary>
        public readonly ReactiveProperty<GameType> CashGameType = new ReactiveProperty<GameType>(GameType.UnKnown);
 
        private List<TableType> _tableTypes = new List<TableType>();
        /// <summary>
        /// Holds every subscription made in Initialize. It is disposed in OnDestroy.
        /// </summary>
        private CompositeDisposable _disposable;
        /// <summary>
        /// Only ever set to true with a forced notify, so it works as a rebuild trigger that fires
        /// even when the stored value does not change.
        /// </summary>
        private readonly ReactiveProperty<bool> _changeTableListChanger = new ReactiveProperty<bool>();
 
        public Toggle HoldemToggle;
        public Toggle OmahaToggle;
        public ReuseComponent ReuseComponent;
        public ScrollRectEx ScrollRect;
 
        private void OnDestroy()
        {
            if (_disposable != null)
            {
                _disposable.Dispose();
            }
        }
 
        public override void Initialize()
        {
            base.Initialize();
 
            // The previous set is disposed first, so calling Initialize again replaces the
            // handlers instead of doubling them.
            if (_disposable != null)
            {
                _disposable.Dispose();
            }
            _disposable = new CompositeDisposable();
 
            // 초기화 이벤트
            ReuseComponent.UpdateItem = UpdateCashGameTable;
            // The scroll position depends on item layout, so positioning waits until IsCreated
            // becomes true.
            ReuseComponent
                .IsCreated
                .ObserveEveryValueChanged(v => v.Value)
                .Where(isCreated => isCreated)
                .Subscribe(_ => ScrollMoveByPossibleBuyin())
                .AddTo(_disposable);
 
            // UI
            HoldemToggle.OnValueChangedAsObservable()
                .Where(isOn => isOn)
                .Subscribe(_ => CashGameType.Value = GameType.Holdem)
                .AddTo(_disposable);
 
            OmahaToggle.OnValueChangedAsObservable()
                .Where(isOn => isOn)
                .Subscribe(_ => CashGameType.Value = GameType.Omaha)
                .AddTo(_disposable);
 
            CashGameType
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(_ => _changeTableListChanger.SetValueAndForceNotify(true))
                .AddTo(_disposable);
 
            // Model
            ManageObjectFacade
                .LobbyTableListModel
                .OriginTableTypesFromServer
                .ObserveEveryValueChanged(v => v.Value)
                .Where(v => v != null)
                .Subscribe(_ => _changeTableListChanger.SetValueAndForceNotify(true))
                .AddTo(_disposable);
 
            // Frame throttling merges bursts into one rebuild. For example, activation sets the
            // type and the server list may arrive a few frames later. The rebuild reads
            // CashGameType at the moment it fires.
            _changeTableListChanger
                .Where(b => b)
                .ThrottleFrame(5)
                .Subscribe(_ => ChangeTableListByGameType(CashGameType.Value))
                .AddTo(_disposable);
        }
 
        public override void ActiveLobby()
        {
            base.ActiveLobby();
            CashGameType.Value = GameType.Holdem;
        }
 
        public override void Show(params object[] data)
        {
            base.Show(data);
 
            // Scrolling is only adjusted while this lobby is active.
            if (!IsActiveLobby) return;
 
            ScrollMoveByPossibleBuyin();
        }
 
        private void ScrollMoveByPossibleBuyin()
        {
            // 스크롤 이동에 필요한 데이터가 넘어 오지 못했을 경우.
            if (ManageObjectFacade.LobbyViewModel == null || ManageObjectFacade.LobbyTableListModel == null)
            {
                // Without the models the view falls back to a y position of 1, which is the top of
                // a Unity ScrollRect.
                ScrollRect.normalizedPosition = Vector2.up;
                return;
            }
 
            // 구매 가능한 테이블 타입
            var possibleTableType = ManageObjectFacade.LobbyTableListModel.GetTableTypeByPossibleBuyin(GameBuyInType.Normal, CashGameType.Value, ManageObjectFacade.HeroModel.Balance.Value);
 
            var tableTypes = ManageObjectFacade.LobbyTableListModel.GetTableTypes(GameBuyInType.Normal, CashGameType.Value);
            // Worked example: with 7 table types there are 4 rows, so columnCount is ceil(3.5) - 1
            // = 3. If the buyable table is at index 4, movePosition is floor(2.0) = 2. The scroll
            // position is then 1 - 2/3, about 0.33.
            var columnCount = System.Math.Ceiling(tableTypes.Length / (float)2) - 1;
            var movePosition = System.Math.Floor(System.Array.IndexOf(tableTypes, possibleTableType) / (float)2);
            // With two or fewer table types, columnCount is 0 or less, and the branch keeps the
            // view at the top (1) instead of dividing by zero.
            var scrollPosition = columnCount > 0 ? 1f - (float)(movePosition / columnCount) : 1f;
 
            ScrollRect.normalizedPosition = new Vector2(0, scrollPosition);
        }
 
        private void ChangeTableListByGameType(GameType gameType)
        {
            _tableTypes.Clear();
 
            // 리프레쉬
            ReuseComponent.SetCount(0);
 
            // The game type is set on activation, possibly before the server's table types arrive.
            if (!gameType.Equals(GameType.UnKnown) && ManageObjectFacade.LobbyTableListModel.OriginTableTypesFromServer.Value != null)
            {
                // Keeps only the server's table types whose GameType matches, in server order.
                _tableTypes = ManageObjectFacade
                    .LobbyTableListModel
                    .OriginTableTypesFromServer
                    .Value
                    .Where(type => type.GameType.Equals(gameType))
                    .ToList();
            }
 
            // One item per pair of tables, rounded up. For example, 5 tables give 3 items, and the
            // unused slot of the last item is hidden in UpdateCashGameTable.
            ReuseComponent.SetCount(Mathf.CeilToInt(_tableTypes.Count / 2f));
        }
 
        public override void InactiveLobby()
        {
            base.InactiveLobby();
            CashGameType.Value = GameType.UnKnown;
        }
 
        /// <summary>
        /// Fills one recycled item. Slot i of item index shows table number (slots per item × index
        /// + i). Slots past the end of the list, or slots whose entry is null, are hidden rather
        /// than left showing stale data.
        /// </summary>
        private void UpdateCashGameTable(int index, GameObject go)
        {
            var item = go.GetComponent<UIItemCashGameTablesColumn>();
            int numOfRows = item.CashGameTables.Length;
            int itemIndex = numOfRows * index;
 
            for (int i = 0; i < numOfRows; i++)
            {
                var tablePrefab = item.CashGameTables[i];
                int childIndex = itemIndex + i;
                if (childIndex >= _tableTypes.Count)
                {
                    tablePrefab.gameObject.SetActive(false);
                    continue;
                }
 
                var tableType = _tableTypes[childIndex];
                if (tableType == null)
                {
                    tablePrefab.gameObject.SetActive(false);
                    continue;
                }
 
                tablePrefab.gameObject.SetActive(true);
                tablePrefab.SetTableData(tableType);
            }
        }
    }
}
