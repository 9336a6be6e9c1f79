/*
 * Holds one poker table's state for the UI, mostly as UniRx reactive values that views can
 * subscribe to. The constructor allocates every reactive value, eight pot slots and fifteen
 * community-card slots. Init must then be called to wire the subscriptions that drive the loading
 * indicator and pot resets, and Dispose releases them. Many read-only properties (name, id,
 * category, hole-card count) are derived from TableForLobby and TableType and fall back to
 * defaults while no lobby info is set. Clear detaches the lobby info and resets chat, joining
 * players and a few flags, but leaves pots, cards and the subscriptions as they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.TableData;
using JetBrains.Annotations;
using Norsatix.Services.Protocol.Config;
using Norsatix.Services.Protocol.GameTable;
using Norsatix.Services.Protocol.HandHistory;
using Weltador.Common;
using Weltador.Common.Utilities;
using Weltador.Holdem.Elements.Cards;
using Weltador.Holdem.Utility;
using ChipManager = Assets.TableData.ChipManager;
using UniRx;
using UnityEngine;
using Pair = Weltador.Holdem.Utility.Pair<Assets.Scripts.GameDataModels.Table.TablePlayerViewModel, Assets.TableData.HandManager>;

namespace Assets.Scripts.GameDataModels.Table
{
    /// <summary>
    /// 각 테이블별 관리 되는 ViewModel
    /// </summary>
    public class TableViewModel
    {
        /// <summary>
        /// Collects the subscriptions made in Init so that Dispose can release them together.
        /// </summary>
        private readonly CompositeDisposable _disposables;

        [CanBeNull] public string LoginTableToken;
        private TableType _tableType;
        public bool IsTourneyStart { get; set; }

        [CanBeNull]
        public TableForLobby TableForLobby { get; set; }

        /// <summary>
        /// The constructor does not allocate this list, so it stays null until something assigns
        /// it.
        /// </summary>
        public List<Pair> HighlightCardPlayerList;

        //Join 진행 중인 유저 보여주기
        public readonly ReactiveDictionary<Guid, TableJoinPlayer> JoiningPlayers;

        //Dump 게임 관련
        public ReactiveProperty<bool> IsDumpTableStartd;

        [NotNull]
        public string Name
        {
            get
            {
                // Returns an empty string while no lobby info is set, including after Clear, so
                // the NotNull contract still holds.
                return TableForLobby == null ? string.Empty : TableForLobby.Name.Id;
            }
        }

        /// <summary>
        /// Header에 들어갈 테이블 이름은 PvpinSportsTable 도 있기 때문에, 다르게 관리
        /// </summary>
        public string TableTitleName { get; set; }

        /// <summary>
        /// 채팅 풍선말 객체 목록
        /// </summary>
        public ReactiveCollection<BubbleMessageModel> TableChatList;

        public Guid TableId
        {
            get
            {
                // Guid.Empty means no lobby info is attached; the description methods still format
                // it.
                return TableForLobby == null ? Guid.Empty : TableForLobby.Id;
            }
        }

        public Stake Stake
        {
            get
            {
                // Reads and writes through to the current TableType object, so TableType must be
                // assigned first. Setting Stake does not pass through the TableType setter, so
                // StageId is not recomputed.
                return TableType.Stake;
            }
            set
            {
                TableType.Stake = value;
            }
        }

        #region Table UI Active 설정

        public ReactiveProperty<bool> CollectPiles;

        public ReactiveProperty<bool> IsCatchingUp;

        public ReactiveProperty<bool> LoadingActiveShow;
        #endregion UI active 관련

        public ReactiveProperty<uint> CurrentGameId;
        public ReactiveProperty<string> CurrentRound;
        public ReactiveProperty<bool> ShowdownStarted;

        public ReactiveProperty<bool> ShowWinRatio;
        /// <summary>
        /// 방장이 강제 종료 시켰을 경우 테이블 승패 결과를 보여주기 위한 처리
        /// </summary>
        public ReactiveProperty<bool> IsTalbeWinStatus;


        /// <summary>
        /// 처음에만 Run을 보고 board 카드가 분배되어야 하는데.
        /// 서버에서 Board를 보고 올인을 할경우에 0.5초에 보드를 바로 분배하기 때문에
        /// 첫번째 Run일때 0.5초의 텀을 한번 주는 변수
        /// </summary>
        public bool CardRunStarted;

        public bool RunAlwaysThreeTimes;

        /// <summary>
        /// 레빗헌팅 관련 처리 추가
        /// </summary>
        public ReactiveProperty<bool> IsRITTDialogShowUp;

        public ReactiveProperty<bool> CanDecideRITT;

        public ReactiveProperty<bool> IsRITTHand;

        public ReactiveProperty<int> RITTStart;

        public ReactiveProperty<int> RITTStage;

        public ReactiveProperty<long> TotalPot;
        public ReactiveProperty<uint> TotalPotCount;
        public List<PotViewModel> PotViewModels;
        public List<CardViewModel> CommunityCardViewModels;
        public ChipManager.ChipAnimationTransforms ChipAnimationTransforms;
        public List<Card> RabbitCards;
        public HandHistoryInformation HandHistoryInfo;

        public ReactiveProperty<GameHoldemState> GameHoldemState;
        public ReactiveProperty<int> RubyBackGauge;
        public ReactiveProperty<long> UserBalanceByTableType;
        public ReactiveProperty<int> AlrimiTimeInterval;
        public ReactiveProperty<bool> IsPlaying;
        public ReactiveProperty<int> RemainingHand;
        public ReactiveProperty<bool> RabbitCardActiveShow;
        public ReactiveProperty<bool> IsFinalTable;
        public ReactiveProperty<bool> IsConnectTable;
        // 햇과 족보를 표시해줄 변수
        public ReactiveProperty<bool> CardRankActiveShow;
        /// <summary>
        /// A plain string, so changes raise no notification; the constructor and Clear reset it to
        /// empty.
        /// </summary>
        public string TableBestCardRank;
        // 로얄 플러쉬 나왔을 때, 나오는 메이드 트로피 이펙트 연출을 위한 변수
        public ReactiveProperty<bool> CardEffectActiveShow;
        public ReactiveProperty<bool> RefreshCommunityCardMadeEffect;
        public ReactiveProperty<bool> RefreshHoleCardMadeEffect;
        public ReactiveProperty<bool> CardMadeEffectActiveHide;


        public TableViewModel()
        {
            _disposables = new CompositeDisposable();
            JoiningPlayers = new ReactiveDictionary<Guid, TableJoinPlayer>();
            IsDumpTableStartd = new ReactiveProperty<bool>();
            TableChatList = new ReactiveCollection<BubbleMessageModel>();
            CollectPiles = new ReactiveProperty<bool>();
            IsCatchingUp = new ReactiveProperty<bool>();
            LoadingActiveShow = new ReactiveProperty<bool>(false);
            CurrentGameId = new ReactiveProperty<uint>();
            CurrentRound = new ReactiveProperty<string>();
            ShowdownStarted = new ReactiveProperty<bool>();
            ShowWinRatio = new ReactiveProperty<bool>();
            IsTalbeWinStatus = new ReactiveProperty<bool>();
            IsRITTDialogShowUp = new ReactiveProperty<bool>();
            CanDecideRITT = new ReactiveProperty<bool>();
            IsRITTHand = new ReactiveProperty<bool>();
            RITTStart = new ReactiveProperty<int>();
            RITTStage = new ReactiveProperty<int>();
            TotalPot = new ReactiveProperty<long>();
            TotalPotCount = new ReactiveProperty<uint>();
            // The same eight pot objects are kept for the table's lifetime; InitializePot cleans
            // them rather than replacing them.
            PotViewModels = new List<PotViewModel> { new PotViewModel(), new PotViewModel(), new PotViewModel(), new PotViewModel(), new PotViewModel(), new PotViewModel(), new PotViewModel(), new PotViewModel() };
            //초대패와 로얄플러쉬 Lucky7에 대비해서 15장 준비
            CommunityCardViewModels = new List<CardViewModel> { new CardViewModel(null),
                new CardViewModel(null), new CardViewModel(null), new CardViewModel(null), new CardViewModel(null), new CardViewModel(null), new CardViewModel(null),
                new CardViewModel(null), new CardViewModel(null), new CardViewModel(null), new CardViewModel(null), new CardViewModel(null),
                new CardViewModel(null), new CardViewModel(null), new CardViewModel(null),};
            ChipAnimationTransforms = new ChipManager.ChipAnimationTransforms();
            GameHoldemState = new ReactiveProperty<GameHoldemState>();
            RubyBackGauge = new ReactiveProperty<int>();
            UserBalanceByTableType = new ReactiveProperty<long>();
            AlrimiTimeInterval = new ReactiveProperty<int>();
            // BoolReactiveProperty derives from ReactiveProperty<bool>, so it fits the field's
            // declared type.
            IsPlaying = new BoolReactiveProperty();
            RemainingHand = new ReactiveProperty<int>();
            RabbitCardActiveShow = new ReactiveProperty<bool>();
            IsFinalTable = new ReactiveProperty<bool>();
            IsConnectTable = new ReactiveProperty<bool>(false);
            CardRankActiveShow = new ReactiveProperty<bool>();
            TableBestCardRank = string.Empty;
            CardEffectActiveShow = new ReactiveProperty<bool>();
            RefreshCommunityCardMadeEffect = new ReactiveProperty<bool>();
            RefreshHoleCardMadeEffect = new ReactiveProperty<bool>();
            CardMadeEffectActiveHide = new ReactiveProperty<bool>();
        }

        #region Table 정보
        public TableType TableType
        {
            get
            {
                return _tableType;
            }
            set
            {
                // StageId is recomputed on every assignment, before the new value is stored, and
                // is clamped to 1..8. For example, a lookup result of 0 becomes 1 and 12 becomes
                // 8. If the lookup throws, _tableType keeps its old value.
                StageId = Mathf.Clamp(ManageObjectFacade.LobbyTableListModel.GetStageId(value), 1, 8);
                _tableType = value;
            }
        }

        /// <summary>
        /// Only the TableType setter writes this, so it stays 0 until TableType is first assigned.
        /// </summary>
        public int StageId { get; private set; }

        public TableInformationType TableInformationType
        {
            get
            {
                // With no lobby info the category falls back to Ring, so IsRing and IsPublicGame
                // both read true.
                return TableForLobby == null ? TableInformationType.Ring : TableForLobby.TableType.Category;
            }
        }

        public bool IsPublicGame
        {
            get
            {
                // Ring, Dump and SitAndGo tables count as public; Private and Tourney do not.
                return IsRing || IsDumpTable || IsSitAndGo;
            }
        }

        public bool IsRing
        {
            get
            {
                return TableInformationType.Equals(TableInformationType.Ring);
            }
        }

        public bool IsDumpTable
        {
            get
            {
                return TableInformationType.Equals(TableInformationType.Dump);
            }
        }

        public bool IsTourney
        {
            get
            {
                return TableInformationType.Equals(TableInformationType.Tourney);
            }
        }

        public bool IsPrivate
        {
            get
            {
                return TableInformationType.Equals(TableInformationType.Private);
            }
        }

        /// <summary>
        /// 사설 대회방인가?
        /// </summary>
        public bool IsSitAndGo
        {
            get
            {
                return TableInformationType.Equals(TableInformationType.SitAndGo);
            }
        }

        public bool IsVirtualChip
        {
            get
            {
                // Private and Tourney tables use virtual chips; none of the three public
                // categories does.
                return IsPrivate || IsTourney;
            }
        }

        public uint MaxPlayers
        {
            get
            {
                return TableType.MaxPlayers;
            }
        }

        public int HoleCardCount
        {
            get
            {
                // Without lobby info the answer is 2, whatever TableType holds.
                if (TableForLobby == null)
                {
                    return 2;
                }

                // Omaha deals 4 hole cards; Holdem and every other game type fall to 2.
                switch (TableType.GameType)
                {
                    case GameType.Holdem:
                        return 2;
                    case GameType.Omaha:
                        return 4;
                    default:
                        return 2;
                }
            }
        }

        /// <summary>
        /// 매 핸드 마다 변경되는 핸드 고유의 ID이다.
        /// </summary>
        public long HandId { get; set; }
        #endregion

        public int BuyinPercent { get; set; }

        public int TableIndex { get; set; }

        public int TableViewOrder { get; set; }

        public int SoundGroupId
        {
            get
            {
                // Sound groups are 1-based, so TableIndex 0 maps to group 1.
                return TableIndex + 1;
            }
        }

        public bool Enabled { get; set; }

        public bool OpenedTable { get; set; }

        public void Init()
        {
            // Each of the fifteen community-card models is initialised before any subscription is
            // wired.
            CommunityCardViewModels.ForEach(model => model.Init());

            #region Loading 연출
            // ObserveEveryValueChanged polls the value each frame. Skip(1) drops the first
            // emission so the value present at Init does not overwrite LoadingActiveShow; only
            // later changes are mirrored into it.
            IsCatchingUp.ObserveEveryValueChanged(v => v.Value)
                .Skip(1)
                .Subscribe(isCatchingUp =>
                {
                    LoadingActiveShow.Value = isCatchingUp;
                }).AddTo(_disposables);
            #endregion end of Loading 연출

            #region Pot 초기화
            // Subscribing to a ReactiveProperty emits its current value at once, so pots are
            // cleared once during Init. After that they are cleared again whenever a different
            // game id is set; setting the same id again does not notify.
            CurrentGameId.Subscribe(gameId =>
            {
                InitializePot();
            }).AddTo(_disposables);
            #endregion
        }

        #region Pot 사용하는 부분 초기화
        public void InitializePot()
        {
            // Cleans all eight pot slots and zeroes TotalPot; TotalPotCount is left unchanged.
            PotViewModels.ForEach(pot => pot.Cleanup());
            TotalPot.Value = 0L;
        }
        #endregion

        public void Dispose()
        {
            // Releases only the subscriptions added in Init. Any subscription added to the
            // disposed CompositeDisposable later, as from a second Init, is disposed immediately.
            _disposables.Dispose();
        }

        #region ToString Override
        public string ShortDescription()
        {
            // Uses GuidHelper's value for the table id, where LongDescription prints the full
            // Guid.
            return string.Format("IdValue:{0},HandId:{1}", GuidHelper.GetValue(TableId), HandId);
        }

        public string LongDescription()
        {
            return string.Format("Id:{0},HandId:{1}", TableId, HandId);
        }

        public override string ToString()
        {
            // Logging a table through ToString gives the long form with the full Guid.
            return LongDescription();
        }
        #endregion

        public void Clear()
        {
            // Clearing TableForLobby also makes Name empty, TableId Guid.Empty and the category
            // Ring. TableType, pots, community cards and the Init subscriptions are not touched.
            TableForLobby = null;
            TableChatList.Clear();
            IsDumpTableStartd.Value = false;
            IsTalbeWinStatus.Value = false;
            RemainingHand.Value = 0;
            IsPlaying.Value = false;
            TableBestCardRank = string.Empty;
            AlrimiTimeInterval.Value = 0;
            JoiningPlayers.Clear();
        }
    }
}
