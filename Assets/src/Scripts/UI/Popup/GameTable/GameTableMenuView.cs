/*
 * Drives the side menu of a game table: player name, level, avatar and balance, two collapsible
 * panels (table menu and table features), and a hand-history list with a simple and a full
 * variant. Every button and toggle only publishes a GameTableMenuEvent or
 * GameTableFeatureMenuEvent through MessageBroker, leaving the action to listeners. Initialize
 * subscribes to the hero's account and level, and the UpdateTableMenu overloads pick which menu
 * entries are flagged on for the current table, tourney and local player. Each model kind gets its
 * own CompositeDisposable, which is disposed and recreated before resubscribing so that switching
 * tables drops the old subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.GameDataModels.PrivateTable;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Item;
using Assets.Scripts.UI.Popup.HandHistory;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Assets.TableData;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Assets.Scripts.UI.Popup.GameTable
{
	public class GameTableMenuView : GameTableMenuViewBase
	{
		[Header("[User Info]")]
		public Text NameText;

		public Text LvText;

		/// <summary>
		/// Shown behind the balance on non-private tables; HomeGameBalanceSprite is used when the
		/// table is private.
		/// </summary>
		public Sprite RingGameBalanceSprite;

		public Sprite HomeGameBalanceSprite;

		public Image BalanceImage;

		public Text BalanceText;

		public Image AvatarImage;

		public Button UserInfoButton;

		public Button GoShopButton;

		public Button OptionButton;

		public Button LsstHandButton;

		public Button LossLimitsButton;

		public Button AlrimiButton;

		public GameObject RegulationButtons;

		/// <summary>
		/// Balance text colours are checked in order: private, then public, then tourney, otherwise
		/// white.
		/// </summary>
		public Color PublicChipColor;

		public Color PrivateChipColor;

		public Color TourneyChipColor;

		[Header("[Table Menu]")]
		public Button OpenTableMenuButton;

		public Button OpenTableMenuInfomationButton;

		public RectTransform OpenTableMenuArrow;

		public VerticalLayoutGroup TableMenuLayoutGroup;

		public Button GoHomeButton;

		public Button ChangeTableButton;

		public Button AddTableButton;

		public Button LeaveSeatButton;

		public Button LeaveTableButton;

		public SwapToggle LeaveSeatToggle;

		public Button LeavePrivateButton;

		[Header("[Table Feature]")]
		public Button OpenTableFeatureButton;

		public Button OpenTableFeatureInfomationButton;

		public RectTransform OpenTableFeatureArrow;

		public VerticalLayoutGroup TableFeatureLayoutGroup;

		public SwapToggle StraddleToggle;

		public SwapToggle SitoutToggle;

		public SwapToggle AddOnToggle;

		public Button AddOnButton;

		public Button RebuyButton;

		public Button AddChipButton;

		[SerializeField]
		[Header("[Hand History]")]
		public GameObject SimpleHandHistory;

		public GameObject FullHandHistory;

		public Button HandHistoryShowAll;

		public ReuseComponent HandHistorySimpleList;

		public ReuseComponent HandHistoryFullList;

		[Header("[Table Feature Infomation]")]
		public Button StraddleInfomationButton;

		public Button SitoutInfomationButton;

		public Button AddOnToggleInfomationButton;

		public Button AddOnInfomationButton;

		public Button RebuyInfomationButton;

		[Header("[View]")]
		public ScrollRectEx ScrollView;

		public SwapToggle AutoPlay;

		/// <summary>
		/// Backing fields for the two panels; change them only through the properties so the
		/// padding tween and the arrow stay in step.
		/// </summary>
		private bool _isOpenTableMenu;

		private bool _isOpenTableFeature;

		/// <summary>
		/// The list bound to both ReuseComponent lists and indexed by HandHistoryUpdateItem; it is
		/// replaced, not merged, by UpdateHandHistoryList.
		/// </summary>
		private List<HandHistoryViewModel> _handHistoryList = new List<HandHistoryViewModel>();

		public bool IsOpenTableMenu
		{
			get
			{
				return _isOpenTableMenu;
			}
			set
			{
				// Opening tweens the bottom padding from 0 to a fixed 88 units per child, negated
				// (4 children give -352). Closing tweens from the current padding back to 0.
				int start = ((!value) ? TableMenuLayoutGroup.padding.bottom : 0);
				int end = ((!value) ? 0 : (-TableMenuLayoutGroup.transform.childCount) * 88);
				// The tween hands back a boxed float, which is unboxed and truncated to int
				// because RectOffset takes whole numbers.
				TweenUtil.ValueTo(TableMenuLayoutGroup.gameObject, start, end, 0.3f, delegate(object o)
				{
					TableMenuLayoutGroup.padding = new RectOffset(0, 0, 0, (int)(float)o);
				}, iTween.EaseType.easeOutQuad);
				// When closed, the arrow is mirrored vertically by a -1 Y scale.
				OpenTableMenuArrow.localScale = ((!value) ? new Vector3(1f, -1f) : Vector3.one);
				_isOpenTableMenu = value;
				// Closing either panel switches back to the simple hand history, so the full list
				// never stays visible in a collapsed menu.
				if (!_isOpenTableMenu)
				{
					SetActiveHandHistory(false);
				}
			}
		}

		public bool IsOpenTableFeature
		{
			get
			{
				return _isOpenTableFeature;
			}
			set
			{
				int start = ((!value) ? TableFeatureLayoutGroup.padding.bottom : 0);
				int end = ((!value) ? 0 : (-TableFeatureLayoutGroup.transform.childCount) * 88);
				TweenUtil.ValueTo(TableFeatureLayoutGroup.gameObject, start, end, 0.3f, delegate(object o)
				{
					TableFeatureLayoutGroup.padding = new RectOffset(0, 0, 0, (int)(float)o);
				}, iTween.EaseType.easeOutQuad);
				OpenTableFeatureArrow.localScale = ((!value) ? new Vector3(1f, -1f) : Vector3.one);
				_isOpenTableFeature = value;
				if (!_isOpenTableFeature)
				{
					SetActiveHandHistory(false);
				}
			}
		}

		private void Awake()
		{
			// The AutoPlay toggle forwards its new value with the event, unlike the plain buttons
			// below, which publish without a value.
			AutoPlay.onValueChanged.AsObservable().Subscribe(delegate(bool isAutoPlay)
			{
				MessageBroker.Publish(new GameTableMenuEvent(MenuType.AutoPlay, isAutoPlay));
			});
			// Maps each MenuType to its control so later MenuFlag and AddMenu calls can find it.
			// This must be filled before ClearMenu at the end of Awake.
			_componentsByMenu.Add(MenuType.Home, GoHomeButton);
			_componentsByMenu.Add(MenuType.ChangeTable, ChangeTableButton);
			_componentsByMenu.Add(MenuType.AddTable, AddTableButton);
			_componentsByMenu.Add(MenuType.LeaveSeat, LeaveSeatButton);
			_componentsByMenu.Add(MenuType.LeaveTable, LeaveTableButton);
			_componentsByMenu.Add(MenuType.ReserveLeaveSeat, LeaveSeatToggle);
			_componentsByMenu.Add(MenuType.LeavePrivate, LeavePrivateButton);
			_componentsByMenu.Add(MenuType.Straddle, StraddleToggle);
			_componentsByMenu.Add(MenuType.Sitout, SitoutToggle);
			_componentsByMenu.Add(MenuType.AddOnToggle, AddOnToggle);
			_componentsByMenu.Add(MenuType.AddOn, AddOnButton);
			_componentsByMenu.Add(MenuType.Rebuy, RebuyButton);
			_componentsByMenu.Add(MenuType.AddChip, AddChipButton);
			// "Show all" expands both panels and scrolls to the top in addition to swapping in the
			// full list.
			HandHistoryShowAll.onClick.AsObservable().Subscribe(delegate
			{
				SetActiveFullHandHistory();
			}).AddTo(gameObject);
			OpenTableMenuButton.onClick.AsObservable().Subscribe(delegate
			{
				ToggleTableMenu();
			}).AddTo(gameObject);
			OpenTableFeatureButton.onClick.AsObservable().Subscribe(delegate
			{
				ToggleTableFeature();
			}).AddTo(gameObject);
			UserInfoButton.onClick.AsObservable().Subscribe(delegate
			{
				MessageBroker.Publish(new GameTableMenuEvent(MenuType.Profile));
			}).AddTo(gameObject);
			GoShopButton.onClick.AsObservable().Subscribe(delegate
			{
				MessageBroker.Publish(new GameTableMenuEvent(MenuType.GoShop));
			}).AddTo(gameObject);
			OptionButton.onClick.AsObservable().Subscribe(delegate
			{
				MessageBroker.Publish(new GameTableMenuEvent(MenuType.Option));
			}).AddTo(gameObject);
			LsstHandButton.onClick.AsObservable().Subscribe(delegate
			{
				MessageBroker.Publish(new GameTableMenuEvent(MenuType.LastHand));
			}).AddTo(gameObject);
			LossLimitsButton.onClick.AsObservable().Subscribe(delegate
			{
				MessageBroker.Publish(new GameTableMenuEvent(MenuType.LossLimits));
			}).AddTo(gameObject);
			AlrimiButton.onClick.AsObservable().Subscribe(delegate
			{
				MessageBroker.Publish(new GameTableMenuEvent(MenuType.TimeAlrimi));
			}).AddTo(gameObject);
			GoHomeButton.onClick.AsObservable().Subscribe(delegate
			{
				MessageBroker.Publish(new GameTableMenuEvent(MenuType.Home));
			}).AddTo(gameObject);
			ChangeTableButton.onClick.AsObservable().Subscribe(delegate
			{
				MessageBroker.Publish(new GameTableMenuEvent(MenuType.ChangeTable));
			}).AddTo(gameObject);
			AddTableButton.onClick.AsObservable().Subscribe(delegate
			{
				MessageBroker.Publish(new GameTableMenuEvent(MenuType.AddTable));
			}).AddTo(gameObject);
			LeaveSeatButton.onClick.AsObservable().Subscribe(delegate
			{
				MessageBroker.Publish(new GameTableMenuEvent(MenuType.LeaveSeat));
			}).AddTo(gameObject);
			LeaveTableButton.onClick.AsObservable().Subscribe(delegate
			{
				MessageBroker.Publish(new GameTableMenuEvent(MenuType.LeaveTable));
			}).AddTo(gameObject);
			LeavePrivateButton.onClick.AsObservable().Subscribe(delegate
			{
				MessageBroker.Publish(new GameTableMenuEvent(MenuType.LeavePrivate));
			}).AddTo(gameObject);
			AddOnButton.onClick.AsObservable().Subscribe(delegate
			{
				MessageBroker.Publish(new GameTableMenuEvent(MenuType.AddOn));
			}).AddTo(gameObject);
			RebuyButton.onClick.AsObservable().Subscribe(delegate
			{
				MessageBroker.Publish(new GameTableMenuEvent(MenuType.Rebuy));
			}).AddTo(gameObject);
			AddChipButton.onClick.AsObservable().Subscribe(delegate
			{
				MessageBroker.Publish(new GameTableMenuEvent(MenuType.AddChip));
			}).AddTo(gameObject);
			// Toggles publish their bool so listeners get the requested state, not just a click.
			LeaveSeatToggle.onValueChanged.AsObservable().Subscribe(delegate(bool isLeaveSeat)
			{
				MessageBroker.Publish(new GameTableMenuEvent(MenuType.ReserveLeaveSeat, isLeaveSeat));
			}).AddTo(gameObject);
			StraddleToggle.onValueChanged.AsObservable().Subscribe(delegate(bool isStraddle)
			{
				MessageBroker.Publish(new GameTableMenuEvent(MenuType.Straddle, isStraddle));
			}).AddTo(gameObject);
			SitoutToggle.onValueChanged.AsObservable().Subscribe(delegate(bool isSitOut)
			{
				MessageBroker.Publish(new GameTableMenuEvent(MenuType.Sitout, isSitOut));
			}).AddTo(gameObject);
			// Information buttons publish a separate event type keyed by FeatureTypes rather than
			// MenuType.
			StraddleInfomationButton.onClick.AsObservable().Subscribe(delegate
			{
				MessageBroker.Publish(new GameTableFeatureMenuEvent(FeatureTypes.Straddle));
			}).AddTo(gameObject);
			SitoutInfomationButton.onClick.AsObservable().Subscribe(delegate
			{
				MessageBroker.Publish(new GameTableFeatureMenuEvent(FeatureTypes.Sitout));
			}).AddTo(gameObject);
			AddOnToggleInfomationButton.onClick.AsObservable().Subscribe(delegate
			{
				MessageBroker.Publish(new GameTableFeatureMenuEvent(FeatureTypes.AddOnToggle));
			}).AddTo(gameObject);
			AddOnInfomationButton.onClick.AsObservable().Subscribe(delegate
			{
				MessageBroker.Publish(new GameTableFeatureMenuEvent(FeatureTypes.AddOnButton));
			}).AddTo(gameObject);
			RebuyInfomationButton.onClick.AsObservable().Subscribe(delegate
			{
				MessageBroker.Publish(new GameTableFeatureMenuEvent(FeatureTypes.Rebuy));
			}).AddTo(gameObject);
			// Runs last, after every control is registered in _componentsByMenu.
			ClearMenu();
		}

		private void Start()
		{
			// Read once in Start, so changes to EnableRegulation after startup are not reflected.
			RegulationButtons.SetActive(ManageObjectFacade.ClientConfigModel.EnableRegulation);
		}

		public override void Initialize()
		{
			// Dispose first so that calling Initialize again does not stack duplicate account and
			// level subscriptions.
			Dispose();
			_compositeDisposable = new CompositeDisposable();
			// ObserveEveryValueChanged polls every frame and emits only when the observed value
			// differs, so a new AccountViewModel reference triggers a refresh.
			ManageObjectFacade.HeroModel.AccountViewModel.ObserveEveryValueChanged(v => v.Value).Subscribe(delegate(AccountViewModel model)
			{
				AccountUpdated(model.NickName, model.AvatarId);
			}).AddTo(_compositeDisposable);
			ManageObjectFacade.HeroModel.Level.ObserveEveryValueChanged(v => v.Value).Subscribe(LevelUpdated).AddTo(_compositeDisposable);
			// UpdateItem is assigned before SetCount so the lists have a callback whenever they
			// render rows.
			HandHistorySimpleList.UpdateItem = HandHistoryUpdateItem;
			HandHistorySimpleList.SetCount(0);
			HandHistoryFullList.UpdateItem = HandHistoryUpdateItem;
			HandHistoryFullList.SetCount(0);
			SetActiveHandHistory(false);
			// Both setters run the collapse tween, restoring the panels to closed from whatever
			// padding they had.
			IsOpenTableMenu = false;
			IsOpenTableFeature = false;
			AutoPlay.Value = false;
			// AutoPlay is reset to off and hidden when the service provider reports a live
			// environment.
			AutoPlay.gameObject.SetActive(!NonMonoInstance<ServiceProvider>.Instance.IsLive);
		}

		public override void UpdateTableMenu(TableViewModel tableViewModel)
		{
			if (tableViewModel != null)
			{
				if (tableViewModel.IsTourney)
				{
					AddMenu(MenuType.Home, MenuType.LeaveTable);
				}
				else if (tableViewModel.IsDumpTable)
				{
					AddMenu(MenuType.Home, MenuType.LeaveTable);
				}
				else
				{
					AddMenu(MenuType.Home, MenuType.LeaveTable);
				}
				if (tableViewModel.IsPrivate)
				{
					BalanceImage.sprite = HomeGameBalanceSprite;
				}
				else
				{
					BalanceImage.sprite = RingGameBalanceSprite;
				}
				// Drops the previous table's balance, table-count and hand-history subscriptions
				// before binding to this table.
				DisposeTableViewModel();
				_tableViewModelDisposable = new CompositeDisposable();
				tableViewModel.UserBalanceByTableType.ObserveEveryValueChanged(v => v.Value).Subscribe(delegate(long balance)
				{
					// Private tables format the balance as virtual currency, and all others as
					// regular currency.
					BalanceUpdated((!tableViewModel.IsPrivate) ? StringTableHelper.CurrencyFormatString(balance, CurrencyFormat.All) : StringTableHelper.VirtualCurrencyFormatString(balance, CurrencyFormat.All));
					if (tableViewModel.IsPrivate)
					{
						BalanceTextColorUpdated(PrivateChipColor);
					}
					else if (tableViewModel.IsPublicGame)
					{
						BalanceTextColorUpdated(PublicChipColor);
					}
					else if (tableViewModel.IsTourney)
					{
						BalanceTextColorUpdated(TourneyChipColor);
					}
					else
					{
						BalanceTextColorUpdated(Color.white);
					}
				}).AddTo(_tableViewModelDisposable);
				// Only ring tables track the table count. Passing true makes ObserveCountChanged
				// emit the current count at once, so AddTable is flagged immediately and turns off
				// once OpenTableCount reaches MaxGameTableCount.
				if (tableViewModel.IsRing)
				{
					ManageObjectFacade.MultiTableManager.OpenedTableList.ObserveCountChanged(true).Subscribe(delegate
					{
						MenuFlag(MenuType.AddTable, ManageObjectFacade.MultiTableManager.OpenTableCount < Assets.TableData.MultiTableManager.MaxGameTableCount);
					}).AddTo(_tableViewModelDisposable);
				}
				// Without the initial-count flag, this fires only on later changes. The one-frame
				// throttle turns a burst of additions into one rebuild, which keeps only this
				// table's hands, sorted newest HandId first.
				ManageObjectFacade.HandHistoryManager.HandHistoryViewModels.ObserveCountChanged().ThrottleFrame(1, FrameCountType.Update).Subscribe(delegate
				{
					List<HandHistoryViewModel> handHistoryList = Enumerable.ToList(Enumerable.OrderByDescending(Enumerable.Where(ManageObjectFacade.HandHistoryManager.HandHistoryViewModels, (HandHistoryViewModel v) => v.TableId.Equals(tableViewModel.TableId)), x =>
					{
						return x.HandId;
					}));
					UpdateHandHistoryList(handHistoryList);
				}).AddTo(_tableViewModelDisposable);
			}
		}

		public override void UpdateTableMenu(PrivateTableViewModel privateTableViewModel)
		{
			// Non-owners also get LeavePrivate, and the reserve-leave toggle is reset for the new
			// private table.
			if (privateTableViewModel != null)
			{
				if (privateTableViewModel.IsOwner)
				{
					AddMenu(MenuType.Home, MenuType.LeaveTable);
				}
				else
				{
					AddMenu(MenuType.Home, MenuType.LeaveTable, MenuType.LeavePrivate);
				}
				LeaveSeatToggle.Value = false;
				DisposePrivateTableViewModel();
				_privateTableViewModelDisposable = new CompositeDisposable();
			}
		}

		public override void UpdateTableMenu(TourneyViewModel tourneyViewModel)
		{
			if (tourneyViewModel != null)
			{
				DisposeTourneyViewModel();
				_tourneyViewModelDisposable = new CompositeDisposable();
				// Rebuy and add-on availability is re-evaluated each time the local tourney player
				// reference changes.
				tourneyViewModel.LocalTourneyPlayer.ObserveEveryValueChanged(v => v.Value).Subscribe(delegate(TourneyPlayerViewModel tourneyPlayerViewModel)
				{
					UpdateTableMenu(tourneyViewModel, tourneyPlayerViewModel);
				}).AddTo(_tourneyViewModelDisposable);
			}
		}

		public override void UpdateTableMenu(TablePlayerViewModel localPlayerViewModel, TableViewModel tableViewModel = null)
		{
			// Old local-player subscriptions are always dropped, even when the new player is null.
			DisposeLocalPlayerViewModel();
			_localTablePlayerViewModelDisposable = new CompositeDisposable();
			// With no local player, every per-seat option is switched off and the feature panel is
			// hidden.
			if (localPlayerViewModel == null)
			{
				LeaveSeatToggle.Value = false;
				StraddleToggle.Value = false;
				SitoutToggle.Value = false;
				MenuFlag(MenuType.ReserveLeaveSeat, false);
				MenuFlag(MenuType.AddOn, false);
				MenuFlag(MenuType.Rebuy, false);
				MenuFlag(MenuType.Straddle, false);
				MenuFlag(MenuType.Sitout, false);
				MenuFlag(MenuType.AddChip, false);
				OpenTableFeatureButton.gameObject.SetActive(false);
				TableFeatureLayoutGroup.gameObject.SetActive(false);
			}
			else if (tableViewModel != null)
			{
				OpenTableFeatureButton.gameObject.SetActive(true);
				TableFeatureLayoutGroup.gameObject.SetActive(true);
				// Flags accumulate. Tourney turns on Sitout and AddOn, and other tables turn on
				// Straddle and AddChip. Private adds AddChip, non-ring adds Sitout, and a dump
				// table turns all of them off again. For example, a private non-tourney non-ring
				// table ends with Straddle, AddChip and Sitout on.
				if (tableViewModel.IsTourney)
				{
					MenuFlag(MenuType.Sitout, true);
					MenuFlag(MenuType.AddOn, true);
				}
				else
				{
					MenuFlag(MenuType.Straddle, true);
					MenuFlag(MenuType.AddChip, true);
				}
				if (tableViewModel.IsPrivate)
				{
					MenuFlag(MenuType.AddChip, true);
				}
				if (!tableViewModel.IsRing)
				{
					MenuFlag(MenuType.Sitout, true);
				}
				if (tableViewModel.IsDumpTable)
				{
					MenuFlag(MenuType.AddOn, false);
					MenuFlag(MenuType.Rebuy, false);
					MenuFlag(MenuType.Straddle, false);
					MenuFlag(MenuType.Sitout, false);
					MenuFlag(MenuType.AddChip, false);
					OpenTableFeatureButton.gameObject.SetActive(false);
					TableFeatureLayoutGroup.gameObject.SetActive(false);
				}
				localPlayerViewModel.IsSitOut.ObserveEveryValueChanged(v => v.Value).Subscribe(delegate(bool? isSitOut)
				{
					// A null IsSitOut counts as not sat out.
					SitoutToggle.Value = isSitOut.HasValue && isSitOut.Value;
					// Players who are sat out can always use the toggle; otherwise it is usable
					// only at tourney or private tables.
					bool interactable = localPlayerViewModel.IsPlayerSitOut || tableViewModel.IsTourney || tableViewModel.IsPrivate;
					SitoutToggle.Interactable = interactable;
				}).AddTo(_localTablePlayerViewModelDisposable);
			}
		}

		public override void UpdateTableMenu(TableActionViewModel tableActionViewModel)
		{
			base.UpdateTableMenu(tableActionViewModel);
			if (tableActionViewModel != null)
			{
				// Sitout becomes usable only while more than 60 seconds remain before kick-out; at
				// 60 or fewer it is disabled. Whichever of this and the IsSitOut subscription
				// emits last decides Interactable.
				tableActionViewModel.KickOutRemainingSeconds.ObserveEveryValueChanged(v => v.Value).Subscribe(delegate(int seconds)
				{
					SitoutToggle.Interactable = seconds > 60;
				}).AddTo(_tableActionViewModelDisposable);
			}
		}

		public override void LeaveTable()
		{
			base.LeaveTable();
			// Emptying the list matters because UpdateHandHistoryList only accepts lists longer
			// than the current one; a stale count would block the next table's history.
			_handHistoryList.Clear();
		}

		private void UpdateTableMenu(TourneyViewModel tourneyViewModel, TourneyPlayerViewModel tourneyPlayerViewModel)
		{
			// Rebuy and AddOn start off and are re-enabled only for a player who has not dropped
			// out.
			DeactivateRebuyAddOnMenu();
			if (tourneyViewModel != null && tourneyPlayerViewModel != null && !tourneyPlayerViewModel.IsDroppedOutByNotify.Value)
			{
				// If the player later drops out, both options are switched off again.
				tourneyPlayerViewModel.IsDroppedOutByNotify.ObserveEveryValueChanged(v => v.Value).Where(x => x).Subscribe(delegate
				{
					DeactivateRebuyAddOnMenu();
				}).AddTo(_tourneyViewModelDisposable);
				if (tourneyViewModel.IsRebuyTourney)
				{
					MenuFlag(MenuType.Rebuy, true);
					// When RebuyAllInTrigger turns true, a Rebuy event is published without a
					// click.
					tourneyPlayerViewModel.RebuyAllInTrigger.ObserveEveryValueChanged(v => v.Value).Where(x => x).Subscribe(delegate
					{
						MessageBroker.Publish(new GameTableMenuEvent(MenuType.Rebuy));
					}).AddTo(_tourneyViewModelDisposable);
				}
				else
				{
					MenuFlag(MenuType.Rebuy, false);
				}
				if (tourneyViewModel.IsAddOnTourney)
				{
					MenuFlag(MenuType.AddOn, true);
				}
				else
				{
					MenuFlag(MenuType.AddOn, false);
				}
			}
		}

		private void DeactivateRebuyAddOnMenu()
		{
			MenuFlag(MenuType.Rebuy, false);
			MenuFlag(MenuType.AddOn, false);
		}

		private void UpdateHandHistoryList(List<HandHistoryViewModel> handHistoryList)
		{
			// A list with the same or a smaller count is ignored, so only growth redraws the rows.
			if (handHistoryList != null && handHistoryList.Count > _handHistoryList.Count)
			{
				_handHistoryList.Clear();
				_handHistoryList = handHistoryList;
				HandHistorySimpleList.SetCount(handHistoryList.Count);
				HandHistoryFullList.SetCount(handHistoryList.Count);
				int t = handHistoryList.Count;
				for (int i = 0; i < t; i++)
				{
					// The list is newest-first, so Prev points to the newer neighbour and Next to
					// the older one, with 0 at either end. For HandIds [12, 11, 10], hand 11 gets
					// Prev 12 and Next 10, and hand 12 gets Prev 0.
					handHistoryList[i].PrevHandHistory = ((i > 0) ? handHistoryList[i - 1].HandId : 0);
					handHistoryList[i].NextHandHistory = ((i < handHistoryList.Count - 1) ? handHistoryList[i + 1].HandId : 0);
				}
			}
		}

		/// <summary>
		/// Row callback shared by both lists. It indexes _handHistoryList directly, so the row
		/// prefab must carry a UIItemHandHistory.
		/// </summary>
		private void HandHistoryUpdateItem(int index, GameObject go)
		{
			UIItemHandHistory component = go.GetComponent<UIItemHandHistory>();
			HandHistoryViewModel data = _handHistoryList[index];
			component.SetData(data);
		}

		private void SetActiveHandHistory(bool value)
		{
			// Exactly one of the two hand-history views is active at any time.
			FullHandHistory.SetActive(value);
			SimpleHandHistory.SetActive(!value);
		}

		private void SetActiveFullHandHistory()
		{
			SetActiveHandHistory(true);
			IsOpenTableMenu = true;
			IsOpenTableFeature = true;
			// A normalized Y of 1 scrolls the view to its top edge.
			ScrollView.normalizedPosition = new Vector2(0f, 1f);
		}

		private void AccountUpdated(string nickName, int avatarId, int lv = 1)
		{
			// A null nickname shows as empty text.
			NameText.text = nickName ?? string.Empty;
			AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(avatarId);
		}

		private void LevelUpdated(int lv)
		{
			// The level label is formatted from the "GameTableMenuViewLv" string-table entry.
			LvText.text = StringTableHelper.FromStringTable("GameTableMenuViewLv", lv);
		}

		private void BalanceUpdated(string balance)
		{
			BalanceText.text = balance;
		}

		private void BalanceTextColorUpdated(Color color)
		{
			BalanceText.color = color;
		}

		private void ToggleTableMenu()
		{
			IsOpenTableMenu = !IsOpenTableMenu;
			// The setter already resets to the simple list on close, so this also does it on open
			// and both directions end on the simple view.
			if (IsOpenTableMenu)
			{
				SetActiveHandHistory(false);
			}
		}

		private void ToggleTableFeature()
		{
			IsOpenTableFeature = !IsOpenTableFeature;
			if (IsOpenTableFeature)
			{
				SetActiveHandHistory(false);
			}
		}
	}
}
