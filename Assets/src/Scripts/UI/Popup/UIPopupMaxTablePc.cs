/*
 * Works like the mobile max-table popup, but choosing a table takes two steps. Clicking an outline
 * toggle ticks its check toggle, records its index and reveals Apply, and Apply then ends that
 * table. After the ended table disconnects, the stored join request goes to OnConnect and the
 * popup hides.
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
	public class UIPopupMaxTablePc : PopupSub
	{
		public static Action<TableJoinRequesetItem> OnConnect { private get; set; }
		public Button ButtonClose;
		public Button ApplyButton;
		/// <summary>
		/// These arrays are sized 4 by default. Initialize indexes OutLineToggle and CheckToggle by
		/// Buttons' index, so each needs at least as many entries as Buttons.
		/// </summary>
		public GameObject[] Buttons = new GameObject[4];
		public Toggle[] OutLineToggle = new Toggle[4];
		public Toggle[] CheckToggle = new Toggle[4];

		private TableJoinRequesetItem _requestItem;
		private CompositeDisposable _disposables;
		/// <summary>
		/// Holds the last index chosen with an outline toggle. It starts at 0, but Apply stays
		/// hidden until a toggle changes.
		/// </summary>
		private int ButtonIndex;

		public override void Initialize()
		{
			base.Initialize();

			ButtonClose.onClick.AsObservable().Subscribe(_ => Hide()).AddTo(gameObject);
			ApplyButton.OnClickAsObservable().Subscribe( _ => OnChangeTable(ButtonIndex)).AddTo(gameObject);
			ApplyButton.gameObject.SetActive(false);


			for (var i = 0; i < Buttons.Length; ++i)
			{
				var toggle = OutLineToggle[i];
				var refI = i;
				// onValueChanged fires on both on and off, so any change to an outline toggle
				// selects that index and shows Apply.
				toggle.onValueChanged.AsObservable().Subscribe(_ => {CheckToggle[refI].isOn = true; 
					ApplyButton.gameObject.SetActive(true);
					ButtonIndex = refI;}).AddTo(gameObject);
			}
		}

		public override void Show(params object[] data)
		{
			base.Show(data);

			if (data.Length < 1 || !(data[0] is TableJoinRequesetItem))
			{
				Hide();
				return;
			}

			_requestItem = (TableJoinRequesetItem)data[0];

			// Disposes the previous showing's subscriptions before creating the new composite.
			Release();
			_disposables = new CompositeDisposable();

			// ui갱신
			ManageObjectFacade.MultiTableManager.OpenedTableList.ObserveCountChanged(true).Subscribe(_ => { UpdateTableButtons(); }).AddTo(_disposables);
		}

		private void UpdateTableButtons()
		{
			var openTables = ManageObjectFacade.MultiTableManager.OpenedTableList;
			var count = openTables.Count;

			// Labels and visibility change only when the open count equals the maximum. Buttons at
			// index count or above are then hidden.
			if (count == MultiTableManager.MaxGameTableCount)
			{
				for (var i = 0; i < Buttons.Length; ++i)
				{
					var button = Buttons[i];
					button.gameObject.SetActive(i < count);

					var text = button.GetComponentInChildren<TextExtension>();
					if (text != null && i < count)
					{
						text.text = MakeTableText(openTables[i]);
					}
				}
			}
		}

		/// <summary>
		/// The watch is registered before termination is requested. ObserveEveryValueChanged emits
		/// the current value first, so a table that is already disconnected completes the switch
		/// immediately.
		/// </summary>
		private void OnChangeTable(int i)
		{
			var table = ManageObjectFacade.MultiTableManager.OpenedTableList[i];
			_disposables.Add(
				table.TableViewModel.IsConnectTable.ObserveEveryValueChanged(v => v.Value).Where(x => x == false).Subscribe(_ =>
				{
					OnConnect(_requestItem);
					Release();
					Hide();
				}).AddTo(gameObject));
			table.NormalTerminationTable(NormalTerminationType.Request);
		}

		/// <summary>
		/// Uses the same label rules as the mobile popup: tourney brand name, private table name,
		/// or contracted blinds plus game type.
		/// </summary>
		private string MakeTableText(ClientGameTable table)
		{
			if (table.TableViewModel.IsTourney)
			{
				return table.TourneyViewModel.TourneyBrandName;
			}

			if (table.TableViewModel.IsPrivate)
			{
				return table.PrivateTableViewModel.Name;
			}

			return $"{StringTableHelper.CurrencyFormatString(table.TableViewModel.Stake.SmallBlind, CurrencyFormat.Contraction)}/{StringTableHelper.CurrencyFormatString(table.TableViewModel.Stake.BigBlind, CurrencyFormat.Contraction)} {StringTableHelper.GameTypeString(table.TableViewModel.TableType.GameType)}";
		}

		private void Release()
		{
			if (_disposables != null)
			{
				_disposables.Dispose();
				_disposables = null;
			}
		}
	}
}
