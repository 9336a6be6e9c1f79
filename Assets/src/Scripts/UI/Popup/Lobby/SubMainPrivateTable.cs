/*
 * Shows the lobby's private tables in a recycled scroll view, with one row per group of cells. The
 * panel switches between the paged full list and a keyword search result. Initialize wires the
 * buttons, the search field, the scroll position and the loading indicator once, for the life of
 * the gameObject. Show subscribes to the table manager's streams and picks the list stream or the
 * search stream from _searchMode; Hide and OnDestroy drop those subscriptions. Each delivered
 * array is kept in ScrollTableList, and the ReuseComponent asks PrivateUpdateItem to fill each row
 * from it.
 */
namespace Assets.Scripts.UI.Popup.Lobby
{
	using System;

	using Assets.Scripts.GameDataModels.PrivateTable;
	using Assets.Scripts.ManageObject;
	using Assets.Scripts.PrefabsSource;
	using Assets.Scripts.Services;
	using Assets.Scripts.UI.Item;
	using Assets.Scripts.Util;
	using Assets.Scripts.Util.Display;

	using Weltador.Common;

	using UniRx;

	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;
	using UnityEngine.UI.Extensions;

	using Common;

	public class SubMainPrivateTable : PcLobbyBase
	{
		public InputFieldExtension SearchInput;
		public Button SearchButton;
		public Button SearchCancelButton;
		public Button GuideButton;
		public Button CreateButton;
		public Button RefreshButton;

		public TextExtension NothingText;
		public GameObject LoadingGameObject;

		public ReuseComponent ReuseComponent;
		public ScrollRectEx ScrollRect;

		/// <summary>
		/// True while a search result is shown. Show's subscription switches to the matching stream
		/// each time this changes.
		/// </summary>
		private readonly ReactiveProperty<bool> _searchMode = new ReactiveProperty<bool>();
		/// <summary>
		/// While true, the loading object is shown and the empty-list text is hidden.
		/// </summary>
		private readonly ReactiveProperty<bool> _isLoading = new ReactiveProperty<bool>();

		private PrivateTableViewModel[] ScrollTableList { get; set; }

		private CompositeDisposable _disposable;
		private IDisposable _privateTableDisposable;
		private IDisposable _searchTablesDisposable;

		/// <summary>
		/// Set by Show so the cached list value sent on subscribing is ignored, and the list waits
		/// for the page that Refresh requests.
		/// </summary>
		private bool _firstLoaded;
		/// <summary>
		/// Set only when the manager reports more pages. It is cleared after one next-page request,
		/// so scrolling to the bottom asks at most once per delivered list.
		/// </summary>
		private bool _canTryLoading;

		public override void Initialize()
		{
			base.Initialize();
			this.ReuseComponent.UpdateItem = PrivateUpdateItem;

			this.CreateButton.onClick.AsObservable().Subscribe(
				_ =>
				{
					// The purchase popup opens only while the user owns fewer tables than the
					// per-user limit. For example, with a limit of 2 and 2 tables owned, the limit
					// alert is shown instead.
					if (ManageObjectFacade.PrivateTableManager.OwnerPrivateTables.Count < ManageObjectFacade.PrivateTableManager.Config.ManagerInfo.MaxCreatePrivateTablePerUser)
					{
						ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PurchaseTable);
					}
					else
					{
						SystemAlert.SetMessage("AlertLabel", StringTableHelper.FromStringTableKey(UnityClientError.ErrorPrivateLimitExceeded)).SetDialog(DialogType.Modal);
					}
				}).AddTo(this.gameObject);

			this.SearchInput.OnValueChanged.AsObservable().Subscribe(ChangeSearchInput).AddTo(this.gameObject);
			this.SearchInput.OnDone.AsObservable().Subscribe(_ => this.SearchPrivate()).AddTo(this.gameObject);
			this.SearchButton.OnClickAsObservable().Subscribe(_ => this.SearchPrivate()).AddTo(this.gameObject);
			this.SearchCancelButton.OnClickAsObservable().Subscribe(_ => this.CancelSearch()).AddTo(this.gameObject);
			this.GuideButton.OnClickAsObservable().Subscribe(_ => Application.OpenURL(string.Empty)).AddTo(this.gameObject);
			this.RefreshButton.OnClickAsObservable().Subscribe(_ => this.Refresh()).AddTo(this.gameObject);
			this.ScrollRect.OnValueChangedAsObservable().Subscribe(
				position =>
				{
					// A normalized y of 1 is the top of the scroll area and 0 is the bottom, so
					// this fires within the bottom tenth.
					if (_canTryLoading && position.y <= 0.1)
					{
						ManageObjectFacade.PrivateTableManager.GetPrivateTablePage(ManageObjectFacade.PrivateTableManager.PageIndex + 1);
						_canTryLoading = false;
					}
				}).AddTo(this.gameObject);

			// This polls the value every frame, so the indicator follows every change to the flag.
			this._isLoading.ObserveEveryValueChanged(v => v.Value).Subscribe(
				isLoading =>
				{
					this.LoadingGameObject.SetActive(isLoading);
					if (isLoading)
					{
						this.NothingText.gameObject.SetActive(false);
					}
				}).AddTo(this.gameObject);

			// Clearing the field here leaves search mode off, so the first Show loads the normal
			// list.
			this.CancelSearch();
		}

		/// <summary>
		/// Nulling the field makes a second call do nothing, which lets both Hide and OnDestroy
		/// call it.
		/// </summary>
		private void Disposeable()
		{
			if (this._disposable == null)
			{
				return;
			}

			this._disposable.Dispose();
			this._disposable = null;
		}

		private void CancelSearch()
		{
			this.SearchInput.text = string.Empty;
			this.SearchPrivate();
		}

		private void ChangeSearchInput(string str)
		{
			// The cancel button stays visible while a search result is shown, even if the text is
			// cleared, so the search can still be left.
			this.SearchCancelButton.gameObject.SetActive(this._searchMode.Value || !string.IsNullOrEmpty(str));
		}

		private void SearchPrivate()
		{
			this.SearchBuddyList(this.SearchInput.text);
		}

		private void SearchBuddyList(string keyword)
		{
			// An empty keyword leaves search mode, and Show's subscription then goes back to the
			// normal list. ReactiveProperty skips equal values, so this has no effect when search
			// mode is already off.
			if (string.IsNullOrEmpty(keyword))
			{
				this.SearchCancelButton.gameObject.SetActive(false);
				this._searchMode.Value = false;
			}
			else if (keyword.Length >= 3)
			{
				// The result comes back later through SearchedTables. A keyword of one or two
				// characters only raises the alert below.
				SocketClientProtocolSender.Instance.SearchTable(keyword, TableInformationType.Private);
				this._searchMode.Value = true;
			}
			else
			{
				SystemAlert.SetMessage("AlertLabel", "InputTextRawCount", new object[] { 3 }).SetDialog(DialogType.Modal);
			}
		}

		public override void ActiveLobby()
		{
			base.ActiveLobby();
		}

		public override void InactiveLobby()
		{
			base.InactiveLobby();
			// The rows are emptied while the lobby is inactive, and Show reloads them through
			// Refresh.
			this.ReuseComponent.SetCount(0);
		}

		public override void Show(params object[] data)
		{
			base.Show(data);

			// If the lobby is inactive, Show creates no subscriptions.
			if (!this.IsActiveLobby)
			{
				return;
			}

			this._firstLoaded = true;

			this.GuideButton.gameObject.SetActive(!string.IsNullOrEmpty(string.Empty));

			// A Show without a Hide between drops the previous subscriptions first.
			this.Disposeable();
			this._disposable = new CompositeDisposable();

			// A single table update is applied at once if the rows exist. Otherwise it waits for
			// IsCreated to become true once and then applies it.
			ManageObjectFacade.PrivateTableManager.LastUpdatePrivateTable.Subscribe(
				privateTable =>
				{
					if (this.ReuseComponent.IsCreated.Value)
					{
						this.UpdatePrivateTable(privateTable);
					}
					else
					{
						this._disposable.Add(this.ReuseComponent.IsCreated.ObserveEveryValueChanged(v => v.Value).Where(v => v).Take(1).Subscribe(_ => this.UpdatePrivateTable(privateTable)).AddTo(this.gameObject));
					}
				}).AddTo(this._disposable);

			// Subscribing to a ReactiveProperty emits its current value at once, so one branch
			// runs right away during Show.
			this._searchMode.Subscribe(
				searchMode =>
				{
					if (searchMode == false)
					{
						if (this._searchTablesDisposable != null)
						{
							this._searchTablesDisposable.Dispose();
							this._searchTablesDisposable = null;
						}

						// This handle is also added to _disposable, so Hide disposes it along with
						// the rest.
						this._privateTableDisposable = ManageObjectFacade.PrivateTableManager.PrivateTables.Subscribe(
							tables =>
							{
								if (this._firstLoaded)
								{
									this._firstLoaded = false;
									return;
								}

								var size = tables == null ? 0 : tables.Length;
								this.ScrollTableList = tables;
								this.ReuseComponent.IsSuffixView = ManageObjectFacade.PrivateTableManager.IsShowMore;
								this._canTryLoading = ManageObjectFacade.PrivateTableManager.IsShowMore;

								// Each row holds three tables. When more pages are pending, a
								// partial last row is rounded away: 7 tables give 2 rows with 6
								// shown, and the seventh waits for the next page. With no more
								// pages, 7 tables round up to 3 rows, and the last row shows one
								// table.
								this.ReuseComponent.SetCount(this._canTryLoading ? Mathf.FloorToInt(size / (float)3) : Mathf.CeilToInt(size / (float)3));
								this.NothingText.gameObject.SetActive(size == 0);
								if (size == 0)
								{
									this.NothingText.text = StringTableHelper.FromStringTable("LobbyNotHavePrivateList");
								}

								this._isLoading.Value = false;
							}).AddTo(this._disposable);

						this.RefreshButton.enabled = true;
					}
					else
					{
						if (this._privateTableDisposable != null)
						{
							this._privateTableDisposable.Dispose();
							this._privateTableDisposable = null;
						}

						// When search mode starts after Show, the first value delivered on
						// subscribing is dropped, so only a later result fills the list; on Show
						// the existing result is kept.
						this._searchTablesDisposable = ManageObjectFacade.PrivateTableManager.SearchedTables.Skip(this._firstLoaded ? 0 : 1).Subscribe(
							tables =>
							{
								var size = tables == null ? 0 : tables.Length;
								this.ScrollTableList = tables;
								this.ReuseComponent.IsSuffixView = false;
								// Search results have no further pages, so the next-page trigger
								// is turned off one frame later.
								Observable.NextFrame().Subscribe(_ => this._canTryLoading = false).AddTo(this._disposable);

								this.ReuseComponent.SetCount(Mathf.CeilToInt(size / (float)3));
								this.NothingText.gameObject.SetActive(size == 0);
								if (size == 0)
								{
									this.NothingText.text = StringTableHelper.FromStringTable("LobbyNotHaveSearchList");
								}

								this._isLoading.Value = false;
							}).AddTo(this._disposable);

						this.RefreshButton.enabled = false;
					}
				}).AddTo(this._disposable);

			// Refresh reloads the normal list only; a search result kept on Show stays as it is.
			if (this._searchMode.Value)
			{
				// The search subscription was made while this flag was still true, so it is
				// cleared now. A later switch back to the normal list then does not drop its first
				// value.
				this._firstLoaded = false;
			}
			else
			{
				this.Refresh();
			}
		}

		/// <summary>
		/// 로비에서 개인 게임 UI갱신
		/// </summary>
		private void UpdatePrivateTable(PrivateTableViewModel privateTable)
		{
			// Only the row objects that exist are scanned. The first cell whose table Id matches
			// is updated, and a table not on screen is ignored.
			for (var i = 0; i < this.ReuseComponent.AutoCreateCount; i++)
			{
				var item = this.ReuseComponent.GetContext<UIItemPrivatePcColumn>(i);

				var count = item.PrivatePcs.Length;
				for (var index = 0; index < count; index++)
				{
					var pc = item.PrivatePcs[index];
					if (pc != null && pc.PrivateTableViewModel != null && pc.PrivateTableViewModel.Id.Equals(privateTable.Id))
					{
						pc.SetData(privateTable);
						return;
					}
				}
			}
		}

		public void Refresh()
		{
			this.ReuseComponent.SetCount(0);
			// The view scrolls back to the top, and the rows are emptied so that page 1 replaces
			// the whole list.
			this.ScrollRect.normalizedPosition = new Vector2(0.5f, 1f);
			this._isLoading.SetValueAndForceNotify(true);
			ManageObjectFacade.PrivateTableManager.GetPrivateTablePage(1);
		}

		private void PrivateUpdateItem(int index, GameObject go)
		{
			var item = go.GetComponent<UIItemPrivatePcColumn>();
			var count = item.PrivatePcs.Length;

			// A row index maps to a slice of the array: with three cells per row, row 2 covers
			// entries 6 to 8. Cells past the end of the array, or holding a null entry, are
			// hidden.
			var startIndex = count * index;
			for (var i = 0; i < count; i++)
			{
				var pc = item.PrivatePcs[i];

				var scrollIndex = startIndex + i;
				if (scrollIndex >= this.ScrollTableList.Length)
				{
					pc.gameObject.SetActive(false);
					continue;
				}

				var privateTable = this.ScrollTableList[scrollIndex];
				if (privateTable == null)
				{
					pc.gameObject.SetActive(false);
					continue;
				}

				pc.gameObject.SetActive(true);
				pc.SetData(privateTable);
			}
		}

		private void OnDestroy()
		{
			this.Disposeable();
		}

		/// <summary>
		/// The subscriptions made in Initialize are tied to the gameObject, so only Show's
		/// subscriptions are dropped here.
		/// </summary>
		public override void Hide()
		{
			base.Hide();
			this.Disposeable();
		}
	}
}
