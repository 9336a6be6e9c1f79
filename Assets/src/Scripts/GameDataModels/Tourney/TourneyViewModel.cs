/*
 * Keeps the client-side state of one tournament for the UI. It holds fixed settings in plain
 * properties and live values in ReactiveProperty and ReactiveDictionary members, and server
 * messages reach it through the UpdateFrom overloads, UpdatePlayer, AddTable and RemovePlayer. The
 * constructor wires up subscriptions: CanRegister is recomputed from entry status, the server
 * flag, registration and drop-out; LocalTourneyPlayer is looked up again when the player count
 * changes; BreakTime is derived; lobby stakes follow the current blind item. The blind structure
 * has to be supplied through UpdateFrom(TourneyBlindStructureInformation) before detail updates
 * can turn a blind item id into CurrentBlindStructure, and Dispose ends the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol;
using Weltador.Holdem;
using Weltador.Common;
using UniRx;
using UnityEngine;
using GameTable = Norsatix.Services.Protocol.GameTable;

namespace Assets.Scripts.GameDataModels.Tourney
{
    public class TourneyViewModel
    {
        /// <summary>
        /// Sets identity and status first, so the subscriptions created below already see these
        /// values when they start.
        /// </summary>
        public TourneyViewModel(Guid tourneyId, string tourneyName, List<LocaleNameInfo> tourneyLocaleNameInfos, int tourneyBrandId, string tourneyBrandName, TourneyType tourneyType, TourneyEntryStatus tourneyEntryStatus)
        {
            TourneyId = tourneyId;
            TourneyBrandId = tourneyBrandId;
            TourneyType = tourneyType;
            TourneyEntryStatus.Value = tourneyEntryStatus;

            // TourneyName comes from the locale list that matches the current language, and falls
            // back to the default names passed in here.
            InitTourneyName(tourneyName, tourneyBrandName, tourneyLocaleNameInfos);

            // UI 갱신을 위한 Observable 정의. 수정이 추가될 시 아래에 추가
            TourneyEntryStatus.ObserveEveryValueChanged(v => v.Value).Subscribe(_ => UpdateCanRegisterFlag()).AddTo(_disposable);
            CanRegisterByServer.ObserveEveryValueChanged(v => v.Value).Subscribe(_ => UpdateCanRegisterFlag()).AddTo(_disposable);
            IsRegistered.ObserveEveryValueChanged(v => v.Value).Subscribe(_ => UpdateCanRegisterFlag()).AddTo(_disposable);
            IsDroppedOut.ObserveEveryValueChanged(v => v.Value).Subscribe(_ => UpdateCanRegisterFlag()).AddTo(_disposable);


            // Resolves the hero once now, because ObserveCountChanged only reacts to later
            // additions and removals in AllPlayers, not to values replaced under an existing key.
            UpdateLocalTourneyPlayer();
            AllPlayers.ObserveCountChanged().Subscribe(_ => UpdateLocalTourneyPlayer()).AddTo(_disposable);

            // 브레이크 시작시간과 유지시간을 구독해 종료시간 업데이트
            BreakStartTime.Subscribe(breakStartTime => BreakTime = breakStartTime + BreakDuration.Value).AddTo(_disposable);
            BreakDuration.Subscribe(breakDuration => BreakTime = BreakStartTime.Value + breakDuration).AddTo(_disposable);

            // 로비에 표시되는 스택 정보 갱신
            CurrentBlindStructure.Subscribe((structure) =>
            {
                // No blind item is known yet, so lobby stakes are left as they are.
                if (structure == null)
                    return;

                foreach (var pair in Tables)
                {
                    // Tables without a lobby representation have no stake to refresh and are
                    // skipped.
                    if (pair.Value == null || pair.Value.TableForLobby == null)
                        continue;

                    // Covers tables that already exist; AddTable sets the stake for tables added
                    // after the blind item changed.
                    pair.Value.TableForLobby.Stake = structure.ToStake();
                }
            }).AddTo(_disposable);
        }

        public bool IsValidTourneyBrand;
        public bool IsAlreadyAddOn;
        private string _defaultTourneyName;
        private string _defaultTourneyBrandName;
        public Guid TourneyId { get; private set; }
        public int TourneyBrandId { get; private set; }
        public TourneyType TourneyType { get; private set; }
        public string TourneyName { get; private set; }
        public string TourneyBrandName { get; private set; }
        public GameLimitType LimitType { get; set; }
        public GameType GameType { get; set; }
        public bool IsSatellite { get { return PayOutType == PayOutType.Satellite; } }
        public bool IsFreeroll { get { return BuyInTotal <= 0; } }
        public PayOutType PayOutType { get; set; }
        public TourneyAwardType AwardType { get; private set; }

        private List<TourneyPrizePoolAwardTemplate> _awardEntries;
        /// <summary>
        /// Setting the entries also sets AwardType: null or an empty list gives Ticket, otherwise
        /// the first entry's Type is used.
        /// </summary>
        public List<TourneyPrizePoolAwardTemplate> AwardEntries
        {
            get { return _awardEntries; }
            set
            {
                _awardEntries = value;
                if (_awardEntries == null || !AwardEntries.Any())
                {
                    AwardType = TourneyAwardType.Ticket;
                }
                else
                {
                    var firstAward = _awardEntries.First();
                    AwardType = firstAward.Type;
                }
            }
        }

        public DateTime StartTime { get; set; }

        public DateTime RegistrationTime { get; set; }

        public DateTime EndTime { get; set; }

        /// <summary>
        /// Only written by the BreakStartTime and BreakDuration subscriptions in the constructor.
        /// </summary>
        public DateTime BreakTime { get; private set; }

        public string Format { get; set; }

        public long BuyIn { get; set; }

        public long EntranceFee { get; set; }

        /// <summary>
        /// Entry cost is the sum of both parts, e.g. BuyIn 100 and EntranceFee 10 give 110;
        /// IsFreeroll is true when this is 0 or less.
        /// </summary>
        public long BuyInTotal { get { return BuyIn + EntranceFee; } }

        /// <summary>
        /// Compared with BlindLevel in CanRegisterTourney: while the tourney is running, 0 closes
        /// registration, and otherwise registration stays open up to and including this blind
        /// level.
        /// </summary>
        public int LateRegistration { get; set; }

        public long StartingChips { get; set; }

        public List<int> BuyInTickets;

        public long RebuyAmount { get; set; }

        public long RebuyChips { get; set; }

        public int RebuyCount { get; set; }

        public bool IsUnlimitedRebuyTourney
        {
            // A RebuyCount of exactly 999 is reported as unlimited; such a tourney also counts as
            // a rebuy tourney below.
            get { return RebuyCount == 999; }
        }

        public int RebuyPeriodLevel { get; set; }

        public bool IsRebuyTourney
        {
            get { return RebuyCount > 0; }
        }

        public int RebuyWaitTime { get; set; }

        public long AddOnAmount { get; set; }

        public long AddOnChips { get; set; }

        public bool IsAddOnTourney
        {
            get
            {
                // Add-on is offered only in rebuy tourneys that also grant add-on chips.
                return IsRebuyTourney && AddOnChips > 0;
            }
        }

        public int MinPlayer { get; set; }

        public int MaxPlayer { get; set; }

        public long Guaranteed;

        public bool IsObserving { get; set; }

        public bool IsSubscribing { get; set; }

        /// <summary>
        /// Flag sets, tested bitwise by HasBuyInType.
        /// </summary>
        public TourneyBuyInType AllowBuyInTypes { get; set; }
        public TourneyBuyInType AllowRebuyTypes { get; set; }
        public TourneyBuyInType AllowAddOnTypes { get; set; }

        public TourneyPrizePoolInformation PrizePoolInformation { get; set; }

        private List<LocaleNameInfo> _tourneyLocaleBrandNameInfos;

        public TourneyDetailedStatistics Statistics { get; set; }

        public TimeSpan? LateRegistrationTime { get; set; }

        public DateTime SeatingStartTime { get; set; }

        /// <summary>
        /// 토너먼트 언어에 맞는 이름 정보를 세팅합니다.
        /// </summary>
        private void InitTourneyName(string tourneyName, string tourneyBrandName, List<LocaleNameInfo> tourneyLocaleNameInfos)
        {
            _defaultTourneyName = tourneyName;
            _defaultTourneyBrandName = tourneyBrandName;
            // Only the tourney name is localized here; the brand name is kept solely as a
            // fallback.
            TourneyName = GetLocaleNameByLanguageCode(tourneyLocaleNameInfos);
        }

        private string GetLocaleNameByLanguageCode(List<LocaleNameInfo> localeNameInfos)
        {
            var tourneyName = StringTableHelper.GetValueByLanguageCode(localeNameInfos);
            // The list value wins. Otherwise the default tourney name is used, and the brand name
            // only when that default is null, so an empty default name is kept.
            if (string.IsNullOrEmpty(tourneyName))
                tourneyName = _defaultTourneyName ?? _defaultTourneyBrandName;

            return tourneyName;
        }

        // UI 갱신 여부를 판단하는 어트리뷰트들의 Observable List
        public ReactiveProperty<TourneyJoinType> TourneyJoinType = new ReactiveProperty<TourneyJoinType>();
        /// <summary>
        /// Entry for the hero in AllPlayers, or null when the hero is not listed.
        /// </summary>
        public ReactiveProperty<TourneyPlayerViewModel> LocalTourneyPlayer = new ReactiveProperty<TourneyPlayerViewModel>();
        /// <summary>
        /// Keyed by user id; its count changes drive UpdateLocalTourneyPlayer.
        /// </summary>
        public ReactiveDictionary<Guid, TourneyPlayerViewModel> AllPlayers = new ReactiveDictionary<Guid, TourneyPlayerViewModel>();
        public ReactiveDictionary<Guid, TourneyTableViewModel> Tables = new ReactiveDictionary<Guid, TourneyTableViewModel>();

        public ReactiveProperty<int> BlindLevel = new ReactiveProperty<int>();
        /// <summary>
        /// Derived value, written only by UpdateCanRegisterFlag; the UI reads this rather than
        /// CanRegisterByServer.
        /// </summary>
        public ReactiveProperty<bool> CanRegister = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> CanRegisterByServer = new ReactiveProperty<bool>();
        public ReactiveProperty<DateTime> NextBlindTime = new ReactiveProperty<DateTime>();
        public ReactiveProperty<DateTime> BreakStartTime = new ReactiveProperty<DateTime>();
        public ReactiveProperty<TimeSpan> BreakDuration = new ReactiveProperty<TimeSpan>();
        public ReactiveProperty<bool> RebuyRequested = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> AddOnRequested = new ReactiveProperty<bool>();
        public ReactiveProperty<PrizeTicketSummary[]> PrizeTicketSummaries = new ReactiveProperty<PrizeTicketSummary[]>();
        public ReactiveProperty<long> TotalPrizePool = new ReactiveProperty<long>();
        public ReactiveProperty<int> PlayerCount = new ReactiveProperty<int>();
        public ReactiveProperty<int> RemainingPlayerCount = new ReactiveProperty<int>();
        public ReactiveProperty<TourneyPrizePoolItem[]> PrizePools = new ReactiveProperty<TourneyPrizePoolItem[]>();
        public ReactiveProperty<long> AverageStack = new ReactiveProperty<long>();

        public ReactiveProperty<TourneyEntryStatus> TourneyEntryStatus = new ReactiveProperty<TourneyEntryStatus>();
        public ReactiveProperty<TourneyBlindStructureInformation> BlindStructureInformation = new ReactiveProperty<TourneyBlindStructureInformation>();
        public ReactiveProperty<TourneyBlindStructureItem> CurrentBlindStructure = new ReactiveProperty<TourneyBlindStructureItem>();
        public ReactiveProperty<bool> StakeChanged = new ReactiveProperty<bool>();

        public ReactiveProperty<bool> IsRegistered = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> IsDroppedOut = new ReactiveProperty<bool>();

        /// <summary>
        /// Owns every subscription made in the constructor; it is released in Dispose.
        /// </summary>
        readonly CompositeDisposable _disposable = new CompositeDisposable();

        public ReactiveProperty<bool> IsInTheMoney = new ReactiveProperty<bool>();

        public ReactiveProperty<bool> IsStartSeating = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> IsPauseBreakTime = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> IsStartBreakTime = new ReactiveProperty<bool>();

        /// <summary>
        /// Stops all constructor subscriptions, then clears LocalTourneyPlayer so observers of it
        /// receive null.
        /// </summary>
        public void Dispose()
        {
            _disposable.Dispose();
            LocalTourneyPlayer.Value = null;
        }

        public void UpdateLocalTourneyPlayer()
        {
            LocalTourneyPlayer.Value = GetTourneyPlayer((ManageObjectFacade.HeroModel.UserId));
        }

        private void UpdateCanRegisterFlag()
        {
            CanRegister.Value = CanRegisterTourney();
        }

        private bool CanRegisterTourney()
        {
            // Registration is possible only while registration is open or the tourney is running;
            // the checks that follow are applied in order and the first failing one returns false.
            if (TourneyEntryStatus.Value != Norsatix.Services.Protocol.TourneyEntryStatus.RegistrationStarted && TourneyEntryStatus.Value != Norsatix.Services.Protocol.TourneyEntryStatus.Running)
                return false;

            if (IsRegistered.Value)
                return false;

            if (IsDroppedOut.Value)
                return false;

            // The hero may already appear in AllPlayers before IsRegistered is set; that also
            // blocks registration.
            if (GetTourneyPlayer(ManageObjectFacade.HeroModel.UserId) != null)
                return false;

            if (IsInTheMoney.Value)
                return false;

            // The server flag is required. For a running tourney it also needs open late
            // registration, e.g. LateRegistration 5 allows blind levels up to 5 and rejects level
            // 6. In RegistrationStarted only the server flag matters here.
            if (CanRegisterByServer.Value)
            {
                if (TourneyEntryStatus.Value.Equals(Norsatix.Services.Protocol.TourneyEntryStatus.Running))
                {
                    if (LateRegistration == 0)
                        return false;
                }

                if (TourneyEntryStatus.Value.Equals(Norsatix.Services.Protocol.TourneyEntryStatus.Running))
                {
                    if (LateRegistration < BlindLevel.Value)
                        return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        public bool IsRebuyLevel()
        {
            // Treated as outside the rebuy period when no blind item is known.
            if (CurrentBlindStructure == null || CurrentBlindStructure.Value == null || !CurrentBlindStructure.HasValue)
                return false;

            // True for levels 1 to RebuyPeriodLevel, e.g. with RebuyPeriodLevel 4 for levels 1 to
            // 4.
            return CurrentBlindStructure.Value.Level > 0 && CurrentBlindStructure.Value.Level <= RebuyPeriodLevel;
        }

        public bool IsAddOnReserveLevel()
        {
            if (CurrentBlindStructure == null || CurrentBlindStructure.Value == null || !CurrentBlindStructure.HasValue)
                return false;

            // For integer levels this is the same range as IsRebuyLevel.
            return CurrentBlindStructure.Value.Level > 0 && CurrentBlindStructure.Value.Level < (RebuyPeriodLevel + 1);
        }

        public bool IsAddOnUnderLevel()
        {
            if (CurrentBlindStructure == null || CurrentBlindStructure.Value == null || !CurrentBlindStructure.HasValue)
                return false;

            // Has no lower bound, so a level of 0 or below also counts as under.
            return CurrentBlindStructure.Value.Level <= RebuyPeriodLevel;
        }

        public bool IsAddOnOverLevel()
        {
            if (CurrentBlindStructure == null || CurrentBlindStructure.Value == null || !CurrentBlindStructure.HasValue)
                return false;

            // Strictly above the level after the rebuy period, e.g. with RebuyPeriodLevel 4 only
            // from level 6; level 5 is neither under nor over.
            return CurrentBlindStructure.Value.Level > RebuyPeriodLevel + 1;
        }

        public bool HasBuyInType(TourneyBuyInType buyInType)
        {
            // All bits of buyInType must be allowed, so a combined flag needs every part; a zero
            // argument always passes.
            return (AllowBuyInTypes & buyInType) == buyInType;
        }

        /// <summary>
        /// Returns null for users not in AllPlayers rather than throwing.
        /// </summary>
        public TourneyPlayerViewModel GetTourneyPlayer(Guid userId)
        {
            TourneyPlayerViewModel p;
            if (AllPlayers.TryGetValue(userId, out p))
                return p;
            return null;
        }

        public TourneyTableViewModel GetTourneyTable(Guid tableId)
        {
            TourneyTableViewModel t;
            if (Tables.TryGetValue(tableId, out t))
                return t;
            return null;
        }

        /// <summary>
        /// Goes from the player to their TableId; returns null when the player or the table is not
        /// known.
        /// </summary>
        public TourneyTableViewModel GetPlayingTable(Guid userId)
        {
            var player = GetTourneyPlayer(userId);
            if (player == null) return null;
            return GetTourneyTable(player.TableId);
        }

        /// <summary>
        /// Applies a partial detail notification: null fields leave current values alone. The blind
        /// level is resolved before NextBlindTime is computed, because that uses the newly selected
        /// blind item.
        /// </summary>
        public void UpdateFrom(NotifyTourneyDetailChanged detailChangedParam)
        {
            if (detailChangedParam.IsInTheMoney != null)
            {
                IsInTheMoney.Value = detailChangedParam.IsInTheMoney.Value;
            }

            // An empty prize pool list keeps the previous PrizePools.
            if (detailChangedParam.PrizePools != null && detailChangedParam.PrizePools.Any())
            {
                PrizePools.Value = GetTourneyPrizePoolItems(detailChangedParam.PrizePools).ToArray();
            }

            UpdateBlindLevel(detailChangedParam.CurrentBlindStructureId);

            if (CurrentBlindStructure.Value != null)
            {
                // From level 2 on, the next blind is timed from the notification's StartTime, and
                // skipped when that is DateTime.MinValue; level 1 is timed from the tourney
                // StartTime, e.g. 20:00 plus 10 minutes gives 20:10.
                if (CurrentBlindStructure.Value.Level > 1)
                {
                    if (detailChangedParam.StartTime != DateTime.MinValue)
                        NextBlindTime.Value = detailChangedParam.StartTime.Add(CurrentBlindStructure.Value.Duration);
                }
                else
                {
                    NextBlindTime.Value = StartTime.Add(CurrentBlindStructure.Value.Duration);
                }
            }

            if (detailChangedParam.AddedTables != null)
            {
                // AddTable replaces an existing entry with the same id.
                foreach (var t in detailChangedParam.AddedTables)
                {
                    AddTable(t);
                }
            }

            if (detailChangedParam.UpdatedTables != null)
            {
                foreach (var updatedTable in detailChangedParam.UpdatedTables)
                {
                    var table = GetTourneyTable(updatedTable.Id);
                    // An update for an unknown table adds it as a new table.
                    if (table == null)
                    {
                        AddTable(updatedTable);
                        continue;
                    }

                    table.PlayerCount.Value = updatedTable.CurrentPlayers;
                    table.IsFinalTable.Value = updatedTable.IsFinalTable;
                    // A null Level keeps the table's current level.
                    table.Level.Value = updatedTable.Level ?? table.Level.Value;
                }
            }

            if (detailChangedParam.RemovedTables != null)
            {
                foreach (var removedTable in detailChangedParam.RemovedTables)
                {
                    Tables.Remove(removedTable.Id);
                }
            }

            if (detailChangedParam.Statistics != null)
            {
                // The first statistics object is taken as is; later ones are copied field by
                // field, so code holding the same Statistics object sees the new values.
                if (Statistics == null)
                {
                    Statistics = detailChangedParam.Statistics;
                }
                else
                {
                    Statistics.Entrants = detailChangedParam.Statistics.Entrants;
                    Statistics.Remaining = detailChangedParam.Statistics.Remaining;
                    Statistics.LargestStack = detailChangedParam.Statistics.LargestStack;
                    Statistics.AverageStack = detailChangedParam.Statistics.AverageStack;
                    Statistics.SmallestStack = detailChangedParam.Statistics.SmallestStack;
                    Statistics.RemainingTables = detailChangedParam.Statistics.RemainingTables;
                    Statistics.RemainLateRegistrationSeat = detailChangedParam.Statistics.RemainLateRegistrationSeat;
                }
                AverageStack.Value = Statistics.AverageStack;
            }

            // Tourney의 총 상금 정보 갱신
            long totalPrizePool = 0;
            // Recomputed from PrizePools after their expansion per place: each Award is parsed as
            // a double and truncated to long, and unparsable awards are skipped. A range item for
            // places 4 to 6 with Award "100" therefore adds 300.
            if (PrizePools.Value != null)
            {
                foreach (var prizePool in PrizePools.Value)
                {
                    double parsedAward = 0;
                    if (double.TryParse(prizePool.Award, out parsedAward))
                    {
                        totalPrizePool += (long)parsedAward;
                    }
                }
            }

            // Set on every detail update, and 0 when PrizePools is null.
            TotalPrizePool.Value = totalPrizePool;

            // 게임정보 수정시 EndTime 갱신
            if (detailChangedParam.LifeCycleData != null)
                EndTime = detailChangedParam.LifeCycleData.EndTime;
        }

        /// <summary>
        /// Builds a new view model even for a known id, so the whole entry under that key is
        /// replaced.
        /// </summary>
        public void AddTable(GameTable.Table table)
        {
            var existedTable = GetTourneyTable(table.Id);
            if (existedTable != null)
            {
                Tables[table.Id] = new TourneyTableViewModel(table);
            }
            else
            {
                Tables.Add(table.Id, new TourneyTableViewModel(table));
            }

            if (CurrentBlindStructure.Value != null)
            {
                // Applies the current blind item's stake to the lobby form of the incoming table.
                table.GetTableForLobby().Stake = CurrentBlindStructure.Value.ToStake();
            }
        }

        /// <summary>
        /// The id is a 1-based index into Items, e.g. id 3 selects Items[2]; with only 2 items it
        /// returns and nothing changes.
        /// </summary>
        private void UpdateBlindLevel(int? currentBlindStructureId)
        {
            // Null, zero and negative ids keep the current blind item and level.
            if (currentBlindStructureId == null || (currentBlindStructureId != null && currentBlindStructureId < 1))
                return;

            if (BlindStructureInformation.Value == null || BlindStructureInformation.Value.Items.Count <= currentBlindStructureId - 1)
                return;

            CurrentBlindStructure.Value = BlindStructureInformation.Value.Items[currentBlindStructureId.Value - 1];
            BlindLevel.Value = BlindStructureInformation.Value.Items[currentBlindStructureId.Value - 1].Level;
        }

        public void UpdateFrom(NotifyTourneyListingChanged listingChangedParam)
        {
            // Listing notifications carry the same entry data as a full entry update.
            UpdateFrom(listingChangedParam.TourneyEntry);
        }

        /// <summary>
        /// Unlike the detail update, every field here is overwritten without null checks, except
        /// the lifecycle end time.
        /// </summary>
        public void UpdateFrom(TourneyEntryInformation entry)
        {
            TourneyEntryStatus.Value = entry.Status;
            CanRegisterByServer.Value = entry.CanRegister;
            PlayerCount.Value = entry.RegisteredPlayers;
            IsInTheMoney.Value = entry.IsInTheMoney;
            // With no guaranteed tickets the summaries become null, not an empty array.
            PrizeTicketSummaries.Value = entry.PrizeSummary.GauranteedTickets != null ? entry.PrizeSummary.GauranteedTickets.ToArray() : null;
            TotalPrizePool.Value = entry.CurrentTotalPrizePool;

            Guaranteed = entry.Guaranteed;

            if (entry.LifeCycleData != null)
                EndTime = entry.LifeCycleData.EndTime;
        }

        /// <summary>
        /// Creates the player on first sight (which raises the count change that looks up the hero
        /// again), then merges the fields present in the notification.
        /// </summary>
        public void UpdatePlayer(MutableTourneyPlayer player)
        {
            var tourneyPlayer = GetTourneyPlayer(player.UserId);
            if (tourneyPlayer == null)
            {
                AllPlayers.Add(player.UserId, tourneyPlayer = new TourneyPlayerViewModel { UserId = player.UserId, NickName = player.NickName });
            }

            // A null table id is stored as Guid.Empty.
            tourneyPlayer.TableId = player.TableId ?? Guid.Empty;
            if (player.Chips != null)
            {
                tourneyPlayer.Chips.Value = player.Chips.Value;
            }

            if (player.Place != null)
            {
                tourneyPlayer.Place.Value = player.Place.Value;
            }

            // An award without money resets AwardedMoney to 0; with no award at all the value is
            // kept.
            if (player.Award != null)
            {
                if (player.Award.AwardedMoney != null)
                    tourneyPlayer.AwardedMoney.Value = player.Award.AwardedMoney.Value;
                else
                    tourneyPlayer.AwardedMoney.Value = 0;
            }

            tourneyPlayer.IsDroppedOut.Value = player.IsDroppedOut;
            tourneyPlayer.IsDroppedOutByNotify.Value = player.IsDroppedOut;

            // A value of -1 leaves the current rebuy count unchanged; AddOnAmount below follows
            // the same rule.
            if (player.RebuyRemainingCount != -1)
            {
                tourneyPlayer.RemainingRebuyCount.Value = player.RebuyRemainingCount;
            }

            if (player.AddOnAmount != -1)
            {
                tourneyPlayer.AddOnAmount.Value = player.AddOnAmount;
            }

            // For the hero the drop-out flag is copied to the tourney level, which also recomputes
            // CanRegister through its subscription.
            if (player.UserId == ManageObjectFacade.HeroModel.UserId)
            {
                IsDroppedOut.Value = tourneyPlayer.IsDroppedOut.Value;
                if (LocalTourneyPlayer != null && LocalTourneyPlayer.Value != null)
                {
                    LocalTourneyPlayer.Value.RemainingRebuyCount.Value = tourneyPlayer.RemainingRebuyCount.Value;
                    LocalTourneyPlayer.Value.AddOnAmount.Value = tourneyPlayer.AddOnAmount.Value;
                }
            }

            tourneyPlayer.AvatarId = player.AvatarId;
        }

        /// <summary>
        /// Ranks players by chips, highest first; equal stacks share the first index they reach,
        /// e.g. 500, 300, 300, 100 give places 1, 2, 2, 4. Dropped-out players still take positions
        /// in the order, but their Place is not changed.
        /// </summary>
        public void UpdateAllPlayersPlace()
        {
            var allPlayers = AllPlayers.Values.OrderByDescending(x => x.Chips.Value).ToList();
            foreach (var player in allPlayers)
            {
                if (player.IsDroppedOut.Value)
                    continue;

                player.Place.Value = allPlayers.FindIndex(x => x.Chips.Value == player.Chips.Value) + 1;
            }
        }

        /// <summary>
        /// Removing changes the count, so LocalTourneyPlayer is looked up again.
        /// </summary>
        public void RemovePlayer(Guid userId)
        {
            AllPlayers.Remove(userId);
        }

        /// <summary>
        /// Stores the structure and picks the current item from BlindLevel, clamped to the list,
        /// e.g. BlindLevel 0 gives Items[0] and BlindLevel 12 with 10 items gives Items[9].
        /// </summary>
        public void UpdateFrom(TourneyBlindStructureInformation tourneyBlindStructureInformation)
        {
            if (tourneyBlindStructureInformation == null)
                return;

            BlindStructureInformation.Value = tourneyBlindStructureInformation;

            if (tourneyBlindStructureInformation.Items != null && tourneyBlindStructureInformation.Items.Count > 0)
            {
                CurrentBlindStructure.Value = tourneyBlindStructureInformation.Items[Mathf.Clamp(BlindLevel.Value - 1, 0, tourneyBlindStructureInformation.Items.Count - 1)];
            }
        }

        public void UpdateFrom(TourneyDetailedEntryInformation tourneyDetailedEntryInformation)
        {
            if (tourneyDetailedEntryInformation == null)
                return;

            if (tourneyDetailedEntryInformation.PrizePools != null && tourneyDetailedEntryInformation.PrizePools.Any())
            {
                PrizePools.Value = GetTourneyPrizePoolItems(tourneyDetailedEntryInformation.PrizePools).ToArray();
            }

            if (tourneyDetailedEntryInformation.CurrentBlindStructureItemId > 0)
            {
                // Depends on BlindStructureInformation having been set earlier; an id beyond the
                // list returns before NextBlindTime is updated.
                if (BlindStructureInformation.Value.Items.Count <= tourneyDetailedEntryInformation.CurrentBlindStructureItemId - 1)
                    return;

                CurrentBlindStructure.Value = BlindStructureInformation.Value.Items[tourneyDetailedEntryInformation.CurrentBlindStructureItemId - 1];
            }

            // Without a blind item there is nothing to time the next blind from.
            if (CurrentBlindStructure.Value == null)
                return;

            // Same timing rule as the detail notification, but BlindStartedAt is used without a
            // DateTime.MinValue check.
            if (CurrentBlindStructure.Value.Level > 1)
            {
                NextBlindTime.Value = tourneyDetailedEntryInformation.BlindStartedAt.Add(CurrentBlindStructure.Value.Duration);
            }
            else
            {
                NextBlindTime.Value = StartTime.Add(CurrentBlindStructure.Value.Duration);
            }
        }

        /// <summary>
        /// Builds "(type / rebuy / speed)" from string table lookups; the speed defaults to
        /// "Normal" and is lower-cased to form its key, so the default looks up "normal".
        /// </summary>
        public static string GetFormatInfo(TourneyViewModel tourneyViewModel)
        {
            var tourneyType = tourneyViewModel.IsSatellite ? StringTableHelper.FromStringTable("UIItemTourneySatellite") :
                                                             StringTableHelper.FromStringTable("UIItemTourneyMainEvent");

            var tourneyRebuy = tourneyViewModel.IsRebuyTourney ? StringTableHelper.FromStringTable("UIItemTourneyRebuy") :
                                                                 StringTableHelper.FromStringTable("UIItemTourneyFreezeOut");

            var speed = "Normal";

            if (tourneyViewModel.BlindStructureInformation.Value != null)
            {
                if (tourneyViewModel.BlindStructureInformation.Value.BreakInformation != null)
                {
                    speed = tourneyViewModel.BlindStructureInformation.Value.BreakInformation.Speed ?? speed;
                }
            }

            return string.Format("({0} / {1} / {2})",
                                  tourneyType,
                                  tourneyRebuy,
                                  StringTableHelper.FromStringTable(speed.ToLower()));
        }


        // TourneyPrizePoolItems는 PlaceBegin과 PlaceEnd가 다를 경우를 위해 List 형태로 만들어 반환합니다.
        private List<TourneyPrizePoolItem> GetTourneyPrizePoolItems(List<TourneyPrizePoolItem> prizePools)
        {
            var tourneyPrizePoolItemList = new List<TourneyPrizePoolItem>();

            foreach (var item in prizePools)
            {
                if (item.PlaceBegin.Equals(item.PlaceEnd))
                {
                    tourneyPrizePoolItemList.Add(item);
                }
                else
                {
                    var placeEnd = item.PlaceEnd;
                    for (int placeBegin = item.PlaceBegin; placeBegin <= placeEnd; placeBegin++)
                    {
                        tourneyPrizePoolItemList.Add(item);
                    }
                }
            }

            return tourneyPrizePoolItemList;
        }
    }
}
