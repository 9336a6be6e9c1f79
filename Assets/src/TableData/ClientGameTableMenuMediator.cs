/*
 * Connects a game table's view models to its menu views. Start loads one menu prefab, or three on
 * the TwoacePc project version, and subscribes to each view's message broker. It then binds to the
 * table, local player and buy-in reactive properties. A connection change re-initializes or clears
 * the menus, and the end of catch-up picks the local player out of PlayerViewModels and pushes it
 * to every loaded menu. Clicks and toggles from the menus are dispatched to popups, confirmation
 * alerts or protocol sends, and buy-in requests pass through BuyInViewModel, whose subscriber
 * either opens the buy-in popup or takes a seat directly.
 */
namespace Assets.TableData
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Assets.Scripts;
    using Assets.Scripts.Common;
    using Assets.Scripts.GameDataModels.PrivateTable;
    using Assets.Scripts.GameDataModels.Table;
    using Assets.Scripts.GameDataModels.Tourney;
    using Assets.Scripts.ManageObject;
    using Assets.Scripts.PrefabsSource;
    using Assets.Scripts.Services;
    using Assets.Scripts.UI;
    using Assets.Scripts.UI.Popup;
    using Assets.Scripts.UI.Popup.GameTable;
    using Assets.Scripts.UI.Popup.HandHistory;
    using Assets.Scripts.UI.Popup.Lobby;
    using Assets.Scripts.Util;
    using Weltador.Common;
    using UniRx;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using Random = System.Random;

    /// <summary>
    /// Start dereferences TableViewModel, BuyInViewModel and LocalPlayerViewModel, so those
    /// properties must be assigned before Unity calls Start, or the bindings throw.
    /// </summary>
    public class ClientGameTableMenuMediator : MonoBehaviour
    {
        /// <summary>
        /// Parent transform for the main menu prefab, which is loaded on every project version.
        /// </summary>
        public Transform MenuTransform;

        /// <summary>
        /// Parent for the left menu, which is used only on the TwoacePc version; otherwise
        /// TableMenuLeft stays null.
        /// </summary>
        public Transform LeftMenuTransform;

        /// <summary>
        /// Parent for the center menu, which is used only on the TwoacePc version; otherwise
        /// TableMenuCenter stays null.
        /// </summary>
        public Transform CenterMenuTransform;

        /// <summary>
        /// Set by the AutoPlay toggle in OnGameTableMenuEvent. NonSerialized keeps Unity from
        /// saving it with the scene or showing it in the inspector.
        /// </summary>
        [NonSerialized]
        public bool IsAutoPlay = false;

        /// <summary>
        /// The most recent buy-in popup opened by this mediator, either from BindBuyinViewModel or
        /// from OnAddChip. IsActiveSelfUIPopupBuyIn reads it.
        /// </summary>
        private UIPopupBuyIn _buyInPopup;

        /// <summary>
        /// Disposed and cleared by EmoticonMovingComplete whenever it holds a subscription.
        /// </summary>
        private IDisposable _emoticonMoving;

        /// <summary>
        /// Holds the IsCatchingUp subscription. The IsConnectTable subscription is tied to the
        /// GameObject instead, so disposing this composite does not stop that one.
        /// </summary>
        private CompositeDisposable _tableViewModelDisposable;

        /// <summary>
        /// Holds the subscription that forwards LocalPlayerViewModel changes to the menus.
        /// </summary>
        private CompositeDisposable _localPlayerViewModelDisposable;

        /// <summary>
        /// Holds the BuyInViewModel subscription. OnUnSubscribe does not dispose it, so it lasts
        /// until BindBuyinViewModel runs again.
        /// </summary>
        private CompositeDisposable _buyinViewModelDisposable;

        #region IClientGameTableViewModel

        /// <summary>
        /// The main menu view, created in Start. It is null if the prefab fails to load.
        /// </summary>
        public GameTableMenuViewBase TableMenu { get; private set; }

        /// <summary>
        /// Null unless the TwoacePc version loaded the left menu prefab. Every caller therefore
        /// null-checks it.
        /// </summary>
        public GameTableMenuViewBase TableMenuLeft { get; private set; }

        /// <summary>
        /// Null unless the TwoacePc version loaded the center menu prefab.
        /// </summary>
        public GameTableMenuViewBase TableMenuCenter { get; private set; }

        /// <summary>
        /// Its DealMeIn button is clicked programmatically when the sit-out toggle is turned off.
        /// </summary>
        public ClientGameTableActionButtonView ActionButtonView { get; set; }

        /// <summary>
        /// Shown and hidden by the Emoticon menu entry through its IsOpen flag.
        /// </summary>
        public ClientGameTableEmoticonView EmoticonView { get; set; }

        public TableViewModel TableViewModel { get; set; }

        public TableActionViewModel TableActionViewModel { get; set; }

        public PrivateTableViewModel PrivateTableViewModel { get; set; }

        public TourneyViewModel TourneyViewModel { get; set; }

        /// <summary>
        /// Searched by user id when catch-up ends, to find the hero's seat.
        /// </summary>
        public List<TablePlayerViewModel> PlayerViewModels { get; set; }

        /// <summary>
        /// Set to the hero's player model when catch-up ends. It can hold null when the hero is not
        /// seated, and the menus receive that null too.
        /// </summary>
        public ReactiveProperty<TablePlayerViewModel> LocalPlayerViewModel { get; set; }

        public SocketClientProtocolTableSender TableProtocolSender { get; set; }

        /// <summary>
        /// Setting a value, or force-notifying the same value, triggers the buy-in flow in
        /// BindBuyinViewModel.
        /// </summary>
        public ReactiveProperty<BuyInViewModel> BuyInViewModel { get; set; }

        #endregion

        /// <summary>
        /// On TwoacePc all three menus are built from their PC prefabs; every other version builds
        /// only the main menu. The buy-in binding comes before OnSubscribe because OnSubscribe's
        /// handlers can end up publishing to BuyInViewModel.
        /// </summary>
        private void Start()
        {
            if (NonMonoInstance<ServiceProvider>.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                TableMenu = GetLoadMenuView<GameTableMenuViewPC>("UI/GameTable/GameTableMenu", MenuTransform);
                TableMenuLeft = GetLoadMenuView<GameTableMenuLeftViewPC>("UI/GameTable/GameTableMenuLeft", LeftMenuTransform);
                TableMenuCenter = GetLoadMenuView<GameTableMenuCenterViewPC>("UI/GameTable/GameTableMenuCenter", CenterMenuTransform);
            }
            else
            {
                TableMenu = GetLoadMenuView<GameTableMenuView>("UI/GameTable/GameTableMenu", MenuTransform);
            }

            // A ReactiveProperty subscription gets the current value at once, so any non-null
            // BuyInViewModel already present starts the buy-in flow here.
            BindBuyinViewModel();
            OnSubscribe();
        }

        /// <summary>
        /// Releases the table and local player bindings. The broker subscriptions made in
        /// GetLoadMenuView end on their own with this GameObject.
        /// </summary>
        private void OnDestroy()
        {
            OnUnSubscribe();
        }

        /// <summary>
        /// Sends one auto-action flag change for the hero. isAdd true sets the flag and false
        /// clears it. The call is skipped when there is no local player yet, for example before
        /// catch-up finishes.
        /// </summary>
        public void DoAutoActionFlag(AutoActionFlag flag, bool isAdd)
        {
            if (LocalPlayerViewModel == null || LocalPlayerViewModel.Value == null)
                return;

            TableProtocolSender.SetAutoActionFlags(
                this.TableViewModel.TableId,
                this.LocalPlayerViewModel.Value.UserId.Value,
                flag,
                isAdd);
        }

        #region Game Table Menu loaded

        /// <summary>
        /// True only while a buy-in popup opened by this mediator exists and its GameObject is
        /// active.
        /// </summary>
        public bool IsActiveSelfUIPopupBuyIn
        {
            get { return _buyInPopup != null && _buyInPopup.gameObject.activeSelf; }
        }

        #endregion

        /// <summary>
        /// Both binders dispose their previous composite first, so calling this again replaces
        /// those subscriptions instead of stacking them. The IsConnectTable subscription is the
        /// exception.
        /// </summary>
        public void OnSubscribe()
        {
            BindTableViewModel();
            BindLocalPlayerViewModel();
        }

        public void OnUnSubscribe()
        {
            Dispose();
        }

        /// <summary>
        /// Disposes only the table and local player composites. The buy-in composite is left as it
        /// is.
        /// </summary>
        private void Dispose()
        {
            DisposeTableViewModel();
            DisposeLocalPlayerViewModel();
        }

        private void DisposeTableViewModel()
        {
            if (_tableViewModelDisposable != null)
            {
                _tableViewModelDisposable.Dispose();
                _tableViewModelDisposable = null;
            }
        }

        private void DisposeLocalPlayerViewModel()
        {
            if (_localPlayerViewModelDisposable != null)
            {
                _localPlayerViewModelDisposable.Dispose();
                _localPlayerViewModelDisposable = null;
            }
        }

        private void DisposeBuyinViewModel()
        {
            if (_buyinViewModelDisposable != null)
            {
                _buyinViewModelDisposable.Dispose();
                _buyinViewModelDisposable = null;
            }
        }

        /// <summary>
        /// ObserveEveryValueChanged polls the reactive value each frame and emits when it changes.
        /// A connect turns into a full menu refresh and a disconnect tells each menu to leave the
        /// table.
        /// </summary>
        private void BindTableViewModel()
        {
            DisposeTableViewModel();
            _tableViewModelDisposable = new CompositeDisposable();

            // AddTo(this.gameObject) ties this subscription to the GameObject's lifetime. A second
            // BindTableViewModel call therefore adds another connection subscription alongside
            // this one.
            this.TableViewModel.IsConnectTable
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(isConnectTable =>
                {
                    if (isConnectTable)
                    {
                        UpdateTableMenu();
                    }
                    else
                    {
                        LeaveTable();
                    }
                }).AddTo(this.gameObject);

            // Only the transition to "not catching up" is of interest. Until then the player list
            // may not reflect the hero's seat yet.
            TableViewModel.IsCatchingUp
                .ObserveEveryValueChanged(v => v.Value)
                .Where(v => v == false)
                .Subscribe(_ =>
                {
                    // List.Find returns null when no player matches the hero's user id, so a hero
                    // who is not seated sets LocalPlayerViewModel to null. The menus are then
                    // updated with null.
                    LocalPlayerViewModel.Value = PlayerViewModels.Find(model => ManageObjectFacade.HeroModel.UserId.Equals(model.UserId.Value));
                }).AddTo(_tableViewModelDisposable);
        }

        /// <summary>
        /// Each change of the local player, including a change to null, is passed to the
        /// single-argument UpdateTableMenu overload.
        /// </summary>
        private void BindLocalPlayerViewModel()
        {
            DisposeLocalPlayerViewModel();
            _localPlayerViewModelDisposable = new CompositeDisposable();

            LocalPlayerViewModel
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(UpdateTableMenu)
                .AddTo(_localPlayerViewModelDisposable);
        }

        /// <summary>
        /// Handles every buy-in request. A null value, such as the initial state, is ignored.
        /// </summary>
        private void BindBuyinViewModel()
        {
            DisposeBuyinViewModel();
            _buyinViewModelDisposable = new CompositeDisposable();

            BuyInViewModel.Subscribe(param =>
            {
                if (param != null)
                {
                    // When the stake allows a range of buy-ins, the user picks an amount in the
                    // popup.
                    if (!TableViewModel.Stake.MinBuyIn.Equals(TableViewModel.Stake.MaxBuyIn))
                    {
                        // The popup receives the request together with the sender and table model,
                        // so it can send the seat or chip request itself.
                        this._buyInPopup = ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.BuyIn, this.gameObject, param.Request, param.TableSender, param.TableViewModel) as UIPopupBuyIn;
                    }
                    else
                    {
                        // A fixed buy-in (MinBuyIn equal to MaxBuyIn) leaves nothing to choose, so
                        // the seat is taken right away at that amount with PostBlinds set. For
                        // example, with a stake of 100/100 the hero sits with 100 chips without
                        // seeing a popup.
                        TableProtocolSender.TakeSeat(
                            TableViewModel.TableId,
                            ManageObjectFacade.HeroModel.UserId,
                            param.Request.SeatIndex,
                            TableViewModel.Stake.MinBuyIn,
                            AutoActionFlag.PostBlinds,
                            null);
                    }
                }
            }).AddTo(_buyinViewModelDisposable);
        }

        /// <summary>
        /// Full refresh after a connect. Each loaded menu runs Initialize and then receives the
        /// table, private table, tourney and action models in that order. The private and tourney
        /// models may be null on tables of other kinds.
        /// </summary>
        private void UpdateTableMenu()
        {
            if (TableMenu != null)
            {
                TableMenu.Initialize();
                TableMenu.UpdateTableMenu(TableViewModel);
                TableMenu.UpdateTableMenu(PrivateTableViewModel);
                TableMenu.UpdateTableMenu(TourneyViewModel);
                TableMenu.UpdateTableMenu(TableActionViewModel);
            }

            if (TableMenuLeft != null)
            {
                TableMenuLeft.Initialize();
                TableMenuLeft.UpdateTableMenu(TableViewModel);
                TableMenuLeft.UpdateTableMenu(PrivateTableViewModel);
                TableMenuLeft.UpdateTableMenu(TourneyViewModel);
                TableMenuLeft.UpdateTableMenu(TableActionViewModel);
            }

            if (TableMenuCenter != null)
            {
                TableMenuCenter.Initialize();
                TableMenuCenter.UpdateTableMenu(TableViewModel);
                TableMenuCenter.UpdateTableMenu(PrivateTableViewModel);
                TableMenuCenter.UpdateTableMenu(TourneyViewModel);
                TableMenuCenter.UpdateTableMenu(TableActionViewModel);
            }
        }

        /// <summary>
        /// Lighter refresh used when only the local player changes. Each menu gets the player,
        /// which can be null, together with the table model.
        /// </summary>
        private void UpdateTableMenu(TablePlayerViewModel localPlayerViewModel)
        {
            if (TableMenu != null)
            {
                TableMenu.UpdateTableMenu(localPlayerViewModel, TableViewModel);
            }

            if (TableMenuLeft != null)
            {
                TableMenuLeft.UpdateTableMenu(localPlayerViewModel, TableViewModel);
            }

            if (TableMenuCenter != null)
            {
                TableMenuCenter.UpdateTableMenu(localPlayerViewModel, TableViewModel);
            }
        }

        /// <summary>
        /// Runs when IsConnectTable becomes false and forwards to every menu that was loaded.
        /// </summary>
        private void LeaveTable()
        {
            if (TableMenu != null)
            {
                TableMenu.LeaveTable();
            }

            if (TableMenuLeft != null)
            {
                TableMenuLeft.LeaveTable();
            }

            if (TableMenuCenter != null)
            {
                TableMenuCenter.LeaveTable();
            }
        }

        /// <summary>
        /// Drops any pending emoticon subscription. The view is deactivated only if it is already
        /// marked closed, so callers must set IsOpen before calling if they want it to stay
        /// visible.
        /// </summary>
        private void EmoticonMovingComplete()
        {
            if (_emoticonMoving != null)
            {
                _emoticonMoving.Dispose();
                _emoticonMoving = null;
            }

            if (!EmoticonView.IsOpen)
            {
                EmoticonView.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Handles plain menu clicks. Toggle events come in through the bool? overload and reach
        /// this one only when their value is null.
        /// </summary>
        private void OnGameTableMenuEvent(MenuType type)
        {
            if (type.Equals(MenuType.None))
            {
                return;
            }

            switch (type)
            {
                // Switches the lobby sub-page to the main Home tab before changing the flow to the
                // lobby.
                case MenuType.Home:
                    MessageBroker.Default.Publish(new SubLobbyPageInfo(SubLobbyPage.Main, SubPageMain.SubMainTab.Home));
                    ManageObjectFacade.FlowManager.Change(PopupStyle.Lobby, LobbyName.Home);
                    break;
                case MenuType.LeaveTable:
                    ManageObjectFacade.MultiTableManager.LeaveTable(TableViewModel.TableId);
                    break;
                case MenuType.Option:
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Option);
                    break;
                // Toggles the emoticon panel. When closing, EmoticonMovingComplete runs while
                // IsOpen is still true, so the view is not deactivated here. When opening, the
                // view is activated and marked open before the call, so it stays visible.
                case MenuType.Emoticon:
                    if (EmoticonView.IsOpen)
                    {
                        EmoticonMovingComplete();
                        EmoticonView.IsOpen = false;
                    }
                    else
                    {
                        EmoticonView.gameObject.SetActive(true);
                        EmoticonView.IsOpen = true;
                        EmoticonMovingComplete();
                    }
                    break;
                // Opens one more cash game with the same table type and stake. On a tourney table
                // the click is ignored.
                case MenuType.AddTable:
                    var table = ManageObjectFacade.MultiTableManager.FindTableByTableId(TableViewModel.TableId);
                    if (table.TableViewModel.IsTourney)
                    {
                        return;
                    }

                    ManageObjectFacade.MultiTableManager.JoinCashGame(
                        table.TableViewModel.TableType.Id,
                        table.TableViewModel.Stake);
                    break;
                case MenuType.LeaveSeat:
                    TableProtocolSender.LeaveSeat(TableViewModel.TableId, ManageObjectFacade.HeroModel.UserId);
                    break;
                // Asks for confirmation first. The private table is left only when the player
                // presses Ok; any other button does nothing.
                case MenuType.LeavePrivate:
                    SystemAlert.SetMessage(
                        "ButtonLeave",
                        "PrivateTableLeaveMember",
                        ButtonType.All,
                        new []{"ButtonCancel", "ButtonLeave"},
                        (buttonType, isTimeOut) =>
                        {
                            if (buttonType == ButtonType.Ok)
                                ManageObjectFacade.MultiTableManager.LeavePrivateButton(TableViewModel.TableId);
                        }).SetDialog(DialogType.Modal, gameObject);
                    break;
                case MenuType.HandHistory:
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.HandHistoryList, this.gameObject, TableViewModel.TableId);
                    break;
                case MenuType.Rebuy:
                    OnRebuy();
                    break;
                case MenuType.AddOn:
                    OnAddOn();
                    break;
                case MenuType.AddChip:
                    OnAddChip();
                    break;
                case MenuType.TourneyLobby:
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.TourneyInfo, this.TourneyViewModel);
                    break;
                case MenuType.TourneyInfo:
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Tournament, this.gameObject, this.TourneyViewModel);
                    break;
                case MenuType.HomeGameSettings:
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.HostSettings, this.gameObject, TableViewModel.TableId, TableProtocolSender, PlayerViewModels);
                    break;
                case MenuType.HomeGameMembers:
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PrivateTableMemberList, this.gameObject, PrivateTableViewModel);
                    break;
                case MenuType.Profile:
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Profile);
                    break;
                case MenuType.GoShop:
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Shop);
                    break;
                case MenuType.LossLimits:
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.LossLimits, ManageObjectFacade.HeroModel.UserId, TableViewModel.TableId, TableProtocolSender);
                    break;
                case MenuType.TimeAlrimi:
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.TimeAlrimi, TableViewModel.AlrimiTimeInterval);
                    break;
                // Picks this table's hand history with the highest HandId. For example, hands 12,
                // 15 and 13 for this table give 15. With no history for the table, FirstOrDefault
                // returns null and an alert is shown instead.
                case MenuType.LastHand:
                    var listHandHistory = ManageObjectFacade.HandHistoryManager.HandHistoryViewModels
                        .Where(v => v.TableId.Equals(TableViewModel.TableId))
                        .ToList()
                        .OrderByDescending(viewModel => viewModel.HandId)
                        .ToList().FirstOrDefault();

                    if (listHandHistory == null)
                    {
                        SystemAlert.SetMessage("Last Hand", "ClientErrorNotFoundLastHandInfo", ButtonType.Ok).SetDialog(DialogType.Modal, this.gameObject);
                    }
                    else
                    {
                        ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.HandHistory, listHandHistory);
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles toggle events. A null value means the event was a plain click and goes to the
        /// single-argument overload. Otherwise the value is the new checkbox state.
        /// </summary>
        private void OnGameTableMenuEvent(MenuType type, bool? value)
        {
            if (value == null)
            {
                OnGameTableMenuEvent(type);
                return;
            }

            var checkBox = (bool)value;

            if (type.Equals(MenuType.None))
            {
                return;
            }

            switch (type)
            {
                // Tourneys sit out from the next blind and cash games from the next hand. The flag
                // is set or cleared according to the checkbox.
                case MenuType.Sitout:
                    DoAutoActionFlag(
                        TableViewModel.IsTourney
                            ? AutoActionFlag.SitOutNextBlind
                            : AutoActionFlag.SitOutNextHand,
                        checkBox);

                    // NOTE : Turning sit out on needs nothing more, so stop here
                    if (checkBox || TableViewModel.IsTourney || LocalPlayerViewModel.Value == null)
                    {
                        return;
                    }

                    // On a private table, coming back with less than two big blinds needs more
                    // chips. For example, with a big blind of 10 a stack of 15 triggers the check
                    // and a stack of 20 does not.
                    if (TableViewModel.IsPrivate && PrivateTableViewModel != null)
                    {
                        if (LocalPlayerViewModel.Value.Stack.Value < PrivateTableViewModel.Stake.BigBlind * 2)
                        {
                            // With no member record, or member chips below MinBuyIn, an alert is
                            // shown and the method returns, so DealMeIn is not clicked.
                            if (PrivateTableViewModel.LocalMember.Value == null || PrivateTableViewModel.LocalMember.Value.MemberChips < PrivateTableViewModel.Stake.MinBuyIn)
                            {
                                SystemAlert.SetMessage("AlertLabel", "PrivateTableNotEnoughBalance", ButtonType.Ok).SetDialog(DialogType.Modal, gameObject);
                                return;
                            }
                            else
                            {
                                var myChips = PrivateTableViewModel.LocalMember.Value.MemberChips;
                                if (myChips < PrivateTableViewModel.Stake.MinBuyIn)
                                {
                                    SystemAlert.SetMessage("AlertLabel", StringTableHelper.FromStringTableKey(UnityClientError.ErrorNotEnoughBalance), ButtonType.Ok).SetDialog(DialogType.Modal, gameObject);
                                }
                                else
                                {
                                    // An unlimited MaxBuyIn of -1 allows up to all the member
                                    // chips, but never less than the minimum. For example, min
                                    // 100, max -1 and 500 chips give a range of 100 to 500, while
                                    // a max of 300 with 500 chips gives 300.
                                    var _minValue = PrivateTableViewModel.Stake.MinBuyIn;
                                    var _maxValue = PrivateTableViewModel.Stake.MaxBuyIn == -1
                                        ? Math.Max(_minValue, myChips)
                                        : Math.Min(TableViewModel.Stake.MaxBuyIn, myChips);

                                    var request = new PopupBuyInRequest
                                    {
                                        TableId = PrivateTableViewModel.Id,
                                        TableTypeId = PrivateTableViewModel.TableForLobby.TableType.Id,
                                        BuyinType = UIPopupBuyIn.BuyinType.AddChip,
                                        UserBalance = myChips,
                                        MaxValue = _maxValue,
                                        MinValue = _minValue
                                    };

                                    // SetValueAndForceNotify fires the BuyInViewModel subscriber
                                    // even if an equal value is already stored. This sends the
                                    // request through BindBuyinViewModel, which opens the popup or
                                    // seats directly.
                                    BuyInViewModel.SetValueAndForceNotify(new BuyInViewModel
                                    {
                                        Request = request,
                                        TableSender = TableProtocolSender,
                                        TableViewModel = TableViewModel
                                    });
                                }
                            }
                        }
                    }

                    // Reached when a cash-game player turns sit-out off, including right after a
                    // private-table top-up request. The deal-me-in button click is simulated.
                    ActionButtonView.DealMeIn.onClick.Invoke();
                    break;
                // Sends the straddle flag to the server and also mirrors the choice on the local
                // player model right away.
                case MenuType.Straddle:
                    DoAutoActionFlag(AutoActionFlag.PostStraddle, checkBox);

                    if (LocalPlayerViewModel != null && LocalPlayerViewModel.Value != null)
                    {
                        LocalPlayerViewModel.Value.IsStraddle.Value = checkBox;
                    }
                    break;
                case MenuType.ReserveLeaveSeat:
                    DoAutoActionFlag(AutoActionFlag.LeaveSeatNextHand, checkBox);
                    break;
                case MenuType.AutoPlay:
                    this.IsAutoPlay = checkBox;
                    break;
            }
        }

        /// <summary>
        /// Plain clicks on the listed feature types open a description popup for that feature.
        /// Other types do nothing.
        /// </summary>
        private void OnGameTableFeatureTypesEvent(FeatureTypes type)
        {
            if (type.Equals(FeatureTypes.None))
            {
                return;
            }

            switch (type)
            {
                case FeatureTypes.Straddle:
                case FeatureTypes.Sitout:
                case FeatureTypes.AddOnToggle:
                case FeatureTypes.AddOnButton:
                case FeatureTypes.Rebuy:
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.TableFeatureDesc, type);
                    break;
            }
        }

        /// <summary>
        /// For feature toggles, only a null value, meaning a plain click, leads to an action.
        /// </summary>
        private void OnGameTableFeatureTypesEvent(FeatureTypes type, bool? value)
        {
            if (value == null)
            {
                OnGameTableFeatureTypesEvent(type);
                return;
            }

            var checkBox = (bool)value;

            if (type.Equals(FeatureTypes.None))
            {
                return;
            }
        }

        /// <summary>
        /// No action menu type triggers any action here.
        /// </summary>
        private void OnGameTableActionMenuEvent(ActionMenuType type)
        {
            if (type.Equals(ActionMenuType.None))
            {
                return;
            }
        }

        private void OnGameTableActionMenuEvent(ActionMenuType type, bool? value)
        {
            if (value == null)
            {
                OnGameTableActionMenuEvent(type);
                return;
            }

            var checkBox = (bool)value;

            if (type.Equals(ActionMenuType.None))
            {
                return;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and each failure shows its own alert and stops. The order
        /// is: a pending add-on, a blind level below the add-on window, a level past it, an add-on
        /// already used, and a balance below AddOnAmount. Nothing happens without a tourney model
        /// or a local tourney player.
        /// </summary>
        private void OnAddOn()
        {
            if (TourneyViewModel == null || TourneyViewModel.LocalTourneyPlayer.Value == null)
                return;

            if (TourneyViewModel.AddOnRequested.Value)
            {
                SystemAlert.SetMessage(
                        "TourneyTitle",
                        "ClientErrorTourneyPlayerAlreadyAddedOn",
                        ButtonType.Ok).SetDialog(DialogType.Modal, this.gameObject);

                return;
            }

            if (TourneyViewModel.IsAddOnUnderLevel())
            {
                SystemAlert.SetMessage(
                        "TourneyTitle",
                        "ImpossibleBlindLevel",
                        ButtonType.Ok).SetDialog(DialogType.Modal, this.gameObject);

                return;
            }

            if (TourneyViewModel.IsAddOnOverLevel())
            {
                SystemAlert.SetMessage(
                        "TourneyTitle",
                        "ClientErrorTourneyIsNotAddonPeriod",
                        ButtonType.Ok).SetDialog(DialogType.Modal, this.gameObject);

                return;
            }

            if (TourneyViewModel.IsAlreadyAddOn)
            {
                SystemAlert.SetMessage(
                        "TourneyTitle",
                        "ClientErrorTourneyPlayerAlreadyAddedOn",
                        ButtonType.Ok).SetDialog(DialogType.Modal, this.gameObject);

                return;
            }

            if (TourneyViewModel.AddOnAmount > ManageObjectFacade.HeroModel.Balance.Value)
            {
                SystemAlert.SetMessage(
                    "TourneyTitle",
                    "NotEnoughMoney",
                    ButtonType.Ok).SetDialog(DialogType.Modal, gameObject);
                return;
            }

            // The confirmation shows the contracted cost and chip amounts. Only Ok marks the
            // add-on as requested before sending it, which makes a second click hit the first
            // check above.
            SystemAlert.SetMessage(
                "TourneyTitle",
                "TourneyAddonContent",
                new object[]
                {
                    StringTableHelper.CurrencyFormatString(
                        this.TourneyViewModel.AddOnAmount,
                        CurrencyFormat.Contraction),
                    StringTableHelper.VirtualCurrencyFormatString(
                        this.TourneyViewModel.AddOnChips,
                        CurrencyFormat.Contraction)
                },
                ButtonType.All,
                (buttonType, isTimeOut) =>
                {
                    if (buttonType == ButtonType.Ok)
                    {
                        TourneyViewModel.AddOnRequested.Value = true;

                        TableProtocolSender.TourneyAddOn(
                            TableViewModel.TableId,
                            this.TourneyViewModel.TourneyId,
                            this.TourneyViewModel.LocalTourneyPlayer.Value.UserId);
                    }
                }).SetDialog(DialogType.Modal, gameObject);
        }

        /// <summary>
        /// Validates a rebuy in order: no pending rebuy, inside the rebuy period, rebuys remaining
        /// unless the tourney is unlimited, chips not above the starting stack, and enough balance.
        /// It then asks for confirmation with a timeout.
        /// </summary>
        private void OnRebuy()
        {
            if (TourneyViewModel == null || TourneyViewModel.LocalTourneyPlayer.Value == null)
                return;

            if (TourneyViewModel.RebuyRequested.Value)
            {
                SystemAlert.SetMessage(
                        "TourneyTitle",
                        "ClientErrorTourneyAlreadyExistingPendingRebuy",
                        ButtonType.Ok).SetDialog(DialogType.Modal, this.gameObject);

                return;
            }

            if (!this.TourneyViewModel.IsRebuyLevel())
            {
                SystemAlert.SetMessage(
                       "TourneyTitle",
                       "ClientErrorTourneyIsNotRebuyPeriod",
                       ButtonType.Ok).SetDialog(DialogType.Modal, this.gameObject);

                return;
            }

            if (!this.TourneyViewModel.IsUnlimitedRebuyTourney 
                && TourneyViewModel.LocalTourneyPlayer.Value.RemainingRebuyCount.Value == 0)
            {
                SystemAlert.SetMessage(
                        "TourneyTitle",
                        "ClientErrorTourneyPlayerNoRemainingRebuy",
                        ButtonType.Ok).SetDialog(DialogType.Modal, this.gameObject);

                return;
            }

            // Chips already in the bet pile count toward the stack. For example, a stack of 800
            // plus a bet of 300 is 1100, which blocks a rebuy when StartingChips is 1000.
            var totalStack = 
                this.LocalPlayerViewModel.Value.Stack.Value + 
                this.LocalPlayerViewModel.Value.BetPileViewModel.Amount.Value;

            if (totalStack > TourneyViewModel.StartingChips)
            {
                SystemAlert.SetMessage(
                        "TourneyTitle",
                        "ClientErrorTourneyChipsAreMuchThanStartingChips",
                        ButtonType.Ok).SetDialog(DialogType.Modal, this.gameObject);

                return;
            }
            
            if (TourneyViewModel.RebuyAmount > ManageObjectFacade.HeroModel.Balance.Value)
            {
                SystemAlert.SetMessage(
                    "TourneyTitle",
                    "NotEnoughMoney",
                    ButtonType.Ok).SetDialog(DialogType.Modal, gameObject);
                return;
            }

            // The remaining-count slot shows the localized unlimited label instead of a number on
            // unlimited tourneys.
            var displayNumberOfTimesUseAreLeft = TourneyViewModel.IsUnlimitedRebuyTourney
                ? StringTableHelper.FromStringTable("UIItemTourneyUnlimited")
                : TourneyViewModel.LocalTourneyPlayer.Value.RemainingRebuyCount.Value.ToString();
          
            SystemAlert.SetMessage(
                "TourneyTitle",
                "TourneyRebuyContent",
                new object[]
                {
                    StringTableHelper.CurrencyFormatString(TourneyViewModel.RebuyAmount, CurrencyFormat.Contraction),
                    StringTableHelper.VirtualCurrencyFormatString(TourneyViewModel.RebuyChips, CurrencyFormat.Contraction),
                    displayNumberOfTimesUseAreLeft
                },
                ButtonType.All,
                TimeSpan.FromSeconds(TourneyViewModel.RebuyWaitTime),
                (buttonType, isTimeOut) =>
                {
                    // When the all-in trigger is set and the player did not press Ok, a rebuy is
                    // still sent with the last argument true, but only if the dialog did not time
                    // out and the player has not dropped out. The trigger is cleared either way.
                    if (buttonType != ButtonType.Ok && this.TourneyViewModel.LocalTourneyPlayer.Value.RebuyAllInTrigger.Value)
                    {
                        if (!isTimeOut && !TourneyViewModel.IsDroppedOut.Value)
                        {
                            TableProtocolSender.TourneyRebuy(
                                TableViewModel.TableId, 
                                TourneyViewModel.TourneyId, 
                                TourneyViewModel.LocalTourneyPlayer.Value.UserId,
                                true);
                        }

                        TourneyViewModel.LocalTourneyPlayer.Value.RebuyAllInTrigger.Value = false;
                        return;
                    }

                    if (buttonType != ButtonType.Ok)
                    {
                        return;
                    }

                    // Marking the rebuy as requested before sending makes any repeated click fail
                    // the pending-rebuy check. Nothing is sent if the player has dropped out
                    // meanwhile.
                    TourneyViewModel.RebuyRequested.Value = true;
                    TourneyViewModel.LocalTourneyPlayer.Value.RebuyAllInTrigger.Value = false;

                    if (!TourneyViewModel.IsDroppedOut.Value)
                    {
                        TableProtocolSender.TourneyRebuy(
                            TableViewModel.TableId,
                            TourneyViewModel.TourneyId,
                            TourneyViewModel.LocalTourneyPlayer.Value.UserId,
                            false);
                    }
                },
                SystemAlertType.TourneyRebuy).SetDialog(DialogType.Modal, gameObject);
        }

        /// <summary>
        /// The balance comes from the private member's chips on a private table and from the hero's
        /// account balance otherwise. Both LocalMember and LocalPlayerViewModel are dereferenced
        /// without null checks, so they must be set.
        /// </summary>
        private void OnAddChip()
        {
            var myChips = TableViewModel.IsPrivate
                ? PrivateTableViewModel.LocalMember.Value.MemberChips
                : ManageObjectFacade.HeroModel.Balance.Value;
            
            var tableChip = LocalPlayerViewModel.Value.Stack.Value + LocalPlayerViewModel.Value.BetPileViewModel.Amount.Value;

            // At least two big blinds must be available to add. For example, with a big blind of
            // 10 a balance of 19 is refused and 20 is accepted.
            if (TableViewModel.Stake.BigBlind * 2 > myChips)
            {
                SystemAlert.SetMessage("AlertLabel", StringTableHelper.FromStringTableKey(UnityClientError.ErrorNotEnoughBalance), ButtonType.Ok).SetDialog(DialogType.Modal, gameObject);
                return;
            }

            // With a capped table (MaxBuyIn not -1), a player whose stack plus bet already reaches
            // the cap cannot add chips.
            if (TableViewModel.Stake.MaxBuyIn != -1 && tableChip >= TableViewModel.Stake.MaxBuyIn)
            { 
                SystemAlert.SetMessage("AlertLabel", StringTableHelper.FromStringTableKey(UnityClientError.ErrorAlreadyHaveEnoughChips), ButtonType.Ok).SetDialog(DialogType.Modal, gameObject);
                return;
            }

            // The minimum addition is one small blind. The maximum is the room left under the cap,
            // limited by the balance. For example, a cap of 1000 and 700 on the table leave 300 of
            // room, and a balance of 250 then makes the maximum 250. Uncapped tables allow the
            // whole balance, but never less than the minimum.
            var _minValue = TableViewModel.Stake.SmallBlind;
            var _maxValue = TableViewModel.Stake.MaxBuyIn == -1
                ? Math.Max(_minValue, myChips)
                : Math.Min(TableViewModel.Stake.MaxBuyIn - tableChip, myChips);

            var request = new PopupBuyInRequest
            {
                TableId = TableViewModel.TableId,
                TableTypeId = TableViewModel.TableType.Id,
                BuyinType = UIPopupBuyIn.BuyinType.AddChip,
                UserBalance = myChips,
                MinValue = _minValue,
                MaxValue = _maxValue
            };

            this._buyInPopup = ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.BuyIn, this.gameObject, request, TableProtocolSender, TableViewModel) as UIPopupBuyIn;
        }

        /// <summary>
        /// Loads and instantiates a menu prefab under the given parent. It returns null when the
        /// resource is missing, which is why the menu properties may be null.
        /// </summary>
        private T GetLoadMenuView<T>(string path, Transform transformParent) where T : GameTableMenuViewBase
        {
            var obj = ResourcesLoadExtensions.Load(path) as GameObject;
            if (obj == null)
            {
                return null;
            }

            // The clone takes the prefab's name, which avoids Unity's "(Clone)" suffix.
            var gameObject = Instantiate(obj);
            gameObject.transform.SetParent(transformParent);
            gameObject.name = obj.name;

            // Resets scale and position and zeroes both offsets, so the menu fills its parent's
            // anchored area whatever the prefab saved.
            var rect = gameObject.GetComponent<RectTransform>();
            rect.localScale = Vector3.one;
            rect.localPosition = Vector3.zero;
            rect.offsetMin = new Vector2(0f, 0f);
            rect.offsetMax = new Vector2(0f, 0f);

            var view = gameObject.GetComponent<T>();
            // The menu, toggle, feature and action event streams all end when this mediator's
            // GameObject is destroyed, not when the view is.
            view.MessageBroker.Receive<GameTableMenuEvent>()
                .Subscribe(model => { OnGameTableMenuEvent(model.Type, model.Value); }).AddTo(this.gameObject);

            view.MessageBroker.Receive<GameTableFeatureMenuEvent>()
                .Subscribe(model => { OnGameTableFeatureTypesEvent(model.Type, model.Value); }).AddTo(this.gameObject);

            view.MessageBroker.Receive<GameTableActionMenuEvent>()
                .Subscribe(model => { OnGameTableActionMenuEvent(model.Type, model.Value); }).AddTo(this.gameObject);

            return view;
        }

    }
}
