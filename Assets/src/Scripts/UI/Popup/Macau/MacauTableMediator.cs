/*
 * Binds a lobby list of Macau tables to a recycling scroll view of MacauTableView items.
 * SetPreviewList fills the reactive table list, whose count drives the scroll view. The scroll
 * view then calls UpdateItem for each visible item, which builds that view's preview model, wires
 * its seat request to a lobby join, and records which table id the view now shows. That id-to-view
 * map is the shared state through which lobby table-info changes and player lists reach only
 * visible views. Init must run first for count changes to reach the scroll view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Rb.Common;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace Assets.Scripts.UI.Popup.Macau
{
	public class MacauTableMediator : MonoBehaviour
	{
		public ReuseComponent MacauTableScrollView;
		private readonly ReactiveCollection<TableForLobby> _macauTableListViewModel = new ReactiveCollection<TableForLobby>();
		//면방 모델용 Dictionary
		private readonly Dictionary<Guid, TablePlayerListViewModel> _tablePlayersViewModels = new Dictionary<Guid, TablePlayerListViewModel>();
		private readonly Dictionary<MacauTableView, IDisposable> _itemDisposables = new Dictionary<MacauTableView, IDisposable>();
		private IDisposable _previewTableDisposable;
        /// <summary>
        /// Maps each table id to the recycled view currently showing it; UpdateItem keeps one entry
        /// per view, so ids of tables scrolled out of view drop out.
        /// </summary>
        private Dictionary<Guid, MacauTableView> _tableIdIndexList = new Dictionary<Guid, MacauTableView>();

		private const float TABLE_UPDATE_TIME = 1.0f;
		public ReactiveProperty<Guid> _updateTableId = new ReactiveProperty<Guid>();

		public void Init()
		{
			if (MacauTableScrollView != null)
			{
				// ThrottleFrame(1) collapses a burst into one SetCount: replacing 5 tables with 3
				// emits 0,1,2,3 in one frame, but only 3 reaches the scroll view.
				_macauTableListViewModel.ObserveCountChanged()
					.ThrottleFrame(1)
					.Subscribe(count => MacauTableScrollView.SetCount(count)).AddTo(gameObject);
				MacauTableScrollView.UpdateItem = UpdateItem;
			}

			// Polls the lobby model's value every frame and, after 5 quiet frames, pushes each
			// non-null entry to the view mapped to its table id; tables with no visible view are
			// skipped.
			ManageObjectFacade.LobbyTableListModel.UpdatedTableInfos
				.ObserveEveryValueChanged(v => v.Value)
				.Where(v => v != null)
				.ThrottleFrame(5)
				.Subscribe(updatedTableInfos =>
				{
					for (int i = 0, cnt = updatedTableInfos.Count; i < cnt; i++)
					{
						var tableInfo = updatedTableInfos[i];
						if (tableInfo == null)
							continue;
						if (_tableIdIndexList.ContainsKey(tableInfo.TableId))
						{
							_tableIdIndexList[tableInfo.TableId].UpdateTableInfo(tableInfo);
						}
					}
				})
				.AddTo(gameObject);
		}

		private void OnEnable()
		{
		}

		/// <summary>
		/// Once started, waits TABLE_UPDATE_TIME seconds, writes each mapped id into _updateTableId
		/// in turn and restarts itself; ReactiveProperty notifies only on a changed value, so with
		/// one mapped table the repeat passes emit nothing.
		/// </summary>
		private IEnumerator UpdateCoroutine()
		{
			yield return new WaitForSeconds(TABLE_UPDATE_TIME);
			foreach (var item in _tableIdIndexList)
			{
				_updateTableId.Value = item.Key;
			}
			StartCoroutine("UpdateCoroutine");
		}

		/// <summary>
		/// Gives the mapped view its cached player model, or null when none is cached, then redraws
		/// it; does nothing when no view shows this table.
		/// </summary>
		private void SetPlayerViewModel(Guid tableId)
		{
			MacauTableView targetItem = null;
			if (_tableIdIndexList.ContainsKey(tableId))
			{
				targetItem = _tableIdIndexList[tableId];
			}
			if (targetItem != null)
			{
				TablePlayerListViewModel playerListViewModel;
				if (_tablePlayersViewModels.TryGetValue(tableId, out playerListViewModel))
				{
					targetItem.TablePlayersModel.Value = playerListViewModel;
				}
				else
				{
					targetItem.TablePlayersModel.Value = null;
				}
				targetItem.OnUpdatePreviewTableModel();
			}
		}

		/// <summary>
		/// Called by the scroll view to bind a recycled item to a list index; the closure below
		/// keeps this index for OnSetSeat until the next rebind disposes it.
		/// </summary>
		void UpdateItem(int index, GameObject go)
		{
			var item = go.GetComponent<MacauTableView>();
			if (item == null)
			{
				return;
			}

			item.PreviewViewTableModel = GetTablePreviewModel(index);

			if (_itemDisposables.ContainsKey(item))
			{
				_itemDisposables[item].Dispose();
				_itemDisposables.Remove(item);
			}
			// The -2 reset matters because ReactiveProperty only notifies on change: without it a
			// second -1 from JoinButton would never reach this subscriber, and the -2 write itself
			// is filtered out.
			_itemDisposables.Add(item, item.TakeSeatIndex.Where(v => v > -2).Subscribe(seatIndex =>
			{
				//자리 예약 이후 이벤트 처리가 한 번 더 일어나는 문제 수정
				item.TakeSeatIndex.Value = -2;
				OnSetSeat(seatIndex, index);
			}).AddTo(gameObject));

			// A recycled view may still be mapped to its previous table, so that entry goes first:
			// view V moving from table A to B leaves only B mapped to V.
			if (_tableIdIndexList.ContainsValue(item))
			{
				var removeKey = _tableIdIndexList.FirstOrDefault(pair => pair.Value == item).Key;
				_tableIdIndexList.Remove(removeKey);
			}
			if (_tableIdIndexList.ContainsKey(item.PreviewViewTableModel.TableId))
			{
				_tableIdIndexList[item.PreviewViewTableModel.TableId] = item;
			}
			else
			{
				_tableIdIndexList.Add(item.PreviewViewTableModel.TableId, item);
			}

			SetPlayerViewModel(item.PreviewViewTableModel.TableId);
			_updateTableId.Value = item.PreviewViewTableModel.TableId;

			var tableForLobby = _macauTableListViewModel.First(tableViewModel => item.PreviewViewTableModel.TableId.Equals(tableViewModel.Id));
			if (tableForLobby == null)
				return;

			item.UpdatePlayerCount(tableForLobby.CurrentPlayers);
			item.UpdateLocalPlayerJoined(tableForLobby.PlayerIds);
		}

		/// <summary>
		/// Throws AssertionException for any index outside 0..Count-1.
		/// </summary>
		public TableForLobby GetTable(int index)
		{
			if (index < 0 || index >= _macauTableListViewModel.Count)
			{
				throw new AssertionException("Invalid PreviewList Index", "invalid index");
			}
			return _macauTableListViewModel[index];
		}

		/// <summary>
		/// A null list leaves the current list untouched.
		/// </summary>
		public void SetPreviewList(List<TableForLobby> macauTableList)
		{
			if (macauTableList != null)
			{
				if (_previewTableDisposable != null)
				{
					_previewTableDisposable.Dispose();
					_previewTableDisposable = null;
				}

				_macauTableListViewModel.Clear();

				for (int i = 0, cnt = macauTableList.Count; i < cnt; i++)
				{
					_macauTableListViewModel.Add(macauTableList[i]);
				}
			}
		}

		/// <summary>
		/// Updates an existing model in place so views already holding it see the new players;
		/// Guid.Empty is ignored.
		/// </summary>
		public void UpdatePlayersViewModel(Guid tableId, List<TablePlayer> players)
		{
			if (tableId.Equals(Guid.Empty))
				return;

			if (_tablePlayersViewModels.ContainsKey(tableId))
			{
				_tablePlayersViewModels[tableId].Players = players;
			}
			else
			{
				_tablePlayersViewModels.Add(tableId, new TablePlayerListViewModel(players));
			}

			SetPlayerViewModel(tableId);
		}

		void OnSetSeat(int seatIndex, int index)
		{
			var table = GetTable(index);
			if (table == null)
				return;

			// seatIndex is -1 when the request came from JoinButton.
			ManageObjectFacade.MultiTableManager.JoinTableForLobby(table, seatIndex);
		}

		private TablePreviewViewModel GetTablePreviewModel(int index)
		{
			var table = GetTable(index);
			// TableName joins name id and suffix with a space; RoomNumber keeps the suffix alone.
			return new TablePreviewViewModel
			{
				TableId = table.Id,
				SmallBlind = table.TableType.Stake.SmallBlind,
				BigBlind = table.TableType.Stake.BigBlind,
				MaxBuyinAmount = table.TableType.Stake.MaxBuyIn,
				MinBuyinAmount = table.TableType.Stake.MinBuyIn,
				TableType = table.TableType,
				TableName = string.Format("{0} {1}", table.Name.Id, table.Name.Suffix),
                RoomNumber = table.Name.Suffix
			};
		}
	}
}
