/*
 * Builds and wires the side panels of one poker table screen: chat, private-table and tourney info
 * panels, the start button for paused private tables, the sliding left/centre/right scroll layout,
 * the turn highlight and the multi-table overlay. Awake hooks up buttons and scroll state, and
 * Start loads the chat and info prefabs and then calls OnSubscribe, so the public view-model
 * properties must be assigned before Start runs. Subscriptions are kept in separate
 * CompositeDisposable groups (general, table view model, local player, multi-view turn) plus one
 * alarm timer, so each can be rebuilt or dropped without touching the others. Entering or leaving
 * the table is driven by TableViewModel.IsConnectTable, which routes to OnEnterTable or
 * LeaveTable.
 */
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.GameDataModels.PrivateTable;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.TableUI;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Item;
using Assets.Scripts.UI.Popup.GameTable;
using Assets.Scripts.UI.Popup.HandHistory;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Weltador.Common;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UniRx;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.TableData
{
    /// <summary>
    /// MonoBehaviour that owns the table-side UI. Subscriptions made in Awake, Start and
    /// InitMultiUI live as long as the GameObject, while the view-model bindings live in the
    /// disposable groups and are rebuilt through OnSubscribe, OnEnterTable and
    /// CheckRaycastAndSelectTableButton.
    /// </summary>
    public class ClientGameTableEtcMediator : MonoBehaviour
    {
        /// <summary>
        /// Ring Chip Color
        /// </summary>
        public Color PublicChipColor = Color.white;

        /// <summary>
        /// Private Chip Color
        /// </summary>
        public Color PrivateChipColor = Color.white;

        /// <summary>
        /// Tourney Chip Color
        /// </summary>
        public Color TourneyChipColor = Color.white;

        /// <summary>
        /// Total Ring Chip Color
        /// </summary>
        private Color TotalPotPublicColor = Color.white;

        /// <summary>
        /// Total Private Chip Color
        /// </summary>
        private Color TotalPotPrivateColor = Color.white;

        /// <summary>
        /// Total Tourney Chip Color
        /// </summary>
        private Color TotalPotTourneyColor = Color.white;
        
        /// <summary>
        /// Gets or sets ChatView.
        /// </summary>
        public ChattingView TableChat { get; private set; }

        /// <summary>
        /// 개인 토너먼트 정보창.
        /// </summary>
        public GameTablePrivateInfo TablePrivateInfo { get; private set; }

        /// <summary>
        /// 토너먼트 정보창.
        /// </summary>
        public GameTableTourneyInfo TableTourneyInfo { get; private set; }

        /// <summary>
        /// 개인 토너먼트 설정창.
        /// </summary>
        public GameTablePrivateHostSettingInfo TablePrivateHostSettingInfo { get; private set; }

        /// <summary>
        /// 테이블 화면 좌측에 스크롤 가능한 영역.
        /// </summary>
        public GameTableScrollView TableScroll;

        /// <summary>
        /// 테이블 화면 터치 막는 영역.
        /// </summary>
        public Image TableTouchArea;
        
        /// <summary>
        /// The ActionButtonView.
        /// </summary>
        public ClientGameTableActionButtonView ActionButtonView { get; set; }

        /// <summary>
        /// 액션버튼 열림,닫힘 Delegate
        /// </summary>
        public ClientGameTableActionMediator.DelegateOpenOrCloseEmoticon OpenOrCloseEmoticonDelegate { get; set; }

        /// <summary>
        /// The HandHistory.
        /// </summary>
        public HandHistoryManager HandHistory { get; set; }

        /// <summary>
        /// 현재 플레이어 턴 표시 하이라이트.
        /// </summary>
        public GameObject MyTurnHighlight;

        /// <summary>
        /// ChattingView Transform.
        /// </summary>
        public Transform ChattingTransform;

        /// <summary>
        /// PrivateOrTourneyView.
        /// </summary>
        public Transform PrivateAndTourneyInfoTransform;

        /// <summary>
        /// Table의 ViewModel
        /// </summary>
        public TableViewModel TableViewModel { get; set; }

        /// <summary>
        /// Table에 앉은 Player들 ViewModel.
        /// </summary>
        public List<TablePlayerViewModel> PlayerViewModels { get; set; }

        /// <summary>
        /// TableActionViewModel
        /// </summary>
        public TableActionViewModel TableActionViewModel { get; set; }

        /// <summary>
        /// TourneyViewModel
        /// </summary>
        public TourneyViewModel TourneyViewModel { get; set; }

        /// <summary>
        /// The LocalPlayerViewModel.
        /// </summary>
        public ReactiveProperty<TablePlayerViewModel> LocalPlayerViewModel { get; set; }

        /// <summary>
        /// 프로토콜 센더(나갈 때 소켓처리 .
        /// </summary>
        public SocketClientProtocolTableSender TableProtocolSender { get; set; }

        /// <summary>
        /// Gets or sets the PrivateTableViewModel.
        /// </summary>
        public PrivateTableViewModel PrivateTableViewModel { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether TableEnabled.
        /// </summary>
        public ReactiveProperty<bool> TableEnabled { get; set; }

        /// <summary>
        /// 개인 토너먼트 테이블 활성화 버튼.
        /// </summary>
        public Button StartButton;

        /// <summary>
        /// 스크롤버튼 뷰.
        /// </summary>
        public GameTableScrollButtonView GameTableScrollButtonView;

        /// <summary>
        /// 가이드뷰.
        /// </summary>
        public GuideView GuideView;

        /// <summary>
        /// 가이드용도 GameObject
        /// </summary>
        public GameObject SliderGuideView;

        /// <summary>
        /// 이모티콘 View.
        /// </summary>
        public ClientGameTableEmoticonView EmoticonView;

        /// <summary>
        /// ScrollRectEx
        /// </summary>
        public ScrollRectEx ScrollRectEx;

        /// <summary>
        /// SnapScrollView.
        /// </summary>
        public SnapScroll SnapScroll;

        /// <summary>
        /// 멀티테이블UI.
        /// </summary>
        public ClientGameTableMultiUIView MultiUIViewView;

        /// <summary>
        /// 루비백 시스템
        /// </summary>
        public RubyBackSystem RubyBackSystem;

        /// <summary>
        /// 메모리 해제를 위한 Disposable 그룹.
        /// </summary>
        private CompositeDisposable _disposable;

        /// <summary>
        /// 메모리 해제를 위한 Disposable 그룹.
        /// </summary>
        private CompositeDisposable _tableViewModelDisposable;

        /// <summary>
        /// 메모리 해제를 위한 Disposable 그룹.
        /// </summary>
        private CompositeDisposable _localPlayerViewModelDisposable;

        /// <summary>
        /// 내 차례 넘기기 Disposable 그룹.
        /// </summary>
        private CompositeDisposable _myTurnDisposer;

        /// <summary>
        /// 화면에 보여지고 있는지 참조하기 위한 타이머.
        /// </summary>
        private IDisposable _alrimiDisposable;

        /// <summary>
        /// The Awake.
        /// </summary>
        private void Awake()
        {
            // The start button resumes a paused private table on the server for the hero user.
            StartButton
                .onClick
                .AsObservable()
                .Subscribe(_ =>
                {
                    // Disabled straight away so repeated taps send no further resume requests; it
                    // is enabled again when the IsPaused binding in BindViewModel next emits.
                    StartButton.enabled = false;
                    this.TableProtocolSender.ResumePrivateTable(this.PrivateTableViewModel.Id, ManageObjectFacade.HeroModel.UserId);
                }).AddTo(gameObject);

            // The sliding three-panel layout only exists in the TwoaceM build, so all scroll
            // wiring below is skipped for other project versions.
            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoaceM))
            {
                // Tapping the touch-blocking area over the table slides the panels back to the
                // centre view.
                this.TableTouchArea
                    .OnPointerClickAsObservable()
                    .Subscribe(pointerEventData =>
                    {
                        this.TableScroll.Status = GameTableScrollView.TableViewStatus.CenterUi;
                    }).AddTo(gameObject);

                // Each time the scroll starts or stops moving, TableScrollMovingCheck decides
                // which side panels stay active.
                this.TableScroll.IsMoving
                    .ObserveEveryValueChanged(v => v.Value)
                    .Subscribe(TableScrollMovingCheck).AddTo(gameObject);

                this.GameTableScrollButtonView
                    .LeftMenuButton
                    .OnClickAsObservable()
                    .Subscribe(_ =>
                    {
                        // Toggles: from LeftUi it goes back to CenterUi, from any other state it
                        // opens LeftUi, and the snap scroll is set to its first page (the info
                        // panel).
                        this.TableScroll.Status = this.TableScroll.Status.Equals(GameTableScrollView.TableViewStatus.LeftUi) ? GameTableScrollView.TableViewStatus.CenterUi : GameTableScrollView.TableViewStatus.LeftUi;
                        this.SnapScroll.PositionIndex = 0;
                    }).AddTo(gameObject);

                this.GameTableScrollButtonView
                    .ChattingButton
                    .OnClickAsObservable()
                    .Subscribe(_ =>
                    {
                        // Same toggle as the left menu button, but this opens the second snap
                        // page, which holds the chat.
                        this.TableScroll.Status = this.TableScroll.Status.Equals(GameTableScrollView.TableViewStatus.LeftUi) ? GameTableScrollView.TableViewStatus.CenterUi : GameTableScrollView.TableViewStatus.LeftUi;

                        // Ring tables set the snap count to 1 in UpdateMenuParent, so the chat
                        // page index is only set when a second page exists.
                        if (this.SnapScroll.Count > 1)
                        {
                            this.SnapScroll.PositionIndex = 1;
                        }
                    }).AddTo(gameObject);

                this.GameTableScrollButtonView
                    .RightMenuButton
                    .OnClickAsObservable()
                    .Subscribe(_ =>
                    {
                        // Toggles between RightUi and CenterUi the same way the left buttons
                        // toggle LeftUi.
                        this.TableScroll.Status = this.TableScroll.Status.Equals(GameTableScrollView.TableViewStatus.RightUi) ? GameTableScrollView.TableViewStatus.CenterUi : GameTableScrollView.TableViewStatus.RightUi;
                    }).AddTo(gameObject);

                // TableEnabled is read here in Awake, so it must already be assigned when the
                // component wakes up in TwoaceM.
                this.TableEnabled
                    .ObserveEveryValueChanged(v => v.Value)
                    .Subscribe(value =>
                    {
                        // Any change of TableEnabled, in either direction, recentres the panels.
                        TableScroll.Status = GameTableScrollView.TableViewStatus.CenterUi;
                    }).AddTo(gameObject);
            }
        }

        /// <summary>
        /// The Start.
        /// </summary>
        private void Start()
        {
            // The chat view is instantiated from its prefab under ChattingTransform; sends from
            // its input go through MessageSender to the table protocol sender.
            TableChat = this.GetLoadPrefabComponent<ChattingView>("UI/ChattingView", ChattingTransform);
            this.TableChat.MessageSender = this.MessageSender;

            // PC build only: history paging on scroll and closing the emoticon panel while typing.
            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                // Only private tables page chat history; other tables ignore scrollbar changes.
                this.TableChat.ScrollRect.verticalScrollbar.onValueChanged.AsObservable()
                    .Where(_ => this.TableViewModel.IsPrivate)
                    .Subscribe(value =>
                    {
                        // A scrollbar value of 0.9 or more means the view is near the top, so
                        // older messages are requested. CanUpdateChatHistory is lowered right
                        // after sending, so further scrolling sends nothing more while it stays
                        // false.
                        if (value >= 0.9 && TableChat.CanUpdateChatHistory)
                        {
                            this.GetTableChatHistory();
                            TableChat.CanUpdateChatHistory = false;
                        }
                    }).AddTo(gameObject);

                // 이모티콘 닫기.
                this.TableChat.InputFieldExtension.OnValueChanged
                    .AsObservable()
                    .Where(inputText => inputText.Length.Equals(1))
                    .Subscribe(_ =>
                    {
                        this.OpenOrCloseEmoticonDelegate(false);
                    })
                    .AddTo(this.gameObject);
            }

            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoaceM))
            {
                // Mobile variant of history paging, watching the scroll rect's normalized position
                // with a lower threshold of 0.8 instead of the scrollbar value.
                this.TableChat.ScrollRect.onValueChanged.AsObservable()
                    .Where(_ => this.TableViewModel.IsPrivate)
                    .Subscribe(_ =>
                    {
                        if (TableChat.ScrollRect.verticalNormalizedPosition >= 0.8f && TableChat.CanUpdateChatHistory)
                        {
                            this.GetTableChatHistory();
                            TableChat.CanUpdateChatHistory = false;
                        }
                    }).AddTo(gameObject);

                // The three info panels share one parent and are created only in TwoaceM, so on
                // other builds they stay null and code reaching them must check or run only for
                // TwoaceM.
                this.TablePrivateInfo = this.GetLoadPrefabComponent<GameTablePrivateInfo>("UI/GameTable/GameTablePrivateInfo", PrivateAndTourneyInfoTransform);
                this.TableTourneyInfo = this.GetLoadPrefabComponent<GameTableTourneyInfo>("UI/GameTable/GameTableTourneyInfo", PrivateAndTourneyInfoTransform);
                this.TablePrivateHostSettingInfo = this.GetLoadPrefabComponent<GameTablePrivateHostSettingInfo>("UI/GameTable/GameTablePrivateHostSettingInfo", PrivateAndTourneyInfoTransform);

                // The title button shows the topic tooltip and hides the stake tooltip, so only
                // one of the two is visible at a time.
                this.TablePrivateInfo.TitleButton
                    .onClick.AsObservable()
                    .Subscribe(_ =>
                    {
                        this.TablePrivateInfo.TopicTouchThis.gameObject.SetActive(true);
                        this.TablePrivateInfo.StakeTouchThis.gameObject.SetActive(false);

                        // An empty or null topic is replaced by the localized NullOrEmptyText
                        // string.
                        this.TablePrivateInfo.TopicText.text = string.IsNullOrEmpty(this.PrivateTableViewModel.Topic) ? StringTableHelper.FromStringTable("NullOrEmptyText") : this.PrivateTableViewModel.Topic;
                    }).AddTo(gameObject);

                this.TablePrivateInfo.OptionButton
                   .onClick.AsObservable()
                   .Subscribe(_ =>
                   {
                       // Opens the host settings popup with this table's id, sender and seated
                       // players; the button itself is only shown to owners in BindViewModel.
                       ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.HostSettings, this.TableViewModel.TableId, this.TableProtocolSender, this.PlayerViewModels);
                   }).AddTo(gameObject);

                this.TablePrivateInfo.InfoButton
                    .onClick.AsObservable()
                    .Subscribe(_ =>
                    {
                        // The info button is the reverse of the title button: stake tooltip on,
                        // topic tooltip off.
                        this.TablePrivateInfo.TopicTouchThis.gameObject.SetActive(false);
                        this.TablePrivateInfo.StakeTouchThis.gameObject.SetActive(true);

                        string tempBuyInString;

                        // When minimum and maximum buy-in are equal a single amount is shown;
                        // otherwise a range, e.g. min 100 and max 200 become the formatted 100 and
                        // 200 joined by " ~ ".
                        if (this.PrivateTableViewModel.Stake.MinBuyIn.Equals(this.PrivateTableViewModel.Stake.MaxBuyIn))
                        {
                            tempBuyInString = string.Format("{0}", StringTableHelper.VirtualCurrencyFormatString(this.PrivateTableViewModel.Stake.MaxBuyIn, CurrencyFormat.Contraction));
                        }
                        else
                        {
                            tempBuyInString = string.Format("{0} ~ {1}", StringTableHelper.VirtualCurrencyFormatString(this.PrivateTableViewModel.Stake.MinBuyIn, CurrencyFormat.Contraction), StringTableHelper.VirtualCurrencyFormatString(this.PrivateTableViewModel.Stake.MaxBuyIn, CurrencyFormat.Contraction));
                        }

                        // The localized stake text gets two arguments: blinds as "small / big" and
                        // the buy-in string built above, each amount in contracted currency
                        // format.
                        this.TablePrivateInfo.StakeText.text = StringTableHelper.FromStringTable("PrivateTooltipStake", string.Format("{0} / {1}", StringTableHelper.VirtualCurrencyFormatString(this.PrivateTableViewModel.Stake.SmallBlind, CurrencyFormat.Contraction), StringTableHelper.VirtualCurrencyFormatString(this.PrivateTableViewModel.Stake.BigBlind, CurrencyFormat.Contraction)), tempBuyInString);
                    }).AddTo(gameObject);

                // Touching an open tooltip deactivates the GameObject that the touch stream
                // reports.
                this.TablePrivateInfo.TopicTouchThis.OnTouchThis()
                    .Subscribe(go => go.SetActive(false)).AddTo(gameObject);

                this.TablePrivateInfo.StakeTouchThis.OnTouchThis()
                    .Subscribe(go => go.SetActive(false)).AddTo(gameObject);
            }

            // Bindings are made only after the chat and info panels exist, because BindViewModel
            // and the bindings it triggers write to them.
            this.OnSubscribe();
            this.InitMultiUI();

            // The ruby-back object starts hidden; it is fed new data whenever the local player
            // changes.
            this.RubyBackSystem.gameObject.SetActive(false);
        }

        /// <summary>
        /// The OnDestroy.
        /// </summary>
        private void OnDestroy()
        {
            // All subscriptions are dropped before LeaveTable runs its cleanup. LeaveTable calls
            // Dispose again, which does nothing here because the field is already null.
            DisposeAll();
            LeaveTable();
        }

        /// <summary>
        /// Dispose 리스트 제거.
        /// </summary>
        private void DisposeAll()
        {
            // Releases all five disposable holders; each helper is null-guarded, so calling this
            // more than once is harmless.
            this.Dispose();
            this.DisposeLocalPlayerViewModel();
            this.DisposeTableViewModel();
            this.DisposeAlrimi();
            this.DisposeMyTurn();
        }

        /// <summary>
        /// Testable 관련 Objects Dispose.
        /// </summary>
        private void Dispose()
        {
            // Setting the field to null after disposing lets BindViewModel create a fresh group
            // and makes later calls no-ops.
            if (this._disposable != null)
            {
                this._disposable.Dispose();
                this._disposable = null;
            }
        }

        /// <summary>
        /// Testable 관련 Objects Dispose.
        /// </summary>
        private void DisposeTableViewModel()
        {
            // Same null-guarded pattern for the table view-model group rebuilt by
            // BindTableViewModel.
            if (this._tableViewModelDisposable != null)
            {
                this._tableViewModelDisposable.Dispose();
                this._tableViewModelDisposable = null;
            }
        }

        /// <summary>
        /// Testable 관련 Objects Dispose.
        /// </summary>
        private void DisposeLocalPlayerViewModel()
        {
            // Same null-guarded pattern for the local-player group rebuilt by
            // BindLocalTablePlayerViewModel.
            if (this._localPlayerViewModelDisposable != null)
            {
                this._localPlayerViewModelDisposable.Dispose();
                this._localPlayerViewModelDisposable = null;
            }
        }

        /// <summary>
        /// Testable 관련 Objects Dispose.
        /// </summary>
        private void DisposeAlrimi()
        {
            // Stops the periodic alarm timer that the AlrimiTimeInterval binding starts.
            if (this._alrimiDisposable != null)
            {
                this._alrimiDisposable.Dispose();
                this._alrimiDisposable = null;
            }
        }

        /// <summary>
        /// UnParent 시점에서 Observer 등록.
        /// </summary>
        public void OnSubscribe()
        {
            // BindTableViewModel runs after BindViewModel. Its IsConnectTable observer emits the
            // current value on subscribe, so a connected table at once runs OnEnterTable (which
            // rebinds BindViewModel), and a disconnected one runs LeaveTable (which drops that
            // group again).
            this.BindViewModel();
            this.BindTableViewModel();
            this.BindLocalTablePlayerViewModel();
        }

        /// <summary>
        /// UnParent 시점에서 Observer 제거.
        /// </summary>
        public void OnUnSubscribe()
        {
            // Drops only the three view-model groups; the alarm timer and the multi-view turn
            // subscriptions are left running.
            this.Dispose();
            this.DisposeTableViewModel();
            this.DisposeLocalPlayerViewModel();
        }

        /// <summary>
        /// 해당 테이블 창을 나갔을 때 처리.
        /// </summary>
        public void LeaveTable()
        {
            // Only the general binding group is dropped; the table and local-player groups stay,
            // so a later IsConnectTable change can still trigger OnEnterTable.
            this.Dispose();
            if (this.TableChat != null)
            {
                this.TableChat.ClearChat();
            }

            if (ManageObjectFacade.FlowManager != null)
            {
                // Popups registered under this table's GameObject are collected so table-specific
                // popups do not stay open after leaving.
                var subPopupList = ManageObjectFacade.PopupManager.GetPopupListByParent(this.gameObject);

                // Only active popups are hidden, and the matches are copied to an array before any
                // Hide call.
                foreach (PopupBase popup in subPopupList.Where(popup => popup.gameObject.activeInHierarchy).ToArray())
                {
                    popup.Hide();
                }
            }

            if (this.TablePrivateHostSettingInfo != null)
            {
                this.TablePrivateHostSettingInfo.Dispose();
            }

            if (this.TableTourneyInfo != null)
            {
                // Method name used as it stands on the tourney info component.
                this.TableTourneyInfo.Destory();
            }

            if (this.TourneyViewModel != null)
            {
                // Resets the tourney seating flag so it reads false after leaving.
                this.TourneyViewModel.IsStartSeating.Value = false;
            }

            // Clears the shared hand history held by the manager.
            ManageObjectFacade.HandHistoryManager.Clear();
        }

        /// <summary>
        /// Total Pot Color 설정.
        /// </summary>
        /// <param name="colors">첫번째가 Public 두번째가 Private 세번째가 Tourney.</param>
        public void SetTotalPotColor(Color[] colors)
        {
            // The array needs at least three entries in the order public, private, tourney; a
            // shorter array throws IndexOutOfRangeException before the later colors are set.
            TotalPotPublicColor = colors[0];
            TotalPotPrivateColor = colors[1];
            TotalPotTourneyColor = colors[2];
        }

        /// <summary>
        /// ViewModel을 참조하여 UI를 변경해준다.
        /// </summary>
        private void BindViewModel()
        {
            // Any previous group is disposed first, so calling this again (from OnEnterTable)
            // replaces the bindings rather than adding duplicates.
            this.Dispose();

            _disposable = new CompositeDisposable();

            ManageObjectFacade.HeroModel.TotalBalance
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(balance =>
                {
                    // Non-private tables show the hero's total balance; private tables take the
                    // balance from the local member update further down instead.
                    if (!TableViewModel.IsPrivate)
                    {
                        TableViewModel.UserBalanceByTableType.Value = balance;
                    }
                }).AddTo(_disposable);

            // Skip(1) ignores the first time the joining-player count becomes exactly 1. Each
            // later time it returns to 1, the big-blind wait reservation and the wait-for-join
            // display are cleared on non-tourney tables.
            this.TableViewModel.JoiningPlayers.ObserveCountChanged()
                .Where(count => count == 1)
                .Skip(1)
                .Subscribe(_ =>
                {
                    if (!this.TableViewModel.IsTourney)
                    {
                        this.TableActionViewModel.IsReserveWaitForBigBlind.Value = false;
                        this.TableActionViewModel.WaitForJoinActiveShow.Value = false;
                    }
                }).AddTo(_disposable);

            // The private branch adds join notices, the first-join alert, pause handling, member
            // balance and, on TwoaceM, the info panel bindings.
            if (this.TableViewModel.IsPrivate)
            {
                // Join notices are suppressed while the table is catching up.
                this.TableViewModel.JoiningPlayers.ObserveAdd()
                    .Where(_ => !this.TableViewModel.IsCatchingUp.Value)
                    .Subscribe(player =>
                    {
                        // Checked again at event time because the table may have been disabled
                        // after binding.
                        if (!(this.TableViewModel.IsPrivate && this.TableViewModel.Enabled))
                        {
                            return;
                        }

                        TableChat.AddNoti(StringTableHelper.FromStringTable("NotiTableJoining", player.Value.NickName));
                    }).AddTo(_disposable);

                // The flag is cleared when the alert fires, so later rebinds never queue it again.
                // The alert itself waits for loading to finish and fires once.
                if (PrivateTableViewModel.IsCreaterFirstJoin)
                {
                    // Loading 완료 후 1회성 Noti
                    this.TableViewModel.LoadingActiveShow.ObserveEveryValueChanged(v => v.Value)
                        .Where(v => !v)
                        .Take(1)
                        .Subscribe(_ =>
                        {
                            PrivateTableViewModel.IsCreaterFirstJoin = false;
                            // The alert text embeds the private-table decay time, read in minutes
                            // from the manager config and formatted as a time span, and is shown
                            // as a modal dialog parented to this GameObject.
                            SystemAlert.SetMessage("AlertLabel", StringTableHelper.FromStringTable("PrivateTableCreateFirstMessage", StringTableHelper.FromStringTable(TimeSpan.FromMinutes(ManageObjectFacade.PrivateTableManager.Config.DecayTime), false)), ButtonType.Ok).SetDialog(DialogType.Modal, gameObject);
                        }).AddTo(_disposable);
                }

                // ThrottleFrame(2) waits until the paused flag has stayed unchanged for two
                // frames, so quick flips produce a single update and notice.
                this.PrivateTableViewModel.IsPaused.ObserveEveryValueChanged(v => v.Value)
                    .ThrottleFrame(2)
                    .Subscribe(isPaused =>
                    {
                        // Re-enabled on every change, which undoes the disable done in the
                        // start-button click handler.
                        this.StartButton.enabled = true;
                        // Only the owner sees the button, and only while the table is paused.
                        this.StartButton.gameObject.SetActive(this.PrivateTableViewModel.IsOwner && isPaused);

                        TableChat.AddNoti(StringTableHelper.FromStringTable(isPaused ? "NotiTablePause" : "NotiTableResume"));
                    }).AddTo(_disposable);

                // Only updates for the local member (non-null with IsLocal) change the shown
                // balance.
                this.PrivateTableViewModel.LastUpdatedMember
                    .Where(member => member != null && member.IsLocal)
                    .Subscribe(member =>
                    {
                        TableViewModel.UserBalanceByTableType.Value = member.TotalBalance;
                    })
                    .AddTo(_disposable);

                // The private info panel only exists in TwoaceM, so these bindings are limited to
                // that build.
                if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoaceM))
                {
                    // The option button opening host settings is owner-only; the info button is
                    // shown to everyone.
                    this.TablePrivateInfo.OptionButton.gameObject.SetActive(this.PrivateTableViewModel.IsOwner);
                    this.TablePrivateInfo.InfoButton.gameObject.SetActive(true);

                    this.PrivateTableViewModel.RegisteredMembers
                        .ObserveEveryValueChanged(v => v.Value)
                        .Subscribe(members =>
                        {
                            // Title reads as the table name followed by the player count in
                            // parentheses, e.g. five registered members give the name then "("
                            // plus the localized unit string for 5 plus ")"; a null array counts
                            // as 0.
                            this.TablePrivateInfo.TitleText.text = string.Format("{0}({1})", this.PrivateTableViewModel.Name, StringTableHelper.FromStringTable("FilterTypeTourneyPlayersUnit", members == null ? 0 : members.Length));
                            this.TablePrivateInfo.SetPrivateProfileList(members);
                        }).AddTo(_disposable);

                    if (this.PrivateTableViewModel.IsOwner)
                    {
                        // Owner only: a joined-count badge on both the info panel and the left
                        // menu button appears when the count is above zero and shows the number.
                        this.PrivateTableViewModel.JoinedCount
                        .ObserveEveryValueChanged(v => v.Value)
                        .Subscribe(count =>
                        {
                            this.TablePrivateInfo.CountGameObject.SetActive(count > 0);
                            this.GameTableScrollButtonView.LeftMenuEffectGameObject.SetActive(count > 0);
                            this.TablePrivateInfo.CountText.text = count.ToString();
                        }).AddTo(_disposable);

                        // When the member-list preparation flag turns true, the host setting panel
                        // is refilled with this table's id, sender and seated players.
                        this.PrivateTableViewModel.IsPreparationMemberList
                            .ObserveEveryValueChanged(v => v.Value)
                            .Where(v => v)
                            .Subscribe(isFlag =>
                            {
                                isFlag = false;
                                this.TablePrivateHostSettingInfo.SetData(this.TableViewModel.TableId, this.TableProtocolSender, this.PlayerViewModels);
                            }).AddTo(_disposable);
                    }
                }
            }
            else if (this.TableViewModel.IsTourney)
            {
                // The tourney panel is only created in TwoaceM, so it is null-checked here.
                if (this.TableTourneyInfo != null)
                {
                    this.TableTourneyInfo.SetData(this.TourneyViewModel);
                }
            }
        }

        /// <summary>
        /// TableViewModel을 참조하여 UI를 변경해준다.
        /// </summary>
        private void BindTableViewModel()
        {
            // Disposing first keeps repeated OnSubscribe calls from stacking observers.
            this.DisposeTableViewModel();

            _tableViewModelDisposable = new CompositeDisposable();

            this.TableViewModel.IsConnectTable
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(isConnectTable =>
                {
                    // Connect runs the entry logic and disconnect runs the leave cleanup; the
                    // initial value also triggers one of them immediately.
                    if (isConnectTable)
                    {
                        // 최초 테이블 진입 완료
                        OnEnterTable();
                    }
                    else
                    {
                        LeaveTable();
                    }
                }).AddTo(_tableViewModelDisposable);

            this.TableViewModel.AlrimiTimeInterval.ObserveEveryValueChanged(v => v.Value)
                .Subscribe(interval =>
                {
                    // 바인드시 현재 실행 중인 알림 타이머가 존재하면 폐기
                    if (this._alrimiDisposable != null)
                    {
                        // A new interval, including zero, replaces the running timer so two alarms
                        // never run at once.
                        this._alrimiDisposable.Dispose();
                        this._alrimiDisposable = null;
                    }

                    // Intervals of zero or less leave the alarm off.
                    if (interval > 0)
                    {
                        // The timer is added both to this holder and to the GameObject, so
                        // destroying the object also stops it.
                        this._alrimiDisposable = Observable.Interval(TimeSpan.FromMinutes(interval)).Subscribe(count =>
                        {
                            // The shown time grows with each tick because the tick count starts at
                            // 0; for an interval of 30 the alarm reports 30, then 60, then 90
                            // minutes.
                            PeriodMessage.SetMessage("AlrimiAlarm", StringTableHelper.FromStringTable(TimeSpan.FromMinutes(interval * (count + 1)), false));
                        }).AddTo(gameObject);
                    }
                }).AddTo(_tableViewModelDisposable);

            this.TableViewModel.TableChatList.ObserveAdd()
                .Subscribe(chatMessage =>
                {
                    // Only additions are rendered; removing messages from TableChatList changes
                    // nothing in the chat view.
                    this.AddTableChat(chatMessage.Value);
                }).AddTo(_tableViewModelDisposable);
        }

        /// <summary>
        /// localTablePlayerViewModel을 참조하여 UI를 변경해준다.
        /// </summary>
        private void BindLocalTablePlayerViewModel()
        {
            this.DisposeLocalPlayerViewModel();

            _localPlayerViewModelDisposable = new CompositeDisposable();

            // The SerialDisposable holds at most one IsTurnToAct subscription; assigning a new
            // value disposes the previous one, and the holder itself is released with the group.
            var turnSubscription = new SerialDisposable().AddTo(_localPlayerViewModelDisposable);

            this.LocalPlayerViewModel
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(localPlayerViewModel =>
                {
                    // Chat enablement depends on whether the user is seated, so it is refreshed on
                    // every local player change.
                    UpdateChattingView();

                    // The ruby-back system is cleared and then given the new player, which may be
                    // null when the user is not seated.
                    this.RubyBackSystem.Dispose();
                    this.RubyBackSystem.SetData(localPlayerViewModel, this.TableViewModel);

                    if (this.MyTurnHighlight != null)
                    {
                        // The highlight is turned off before resubscribing so it is not left on
                        // when the player leaves or changes.
                        this.MyTurnHighlight.SetActive(false);
                    }

                    // Assigning null disposes the old player's turn subscription.
                    turnSubscription.Disposable = null;

                    if (this.MyTurnHighlight != null && localPlayerViewModel != null)
                    {
                        // The highlight then follows the current player's IsTurnToAct value
                        // directly, starting from its present value.
                        turnSubscription.Disposable = localPlayerViewModel.IsTurnToAct
                            .ObserveEveryValueChanged(v => v.Value)
                            .Subscribe(MyTurnHighlight.SetActive);
                    }
                }).AddTo(_localPlayerViewModelDisposable);
        }
        
        /// <summary>
        /// 테이블 진입시 UI 로직 표시.
        /// </summary>
        private void OnEnterTable()
        {
            // BindViewModel is rebuilt on entry because the private or tourney branch it takes
            // depends on the current table flags.
            this.BindViewModel();
            this.UpdateStartButton();
            this.UpdateChattingView();

            // The sliding menu layout only exists in TwoaceM.
            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoaceM))
            {
                this.UpdateMenuParent();
            }
        }

        /// <summary>
        /// 프라이빗용도 스타트버튼 표시.
        /// </summary>
        private void UpdateStartButton()
        {
            // The same condition drives both the enabled state and visibility: private table,
            // private model present, owner, and currently paused.
            this.StartButton.enabled = this.TableViewModel.IsPrivate && this.PrivateTableViewModel != null && this.PrivateTableViewModel.IsOwner && this.PrivateTableViewModel.IsPaused.Value;
            this.StartButton.gameObject.SetActive(this.TableViewModel.IsPrivate && this.PrivateTableViewModel != null && this.PrivateTableViewModel.IsOwner && this.PrivateTableViewModel.IsPaused.Value);
        }

        /// <summary>
        /// 채팅창 갱신 및 활성화.
        /// </summary>
        private void UpdateChattingView()
        {
            // Chat is usable on private tables for everyone, and elsewhere only when a local
            // player is seated.
            this.TableChat.Enabled = this.TableViewModel.IsPrivate || this.LocalPlayerViewModel.Value != null;

            // Layouts without the ring title texts stop here, after enablement has been set.
            if (this.TableChat.RingGameName == null || this.TableChat.BlindInfoText == null)
            {
                return;
            }

            // Ring tables with a seated player show a title with the table name and suffix and the
            // blinds as "small / big" in contracted currency format.
            if (this.TableViewModel.IsRing && this.LocalPlayerViewModel.Value != null)
            {
                this.TableChat.TitleObject.SetActive(true);

                if (this.TableViewModel.TableForLobby != null)
                {
                    // The lobby table entry may be null; then the title is shown but its texts are
                    // left as they were.
                    this.TableChat.RingGameName.text = string.Format("{0} {1}", this.TableViewModel.TableTitleName, this.TableViewModel.TableForLobby.Name.Suffix);
                    this.TableChat.BlindInfoText.text = string.Format("{0} / {1}", StringTableHelper.CurrencyFormatString(this.TableViewModel.Stake.SmallBlind, CurrencyFormat.Contraction), StringTableHelper.CurrencyFormatString(this.TableViewModel.Stake.BigBlind, CurrencyFormat.Contraction));
                }
            }
            else
            {
                // Private, tourney or unseated ring tables hide the title block.
                this.TableChat.TitleObject.SetActive(false);
            }
        }

        /// <summary>
        /// 프라이빗 여부에 따라 메뉴 구성 다르게 표시.
        /// </summary>
        private void UpdateMenuParent()
        {
            // Every entry starts from the centre view with the guide shown if one is assigned.
            TableScroll.Status = GameTableScrollView.TableViewStatus.CenterUi;

            if (GuideView != null)
            {
                GuideView.Show();
            }

            GameTableScrollButtonView.LeftMenuButton.gameObject.SetActive(true);

            // Private and tourney tables use two snap pages (info and chat) with the chat offset
            // to x=600; ring tables use one page with the chat at x=0 and horizontal scrolling
            // off.
            if (this.TableViewModel.IsPrivate)
            {
                PrivateAndTourneyInfoTransform.gameObject.SetActive(true);

                if (PrivateTableViewModel != null)
                {
                    // Owners see the host settings panel, other players the read-only private info
                    // panel.
                    if (PrivateTableViewModel.IsOwner)
                    {
                        TablePrivateHostSettingInfo.gameObject.SetActive(true);
                        TablePrivateInfo.gameObject.SetActive(false);
                    }
                    else
                    {
                        TablePrivateHostSettingInfo.gameObject.SetActive(false);
                        TablePrivateInfo.gameObject.SetActive(true);
                    }
                }
                TableTourneyInfo.gameObject.SetActive(false);
                this.ChattingTransform.localPosition = new Vector3(600, -100);
                // Both tooltips start closed on entry.
                this.TablePrivateInfo.TopicTouchThis.gameObject.SetActive(false);
                this.TablePrivateInfo.StakeTouchThis.gameObject.SetActive(false);
                this.ScrollRectEx.enabled = true;
                // Event bubbling is turned off while horizontal scrolling is on, and back on for
                // ring tables where scrolling is disabled.
                this.ScrollRectEx.IsEventBubbling = false;
                SnapScroll.SetCount(2);
                SnapScroll.PositionIndex = 0;
                SliderGuideView.SetActive(true);
                // Owners get a different left-menu sprite than other private-table players.
                GameTableScrollButtonView.LeftMenuButton.image.sprite = PrivateTableViewModel.IsOwner ? GameTableScrollButtonView.PrivateOwnerSprite : GameTableScrollButtonView.PrivateSprite;
            }
            else if (this.TableViewModel.IsTourney)
            {
                PrivateAndTourneyInfoTransform.gameObject.SetActive(true);
                TablePrivateInfo.gameObject.SetActive(false);
                TableTourneyInfo.gameObject.SetActive(true);
                TablePrivateHostSettingInfo.gameObject.SetActive(false);
                this.ChattingTransform.localPosition = new Vector3(600, -100);
                this.ScrollRectEx.enabled = true;
                this.ScrollRectEx.IsEventBubbling = false;
                SnapScroll.SetCount(2);
                SnapScroll.PositionIndex = 0;
                SliderGuideView.SetActive(true);
                // The joined-count badge on the left menu is a private-owner feature, so it is
                // hidden for tourney and ring tables.
                GameTableScrollButtonView.LeftMenuEffectGameObject.SetActive(false);
                GameTableScrollButtonView.LeftMenuButton.image.sprite = GameTableScrollButtonView.TourneySprite;
            }
            else
            {
                PrivateAndTourneyInfoTransform.gameObject.SetActive(false);
                this.ChattingTransform.localPosition = new Vector3(0, -100);
                // The horizontal position is reset to 0 before the scroll rect is disabled, so the
                // view does not stay shifted.
                ScrollRectEx.horizontalNormalizedPosition = 0;
                this.ScrollRectEx.enabled = false;
                this.ScrollRectEx.IsEventBubbling = true;
                SnapScroll.SetCount(1);
                SnapScroll.PositionIndex = 0;
                SliderGuideView.SetActive(false);
                GameTableScrollButtonView.LeftMenuEffectGameObject.SetActive(false);
                // Ring tables have no left info page, so the left menu button is hidden.
                GameTableScrollButtonView.LeftMenuButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 스크롤 뷰 이동여부 체크하여 오브젝트 off처리.
        /// </summary>
        /// <param name="isMoving">이동여부.</param>
        private void TableScrollMovingCheck(bool isMoving)
        {
            // While sliding, every panel and the touch area are active so they can be seen during
            // the move.
            if (isMoving)
            {
                this.ChattingTransform.gameObject.SetActive(true);
                this.PrivateAndTourneyInfoTransform.gameObject.SetActive(true);
                this.TableTouchArea.gameObject.SetActive(true);
            }
            else
            {
                // Once stopped, panels out of view are turned off: centre hides both side panels
                // and the touch area, right hides both side panels but keeps the touch area, and
                // left leaves everything active.
                switch (this.TableScroll.Status)
                {
                    case GameTableScrollView.TableViewStatus.CenterUi:
                        this.ChattingTransform.gameObject.SetActive(false);
                        this.PrivateAndTourneyInfoTransform.gameObject.SetActive(false);
                        this.TableTouchArea.gameObject.SetActive(false);
                        break;
                    case GameTableScrollView.TableViewStatus.LeftUi:
                        break;
                    case GameTableScrollView.TableViewStatus.RightUi:
                        this.ChattingTransform.gameObject.SetActive(false);
                        this.PrivateAndTourneyInfoTransform.gameObject.SetActive(false);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 채팅 내용 갱신.
        /// </summary>
        /// <param name="bubbleMessageModel">보여줄 채팅 내용.</param>
        private void AddTableChat(BubbleMessageModel bubbleMessageModel)
        {
            // Avatar details come from a seated player with the same user id first, then from a
            // registered private-table member; if neither matches, the message keeps its own
            // avatar fields.
            var tablePlayerViewModel = this.PlayerViewModels.Find(model => bubbleMessageModel.UserId.Equals(model.UserId.Value));
            if (tablePlayerViewModel != null)
            {
                bubbleMessageModel.AvatarId = tablePlayerViewModel.AvatarId.Value;
                bubbleMessageModel.AvatarType = tablePlayerViewModel.AvatarType.Value;
                bubbleMessageModel.AvatarUrl = tablePlayerViewModel.AvatarUrl.Value;
            }
            else if (PrivateTableViewModel != null)
            {
                var member = PrivateTableViewModel.GetPrivateMember(bubbleMessageModel.UserId, TableMemberState.Registered);
                if (member != null)
                {
                    bubbleMessageModel.AvatarId = member.AvatarId;
                    bubbleMessageModel.AvatarType = member.AvatarType;
                    bubbleMessageModel.AvatarUrl = member.AvatarUrl;
                }
            }

            UIItemChatMessage itemMessage = null;

            // Emoticon messages create no chat item here, so the method ends at the null check
            // below.
            switch (bubbleMessageModel.SendBubbleType)
            {
                case SendBubbleType.Emoticon:
                    break;
                case SendBubbleType.Text:
                    if (bubbleMessageModel.ChatSeq.HasValue)
                    {
                        // The message was already added to TableChatList, so a sequenced message
                        // always finds at least itself; the result is the oldest loaded sequenced
                        // message.
                        var firstSeq = TableViewModel.TableChatList.First(model => model.ChatSeq.HasValue).ChatSeq;

                        // A sequence at or below that oldest one means loaded history and goes
                        // through AddHistoryMessage; e.g. oldest 40 and a new message 50 gives a
                        // normal AddMessage, while a history message inserted at the front
                        // compares equal to itself.
                        if (firstSeq.HasValue && bubbleMessageModel.ChatSeq.HasValue && (firstSeq.Value >= bubbleMessageModel.ChatSeq.Value))
                        {
                            itemMessage = TableChat.AddHistoryMessage(bubbleMessageModel.UserId, bubbleMessageModel.IsLocal, BadWordTableHelper.FilterBadWord(bubbleMessageModel.Message), bubbleMessageModel.NickName, ManageObjectFacade.SpritePool.GetAvatarSpriteById(bubbleMessageModel.AvatarId));
                        }
                        else
                        {
                            itemMessage = TableChat.AddMessage(bubbleMessageModel.UserId, bubbleMessageModel.IsLocal, BadWordTableHelper.FilterBadWord(bubbleMessageModel.Message), bubbleMessageModel.NickName, ManageObjectFacade.SpritePool.GetAvatarSpriteById(bubbleMessageModel.AvatarId));
                        }
                    }
                    else
                    {
                        // Messages without a sequence number are always treated as live messages.
                        itemMessage = TableChat.AddMessage(bubbleMessageModel.UserId, bubbleMessageModel.IsLocal, BadWordTableHelper.FilterBadWord(bubbleMessageModel.Message), bubbleMessageModel.NickName, ManageObjectFacade.SpritePool.GetAvatarSpriteById(bubbleMessageModel.AvatarId));
                    }

                    break;
            }

            // Local messages get no avatar click handler, since it opens another user's profile.
            if (itemMessage == null || bubbleMessageModel.IsLocal)
            {
                return;
            }

            // The subscription is tied to the chat item, so it ends when that item is destroyed.
            itemMessage.AvatarImage
                .OnPointerClickAsObservable()
                .Subscribe(_ =>
                {
                    if (Guid.Empty.Equals(itemMessage.UserId))
                    {
                        return;
                    }

                    // Opens the other user's profile popup with buddy information built from the
                    // message.
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.OtherProfile, bubbleMessageModel.GetBuddyInformation());
                }).AddTo(itemMessage);
        }

        /// <summary>
        /// 채팅 히스토리 가져오기.
        /// </summary>
        private void GetTableChatHistory()
        {
            if (this.TableProtocolSender == null)
            {
                return;
            }

            // The first sequenced message in the list is the oldest loaded one, and history is
            // requested below it.
            var lastChat = TableViewModel.TableChatList.FirstOrDefault(message => message.ChatSeq.HasValue);

            if (lastChat == null || lastChat.ChatSeq == null || !lastChat.ChatSeq.HasValue)
            {
                return;
            }

            // A sequence of 1 or below means there is nothing older to fetch.
            if (lastChat.ChatSeq.Value <= 1)
            {
                return;
            }

            // Requests history for this table starting one below the oldest loaded sequence, e.g.
            // oldest 41 requests from 40.
            this.TableProtocolSender.GetTableChatHistory(ManageObjectFacade.HeroModel.UserId, this.TableViewModel.TableId, lastChat.ChatSeq.Value - 1, 0);
        }

        /// <summary>
        /// 채팅 메시지 보내기.
        /// </summary>
        /// <param name="message">메시지 내용.</param>
        private void MessageSender(string message)
        {
            // Called by the chat view for each sent message; sends it for this table under the
            // hero's user id.
            this.TableProtocolSender.SendTableChat(this.TableViewModel.TableId, ManageObjectFacade.HeroModel.UserId, message);
        }

        /// <summary>
        /// Prefab Load 후 UI 사이징 변경.
        /// </summary>
        private T GetLoadPrefabComponent<T>(string path, Transform transformParent) where T : MonoBehaviour
        {
            // A missing resource returns null, so callers get no component and must handle that.
            var prefab = ResourcesLoadExtensions.Load(path) as GameObject;

            if (prefab == null)
            {
                return null;
            }

            var obj = Instantiate(prefab);
            obj.transform.SetParent(transformParent);
            // Renaming drops the "(Clone)" suffix Unity adds to instantiated objects.
            obj.name = prefab.name;

            var rectTransform = obj.GetComponent<RectTransform>();

            // Resets scale and position and zeroes the offsets so the instance fills its parent's
            // rect after being reparented.
            rectTransform.localScale = Vector3.one;
            rectTransform.localPosition = Vector3.zero;
            rectTransform.offsetMin = new Vector2(0.0f, 0.0f);
            rectTransform.offsetMax = new Vector2(0.0f, 0.0f);

            return obj.GetComponent<T>();
        }

        /// <summary>
        /// 멀티테이블 기본 UI 설정.
        /// </summary>
        private void InitMultiUI()
        {
            // Tables without the multi-table overlay skip all multi-view wiring.
            if (this.MultiUIViewView == null)
            {
                return;
            }

            // Each change of the manager's view type re-runs the overlay setup, starting with the
            // current type.
            ManageObjectFacade.MultiTableManager.ViewType
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(CheckRaycastAndSelectTableButton).AddTo(gameObject);

            this.MultiUIViewView.SelectTableButton.OnClickAsObservable()
            .Subscribe(_ =>
            {
                // Brings this table forward in the multi-table manager using its table index.
                ManageObjectFacade.MultiTableManager.ShowTableByTableIndex(this.TableViewModel.TableIndex);
            }).AddTo(gameObject);

            TableViewModel.IsConnectTable
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(isConnect =>
                {
                    // On disconnect the selected-title marker is hidden; connecting leaves it to
                    // the LastSelectTable binding.
                    if (!isConnect)
                    {
                        this.MultiUIViewView.TitleGameObject.SetActive(false);
                    }
                }).AddTo(gameObject);
        }

        /// <summary>
        /// 뷰 타입에 따라 레이캐스팅 설정.
        /// </summary>
        /// <param name="viewType">뷰 타입.</param>
        public void CheckRaycastAndSelectTableButton(TableViewType viewType)
        {
            if (this.MultiUIViewView == null)
            {
                return;
            }

            // Drops earlier turn subscriptions and hides the turn marker, so repeated view-type
            // changes do not stack observers.
            this.DisposeMyTurn();

            // The overlay is visible in every view type except FullView.
            this.MultiUIViewView.gameObject.SetActive(!viewType.Equals(TableViewType.FullView));

            if (viewType.Equals(TableViewType.MultiView))
            {
                // In MultiView the turn marker follows both the local turn flag and which table
                // was selected last.
                _myTurnDisposer = new CompositeDisposable();

                this.TableActionViewModel.LocalTurnToAct
                    .ObserveEveryValueChanged(v => v.Value)
                    .Subscribe(isMyTurn =>
                    {
                        MyTurnObjectCheck();
                    }).AddTo(_myTurnDisposer);

                // The select button only appears on tables that are not enabled.
                this.MultiUIViewView.SelectTableButton.gameObject.SetActive(!TableViewModel.Enabled);

                ManageObjectFacade.MultiTableManager.LastSelectTable
                    .ObserveEveryValueChanged(v => v.Value)
                    .Subscribe(table =>
                    {
                        // The title marks this table as the one last selected.
                        this.MultiUIViewView.TitleGameObject.SetActive(table != null && table.TableViewModel.Equals(TableViewModel));
                        MyTurnObjectCheck();
                    }).AddTo(_myTurnDisposer);
            }
            else
            {
                this.MultiUIViewView.TitleGameObject.SetActive(false);
                this.MultiUIViewView.SelectTableButton.gameObject.SetActive(false);
            }

            // The empty-table cover shows while the table is not opened.
            this.MultiUIViewView.EmptyTableGameObject.SetActive(!this.TableViewModel.OpenedTable);

            // Input reaches the table when it is enabled or when the view is not FullView; e.g. in
            // FullView with a disabled table the raycaster and frame background are both turned
            // off.
            var tempRaycast = TableViewModel.Enabled || !viewType.Equals(TableViewType.FullView);

            this.MultiUIViewView.TableRaycaster.enabled = tempRaycast;
            this.MultiUIViewView.FrameBgGameObject.SetActive(tempRaycast);
        }

        /// <summary>
        /// 내가 앉아있는 테이블이면 내 차례일 경우 오브젝트 표시.
        /// </summary>
        private void MyTurnObjectCheck()
        {
            // With no table selected there is no other table to alert from, so the marker is
            // hidden.
            if (ManageObjectFacade.MultiTableManager.LastSelectTable.Value == null)
            {
                this.MultiUIViewView.MyTurnGameObject.SetActive(false);
            }
            else
            {
                // The marker shows when it is the local player's turn here while a different table
                // is the last selected one.
                this.MultiUIViewView.MyTurnGameObject.SetActive(this.TableActionViewModel.LocalTurnToAct.Value && !ManageObjectFacade.MultiTableManager.LastSelectTable.Value.TableViewModel.Equals(this.TableViewModel));
            }
        }

        /// <summary>
        /// 리소스 언로드 제거.
        /// </summary>
        private void DisposeMyTurn()
        {
            // Unity's object bool check is false for a missing or destroyed component, so the
            // marker is only touched when the overlay exists.
            if (this.MultiUIViewView)
            {
                this.MultiUIViewView.MyTurnGameObject.SetActive(false);
            }

            // The marker is hidden even when no turn subscriptions were ever made.
            if (this._myTurnDisposer == null)
            {
                return;
            }

            this._myTurnDisposer.Dispose();
            this._myTurnDisposer = null;
        }
    }
}
