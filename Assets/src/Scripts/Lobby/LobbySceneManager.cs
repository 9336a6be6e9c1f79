/*
 * Sets up the lobby scene on Awake and binds every session reply and push the lobby handles. Awake
 * activates the shared objects and points the lobby at Home. It binds the handlers and sends the
 * lobby's first requests, or defers them behind the nickname popup. Only then does it set
 * IsLockNetworkTask and start a 10-second ping timer. Each handler reaches its target through
 * ManageObjectFacade when the message arrives and writes into models, services or popups; failed
 * results mostly show a modal alert naming the result code. Subclasses may replace InitLobbyScene
 * and InitializeLobby.
 */
using System;
using System.Linq;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Network.Tcp.Socket;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.Services.HealthCheck;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol;
using Norsatix.Services.Protocol.Account;
using Norsatix.Services.Protocol.GameTable;
using UniRx;
using UnityEngine;
using Weltador.Client.Protocol.Enum;
using Weltador.Common;

namespace Assets.Scripts.Lobby
{
    /// <summary>
    /// Root of the lobby scene. The mobile SceneLobby holds this class itself; the PC build holds
    /// PcLobbySceneManager, which waits for the config and the login and overrides the set-up.
    /// The login pauses the session connector (IsLockNetworkTask false) before loading the scene,
    /// so the session replies are bound here first, the lobby requests go out, and then dispatch
    /// resumes.
    /// </summary>
    public class LobbySceneManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake before any Bind or Notify call; those helpers dereference it, so
        /// binding must come after it.
        /// </summary>
        protected SocketConnector SessionSocketConnector;

        /// <summary>
        /// Session keepalive: a ping every 10 s, carrying how long the previous Ping call took.
        /// </summary>
        protected readonly StatusCheckTimer _statusCheckTimer = new StatusCheckTimer();
        /// <summary>
        /// Milliseconds the previous Ping call took, sent with the next ping; it is 0 for the first
        /// ping.
        /// </summary>
        protected int _lastPingTime;

        /// <summary>
        /// Only the OK button quits; any other button or a time-out closes the dialog and does
        /// nothing else.
        /// </summary>
        public static void QuitApplicationAsk()
        {
            SystemAlert.SetMessage("AskCloseLobbyTitle", "AskCloseLobby", ButtonType.All, (string[])null,
                (type, isTimeOut) =>
                {
                    if (type.Equals(ButtonType.Ok))
                    {
                        Application.Quit();
                    }
                }).SetDialog(DialogType.Modal);
        }

        private void Awake()
        {
            ManageObjectFacade.ActiveGlobalObjects();
            // Virtual, so a subclass can change which lobby objects are activated here.
            InitLobbyScene();
            ManageObjectFacade.LobbyViewModel.CurrentLobby.Value = LobbyName.Home;
            ManageObjectFacade.FlowManager.Change(PopupStyle.Lobby);

            // The handlers are bound before any request goes out, so replies to InitializeLobby's
            // requests find their handlers.
            SessionSocketConnector = SocketConnectorBuilder.GetSessionSocketConnector();
            BindProtocols();
            BindNotifyProtocols();

            // As on PC: a user without a nickname sets it first, and that popup then calls
            // InitializeLobby.
            if (string.IsNullOrEmpty(ManageObjectFacade.HeroModel.NickName))
            {
                // Deferred one frame, with InitializeLobby passed as the popup's callback, so the
                // lobby requests go out only after the nickname step.
                Observable.NextFrame().Subscribe(_ => ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PersonalSetting, UIPopupPersonalSetting.SettingType.Inceptive, (Action)InitializeLobby)).AddTo(gameObject);
            }
            else
            {
                InitializeLobby();
            }

            // Set only after the handlers are bound and the first requests are sent, the order the
            // class summary describes for resuming dispatch.
            SessionSocketConnector.IsLockNetworkTask = true;
            // First tick after 0 ms, then one every 10,000 ms until OnDestroy stops it.
            _statusCheckTimer.Start(0, 10 * 1000);
            _statusCheckTimer.TimerEvent += (timer, o) =>
            {
                long now = DateTime.UtcNow.Ticks;
                SocketClientProtocolSender.Instance.Ping(_lastPingTime);
                // A tick is 100 ns, so dividing the elapsed ticks by 10,000 gives milliseconds: a
                // Ping call that took 25,000 ticks records 2 ms, with the fraction truncated.
                _lastPingTime = (int)(DateTime.UtcNow.Ticks - now) / 10000;
            };
        }

        protected virtual void OnDestroy()
        {
            // An override must call this base method, or the keepalive timer is not stopped with
            // the scene.
            _statusCheckTimer.Stop();
        }

        public virtual void InitLobbyScene()
        {
            ManageObjectFacade.ActiveLobbyObjects();
        }

        /// <summary>
        /// The lobby's first requests: the same set the session re-login sends.
        /// </summary>
        protected virtual void InitializeLobby()
        {
            // Each request is sent without waiting; its reply arrives later through the handlers
            // bound in BindProtocols.
            SocketClientProtocolSender.Instance.EnterLobby();
            SocketClientProtocolSender.Instance.GetLobbyPlayers();
            SocketClientProtocolSender.Instance.GetTableTypes();
            SocketClientProtocolSender.Instance.GetBuddyList();
            // Both calls ask for Ring tables, and both replies reach OnGetTables, which feeds
            // LobbyTableListModel.
            SocketClientProtocolSender.Instance.GetTables(TableInformationType.Ring, null, 1, null);
            SocketClientProtocolSender.Instance.GetTables(TableInformationType.Ring, null, 1, 10, true, TableListSort.PlayerCount);
            // As the PC lobby: the reconnect information once the tourney count first changes (an
            // unknown tourney's id is skipped), and the list after the brands (an entry of an
            // unknown brand is dropped).
            ManageObjectFacade.TourneyService.Tourneys.ObserveCountChanged().ThrottleFrame(1).Take(1).Subscribe(_ =>
            {
                // ThrottleFrame(1) waits for a frame with no further count change, and Take(1)
                // ends the subscription after one request, so reconnect information is asked once
                // per lobby.
                SocketClientProtocolSender.Instance.GetTourneyReconnectInformation();
            }).AddTo(gameObject);
            SocketClientProtocolSender.Instance.GetTourneyBrandList();
            SocketClientProtocolSender.Instance.GetTourneyList(false);
            // The template and the user's tables reach PrivateTableManager through the
            // GetPrivateTableTemplate and GetUserTables bindings.
            SocketClientProtocolSender.Instance.GetPrivateTableTemplate();
            SocketClientProtocolSender.Instance.GetUserTables();
            SocketClientProtocolSender.Instance.GetGiftList();
            SocketClientProtocolSender.Instance.GetTicketTemplates();

            // The regulation notice runs only when the client config enables it.
            if (ManageObjectFacade.ClientConfigModel.EnableRegulation)
            {
                // Interval counts from 0, so the first tick reports 60 minutes and the third 180;
                // AddTo ends the interval with the scene object.
                Observable.Interval(TimeSpan.FromMinutes(60))
                    .Subscribe(count => PeriodMessage.SetMessage("UseTimeAlarm", StringTableHelper.FromStringTable(TimeSpan.FromMinutes(60 * (count + 1)), false)))
                    .AddTo(gameObject);
            }
        }

        /// <summary>
        /// Session replies. Services are looked up when a reply arrives, because the lobby set-up
        /// replaces them.
        /// </summary>
        protected void BindProtocols()
        {
            // Each Bind registers the handler for one reply id on the session socket.
            Bind<CreateTokenResponse>(WeltadorClientSessionEnum.CreateToken, OnCreateToken);

            // The lobby's own data: entering it opens the PC lobby's pages and the home page's image
            // notices; the cash table types and tables fill LobbyTableListModel; a table's players go
            // to the Macau lobby; a quick join opens the table the server picked (no seat chosen: the
            // table reserves one).
            Bind<EnterLobbyResponse>(WeltadorClientSessionEnum.EnterLobby, r =>
            {
                // The lobby counts as initialized only on Success; any other result sets it false.
                ManageObjectFacade.LobbyViewModel.IsInitializedLobby.Value = r.Result == ResultCode.Success;
                ManageObjectFacade.NoticeImageViewManager.CheckNotice(OpenType.Page, OpenPageType.Home);
            });
            // A null list becomes an empty array, so subscribers always receive an array.
            Bind<GetTableTypesResponse>(WeltadorClientSessionEnum.GetTableTypes, r => ManageObjectFacade.LobbyTableListModel.OriginTableTypesFromServer.Value = r.TableTypes == null ? new TableType[0] : r.TableTypes.ToArray());
            Bind<GetTablePlayersResponse>(WeltadorClientSessionEnum.GetTablePlayers, OnGetTablePlayers);
            Bind<JoinCashGameResponse>(WeltadorClientSessionEnum.JoinCashGame, r =>
            {
                // A success that carries no table is handled like a failure and shown with its
                // result name.
                if (r.Result != ResultCode.Success || r.Table == null)
                    SystemAlert.SetMessage("AlertLabel", r.Result.ToString(), ButtonType.Ok).SetDialog(DialogType.Modal);
                else
                    ManageObjectFacade.MultiTableManager.JoinTableForLobby(r.Table);
            });

            // Tourney replies are forwarded unchanged to the matching TourneyService method.
            Bind<GetTourneyListResponse>(WeltadorClientSessionEnum.GetTourneyList, r => ManageObjectFacade.TourneyService.OnGetTourneyList(r));
            Bind<TourneyBrandListResponse>(WeltadorClientSessionEnum.GetTourneyBrandList, r => ManageObjectFacade.TourneyService.OnGetTourneyBrandList(r));
            Bind<TourneyGetPlayersResponse>(WeltadorClientSessionEnum.GetTourneyPlayers, r => ManageObjectFacade.TourneyService.OnGetTourneyPlayers(r));
            Bind<TourneyGetTablePlayersResponse>(WeltadorClientSessionEnum.GetTourneyTablePlayers, r => ManageObjectFacade.TourneyService.OnGetTourneyTablePlayers(r));
            Bind<TourneyRegistrationResponse>(WeltadorClientSessionEnum.RegisterTourneyEntry, r =>
            {
                // A refusal goes to OnCanNotRegister with the same reply instead of
                // OnRegisterTourneyEntry.
                if (r.Result == ResultCode.Success)
                    ManageObjectFacade.TourneyService.OnRegisterTourneyEntry(r);
                else
                    ManageObjectFacade.TourneyService.OnCanNotRegister(r);
            });
            Bind<TourneyUnregistrationResponse>(WeltadorClientSessionEnum.UnregisterTourneyEntry, r => ManageObjectFacade.TourneyService.OnUnregisterTourneyEntry(r));
            Bind<TourneySubscribeResponse>(WeltadorClientSessionEnum.SubscribeTourney, r => ManageObjectFacade.TourneyService.OnSubscribeTourney(r));
            Bind<TourneyUnsubscribeResponse>(WeltadorClientSessionEnum.UnsubscribeTourney, r => ManageObjectFacade.TourneyService.OnUnsubscribeTourney(r));
            Bind<TourneyGetTablesResponse>(WeltadorClientSessionEnum.GetTourneyTables, r => ManageObjectFacade.TourneyService.OnGetTourneyTables(r));
            Bind<TourneyGetReconnectInformationResponse>(WeltadorClientSessionEnum.GetTourneyReconnectInformation, r => ManageObjectFacade.TourneyService.OnGetTourneyReconnectInformation(r));
            // The reply's templates are stored as given, including a null list.
            Bind<GetTicketTemplatesResponse>(WeltadorClientSessionEnum.GetTicketTemplates, r => ManageObjectFacade.TourneyService.TicketTemplastes = r.TicketTemplates);

            // Gifts, free chips and in-game purchases; the hero's chips and ruby follow each reply.
            Bind<GetGiftBoxItemListResponse>(WeltadorClientSessionEnum.GetGiftBoxItemList, r =>
            {
                // The list is replaced wholesale; a null list in the reply leaves it empty.
                ManageObjectFacade.LobbyViewModel.GiftBoxItems.Clear();
                foreach (var gift in r.GiftBoxItems ?? new System.Collections.Generic.List<GiftBoxItem>())
                    ManageObjectFacade.LobbyViewModel.GiftBoxItems.Add(gift);
            });
            Bind<TakeGiftBoxItemResponse>(WeltadorClientSessionEnum.TakeGiftBoxItem, OnTakeGift);
            Bind<GetDailyBonusResponse>(WeltadorClientSessionEnum.GetDailyBonus, OnDailyBonus);
            Bind<ItemExchangeResponse>(WeltadorClientSessionEnum.ItemExchange, r =>
            {
                // Balance and ruby change only on success, while StatePurchase is set to Success
                // or Fail on every reply.
                if (r.Result == ResultCode.Success)
                    SetBalance(r.Balance, r.Ruby);
                ManageObjectFacade.LobbyViewModel.StatePurchase.Value = r.Result == ResultCode.Success ? StatePurchase.Success : StatePurchase.Fail;
            });

            // Replies the popups wait for through MessageBroker.
            Publish<GetUserExtraInfoResponse>(WeltadorClientSessionEnum.GetUserExtraInfo);
            Publish<SetNickNameResponse>(WeltadorClientSessionEnum.SetNickName);
            Publish<UploadPlayerImageResponse>(WeltadorClientSessionEnum.UpdatePlayerImage);
            Publish<GetAvailableAvatarListResponse>(WeltadorClientSessionEnum.GetAvailableAvatarList);
            Publish<GetPaymentUsageResponse>(WeltadorClientSessionEnum.GetPaymentUsage);
            Publish<ChangePasswordResponse>(WeltadorClientSessionEnum.ChangePassword);
            Publish<DonateChipsResponse>(WeltadorClientSessionEnum.DonateChips);
            Publish<GetMultiTablePlayersResponse>(WeltadorClientSessionEnum.GetMultiTablePlayers);
            Publish<GetPrivateTableInfoResponse>(WeltadorClientSessionEnum.GetPrivateTableInfo);
            Publish<GetLeaderBoardResponse>(WeltadorClientSessionEnum.GetLeaderBoard);
            // A null ticket list becomes an empty list.
            Bind<GetTicketsResponse>(WeltadorClientSessionEnum.GetTickets, r => ManageObjectFacade.HeroModel.Tickets.Value = r.Tickets ?? new System.Collections.Generic.List<Ticket>());

            // Buddies: the list with its chats, search results and each request's answer go to the buddy manager; a sent
            // message comes back numbered among the list's last chats.
            Bind<GetBuddyListResponse>(WeltadorClientSessionEnum.GetBuddyList, r =>
            {
                ManageObjectFacade.BuddyManager.MaxBuddyCount = r.MaxBuddyCount;
                ManageObjectFacade.BuddyManager.SetBuddyList(r.BuddyList);
                ManageObjectFacade.BuddyManager.SetBuddyChats(r.BuddyChatList);
            });
            // Null search results become an empty array.
            Bind<SearchBuddyResponse>(WeltadorClientSessionEnum.SearchBuddy, r => ManageObjectFacade.BuddyManager.SearchBuddyList.Value = r.SearchList == null ? new BuddyInformation[0] : r.SearchList.ToArray());
            // The status passed is the one the buddy takes on success: a sent request waits, an
            // accept makes friends, and cancel, decline and unsubscribe all mark Deleted.
            Bind<RequestAddBuddyResponse>(WeltadorClientSessionEnum.RequestAddBuddy, r => OnBuddyAnswer(r, r.TargetUserId, BuddyStatus.SentfriendWaiting));
            Bind<AcceptAddBuddyResponse>(WeltadorClientSessionEnum.AcceptAddBuddy, r => OnBuddyAnswer(r, r.TargetUserId, BuddyStatus.Friends));
            Bind<CancelAddBuddyResponse>(WeltadorClientSessionEnum.CancelAddBuddy, r => OnBuddyAnswer(r, r.TargetUserId, BuddyStatus.Deleted));
            Bind<DeclineAddBuddyResponse>(WeltadorClientSessionEnum.DeclineAddBuddy, r => OnBuddyAnswer(r, r.TargetUserId, BuddyStatus.Deleted));
            Bind<UnsubscribeBuddyResponse>(WeltadorClientSessionEnum.UnsubscribeBuddy, r => OnBuddyAnswer(r, r.TargetUserId, BuddyStatus.Deleted));
            // Only a successful send refreshes the whole buddy list; a failed send changes nothing
            // here.
            Bind<SendBuddyMessageResponse>(WeltadorClientSessionEnum.SendBuddyMessage, r => { if (r.Result == ResultCode.Success) SocketClientProtocolSender.Instance.GetBuddyList(); });
            Bind<BuddyMessageHistoryResponse>(WeltadorClientSessionEnum.GetBuddyMessageHistory, r =>
            {
                ManageObjectFacade.BuddyManager.AddMessageHistory(r);
                ManageObjectFacade.LobbyViewModel.CanUpdateBuddyMessageHistory = true;
            });

            // Private and practice tables. GetTables serves every category: the other categories are the cash-game lobby's.
            Bind<GetTablesResponse>(WeltadorClientSessionEnum.GetTables, r =>
            {
                // Private lists go to PrivateTableManager whatever their result; OnGetTables
                // checks the result itself.
                if (r.Category == TableInformationType.Private)
                    ManageObjectFacade.PrivateTableManager.OnGetTables(r);
                else
                    OnGetTables(r);
            });
            // Each reply replaces the config as given.
            Bind<GetPrivateTableTemplateResponse>(WeltadorClientSessionEnum.GetPrivateTableTemplate, r => ManageObjectFacade.PrivateTableManager.Config = r.Config);
            Bind<GetUserTablesResponse>(WeltadorClientSessionEnum.GetUserTables, r => ManageObjectFacade.PrivateTableManager.OnGetUserTables(r));
            // Null search results become an empty list before the update.
            Bind<SearchTableResponse>(WeltadorClientSessionEnum.SearchTable, r => ManageObjectFacade.PrivateTableManager.UpdateSearchTables(r.Tables ?? new System.Collections.Generic.List<TableForLobby>()));
            Bind<CreatePrivateTableResponse>(WeltadorClientSessionEnum.CreatePrivateTable, r => ManageObjectFacade.PrivateTableManager.OnMemberChanged(r));
            Bind<JoinTableMemberResponse>(WeltadorClientSessionEnum.JoinTableMember, r => ManageObjectFacade.PrivateTableManager.OnMemberChanged(r));
            Bind<CancelJoinTableMemberResponse>(WeltadorClientSessionEnum.CancelJoinTableMember, r => ManageObjectFacade.PrivateTableManager.OnMemberChanged(r));
            Bind<DecideInviteTableMemberResponse>(WeltadorClientSessionEnum.DecideInviteTableMember, r => ManageObjectFacade.PrivateTableManager.OnMemberChanged(r));
            Bind<UnregisterTableMemberResponse>(WeltadorClientSessionEnum.UnregisterPrivateTableMember, r => ManageObjectFacade.PrivateTableManager.OnMemberChanged(r));
            Bind<ClosePrivateTableResponse>(WeltadorClientSessionEnum.ClosePrivateTable, r =>
            {
                // The table is removed only on success, but OnMemberChanged receives every reply,
                // failures included.
                if (r.Result == ResultCode.Success)
                    ManageObjectFacade.PrivateTableManager.RemoveTable(r.TableId);
                ManageObjectFacade.PrivateTableManager.OnMemberChanged(r);
            });
            Bind<CreateDumpTableResponse>(WeltadorClientSessionEnum.CreateDumpTable, r =>
            {
                // On success the reply's table opens through MultiTableManager, as a cash quick
                // join does.
                if (r.Result == ResultCode.Success)
                    ManageObjectFacade.MultiTableManager.JoinTableForLobby(r.Table);
                else
                    SystemAlert.SetMessage("AlertLabel", r.Result.ToString(), ButtonType.Ok).SetDialog(DialogType.Modal);
            });
            Bind<DecideDumpTableInvitationResponse>(WeltadorClientSessionEnum.DecideDumpTableInvitation, r =>
            {
                // Only an accepted invitation that succeeded opens the table; a decline or a
                // failure does nothing here.
                if (r.Result == ResultCode.Success && r.IsAccept)
                    ManageObjectFacade.MultiTableManager.JoinTableForLobby(r.Table);
            });
        }

        /// <summary>
        /// Session notifications: the pushes the code has handlers for (TourneyService's
        /// NotifyTourney*, the practice table's invitation), and the hero's own balance and avatar.
        /// </summary>
        protected void BindNotifyProtocols()
        {
            // Each tourney push goes unchanged to the TourneyService handler of the same name.
            Notify<NotifyTourneyCreated>(WeltadorClientSessionCallbackEnum.NotifyTourneyCreated, n => ManageObjectFacade.TourneyService.OnNotifyTourneyCreated(n));
            Notify<NotifyTourneyRemoved>(WeltadorClientSessionCallbackEnum.NotifyTourneyRemoved, n => ManageObjectFacade.TourneyService.OnNotifyTourneyRemoved(n));
            Notify<NotifyTourneyListingChanged>(WeltadorClientSessionCallbackEnum.NotifyTourneyListingChanged, n => ManageObjectFacade.TourneyService.OnNotifyTourneyListingChanged(n));
            Notify<NotifyTourneyDetailChanged>(WeltadorClientSessionCallbackEnum.NotifyTourneyDetailChanged, n => ManageObjectFacade.TourneyService.OnNotifyTourneyDetailChanged(n));
            Notify<NotifyTourneyNewHandStart>(WeltadorClientSessionCallbackEnum.NotifyTourneyNewHandStart, n => ManageObjectFacade.TourneyService.OnNotifyTourneyNewHandStart(n));
            Notify<NotifyTourneyPlayersUpdated>(WeltadorClientSessionCallbackEnum.NotifyTourneyPlayersUpdated, n => ManageObjectFacade.TourneyService.OnNotifyTourneyPlayersUpdated(n));
            Notify<NotifyTourneyGameReady>(WeltadorClientSessionCallbackEnum.NotifyTourneyGameReady, n => ManageObjectFacade.TourneyService.OnNotifyTourneyGameReady(n));
            Notify<NotifyTourneyDroppedOut>(WeltadorClientSessionCallbackEnum.NotifyTourneyDroppedOut, n => ManageObjectFacade.TourneyService.OnNotifyTourneyDroppedOut(n));
            Notify<NotifyTourneyBreakTime>(WeltadorClientSessionCallbackEnum.NotifyTourneyBreakTime, n => ManageObjectFacade.TourneyService.OnNotifyTourneyBreakTime(n));
            Notify<NotifyTourneyBlindUpParameter>(WeltadorClientSessionCallbackEnum.NotifyTourneyBlindUp, n => ManageObjectFacade.TourneyService.OnNotifyTourneyBlindUp(n));
            Notify<NotifyTourneyLobbyPlayerChanged>(WeltadorClientSessionCallbackEnum.NotifyTourneyLobbyPlayerChanged, n => ManageObjectFacade.TourneyService.OnNotifyTourneyLobbyPlayerChanged(n));
            Notify<NotifyTourneyStartSeating>(WeltadorClientSessionCallbackEnum.NotifyTourneyStartSeating, n => ManageObjectFacade.TourneyService.OnNotifyTourneyStartSeating(n));
            Notify<NotifyTourneyRegistration>(WeltadorClientSessionCallbackEnum.NotifyTourneyRegistration, n => ManageObjectFacade.TourneyService.OnNotifyTourneyRegistration(n));
            Notify<NotifyTourneyStopRegistration>(WeltadorClientSessionCallbackEnum.NotifyTourneyStopRegistration, n => ManageObjectFacade.TourneyService.OnNotifyTourneyStopRegistration(n));
            Notify<NotifyTourneyCompleted>(WeltadorClientSessionCallbackEnum.NotifyTourneyCompleted, n => ManageObjectFacade.TourneyService.OnNotifyTourneyCompleted(n));
            Notify<NotifyDumpTableInvitation>(WeltadorClientSessionCallbackEnum.NotifyDumpTableInvitation, n => ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.DumpTableInviteConfirm, n.InviterNickName, n.TableId));
            Notify<NotifyBalanceParameter>(WeltadorClientSessionCallbackEnum.NotifyBalance, n =>
            {
                // Balance, ruby, level and max level all come from the one push and update
                // together.
                SetBalance(n.Balance, n.Ruby);
                ManageObjectFacade.HeroModel.Level.Value = n.CurrentLevel;
                ManageObjectFacade.HeroModel.MaxLevel.Value = n.MaxLevel;
            });
            // The push has no self-introduction, so the current one from AccountViewModel is
            // passed back; AccountViewModel.Value must be set by then.
            Notify<NotifyUpdatePlayerAvatarIdParameter>(WeltadorClientSessionCallbackEnum.NotifyUpdatePlayerAvatarId, n => ManageObjectFacade.HeroModel.SetAvatarId(n.AvatarId, n.AvatarType, n.ImageUrl, ManageObjectFacade.HeroModel.AccountViewModel.Value.SelfIntroduction));
        }

        /// <summary>
        /// A table list: the cash (Ring) tables go to the lobby's table list.
        /// </summary>
        private void OnGetTables(GetTablesResponse response)
        {
            // Only successful Ring lists reach the table list; failures and other categories are
            // ignored.
            if (response.Result == ResultCode.Success && response.Category == TableInformationType.Ring)
                ManageObjectFacade.LobbyTableListModel.UpdateTables(response.Tables);
        }

        /// <summary>
        /// The players of the table picked in the Macau lobby, shown there while it is open.
        /// </summary>
        private void OnGetTablePlayers(GetTablePlayersResponse response)
        {
            // The as-cast yields null when no popup of that type is open, and the reply is then
            // dropped.
            var macauLobby = ManageObjectFacade.PopupManager.Get(PopupStyle.MacauLobby) as UIPopupMacauLobby;
            if (response.Result != ResultCode.Success || response.TablePlayers == null || macauLobby == null)
                return;
            macauLobby.UpdatePlayersViewModel(response.TablePlayers.TableId, response.TablePlayers.Players);
            macauLobby.UpdateReservePlayersViewModel(response.TablePlayers.TableId, response.TablePlayers.ReservedPlayers);
        }

        /// <summary>
        /// The table token asked for by MultiTableManager: opens the table it was asked for; a
        /// failed reply only hides the loading.
        /// </summary>
        private void OnCreateToken(CreateTokenResponse response)
        {
            if (response.Result != ResultCode.Success)
            {
                SystemAlert.SetMessage("AlertLabel", response.Result.ToString(), ButtonType.Ok).SetDialog(DialogType.Modal);
            }
            // On failure Guid.Empty is passed as the table id after the alert; on success the
            // reply's table id is passed.
            ManageObjectFacade.MultiTableManager.OpenNewTable(response.Token, response.Result == ResultCode.Success ? response.TableId : Guid.Empty);
        }

        /// <summary>
        /// A buddy request's answer: the buddy takes its new status, or the error is shown.
        /// </summary>
        private void OnBuddyAnswer(Response response, Guid userId, BuddyStatus status)
        {
            // Looked up before the result check; on success an unknown buddy is left alone because
            // there is no entry to update.
            var buddy = ManageObjectFacade.BuddyManager.GetBuddyInformation(userId);
            if (response.Result != ResultCode.Success)
            {
                SystemAlert.SetMessage("AlertLabel", response.Result.ToString(), ButtonType.Ok).SetDialog(DialogType.Modal);
            }
            else if (buddy != null)
            {
                buddy.BuddyStatus = status;
                ManageObjectFacade.BuddyManager.AddBuddyInformation(buddy);
            }
        }

        /// <summary>
        /// Taken gifts: the open gift popup animates and drops them (an empty list re-enables its
        /// buttons after a refusal); with the popup closed they are dropped here.
        /// </summary>
        private void OnTakeGift(TakeGiftBoxItemResponse response)
        {
            // A failure or a null list gives no ids, so the publish below tells the popup nothing
            // was taken.
            var ids = response.Result == ResultCode.Success && response.ItemIds != null ? response.ItemIds : new long[0];
            if (response.Result == ResultCode.Success)
                SetBalance(response.Balance, response.Ruby);
            // Published on every reply, before the local list is trimmed.
            UIPopupGift.GiftItemBroker.Publish(ids);
            // ToList takes the matches first, so removing them does not alter the collection being
            // enumerated: ids {5, 7} over items 5, 6 and 7 leave item 6.
            foreach (var gift in ManageObjectFacade.LobbyViewModel.GiftBoxItems.Where(g => ids.Contains(g.ItemId)).ToList())
                ManageObjectFacade.LobbyViewModel.GiftBoxItems.Remove(gift);
        }

        /// <summary>
        /// The free chips: the popup shows today's count and the chips; a refusal shows its result.
        /// </summary>
        private void OnDailyBonus(GetDailyBonusResponse response)
        {
            if (response.Result != ResultCode.Success)
            {
                SystemAlert.SetMessage("AlertLabel", response.Result.ToString(), ButtonType.Ok).SetDialog(DialogType.Modal);
                return;
            }
            // The reply carries no ruby, so the current ruby is passed to keep it unchanged.
            SetBalance(response.Balance, ManageObjectFacade.HeroModel.Ruby.Value);
            ManageObjectFacade.HeroModel.RemainPromotionCount.Value = response.RemainPromotionCount;
            // The popup receives the redeemed count and the amount from the reply.
            ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.DailyBonus, response.RedeemedCount, response.Amount);
        }

        private static void SetBalance(long balance, long ruby)
        {
            // Every reply and push sets both currencies through this one method, so they always
            // change together.
            ManageObjectFacade.HeroModel.Balance.Value = balance;
            ManageObjectFacade.HeroModel.Ruby.Value = ruby;
        }

        private void Bind<T>(WeltadorClientSessionEnum protocol, SocketCallbackBinder<T>.CurrentDispatchFunctor functor) where T : class
        {
            // The enum value is cast to int to give the socket's protocol id.
            SessionSocketConnector.Socket.BindProtocol<T>((int)protocol, functor);
        }

        private void Notify<T>(WeltadorClientSessionCallbackEnum protocol, SocketCallbackBinder<T>.CurrentDispatchFunctor functor) where T : class
        {
            // Pushes use the callback enum and pass true as the binder's third argument.
            SessionSocketConnector.Socket.BindProtocol<T>((int)protocol, functor, true);
        }

        private void Publish<T>(WeltadorClientSessionEnum protocol) where T : class
        {
            // The reply is relayed to MessageBroker.Default, so every subscriber for type T
            // receives it; with no subscriber nothing happens.
            Bind<T>(protocol, response => MessageBroker.Default.Publish(response));
        }
    }
}
