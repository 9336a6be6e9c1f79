/*
 * Draws one Macau table entry in the lobby list and turns its button clicks into join requests.
 * Setting PreviewViewTableModel first runs Init, which disposes the previous subscriptions and
 * wires new ones, then stores the model, whose change triggers OnUpdatePreviewTableModel to lay
 * out buttons, seat toggles, name and stake text. JoinButton only writes TakeSeatIndex, leaving
 * the join to whoever observes it, while AutoButton calls the multi-table manager directly. Player
 * counts and the local-player marker are pushed in from outside through UpdateTableInfo,
 * UpdatePlayerCount and UpdateLocalPlayerJoined.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Item;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace Assets.Scripts.UI.Popup.Macau
{
	public class MacauTableView : MonoBehaviour
	{
		public float ColorFadeDuration = 0.5f;

		public Image JoinedTableImage;
		public Button JoinButton;
		public Button AutoButton;
		public Text BlindText;
		public Text BuyinText;
		public Image BGTableLeft;
        public Image BGTableRight;
		public Text TableName;
		public Text TableId;
		public GameObject PlayerGroupObject;
		public Text JoinPlayers;
		public GameObject PlayerGameObject;
		public List<Toggle> PlayerToggles;

		/// <summary>
		/// -2 means no pending request; JoinButton writes -1, a join without a chosen seat, and the
		/// mediator's observer resets it to -2.
		/// </summary>
		public readonly ReactiveProperty<int> TakeSeatIndex = new ReactiveProperty<int>(-2);

		public readonly ReactiveProperty<TablePlayerListViewModel> TablePlayersModel = new ReactiveProperty<TablePlayerListViewModel>();
		private readonly ReactiveProperty<TablePreviewViewModel> _previewTablesModel = new ReactiveProperty<TablePreviewViewModel>();

		private IDisposable _disposableReceive;
		private IDisposable _disposable;

		public TablePreviewViewModel PreviewViewTableModel
		{
			get { return _previewTablesModel.Value; }
			set
			{
				Init();
				_previewTablesModel.Value = value;
			}
		}

		private List<UIItemTablePlayer> _listSeat;
		/// <summary>
		/// Set by the first JoinButton click so later clicks are ignored; cleared only when Init
		/// runs on the next model assignment.
		/// </summary>
		public bool _loadTable = false;
		private void Init()
		{
			if (_disposable != null)
			{
				_disposable.Dispose();
				_disposable = null;
			}

			_loadTable = false;

			var disposables = new CompositeDisposable();
			_disposable = disposables;
			// UpdateAsObservable fires every frame; Buffer of ten seconds turns that into one
			// refresh of the aggregate JoinPlayers text every ten seconds.
			PlayerGroupObject.UpdateAsObservable()
					.Buffer(TimeSpan.FromSeconds(10))
					.Subscribe(_ => UpdatePlayerCount())
					.AddTo(gameObject).AddTo(disposables);

			if (_listSeat == null)
			{
				_previewTablesModel.ObserveEveryValueChanged(v => v.Value)
						.Subscribe(_ => OnUpdatePreviewTableModel())
						.AddTo(gameObject).AddTo(disposables);

				TablePlayersModel.ObserveEveryValueChanged(v => v.Value)
						.Subscribe(playerModel =>
						{
						})
						.AddTo(gameObject).AddTo(disposables);

				if (JoinButton != null)
				{
					JoinButton.onClick.AsObservable().Subscribe(_ =>
					{
						if (_loadTable)
						{
							return;
						}
						_loadTable = true;
						TakeSeatIndex.Value = -1;
					}).AddTo(gameObject).AddTo(disposables);
				}

				if (AutoButton != null)
				{
					AutoButton.onClick.AsObservable().Subscribe(_ =>
					{
						// Passes table type id, stake and table id so the manager can pick a table
						// of this type and stake.
						ManageObjectFacade.MultiTableManager.AutoJoinButtonClick(PreviewViewTableModel.TableType.Id, PreviewViewTableModel.TableType.Stake, PreviewViewTableModel.TableId);
					}).AddTo(gameObject).AddTo(disposables);
				}
			}
		}

		public void OnUpdatePreviewTableModel()
		{
			if (PreviewViewTableModel == null)
			{
				TablePlayersModel.Value = null;
				return;
			}

			// Auto-join tables show AutoButton and the aggregate player group, hide per-seat
			// toggles and disable JoinButton; manual tables get the reverse.
			var isAutoButton = PreviewViewTableModel.TableType.JoinType.Equals(JoinGameType.Auto);
			AutoButton.gameObject.SetActive(isAutoButton);
			PlayerGroupObject.gameObject.SetActive(isAutoButton);
			JoinButton.enabled = !isAutoButton;
			PlayerGameObject.gameObject.SetActive(!isAutoButton);

			var maxPlayers = PreviewViewTableModel.TableType.MaxPlayers;
			// Toggles at index MaxPlayers and above are hidden: MaxPlayers 6 keeps toggles 0 to 5.
			for (int i = 0; i < PlayerToggles.Count; i++)
			{
				PlayerToggles[i].gameObject.SetActive(i < maxPlayers);
			}

			var tableTypeName = ManageObjectFacade.LobbyTableListModel.GetTableTypeName(PreviewViewTableModel.TableId);
			// Manual tables append the room number to the type name.
			TableName.text = PreviewViewTableModel.TableType.JoinType.Equals(JoinGameType.Manual) ? string.Format("{0} {1}", tableTypeName, PreviewViewTableModel.RoomNumber) : tableTypeName;

			if (TableId != null)
			{
				TableId.gameObject.SetActive(true);
				TableId.text = PreviewViewTableModel.TableId.ToString();
			}

			// Buy-in shows only the minimum; blinds render as small / big in contracted currency
			// form.
			var buyinString = StringTableHelper.CurrencyFormatString(PreviewViewTableModel.MinBuyinAmount, CurrencyFormat.Contraction);
			var smallBildString = StringTableHelper.CurrencyFormatString(PreviewViewTableModel.SmallBlind, CurrencyFormat.Contraction);
			var bigBlindString = StringTableHelper.CurrencyFormatString(PreviewViewTableModel.BigBlind, CurrencyFormat.Contraction);

			BlindText.text = string.Format("{0} / {1}", smallBildString, bigBlindString);
			BuyinText.text = buyinString;
		}

		public void UpdateTableInfo(UpdatedTableInfo updatedTableInfo)
		{
			if (updatedTableInfo == null)
				return;
			UpdatePlayerCount(updatedTableInfo.PlayerCount);
			UpdateLocalPlayerJoined(updatedTableInfo.PlayerIds);
		}

		#region 면방 관련

		/// <summary>
		/// Turns on the first count toggles, so count 3 lights toggles 0 to 2, then refreshes the
		/// aggregate text.
		/// </summary>
		public void UpdatePlayerCount(int count)
		{
			for (int i = 0; i < PlayerToggles.Count; i++)
			{
				PlayerToggles[i].isOn = i < count;
			}
			UpdatePlayerCount();
		}

		/// <summary>
		/// JoinedTableImage shows only when the local hero's user id is in the list; null or empty
		/// hides it.
		/// </summary>
		public void UpdateLocalPlayerJoined(List<Guid> playerIds)
		{
			if (playerIds == null || playerIds.Count <= 0)
			{
				JoinedTableImage.gameObject.SetActive(false);
				return;
			}
			JoinedTableImage.gameObject.SetActive(playerIds.Exists(playerId => playerId.Equals(ManageObjectFacade.HeroModel.UserId)));
		}

		private void UpdatePlayerCount()
		{
			// Skipped while the player group is hidden, as on manual tables; shows the lobby's
			// player total for this table's type.
			if (PlayerGroupObject.activeSelf && JoinPlayers != null)
			{
				JoinPlayers.text = ManageObjectFacade.LobbyTableListModel.GetPlayerCount(new TableType[] { PreviewViewTableModel.TableType }).ToString();
			}
		}

		#endregion

	}
}
