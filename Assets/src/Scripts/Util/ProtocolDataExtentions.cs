/*
 * Converts server protocol objects (tourney entries, lobby tables, lobby and leaderboard users,
 * private members and hand histories) into the client's view models. Each public method is an
 * extension on one protocol type and returns newly built objects, except GetTableForLobby, which
 * builds a lobby model once and caches it on the table. The three hand-history methods all find
 * the hero by matching player ids against ManageObjectFacade.HeroModel.UserId. GetHandHistory
 * builds the summary row, GetHandHistoryPlayers computes pot shares and rotates seats so the hero
 * sits on the last seat, and GetHandHistoryStreets groups antes, blinds and street actions into
 * lists keyed by StreetType, with labels read from StringTableHelper.
 */
using Weltador.Common;
using Weltador.Holdem.Elements.Cards;
using Norsatix.Services.Protocol;
using Norsatix.Services.Protocol.Account;
using Norsatix.Services.Protocol.GameTable;
using Norsatix.Services.Protocol.HandHistory;
using Assets.Scripts.GameDataModels.PrivateTable;
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.UI.Popup.HandHistory;
using Assets.TableData;
using System.Linq;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Util
{
    /// <summary>
    /// Stateless extension methods; the only shared inputs are the ManageObjectFacade hero model,
    /// tourney service and lobby table model.
    /// </summary>
    public static class ProtocolDataExtentions
    {
        /// <summary>
        /// Builds a tourney view model from a full tourney entry; the brief-entry overload below
        /// repeats this mapping and also applies the winner.
        /// </summary>
        public static TourneyViewModel GetTourneyViewModel(this TourneyEntryInformation entry)
        {
            // A null TourneyType becomes 0 before the enum cast, and null late-registration and
            // rebuy-period levels also become 0. Format gets a fixed literal instead of entry
            // data. SeatingStartTime is derived as StartTime minus SeatingDuration, so a 20:00
            // start with a 15-minute seating duration gives 19:45. RemainingPlayerCount is
            // registered minus dropped-out players, so 120 registered with 45 out gives 75.
            var model = new TourneyViewModel(entry.Id, entry.Name, entry.Names, entry.TourneyBrandId, entry.BrandName, (Weltador.Common.TourneyType)(entry.TourneyType ?? 0), entry.Status)
            {
                GameType = (GameType) entry.Configuration.GameType,
                LimitType = (GameLimitType) entry.Configuration.GameLimitType,
                Format = "클라에서 브랜드별로 하드코딩 되는 정보",
                AllowBuyInTypes = entry.AllowBuyInTypes,
                BuyIn = entry.BuyIn,
                EntranceFee = entry.EntranceFee,
                BuyInTickets = entry.TicketTemplateList,
                
                StartTime = entry.LifeCycleData.StartTime,
                RegistrationTime = entry.LifeCycleData.RegistrationTime,
                EndTime = entry.LifeCycleData.EndTime,
                SeatingStartTime = entry.LifeCycleData.StartTime - entry.LifeCycleData.SeatingDuration,
                LateRegistration = entry.LifeCycleData.LateRegistrationLevel ?? 0,
                LateRegistrationTime = entry.LifeCycleData.LateRegistrationTime,
                
                CanRegisterByServer =  { Value = entry.CanRegister },
                PlayerCount = { Value = entry.RegisteredPlayers },
                RemainingPlayerCount = { Value = entry.RegisteredPlayers - entry.DropOutPlayers },
                PayOutType = entry.PayOutType,
                AwardEntries = entry.AwardEntries,
                StartingChips = entry.Configuration.StartingChips,
                RebuyChips = entry.RebuyChips,
                RebuyPeriodLevel = entry.RebuyPeriodLevel ?? 0,
                RebuyCount = entry.RebuyCount,
                AddOnChips = entry.AddOnChips,
                MinPlayer = entry.Configuration.MinPlayers,
                MaxPlayer = entry.Configuration.MaxPlayers,
                Guaranteed = entry.Guaranteed,
            };
            // The prize pool is assigned through its Value after construction, like the other
            // observable members set in the initializer.
            model.TotalPrizePool.Value = entry.CurrentTotalPrizePool;
            
            // The rebuy price is fee plus amount and is set only when both are present; otherwise
            // RebuyAmount keeps the model's default.
            if (entry.RebuyFee != null && entry.RebuyAmount != null)
                model.RebuyAmount = entry.RebuyFee.Value + entry.RebuyAmount.Value;

            // The add-on price uses the same rule: fee plus amount, and only when both values are
            // present.
            if (entry.AddOnFee != null && entry.AddOnAmount != null)
                model.AddOnAmount = entry.AddOnFee.Value + entry.AddOnAmount.Value;

            // Without a prize summary the ticket summaries are left untouched; with a summary but
            // no guaranteed tickets they are set to null.
            if (entry.PrizeSummary != null)
            {
                // ToArray copies the guaranteed-ticket list into a new array, so the model does
                // not share the protocol list object.
                model.PrizeTicketSummaries.Value = entry.PrizeSummary.GauranteedTickets != null ? entry.PrizeSummary.GauranteedTickets.ToArray() : null;
            }
            
            return model;
        }

        /// <summary>
        /// Same mapping as the full-entry overload, with one extra step: if the brief entry carries
        /// a winner, it is passed to the model.
        /// </summary>
        public static TourneyViewModel GetTourneyViewModel(this BriefTourneyEntryInformation entry)
        {
            // Identical initializer to the full-entry version, including the fixed Format literal,
            // the seating time derived as start minus seating duration, and remaining players
            // counted as registered minus dropped out.
            var model = new TourneyViewModel(entry.Id, entry.Name, entry.Names, entry.TourneyBrandId, entry.BrandName, (Weltador.Common.TourneyType)(entry.TourneyType ?? 0), entry.Status)
            {
                GameType = (GameType) entry.Configuration.GameType,
                LimitType = (GameLimitType) entry.Configuration.GameLimitType,
                Format = "클라에서 브랜드별로 하드코딩 되는 정보",
                AllowBuyInTypes = entry.AllowBuyInTypes,
                BuyIn = entry.BuyIn,
                EntranceFee = entry.EntranceFee,
                BuyInTickets = entry.TicketTemplateList,
                
                StartTime = entry.LifeCycleData.StartTime,
                RegistrationTime = entry.LifeCycleData.RegistrationTime,
                EndTime = entry.LifeCycleData.EndTime,
                SeatingStartTime = entry.LifeCycleData.StartTime - entry.LifeCycleData.SeatingDuration,
                LateRegistration = entry.LifeCycleData.LateRegistrationLevel ?? 0,
                LateRegistrationTime = entry.LifeCycleData.LateRegistrationTime,
                
                CanRegisterByServer =  { Value = entry.CanRegister },
                PlayerCount = { Value = entry.RegisteredPlayers },
                RemainingPlayerCount = { Value = entry.RegisteredPlayers - entry.DropOutPlayers },
                PayOutType = entry.PayOutType,
                AwardEntries = entry.AwardEntries,
                StartingChips = entry.Configuration.StartingChips,
                RebuyChips = entry.RebuyChips,
                RebuyPeriodLevel = entry.RebuyPeriodLevel ?? 0,
                RebuyCount = entry.RebuyCount,
                AddOnChips = entry.AddOnChips,
                MinPlayer = entry.Configuration.MinPlayers,
                MaxPlayer = entry.Configuration.MaxPlayers,
                Guaranteed = entry.Guaranteed,
            };
            model.TotalPrizePool.Value = entry.CurrentTotalPrizePool;
            
            if (entry.RebuyFee != null && entry.RebuyAmount != null)
                model.RebuyAmount = entry.RebuyFee.Value + entry.RebuyAmount.Value;

            if (entry.AddOnFee != null && entry.AddOnAmount != null)
                model.AddOnAmount = entry.AddOnFee.Value + entry.AddOnAmount.Value;

            if (entry.PrizeSummary != null)
            {
                model.PrizeTicketSummaries.Value = entry.PrizeSummary.GauranteedTickets != null ? entry.PrizeSummary.GauranteedTickets.ToArray() : null;
            }

            // Only brief entries have a Winner; UpdatePlayer is called only when one is present.
            if (entry.Winner != null)
            {
                model.UpdatePlayer(entry.Winner);
            }
            
            return model;
        }

        /// <summary>
        /// Returns the lobby model cached on the table, building it on the first call only.
        /// </summary>
        public static TableForLobby GetTableForLobby(this Table table)
        {
            // After the first call the cached instance is returned as is, so later changes to the
            // table's fields are not copied into it.
            if (table.TableForLobby != null)
            {
                return table.TableForLobby;
            }
            
            // The table type goes through LobbyTableListModel.GetOriginTableType rather than being
            // copied directly; the other fields are plain copies.
            table.TableForLobby = new TableForLobby()
            {
                Id = table.Id,
                Name = table.Name,
                TableType = ManageObjectFacade.LobbyTableListModel.GetOriginTableType(table.TableType),
                ServiceConnectInfo = table.ServiceConnectInfo,
                Stat = table.Stat,
                Stake = table.Stake,
                CurrentPlayers = table.CurrentPlayers
            };

            return table.TableForLobby;
        }

        /// <summary>
        /// Every buddy built here starts with BuddyStatus.None, whatever the source object is.
        /// </summary>
        public static BuddyInformation GetBuddyInformation(this LobbyPlayer lobbyPlayer)
        {
            return new BuddyInformation
            {
                UserId = lobbyPlayer.UserId,
                AvatarId = lobbyPlayer.AvatarId,
                NickName = lobbyPlayer.NickName,
                BuddyStatus = BuddyStatus.None
            };
        }
        
        /// <summary>
        /// Leaderboard users carry more profile data (balance, level, best hand, biggest win,
        /// status text), so this overload fills more fields than the other two.
        /// </summary>
        public static BuddyInformation GetBuddyInformation(this LeaderBoardUser leaderBoardUser)
        {
            return new BuddyInformation
            {
                UserId = leaderBoardUser.UserId,
                AvatarId = leaderBoardUser.AvatarId,
                    
                Balance = leaderBoardUser.Balance,
                Level = leaderBoardUser.Level,
                NickName = leaderBoardUser.NickName,
                BestHand = leaderBoardUser.BestHand,
                BiggestWon = leaderBoardUser.BiggestWon,
                StatusText = leaderBoardUser.StatusText,
                BuddyStatus = BuddyStatus.None
            };
        }

        /// <summary>
        /// The private member's Id becomes the buddy's UserId.
        /// </summary>
        public static BuddyInformation GetBuddyInformation(this PrivateMemberViewModel member)
        {
            return new BuddyInformation
            {
                UserId = member.Id,
                AvatarId = member.AvatarId,
                NickName = member.NickName,
                BuddyStatus = BuddyStatus.None
            };
        }

        /// <summary>
        /// Builds the one-row summary of a hand: pot, blinds, winners, the top winner's earnings,
        /// community cards, the hero's hole cards and a display name for the tourney.
        /// </summary>
        public static HandHistoryViewModel GetHandHistory(this HandHistoryInformation handHistoryInfo)
        {
            var boards = handHistoryInfo.Summary.Board;
            // Only the first board is shown; when there are no boards, an empty card list is used.
            var communityCards = boards.Count > 0 ? boards[0].Cards : new List<Card>();

            long profit = 0;
            List<Card> holeCards = null;
            // Winners are sorted by WinnerSort, so the first entry has the largest
            // TotalEarnedAmount.
            var winners = handHistoryInfo.Players.FindAll(p => p.IsWinner);
            winners.Sort(WinnerSort);

            var winnerNames = winners.Select((player) => player.NickName).ToList();

            // Profit is the top winner's earnings, whether or not the hero won, and this line
            // needs at least one player flagged as a winner.
            profit = winners[0].TotalEarnedAmount;

            // 홀카드를 실행했다면 그 정보를 표시
            var hero = handHistoryInfo.Players.Find(p => p.Id.Equals(ManageObjectFacade.HeroModel.UserId));
            // HoleCards stays null when the hero did not play the hand or had no hole cards
            // recorded.
            if (hero != null && hero.HoleCards.Length > 0)
            {
                holeCards = hero.HoleCards.ToList();
            }

            // The brand name is the fallback; a tourney id other than Guid.Empty triggers a lookup
            // of the specific tourney's name.
            string tourneyName = handHistoryInfo.TourneyBrandName;
            if (!handHistoryInfo.TourneyId.Equals(Guid.Empty))
            {
                // An empty or null lookup result keeps the brand name.
                var name = ManageObjectFacade.TourneyService.GetTourneyName(handHistoryInfo.TourneyId);
                if (!string.IsNullOrEmpty(name))
                {
                    tourneyName = name;
                }
            }

            return new HandHistoryViewModel()
            {
                TableId = handHistoryInfo.TableId,
                HandId = handHistoryInfo.HandId,
                MaxPlayer = handHistoryInfo.MaxPlayer,
                TableType = handHistoryInfo.TableType,
                TotalPot = handHistoryInfo.Summary.TotalPot,
                Profit = profit,
                BigBlind = handHistoryInfo.BigBlind,
                SmallBlind = handHistoryInfo.SmallBlind,
                GameType = handHistoryInfo.GameType,
                WinnerNickNames = winnerNames,
                TourneyName = tourneyName,
                CommunityCards = communityCards,
                HoleCards = holeCards
            };
        }

        /// <summary>
        /// 획득 금액 높은 순, nickname 오름 차순
        /// </summary>
        private static int WinnerSort(Player player1, Player player2)
        {
            // Arguments are swapped to sort in descending order: with player1 earning 500 and
            // player2 earning 300, 300.CompareTo(500) is negative, so player1 comes first.
            int result = player2.TotalEarnedAmount.CompareTo(player1.TotalEarnedAmount);
            
            // Equal earnings fall back to an ordinal, case-sensitive nickname comparison, in
            // ascending order.
            if (result == 0)
            {
                result = String.Compare(player1.NickName, player2.NickName, StringComparison.Ordinal);
            }
            
            return result;
        }
        
        /// <summary>
        /// Shifts a seat forward by move and wraps it at most once, so results are in range only
        /// when seatIndex and move are both in [0, maxPlayer).
        /// </summary>
        private static int MoveSeatIndex(int maxPlayer, int seatIndex, int move)
        {
            int newSeatIndex = seatIndex + move;

            // For example, maxPlayer 6, seat 4 and move 3 give 7, which wraps to 1.
            if (newSeatIndex >= maxPlayer)
            {
                newSeatIndex -= maxPlayer;
            }

            return newSeatIndex;
        }

        /// <summary>
        /// Builds one player view model per hand-history player, in the order of Players, with the
        /// player's pot winnings and a rotated seat index.
        /// </summary>
        public static List<HandHistoryPlayerViewModel> GetHandHistoryPlayers(this HandHistoryInformation handHistoryInfo)
        {
            List<long> userPot = new List<long>();
            
            // userPot is parallel to Players: entry i holds the pot winnings of Players[i],
            // starting at zero.
            handHistoryInfo.Players.ForEach(_ => userPot.Add(0L));
            int potsTotalCount = handHistoryInfo.Pots.Count;
            for (int i = 0; i < potsTotalCount; i++)
            {
                var pot = handHistoryInfo.Pots[i];
                // Each pot is split evenly among its winners by integer division, and any
                // remainder is dropped: a pot of 101 with two winners gives each 50.
                var playerPotCount = pot.WinnerIndex.Count;
                foreach (int rank in pot.WinnerIndex)
                {
                    // WinnerIndex values are used directly as indexes into Players and userPot.
                    userPot[rank] += pot.Amount / playerPotCount;
                }
            }

            var maxPlayer = handHistoryInfo.MaxPlayer;
            // Seats are rotated so that the reference player lands on the last seat, maxPlayer -
            // 1.
            var lastSeat = maxPlayer - 1;
            var move = 0;
            int heroLastSeatIndex = 0;

            // The hero is the reference player when present in the hand.
            var heroInPlayers = handHistoryInfo.Players.Find(p => p.Id.Equals(ManageObjectFacade.HeroModel.UserId));
            if (heroInPlayers != null)
            {
                heroLastSeatIndex = heroInPlayers.SeatIndex;
            }
            else
            {
                // account 검색 + 우승자 중 큰 팟 순으로 정렬
                int lastPlayer = -1;
                // Without the hero, the reference is the winner with the largest
                // TotalEarnedAmount, with ties going to the larger InitialBalance; on a full tie
                // the earlier player is kept.
                for (int i = 0; i < handHistoryInfo.Players.Count; i++)
                {
                    var player = handHistoryInfo.Players[i];
                    if (player.IsWinner)
                    {
                        if (lastPlayer == -1)
                        {
                            lastPlayer = i;
                        }
                        else if (handHistoryInfo.Players[lastPlayer].TotalEarnedAmount < player.TotalEarnedAmount)
                        {
                            lastPlayer = i;
                        }
                        else if (handHistoryInfo.Players[lastPlayer].TotalEarnedAmount == player.TotalEarnedAmount &&
                                 handHistoryInfo.Players[lastPlayer].InitialBalance < player.InitialBalance)
                        {
                            lastPlayer = i;
                        }
                    }
                }

                // This needs at least one winner; otherwise lastPlayer is still -1 when it is used
                // as an index.
                heroLastSeatIndex = handHistoryInfo.Players[lastPlayer].SeatIndex;
            }

            // For example, maxPlayer 9 with the reference on seat 2 gives move 6, so seat 2
            // becomes 8 and seat 5 becomes 11, which wraps to 2.
            move = lastSeat - heroLastSeatIndex;

            // IsAllIn is true only when IsAIIOn equals true, and IsDealtPlayer tests the Dealer
            // flag inside PositionType. UserPot looks up the player's position in Players to read
            // its share from userPot.
            var players = handHistoryInfo.Players.ConvertAll(player => new HandHistoryPlayerViewModel()
            {
                PlayerId = player.Id,
                IsWinner = player.IsWinner,
                IsShowCard = player.IsShowCard,
                IsAllIn = player.IsAIIOn == true,
                IsDealtPlayer = ((player.PositionType & PlayerPositionType.Dealer) == PlayerPositionType.Dealer),
                AvatarId = player.AvatarId,
                SeatIndex = MoveSeatIndex(handHistoryInfo.MaxPlayer, player.SeatIndex, move),
                AvatarType = player.AvatarType,
                AvatarUrl = player.ImageUrl,
                NickName = player.NickName,
                CountryCode = player.CountryCode,
                Balance = player.InitialBalance,
                TotalEarnedAmount = player.TotalEarnedAmount,
                UserPot = userPot[handHistoryInfo.Players.IndexOf(player)],
                HoleCards = player.HoleCards,
                ShowCardsIndex = player.ShowCardsIndex,
                IsSitOut = player.IsSittingOut,
                IsFolded = player.IsFolded,
            });

            return players;
        }

        /// <summary>
        /// Returns the hand's actions grouped by street: a Blinds list built from each player's
        /// posted ante, blinds and straddle, then one list per sequence state, with None, Showdown
        /// and Finish merged into End.
        /// </summary>
        public static Dictionary<StreetType, List<HandHistoryStreetViewModel>> GetHandHistoryStreets(this HandHistoryInformation handHistoryInfo)
        {
            var sequence = handHistoryInfo.HandInformation.Sequences;
            // Tourney and private tables format amounts with the virtual-currency formatter. All other
            // tables use the normal currency formatter.
            bool isVirture = handHistoryInfo.TableType.Equals(TableInformationType.Tourney) || handHistoryInfo.TableType.Equals(TableInformationType.Private);
            
            // The dictionary is created fresh on each call, so the Blinds block below always runs.
            Dictionary<StreetType, List<HandHistoryStreetViewModel>> streets = new Dictionary<StreetType, List<HandHistoryStreetViewModel>>();
            //ante and blind
            if (!streets.ContainsKey(StreetType.Blinds))
            {
                var streetType = StreetType.Blinds;
                streets.Add(StreetType.Blinds, new List<HandHistoryStreetViewModel>());
                
                // Ante entries are collected in descending PositionType order; the blind pass
                // below follows the Players order, and the final sort reorders both.
                Player[] players = handHistoryInfo.Players.OrderByDescending(value => value.PositionType).ToArray();
                foreach (var player in players)
                {
                    List<HandHistoryStreetViewModel> blindAnts = streets[streetType];

                    string actionMsg = string.Empty;
                    string actionText = string.Empty;
                    long actionAmount = 0;
                   
                    // ante
                    if (player.PostedAnte > 0)
                    {
                        // actionMsg is always empty here, since it is reset for each player, so
                        // the ante label and amount are always taken.
                        if (string.IsNullOrEmpty(actionMsg))
                        {
                            actionMsg = StringTableHelper.FromStringTable("HandSummaryAnte");
                            actionAmount = player.PostedAnte;
                        }

                        // actionText only serves as a non-empty check for adding the entry; the
                        // entry itself stores actionMsg and the raw amount.
                        actionText = string.Format("{0}({1})", actionMsg,
                            isVirture ? StringTableHelper.VirtualCurrencyFormatString(player.PostedAnte, CurrencyFormat.Contraction) : StringTableHelper.CurrencyFormatString(player.PostedAnte, CurrencyFormat.Contraction));
                    }

                    // Players who posted no ante add nothing to the Blinds list in this pass.
                    if (!string.IsNullOrEmpty(actionText))
                    {
                        blindAnts.Add(new HandHistoryStreetViewModel()
                        {
                            State = streetType,
                            NickName = player.NickName,
                            PlayerId = player.Id,
                            PlayerIndex = handHistoryInfo.Players.IndexOf(player),
                            AvatarId = player.AvatarId,

                            ActionMsg = actionMsg,
                            ActionAmount = actionAmount,
                            AnteAmount = player.PostedAnte,
                            IsHero = player.Id.Equals(ManageObjectFacade.HeroModel.UserId),
                        });
                    }
                }

                //blind
                foreach (var player in handHistoryInfo.Players)
                {
                    // A player who posted both an ante and a blind gets two Blinds entries, one
                    // from each pass.
                    var blindAnts = streets[streetType];

                    string actionMsg = string.Empty;
                    string actionText = string.Empty;
                    long actionAmount = 0;
                  
                    // 빅블라인드
                    if (player.PostedBigBlind > 0)
                    {
                        // Labels are looked up by string-table keys built from the enum name with
                        // the HandSummary prefix.
                        var key = string.Format("HandSummary{0}", PlayerPositionType.BigBlind);
                        actionMsg = StringTableHelper.FromStringTable(key);
                        actionText = string.Format("{0}\n${1}", actionMsg,
                            isVirture ? StringTableHelper.VirtualCurrencyFormatString(player.PostedBigBlind, CurrencyFormat.Contraction) : StringTableHelper.CurrencyFormatString(player.PostedBigBlind, CurrencyFormat.Contraction));
                        
                        // Big blind, small blind and straddle are checked in that order, and each
                        // later match overwrites the message and amount. A player who posted both
                        // a big blind and a straddle is therefore shown once, as the straddle.
                        actionAmount = player.PostedBigBlind;
                    }

                    // 스몰 블라인드
                    if (player.PostedSmallBlind > 0)
                    {
                        var key = string.Format("HandSummary{0}", PlayerPositionType.SmallBlind);
                        actionMsg = StringTableHelper.FromStringTable(key);
                        actionText = string.Format("{0}\n${1}", actionMsg,
                            isVirture ? StringTableHelper.VirtualCurrencyFormatString(player.PostedSmallBlind, CurrencyFormat.Contraction) : StringTableHelper.CurrencyFormatString(player.PostedSmallBlind, CurrencyFormat.Contraction));
                        
                        actionAmount = player.PostedSmallBlind;
                    }

                    // 스트래들
                    if (player.PostedStraddle > 0)
                    {
                        var key = string.Format("HandSummary{0}", PlayerPositionType.Straddle);
                        actionMsg = StringTableHelper.FromStringTable(key);
                        actionText = string.Format("{0}\n${1}", actionMsg,
                            isVirture ? StringTableHelper.VirtualCurrencyFormatString(player.PostedStraddle, CurrencyFormat.Contraction) : StringTableHelper.CurrencyFormatString(player.PostedStraddle, CurrencyFormat.Contraction));
                        
                        actionAmount = player.PostedStraddle;
                    }

                    // One entry per player who posted any blind or straddle; AnteAmount also
                    // carries the player's posted ante.
                    if (!string.IsNullOrEmpty(actionText))
                    {
                        blindAnts.Add(new HandHistoryStreetViewModel()
                        {
                            State = streetType,
                            NickName = player.NickName,
                            PlayerId = player.Id,
                            PlayerIndex = handHistoryInfo.Players.IndexOf(player),
                            AvatarId = player.AvatarId,

                            ActionMsg = actionMsg,
                            ActionAmount = actionAmount,
                            AnteAmount = player.PostedAnte,
                            IsHero = player.Id.Equals(ManageObjectFacade.HeroModel.UserId),
                        });
                    }
                }
            }

            // Each sequence entry holds one state's actions; entries sharing a street append to
            // the same list.
            foreach (var item in sequence)
            {
                StreetType streetType = StreetType.Blinds;
                switch (item.State)
                {
                    // States with no betting street of their own (None, Showdown, Finish) are
                    // grouped under StreetType.End.
                    case GameHoldemState.None:
                    case GameHoldemState.Showdown:
                    case GameHoldemState.Finish:
                        Debug.Log($"[test] street : {item.State} | action : {item.Actions.Count}");
                        streetType = StreetType.End;
                        break;

                    default:
                        // Every other state is mapped by name, so StreetType must have a member
                        // with the same name as each such GameHoldemState value; otherwise
                        // Enum.Parse throws.
                        streetType = (StreetType) Enum.Parse(typeof(StreetType), item.State.ToString());
                        break;
                }

                // A street's list is created the first time that street appears.
                if (!streets.ContainsKey(streetType))
                {
                    streets.Add(streetType, new List<HandHistoryStreetViewModel>());
                }

                // Community cards come from the first board only, the same rule GetHandHistory
                // uses.
                var boards = handHistoryInfo.Summary.Board;
                var communityCards = boards.Count > 0 ? boards[0].Cards : new List<Card>();

                foreach (var action in item.Actions)
                {
                    var tempStreetType = streetType;
                    var list = streets[tempStreetType];
                    // action.PlayerIndex indexes Players directly and must be in range.
                    var player = handHistoryInfo.Players[action.PlayerIndex];

                    // 기본 메시지
                    var defaultMsg = StringTableHelper.FromStringTable(string.Format("HandSummary{0}", action.TurnActionType));
                    List<Card> showCards = null;
                    List<Card> bestHandCards = null;
                    string actionMsg = string.Empty;

                    // Call, raise, all-in and every other named action show the localized default
                    // label; only Unknown actions are resolved further.
                    switch (action.TurnActionType)
                    {
                        case ActionType.Call:
                        case ActionType.Raise:
                        case ActionType.AllIn:
                            actionMsg = defaultMsg;
                            break;

                        // Unknown actions describe what happened after betting: a show, a fold, or
                        // another outcome.
                        case ActionType.Unknown:
                            // A show goes to the End street only when the board is complete (five
                            // or more community cards), because a best hand needs the full board.
                            if (action.AfterAction.Equals(AfterAction.Show) && communityCards.Count >= 5)
                            {
                                tempStreetType = StreetType.End;

                                if (!streets.ContainsKey(tempStreetType))
                                {
                                    streets.Add(tempStreetType, new List<HandHistoryStreetViewModel>());
                                }
                                list = streets[tempStreetType];

                                // HandManager combines the board and the player's hole cards, and
                                // the entry keeps its five best cards in order.
                                var handManager = new HandManager();
                                handManager.SetCard(communityCards, player.HoleCards.ToList());
                                bestHandCards = handManager.BestFiveHandOrdered.ToList();

                                // For a show the message is the amount with a plus sign, formatted
                                // by the formatter that matches the table type.
                                actionMsg = string.Format("+{0}", isVirture ? StringTableHelper.VirtualCurrencyFormatString(action.ActionAmount, CurrencyFormat.Contraction) : StringTableHelper.CurrencyFormatString(action.ActionAmount, CurrencyFormat.Contraction));
                            }
                            else if (!action.AfterAction.Equals(AfterAction.Fold))
                            {
                                // An Unknown after-action produces an entry only when the table
                                // action is AIIO; that entry shows the player's hole cards and
                                // uses the enum name as its message.
                                if (action.AfterAction.Equals(AfterAction.Unknown))
                                {
                                    if (action.TableActionType.Equals(TableActionType.AIIO))
                                    {
                                        showCards = player.HoleCards.ToList();
                                        actionMsg = action.TableActionType.ToString();
                                    }
                                }
                                else
                                {
                                    // Any other after-action except Fold uses its enum name as the
                                    // message, while folds leave the message empty and add no
                                    // entry.
                                    actionMsg = action.AfterAction.ToString();
                                }
                            }
                            break;

                        default:
                            actionMsg = defaultMsg;
                            break;
                    }

                    // Entries are added only when a message was set, so folded and unresolved
                    // Unknown actions are dropped.
                    if (!string.IsNullOrEmpty(actionMsg))
                    {
                        // State records the street actually used, which is End for completed-board
                        // shows even when the sequence belonged to another street.
                        list.Add(new HandHistoryStreetViewModel()
                        {
                            PlayerId = action.PlayerId,
                            PlayerIndex = action.PlayerIndex,
                            AvatarId = player != null ? player.AvatarId : 0,
                            NickName = player != null ? player.NickName : string.Empty,

                            ActionMsg = actionMsg,
                            ActionType = action.TurnActionType,
                            AfterAction = action.AfterAction,
                            TableActionType = action.TableActionType,
                            ActionAmount = action.ActionAmount,
                            ShowCards = showCards,
                            BestHandCards = bestHandCards,
                            State = tempStreetType,
                            IsAllIn = action.IsAllIn,
                            IsHero = handHistoryInfo.Players[action.PlayerIndex].Id.Equals(ManageObjectFacade.HeroModel.UserId),
                        });
                    }
                }
                
                // After each sequence, showdown entries already in End are copied into the River
                // list when a River list exists.
                if (streets.ContainsKey(StreetType.End))
                {
                    // Only entries whose after-action is Show are copied.
                    var showDowns = streets[StreetType.End].FindAll(streetHand => streetHand.AfterAction.Equals(AfterAction.Show));
                    foreach (var showDown in showDowns)
                    {
                        // The Contains check keeps an entry from being added to River again on
                        // later sequences.
                        if (streets.ContainsKey(StreetType.River) && !streets[StreetType.River].Contains(showDown))
                        {
                            Debug.Log("[test] hand " + showDown.BestHandCards.Count);
                            // The same object stays in the End list, so changing State here also
                            // changes it for the End entry.
                            showDown.State = StreetType.River;
                            streets[StreetType.River].Add(showDown);
                        }
                    }
                }
            }

            // Blind entries are then reordered: antes first, then small blind, big blind,
            // straddle, and anything else last.
            if (streets.ContainsKey(StreetType.Blinds))
            {
                List<HandHistoryStreetViewModel> blinds = streets[StreetType.Blinds];
                // List.Sort is not stable, so entries with the same level may end up in any order.
                blinds.Sort(
                    (hand1, hand2) =>
                    {
                        return BlindSort(hand1.ActionMsg, hand2.ActionMsg);
                    });
            }

            return streets;
        }
        
         // 블라인드 소트를 위한 레벨 지정 
        private static int BlindSort(string handAction1, string handAction2)
        {
            // Compares two labels by their blind level, lower levels first.
            return BlindOrderLevel(handAction1).CompareTo(BlindOrderLevel(handAction2));
        }

        /// <summary>
        /// Maps a label to a sort level by searching it for each localized label, checked in the
        /// order ante, small blind, big blind, straddle.
        /// </summary>
        private static int BlindOrderLevel(string blindText)
        {
            // 4 is the level for a label that contains none of the four names.
            int level = 4;
            // The first label found wins, so a label containing the ante text gets level 0 even if
            // it also contains another name.
            if (blindText.Contains(StringTableHelper.FromStringTable("HandSummaryAnte")))
            {
                level = 0;
            }
            else if (blindText.Contains(StringTableHelper.FromStringTable(string.Format("HandSummary{0}", PlayerPositionType.SmallBlind))))
            {
                level = 1;
            }
            else if (blindText.Contains(StringTableHelper.FromStringTable(string.Format("HandSummary{0}", PlayerPositionType.BigBlind))))
            {
                level = 2;
            }
            else if (blindText.Contains(StringTableHelper.FromStringTable(string.Format("HandSummary{0}", PlayerPositionType.Straddle))))
            {
                level = 3;
            }

            return level;
        }
    }
}
