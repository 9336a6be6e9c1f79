// Stands in for the game's session server: login with the platform's token, lobby lists, table tokens, buddies, tourneys, private and practice tables, gifts, tickets and profile, answered from the in-memory state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Norsatix.Services.Protocol;
using Norsatix.Services.Protocol.Account;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using E = Weltador.Client.Protocol.Enum.WeltadorClientSessionEnum;
using C = Weltador.Client.Protocol.Enum.WeltadorClientSessionCallbackEnum;

namespace GameServer
{
    public class SessionServer
    {
        private readonly State _s;

        public SessionServer(State state)
        {
            _s = state;
        }

        public void Closed(Peer peer)
        {
        }

        public void Handle(Peer peer, int command, byte[] payload)
        {
            var id = (E)command;
            var name = id.ToString();
            var q = Replies.ReadRequest(name, payload);
            var a = peer.Account;
            Response r = null;
            var code = ResultCode.Success;
            if (id == E.Login)
            {
                Login(peer, (LoginRequest)q);
                return;
            }
            if (a == null)
                code = ResultCode.ErrorAccountNotLoggedIn;
            else
                switch (id)
                {
                    case E.Ping: r = new PingResponse(); break;
                    case E.GetBalance: r = new GetBalanceResponse { Balance = a.Balance, Currency = "CHIP" }; break;
                    case E.SetNickName: code = SetNickName(a, ((SetNickNameRequest)q).NickName); break;
                    case E.ChangePassword:
                        var password = (ChangePasswordRequest)q;
                        if (password.CurrentPassword != a.Password) code = ResultCode.ErrorAccountPasswordNotMatched;
                        else if (string.IsNullOrEmpty(password.NewPassword)) code = ResultCode.ErrorInvalidArgument;
                        else a.Password = password.NewPassword;
                        break;
                    case E.UpdatePlayerImage:
                        var image = (UploadPlayerImageRequest)q;
                        a.AvatarId = image.AvatarId;
                        a.StatusText = image.StatusText ?? a.StatusText;
                        _s.Push(a, (int)C.NotifyUpdatePlayerAvatarId, new NotifyUpdatePlayerAvatarIdParameter { UserId = a.Id, AvatarId = a.AvatarId, AvatarType = "DEFAULT" });
                        break;
                    case E.UpdateUserOption: a.Options = ((UpdateUserOptionRequest)q).UserOptionFlag; break;
                    case E.GetUserOption: r = new GetUserOptionResponse { UserOptionFlag = a.Options }; break;
                    case E.GetUserExtraInfo:
                        var target = _s.Find(((GetUserExtraInfoRequest)q).TargetUserId);
                        if (target == null) code = ResultCode.ErrorAccountNotFound;
                        else r = new GetUserExtraInfoResponse { UserId = target.Id, AvatarId = target.AvatarId, Balance = target.Balance, AvailableBalance = target.Balance, Ruby = target.Ruby, Level = target.Level, StatusText = target.StatusText };
                        break;
                    case E.GetDailyWinLoss: r = new GetDailyWinLossResponse { DailyWinLoss = a.DailyWinLoss }; break;
                    case E.GetPaymentUsage: r = new GetPaymentUsageResponse { MonthlyTotal = 500000 }; break;
                    case E.GetDailyBonus:
                        if (a.BonusDay == DateTime.UtcNow.Date) code = ResultCode.ErrorAlreadyCompleted;
                        else
                        {
                            a.BonusDay = DateTime.UtcNow.Date;
                            a.Balance += 1000;
                            r = new GetDailyBonusResponse { RedeemedCount = 1, Amount = 1000, Balance = a.Balance };
                        }
                        break;
                    case E.TakeGiftBoxItem:
                        foreach (var gift in a.Gifts.Where(g => ((TakeGiftBoxItemRequest)q).ItemIds.Contains(g.ItemId)).ToList())
                        {
                            if (gift.ItemType == PlatformItemType.Ruby) a.Ruby += gift.Amount;
                            else a.Balance += gift.Amount;
                            a.Gifts.Remove(gift);
                        }
                        r = new TakeGiftBoxItemResponse { ItemIds = ((TakeGiftBoxItemRequest)q).ItemIds, Balance = a.Balance, Ruby = a.Ruby };
                        break;
                    case E.ItemExchange:
                        var item = _s.Items.FirstOrDefault(i => i.Id == ((ItemExchangeRequest)q).ItemId && i.MarketType == "Platform");
                        if (item == null) code = ResultCode.ErrorItemDoesNotFound;
                        else if (a.Ruby < item.Price) code = ResultCode.ErrorInsufficientFunds;
                        else
                        {
                            a.Ruby -= (long)item.Price;
                            a.Balance += item.Amount + item.Bonus;
                            r = new ItemExchangeResponse { Balance = a.Balance, Ruby = a.Ruby };
                        }
                        break;
                    case E.DonateChips:
                        var donate = (DonateChipsRequest)q;
                        var receiver = _s.Find(donate.ReceiveUserId);
                        if (receiver == null || receiver.Bot) code = ResultCode.ErrorAccountNotFound;
                        else if (donate.Amount < 100) code = ResultCode.ErrorInvalidArgument;
                        else if (donate.Amount > a.Balance) code = ResultCode.ErrorInsufficientFunds;
                        else
                        {
                            a.Balance -= donate.Amount;
                            receiver.Gifts.Add(new GiftBoxItem { ItemId = DateTime.UtcNow.Ticks, GiftType = PlatformGiftType.Donate, ItemType = PlatformItemType.Chips, ItemName = "Chips", Amount = donate.Amount, Sender = a.NickName, AcquisitionAt = DateTime.UtcNow, ExpiredDate = DateTime.UtcNow.AddDays(30) });
                            _s.PushBalance(a);
                            _s.PushBalance(receiver);
                        }
                        r = new DonateChipsResponse { Amount = donate.Amount };
                        break;
                    case E.CreateToken:
                        GameTable table;
                        if (!_s.Tables.TryGetValue(((CreateTokenRequest)q).TableId, out table) || table.Closed) code = ResultCode.ErrorTableNotFound;
                        else
                        {
                            var token = Guid.NewGuid().ToString("N");
                            _s.TableTokens[token] = Tuple.Create(a, table.Id);
                            r = new CreateTokenResponse { Token = token };
                        }
                        break;
                    case E.RequestAddBuddy:
                        var wanted = _s.Find(((RequestAddBuddyRequest)q).TargetUserId);
                        if (wanted == null || wanted.Bot) code = ResultCode.ErrorAccountNotFound;
                        else if (wanted == a || a.Buddies.ContainsKey(wanted.Id)) code = ResultCode.ErrorAlreadyExists;
                        else if ((wanted.Options & UserOptionFlag.DenyBuddy) != 0) code = ResultCode.ErrorAccountBuddyDenied;
                        else
                        {
                            a.Buddies[wanted.Id] = BuddyStatus.SentfriendWaiting;
                            wanted.Buddies[a.Id] = BuddyStatus.WaitingYouFriend;
                            PushBuddies(wanted);
                            r = new RequestAddBuddyResponse { TargetNickName = wanted.NickName, TargetAvatarId = wanted.AvatarId, TargetAvatarType = "DEFAULT" };
                        }
                        break;
                    case E.AcceptAddBuddy:
                        var asker = _s.Find(((AcceptAddBuddyRequest)q).TargetUserId);
                        BuddyStatus status;
                        if (asker == null || !a.Buddies.TryGetValue(asker.Id, out status) || status != BuddyStatus.WaitingYouFriend) code = ResultCode.ErrorNotFound;
                        else
                        {
                            a.Buddies[asker.Id] = asker.Buddies[a.Id] = BuddyStatus.Friends;
                            PushBuddies(asker);
                            r = new AcceptAddBuddyResponse { TargetNickName = asker.NickName, TargetAvatarId = asker.AvatarId, TargetAvatarType = "DEFAULT" };
                        }
                        break;
                    case E.CancelAddBuddy: Unfriend(a, ((CancelAddBuddyRequest)q).TargetUserId); break;
                    case E.DeclineAddBuddy: Unfriend(a, ((DeclineAddBuddyRequest)q).TargetUserId); break;
                    case E.UnsubscribeBuddy: Unfriend(a, ((UnsubscribeBuddyRequest)q).TargetUserId); break;
                    case E.SendBuddyMessage:
                        var send = (SendBuddyMessageRequest)q;
                        BuddyStatus friend;
                        if (!a.Buddies.TryGetValue(send.ReceiveUserId, out friend) || friend != BuddyStatus.Friends) code = ResultCode.ErrorNotAllowedBuddy;
                        else
                        {
                            var channel = Channel(a.Id, send.ReceiveUserId);
                            var seq = _s.Messages.Count(m => m.ChannelId == channel) + 1;
                            _s.Messages.Add(new BuddyMessageInfo { ChannelId = channel, ChatSeq = seq, SenderUserId = a.Id, Message = send.Message, ChatTime = DateTime.UtcNow });
                            PushBuddies(_s.Find(send.ReceiveUserId));
                            r = new SendBuddyMessageResponse { ChatSeq = seq };
                        }
                        break;
                    case E.GetBuddyMessageHistory:
                        var history = (BuddyMessageHistoryRequest)q;
                        var messages = _s.Messages.Where(m => m.ChannelId == Channel(a.Id, history.BuddyId) && (history.ChatSeq == 0 || m.ChatSeq <= history.ChatSeq)).ToList();
                        r = new BuddyMessageHistoryResponse { ChannelId = Channel(a.Id, history.BuddyId), ChatHistory = messages.Skip(history.Count > 0 ? Math.Max(0, messages.Count - history.Count) : 0).ToList() };
                        break;
                    case E.ReadBuddyMessage:
                        var read = (ReadBuddyMessageRequest)q;
                        a.LastRead[read.BuddyId] = Math.Max(read.ChatSeq, a.LastRead.ContainsKey(read.BuddyId) ? a.LastRead[read.BuddyId] : 0);
                        break;
                    case E.GetBuddyList: r = new GetBuddyListResponse { MaxBuddyCount = 100 }; break;
                    case E.SearchBuddy:
                        var keyword = ((SearchBuddyRequest)q).Keyword ?? string.Empty;
                        r = new SearchBuddyResponse { SearchList = _s.Accounts.Where(x => !x.Bot && x != a && x.NickName != null && x.NickName.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0).Select(x => Buddy(a, x)).ToList() };
                        break;
                    case E.RegisterTourneyEntry: code = Register(a, (TourneyRegistrationRequest)q); break;
                    case E.UnregisterTourneyEntry:
                        var left = _s.Tourneys.FirstOrDefault(t => t.Id == ((TourneyUnregistrationRequest)q).TourneyId);
                        Ticket used;
                        if (left == null || left.Status != TourneyEntryStatus.RegistrationStarted || !_s.TourneyPlayers[left.Id].Remove(a)) code = ResultCode.ErrorNotFound;
                        else
                        {
                            left.RegisteredPlayers--;
                            left.CurrentTotalPrizePool -= left.BuyIn;
                            if (_s.TourneyTickets.TryGetValue(Tuple.Create(left.Id, a.Id), out used) && _s.TourneyTickets.Remove(Tuple.Create(left.Id, a.Id))) a.Tickets.Add(used);
                            else a.Balance += left.BuyIn + left.EntranceFee;
                            Changed(left, a, true);
                        }
                        break;
                    case E.SubscribeTourney:
                        Follow(peer, ((TourneySubscribeRequest)q).TourneyId, true);
                        // The break comes after the levels before it, counted from the start.
                        var followed = _s.Tourneys.FirstOrDefault(t => t.Id == ((TourneySubscribeRequest)q).TourneyId);
                        var blinds = _s.BlindStructure();
                        if (followed != null)
                            r = new TourneySubscribeResponse { BreakStartTime = followed.LifeCycleData.StartTime + TimeSpan.FromTicks(blinds.Items.Take(blinds.BreakInformation.Level ?? 0).Sum(i => i.Duration.Ticks)), BreakDuration = blinds.BreakInformation.Duration };
                        break;
                    case E.GetTourneyReconnectInformation:
                        // The tourneys the player is in, and the tables of those started where the player still sits.
                        var entered = _s.Tourneys.Where(t => t.Status != TourneyEntryStatus.Completed && _s.TourneyPlayers[t.Id].Contains(a)).ToList();
                        r = new TourneyGetReconnectInformationResponse { TourneyIdAndPlaces = entered.Select(t => new Weltador.Holdem.Tuple<Guid, int?>(t.Id, null)).ToList(),
                            Tables = entered.Where(t => _s.TourneyTables.ContainsKey(t.Id) && _s.TourneyTables[t.Id].SeatOf(a) != null).Select(t => TourneyTable(t.Id, _s.TourneyTables[t.Id])).ToList() };
                        break;
                    case E.UnsubscribeTourney: Follow(peer, ((TourneyUnsubscribeRequest)q).TourneyId, false); break;
                    case E.CreatePrivateTable: code = CreatePrivateTable(a, (CreatePrivateTableRequest)q); break;
                    case E.CreateDumpTable:
                        if (a.Balance < 100) code = ResultCode.ErrorInsufficientFunds;
                        else r = new CreateDumpTableResponse { Table = Practice(a).Info };
                        break;
                    case E.DecideDumpTableInvitation: code = DecidePractice(a, (DecideDumpTableInvitationRequest)q, out r); break;
                    case E.GetTables:
                        var get = (GetTablesRequest)q;
                        var listed = _s.Tables.Values.Count(t => !t.Closed && t.Info.TableType.Category == get.Category && (get.GameType == null || t.Info.TableType.GameType == get.GameType));
                        r = new GetTablesResponse { Category = get.Category, PageIndex = Math.Max(1, get.PageIndex), TotalPages = get.PageSize > 0 ? (listed + get.PageSize.Value - 1) / get.PageSize.Value : 1 };
                        break;
                    case E.JoinCashGame:
                        var join = (JoinCashGameRequest)q;
                        var open = _s.Tables.Values.Where(t => !t.Closed && t.Info.TableType.Category == TableInformationType.Ring && t.Info.TableType.Id == join.TableTypeId && t.Info.CurrentPlayers < t.Info.TableType.MaxPlayers)
                            .OrderByDescending(t => t.Info.CurrentPlayers).FirstOrDefault();
                        if (open == null) code = ResultCode.ErrorTableNotFound;
                        else r = new JoinCashGameResponse { Table = open.Info };
                        break;
                    case E.GetUserTables:
                        r = new GetUserTablesResponse { UserTables = _s.UserTables(a.Id) };
                        break;
                    case E.ClosePrivateTable:
                    case E.GetPrivateTableInfo:
                    case E.JoinTableMember:
                    case E.CancelJoinTableMember:
                    case E.UnregisterPrivateTableMember:
                    case E.DecideInviteTableMember:
                        code = PrivateTable(a, id, q, out r);
                        break;
                }
            Replies.Send(peer, command, name, q, r, code, (type, request) => a == null ? null : Provide(a, type, request));
        }

        private void Login(Peer peer, LoginRequest q)
        {
            var r = new LoginResponse { CurrentServerTime = DateTime.UtcNow };
            Account a;
            if (q.ProtocolVersion != State.ProtocolVersion)
                r.Result = ResultCode.ErrorInvalidProtocolVersion;
            else if (q.Token == null || !_s.Tokens.TryGetValue(q.Token, out a))
                r.Result = ResultCode.ErrorAccountAuthFailed;
            else
            {
                foreach (var old in _s.Peers.Where(x => x != peer && x.Account == a && x.Table == null).ToList())
                    old.Close();
                peer.Account = a;
                r.AccountInfo = new AccountInfo { Account = a.Contract(), UserOptionFlag = a.Options };
                r.RecoverToken = Guid.NewGuid();
                r.Balance = a.Balance;
                r.Ruby = a.Ruby;
                r.CurrentLevel = a.Level;
                r.MaxLevel = 50;
                r.PartnerLevel = true; // every stand-in player may open practice tables
                r.RemainPromotionCount = a.BonusDay == DateTime.UtcNow.Date ? 0 : 1;
            }
            peer.Send((int)E.Login, r);
        }

        private ResultCode SetNickName(Account a, string nickName)
        {
            nickName = (nickName ?? string.Empty).Trim();
            if (nickName.Length == 0)
                return ResultCode.ErrorNameNotExists;
            if (nickName.Length < 2)
                return ResultCode.ErrorNameTooShort;
            if (nickName.Length > 12)
                return ResultCode.ErrorNameTooLong;
            if (_s.Accounts.Any(x => x != a && string.Equals(x.NickName, nickName, StringComparison.OrdinalIgnoreCase)))
                return ResultCode.ErrorNameAlreadyUsed;
            a.NickName = nickName;
            return ResultCode.Success;
        }

        private void Unfriend(Account a, Guid other)
        {
            var b = _s.Find(other);
            a.Buddies.Remove(other);
            if (b != null)
            {
                b.Buddies.Remove(a.Id);
                PushBuddies(b);
            }
        }

        /// <summary>The account's GetBuddyList reply, pushed to its lobby sessions when a request, answer, removal or chat line concerns it.</summary>
        private void PushBuddies(Account b)
        {
            _s.Push(b, (int)E.GetBuddyList, new GetBuddyListResponse { MaxBuddyCount = 100, BuddyList = Provide(b, typeof(BuddyInformation), null).Cast<BuddyInformation>().ToList(),
                BuddyChatList = Provide(b, typeof(BuddyChatInformation), null).Cast<BuddyChatInformation>().ToList() });
        }

        public static long Channel(Guid one, Guid two)
        {
            var x = (long)Weltador.Common.Utilities.GuidHelper.GetValue(one);
            var y = (long)Weltador.Common.Utilities.GuidHelper.GetValue(two);
            return Math.Min(x, y) << 32 | Math.Max(x, y);
        }

        private BuddyInformation Buddy(Account viewer, Account b)
        {
            BuddyStatus status;
            viewer.Buddies.TryGetValue(b.Id, out status);
            return new BuddyInformation
            {
                UserId = b.Id, NickName = b.NickName, Level = b.Level, Balance = b.Balance, BuddyStatus = status, AvatarId = b.AvatarId, AvatarType = "DEFAULT",
                StatusText = b.StatusText, IsOnline = _s.Peers.Any(p => p.Account == b && p.Table == null),
            };
        }

        private ResultCode Register(Account a, TourneyRegistrationRequest q)
        {
            var tourney = _s.Tourneys.FirstOrDefault(t => t.Id == q.TourneyId);
            if (tourney == null)
                return ResultCode.ErrorNotFound;
            var players = _s.TourneyPlayers[tourney.Id];
            if (!tourney.CanRegister)
                return ResultCode.ErrorDenied;
            if (players.Contains(a))
                return ResultCode.ErrorAlreadyExists;
            if (q.BuyInType == TourneyBuyInType.Ticket)
            {
                var ticket = TakeTicket(a, tourney, q.BuyInTicketId);
                if (ticket == null)
                    return ResultCode.ErrorNotFound;
                _s.TourneyTickets[Tuple.Create(tourney.Id, a.Id)] = ticket;
            }
            else if (a.Balance < tourney.BuyIn + tourney.EntranceFee)
                return ResultCode.ErrorInsufficientFunds;
            else
                a.Balance -= tourney.BuyIn + tourney.EntranceFee;
            players.Add(a);
            tourney.RegisteredPlayers++;
            tourney.CurrentTotalPrizePool += tourney.BuyIn;
            Changed(tourney, a, false);
            if (players.Count >= tourney.Configuration.MaxPlayers)
                StartTourney(tourney);
            return ResultCode.Success;
        }

        private void Follow(Peer peer, Guid tourneyId, bool on)
        {
            List<Peer> peers;
            if (!_s.TourneyFollowers.TryGetValue(tourneyId, out peers))
                _s.TourneyFollowers[tourneyId] = peers = new List<Peer>();
            peers.Remove(peer);
            if (on)
                peers.Add(peer);
        }

        /// <summary>A tourney push to its followers and to the given sessions, each once.</summary>
        private void Push(Guid tourneyId, C id, object notify, IEnumerable<Peer> to = null)
        {
            List<Peer> peers;
            _s.TourneyFollowers.TryGetValue(tourneyId, out peers);
            foreach (var p in (peers ?? new List<Peer>()).Concat(to ?? new Peer[0]).Distinct().Where(_s.Peers.Contains).ToList())
                p.Send((int)id, notify);
        }

        /// <summary>A player in or out: the followers see the new count, prize pool and player list.</summary>
        private void Changed(BriefTourneyEntryInformation t, Account a, bool removed)
        {
            _s.PushBalance(a);
            Push(t.Id, C.NotifyTourneyLobbyPlayerChanged, LobbyPlayerChanged(t));
            Push(t.Id, C.NotifyTourneyPlayersUpdated, new NotifyTourneyPlayersUpdated { TourneyId = t.Id, IsDeleted = removed, UpdatedPlayerInfoes = new List<MutableTourneyPlayer> { new MutableTourneyPlayer { UserId = a.Id, NickName = a.NickName, Chips = t.Configuration.StartingChips, RebuyRemainingCount = t.RebuyCount } } });
        }

        /// <summary>A full tourney starts: one table seats its players, and each player's session is sent there.</summary>
        private void StartTourney(BriefTourneyEntryInformation t)
        {
            t.Status = TourneyEntryStatus.Running;
            t.CanRegister = false;
            t.LifeCycleData.StartTime = DateTime.UtcNow;
            var players = _s.TourneyPlayers[t.Id];
            var table = _s.AddTable(_s.AddType(0, t.Name, GameType.Holdem, 6, 10, 20, TableInformationType.Tourney), t.Name, false);
            for (var i = 0; i < players.Count; i++)
                table.Seats[i].Sit(players[i], t.Configuration.StartingChips);
            table.Info.CurrentPlayers = players.Count;
            _s.TourneyTables[t.Id] = table;
            table.HandEnded = () => TourneyHandEnded(t, table);
            table.TourneyBuy = (seat, q) => Buy(t, table, seat, q);
            // The one table seats all the players left: it is the final table.
            table.FinalTable = true;
            _s.StartTable(table);
            var seated = _s.Peers.Where(p => p.Table == null && players.Contains(p.Account)).ToList();
            Push(t.Id, C.NotifyTourneyListingChanged, new NotifyTourneyListingChanged { TourneyEntry = (TourneyEntryInformation)t }, seated);
            Push(t.Id, C.NotifyTourneyStartSeating, new NotifyTourneyStartSeating { TourneyId = t.Id }, seated);
            Detail(t, table, seated);
            foreach (var p in seated)
                p.Send((int)C.NotifyTourneyGameReady, new NotifyTourneyGameReady { TourneyId = t.Id, Table = TourneyTable(t.Id, table) });
        }

        /// <summary>
        /// A rebuy (in the rebuy levels, while the player has rebuys left and started the hand with no more than the starting
        /// chips) or the one add-on (the level after them), paid with a ticket or amount and fee from the balance; the chips
        /// join the stack once no hand is on, and followers and the player's session hear the prize pool and the player.
        /// </summary>
        private ResultCode Buy(BriefTourneyEntryInformation t, GameTable table, Seat seat, object q)
        {
            var rebuy = q as TourneyRebuyRequest;
            if (rebuy != null && rebuy.Cancel)
                return ResultCode.Success;
            var key = Tuple.Create(t.Id, seat.UserId);
            int rebuys;
            _s.TourneyRebuys.TryGetValue(key, out rebuys);
            var level = Level(table);
            var rebuyLevels = t.RebuyPeriodLevel ?? 0;
            if (rebuy != null)
            {
                if (level > rebuyLevels)
                    return ResultCode.ErrorTourneyIsNotRebuyPeriod;
                if (t.RebuyCount != 999 && rebuys >= t.RebuyCount)
                    return ResultCode.ErrorTourneyPlayerNoRemainingRebuy;
                if (seat.PendingChips > 0)
                    return ResultCode.ErrorTourneyAlreadyExistingPendingRebuy;
                if ((table.Running && seat.InHand ? seat.StartStack : seat.Stack) > t.Configuration.StartingChips)
                    return ResultCode.ErrorTourneyTooManyChipsRebuyNotAllowed;
            }
            else if (level != rebuyLevels + 1)
                return ResultCode.ErrorTourneyIsNotAddonPeriod;
            else if (_s.TourneyAddOns.Contains(key))
                return ResultCode.ErrorTourneyPlayerAlreadyAddedOn;
            var type = rebuy != null ? rebuy.RebuyType : ((TourneyAddOnRequest)q).AddOnType;
            var amount = (rebuy != null ? t.RebuyAmount : t.AddOnAmount) ?? 0;
            var cost = amount + ((rebuy != null ? t.RebuyFee : t.AddOnFee) ?? 0);
            var a = seat.Account;
            if (type == TourneyBuyInType.Ticket)
            {
                if (TakeTicket(a, t, null) == null)
                    return ResultCode.ErrorTourneyTicketNotFound;
            }
            else if (a.Balance < cost)
                return ResultCode.ErrorInsufficientFunds;
            else
                a.Balance -= cost;
            if (rebuy != null)
                _s.TourneyRebuys[key] = ++rebuys;
            else
                _s.TourneyAddOns.Add(key);
            seat.PendingChips += rebuy != null ? t.RebuyChips : t.AddOnChips;
            t.CurrentTotalPrizePool += amount;
            _s.PushBalance(a);
            var session = _s.Peers.Where(p => p.Table == null && p.Account == a).ToList();
            Push(t.Id, C.NotifyTourneyLobbyPlayerChanged, LobbyPlayerChanged(t), session);
            Push(t.Id, C.NotifyTourneyPlayersUpdated, new NotifyTourneyPlayersUpdated { TourneyId = t.Id, UpdatedPlayerInfoes = new List<MutableTourneyPlayer> { new MutableTourneyPlayer { UserId = a.Id, NickName = seat.Nick,
                Chips = seat.Stack + seat.PendingChips, TableId = table.Id, RebuyRemainingCount = rebuy != null ? t.RebuyCount - rebuys : -1, AddOnAmount = rebuy != null ? -1 : amount } } }, session);
            return ResultCode.Success;
        }

        /// <summary>The player's ticket of the tourney (the one named, if any) that hasn't expired, taken from the account; null if none.</summary>
        private static Ticket TakeTicket(Account a, BriefTourneyEntryInformation t, Guid? id)
        {
            var ticket = a.Tickets.FirstOrDefault(x => (id == null || x.Id == id) && t.TicketTemplateList.Contains(x.TicketTemplateId) && x.ExpirationTime > DateTime.UtcNow);
            if (ticket != null)
                a.Tickets.Remove(ticket);
            return ticket;
        }

        private static NotifyTourneyLobbyPlayerChanged LobbyPlayerChanged(BriefTourneyEntryInformation t)
        {
            return new NotifyTourneyLobbyPlayerChanged { TourneyId = t.Id, RegisteredPlayers = t.RegisteredPlayers, DroppedOutPlayers = t.DropOutPlayers, CurrentPrizePool = t.CurrentTotalPrizePool, PrizeSummary = new PrizeSummary() };
        }

        private Table TourneyTable(Guid tourneyId, GameTable table)
        {
            var contract = table.Contract();
            contract.TourneyId = tourneyId;
            contract.Level = Level(table);
            return contract;
        }

        /// <summary>The blind level a tourney table plays, read off its stakes.</summary>
        private int Level(GameTable table)
        {
            return _s.BlindStructure().Items.FindIndex(b => b.BigBlind == table.Stake.BigBlind) + 1;
        }

        /// <summary>The level now played, from its start, and the stacks still in.</summary>
        private void Detail(BriefTourneyEntryInformation t, GameTable table, IEnumerable<Peer> to)
        {
            var inPlay = table.Seats.Where(x => x.Account != null && x.Stack > 0).ToList();
            Push(t.Id, C.NotifyTourneyDetailChanged, new NotifyTourneyDetailChanged { TourneyId = t.Id, CurrentBlindStructureId = Level(table), StartTime = DateTime.UtcNow,
                Statistics = new TourneyDetailedStatistics { Entrants = t.RegisteredPlayers, Remaining = inPlay.Count, RemainingTables = 1, AverageStack = inPlay.Sum(x => x.Stack) / Math.Max(1, inPlay.Count),
                    LargestStack = inPlay.Select(x => x.Stack).DefaultIfEmpty().Max(), SmallestStack = inPlay.Select(x => x.Stack).DefaultIfEmpty().Min() } }, to);
        }

        /// <summary>
        /// After each hand (the stand-in's level clock: one hand, one level) the blinds go up and followers hear the level
        /// and stacks; a seat with no chips is out in the place after those still in; the last one in wins and the tourney ends.
        /// </summary>
        private void TourneyHandEnded(BriefTourneyEntryInformation t, GameTable table)
        {
            var items = _s.BlindStructure().Items;
            var next = items[Math.Min(Level(table), items.Count - 1)];
            table.Stake.SmallBlind = next.SmallBlind;
            table.Stake.BigBlind = next.BigBlind;
            table.Broadcast(Weltador.Client.Protocol.Enum.WeltadorClientTableCallbackEnum.NotifyTableStakeChanged, new NotifyTableStakeChangedParameter { Stake = table.Stake });
            var seats = table.Seats.Where(x => x.Account != null).ToList();
            var inPlay = seats.Where(x => x.Stack > 0).ToList();
            var sessions = _s.Peers.Where(p => p.Table == null && seats.Any(x => x.Account == p.Account)).ToList();
            Detail(t, table, sessions);
            Push(t.Id, C.NotifyTourneyPlayersUpdated, new NotifyTourneyPlayersUpdated { TourneyId = t.Id, UpdatedPlayerInfoes = seats.Select(x => new MutableTourneyPlayer { UserId = x.UserId, NickName = x.Nick, Chips = x.Stack, TableId = table.Id, RebuyRemainingCount = -1, AddOnAmount = -1 }).ToList() }, sessions);
            var winner = inPlay.Count == 1 ? inPlay[0] : null;
            foreach (var seat in seats.Where(x => x.Stack == 0 || x == winner))
            {
                t.DropOutPlayers++;
                if (!seat.Bot)
                    seat.Account.Balance += Math.Max(t.Guaranteed, t.CurrentTotalPrizePool) * (seat == winner ? 65 : inPlay.Count == 1 ? 35 : 0) / 100;
                _s.PushBalance(seat.Account);
                Push(t.Id, C.NotifyTourneyDroppedOut, new NotifyTourneyDroppedOut { TourneyId = t.Id, UserId = seat.UserId, Place = seat == winner ? 1 : inPlay.Count + 1 }, sessions);
                if (seat != winner)
                    table.Leave(seat, LeaveSeatReason.DropOutFromTournament);
            }
            if (inPlay.Count > 1)
                return;
            t.Status = TourneyEntryStatus.Completed;
            t.LifeCycleData.EndTime = DateTime.UtcNow;
            table.Closed = true;
            Push(t.Id, C.NotifyTourneyCompleted, new NotifyTourneyCompleted { TourneyId = t.Id, CompletedTime = t.LifeCycleData.EndTime, Winner = winner == null ? null : new MutableTourneyPlayer { UserId = winner.UserId, NickName = winner.Nick, Place = 1, Chips = winner.Stack, IsDroppedOut = true } }, sessions);
        }

        private ResultCode CreatePrivateTable(Account a, CreatePrivateTableRequest q)
        {
            var config = _s.PrivateConfig;
            var blind = config.Blinds.FirstOrDefault(b => b.Id == q.BlindId);
            var max = config.MaxPlayers.FirstOrDefault(m => m.Id == q.MaxPlayersId);
            var minBuyIn = config.BuyIns.FirstOrDefault(b => b.Id == q.MinBuyInId);
            var maxBuyIn = config.BuyIns.FirstOrDefault(b => b.Id == q.MaxBuyInId);
            var time = config.TimeBetting.FirstOrDefault(t => t.Id == q.TimeBettingId);
            if (blind == null || max == null || minBuyIn == null || maxBuyIn == null || minBuyIn.Multiplier > maxBuyIn.Multiplier)
                return ResultCode.ErrorInvalidArgument;
            if (_s.Tables.Values.Count(t => !t.Closed && t.Info.TableForPrivate != null && t.Info.TableForPrivate.Owner.UserId == a.Id) >= config.ManagerInfo.MaxCreatePrivateTablePerUser)
                return ResultCode.ErrorUnableToCreateMorePrivateTable;
            var type = _s.AddType(0, "Private", q.GameType, (uint)max.Value, blind.SmallBlind, blind.BigBlind, TableInformationType.Private);
            type.Stake.MinBuyIn = blind.BigBlind * minBuyIn.Multiplier;
            type.Stake.MaxBuyIn = blind.BigBlind * maxBuyIn.Multiplier;
            var table = _s.AddTable(type, q.TableName == null || string.IsNullOrEmpty(q.TableName.Id) ? a.NickName ?? a.Name : q.TableName.Id, false);
            table.Info.Topic = q.TableTopic;
            table.Info.TableForPrivate = new TableForPrivate { Owner = a.Contract(), CoverImageId = q.CoverImageId, IsAutoRegister = q.IsAutoRegister, TimeBetting = time == null ? 15 : time.Value };
            table.Members[a.Id] = TableMemberState.Registered;
            table.Info.MemberCount = 1;
            _s.StartTable(table);
            return ResultCode.Success;
        }

        /// <summary>A practice table: the player and, heads-up, a bot sitting out on the seat an invited player takes.</summary>
        private GameTable Practice(Account a)
        {
            var table = _s.AddTable(_s.AddType(0, "Practice", GameType.Holdem, 2, 1, 2, TableInformationType.Dump), a.NickName ?? a.Name, true);
            table.SetSitOut(table.Seats.First(x => x.Bot), true);
            table.Members[a.Id] = TableMemberState.Joined;
            _s.StartTable(table);
            return table;
        }

        /// <summary>The invited player's answer: on accept the bot's seat is theirs; either way the inviter is told.</summary>
        private ResultCode DecidePractice(Account a, DecideDumpTableInvitationRequest q, out Response r)
        {
            r = null;
            GameTable table;
            if (!_s.Tables.TryGetValue(q.TableId, out table) || table.Closed || table.Invitee != a.NickName)
                return ResultCode.ErrorNotFound;
            table.Invitee = null;
            var code = ResultCode.Success;
            Seat seat = null, bot = table.Seats.FirstOrDefault(x => x.Bot);
            if (q.IsAccept && bot != null)
            {
                table.Leave(bot, LeaveSeatReason.ByUser);
                code = table.TakeSeat(a, new TakeSeatRequest { SeatIndex = bot.Index, BuyInAmount = Math.Min(table.Stake.MaxBuyIn, a.Balance) }, out seat);
            }
            if (seat != null)
                table.Broadcast(Weltador.Client.Protocol.Enum.WeltadorClientTableCallbackEnum.NotifyTakeSeat, new NotifyTableTakeSeatParameter { Player = table.Player(seat) });
            table.Broadcast(Weltador.Client.Protocol.Enum.WeltadorClientTableCallbackEnum.NotifyDecideDumpTableInvitation, new NotifyDecideDumpTableInvitationParameter { IsAccept = seat != null });
            r = new DecideDumpTableInvitationResponse { IsAccept = seat != null, Table = table.Info };
            return code;
        }

        private ResultCode PrivateTable(Account a, E id, object q, out Response r)
        {
            r = null;
            var field = q == null ? null : q.GetType().GetField("TableId");
            GameTable table;
            if (field == null || !_s.Tables.TryGetValue((Guid)field.GetValue(q), out table) || table.Closed || table.Info.TableForPrivate == null)
                return ResultCode.ErrorTableNotFound;
            var owner = table.Info.TableForPrivate.Owner.UserId == a.Id;
            switch (id)
            {
                case E.ClosePrivateTable:
                    if (!owner) return ResultCode.ErrorDenied;
                    if (table.Info.CurrentPlayers > 0) return ResultCode.ErrorPlayingGame;
                    table.Closed = true;
                    table.Info.IsTableActive = false;
                    break;
                case E.GetPrivateTableInfo:
                    r = table.PrivateInfo();
                    break;
                case E.JoinTableMember:
                    if (table.Members.ContainsKey(a.Id)) return ResultCode.ErrorAlreadyExists;
                    table.Members[a.Id] = table.Info.TableForPrivate.IsAutoRegister ? TableMemberState.Registered : TableMemberState.Joined;
                    break;
                case E.DecideInviteTableMember:
                    TableMemberState state;
                    if (!table.Members.TryGetValue(a.Id, out state) || state != TableMemberState.Invited) return ResultCode.ErrorNotFound;
                    if (((DecideInviteTableMemberRequest)q).Accept) table.Members[a.Id] = TableMemberState.Registered;
                    else table.Members.Remove(a.Id);
                    break;
                default:
                    var userId = (Guid)(q.GetType().GetField("UserId").GetValue(q));
                    if (userId == Guid.Empty) userId = a.Id;
                    if (userId != a.Id && !owner) return ResultCode.ErrorDenied;
                    if (owner && userId == a.Id) return ResultCode.ErrorDenied;
                    table.Members.Remove(userId);
                    break;
            }
            table.Info.MemberCount = table.Members.Count;
            table.Info.JoinedCount = table.Members.Count(m => m.Value == TableMemberState.Joined);
            return ResultCode.Success;
        }

        /// <summary>What the lists of a reply hold, by their element type and the request.</summary>
        private IEnumerable Provide(Account a, Type type, object q)
        {
            if (type == typeof(TableForLobby))
                return Tables(a, q).Select(t => t.Info);
            if (type == typeof(TablePlayers))
                return Tables(a, q).Select(t => new TablePlayers { TableId = t.Id, Players = t.Seats.Where(s => s.Account != null).Select(t.Player).ToList(), ReservedPlayers = t.Reserved.Select(x => new ReservedPlayer { SeatIndex = x.Key, UserId = x.Value }).ToList() });
            if (type == typeof(TableType))
                return _s.TableTypes;
            if (type == typeof(LobbyPlayer))
                return _s.Peers.Where(p => p.Account != null && p.Table == null).Select(p => p.Account).Distinct().Select(x => new LobbyPlayer { UserId = x.Id, NickName = x.NickName, AvatarId = x.AvatarId });
            if (type == typeof(BuddyInformation) && !(q is SearchBuddyRequest))
                return a.Buddies.Keys.Select(_s.Find).Where(b => b != null).Select(b => Buddy(a, b));
            if (type == typeof(BuddyChatInformation))
                return a.Buddies.Keys.Select(b => new BuddyChatInformation { UserId = b, LastChat = _s.Messages.LastOrDefault(m => m.ChannelId == Channel(a.Id, b)), LastReadChatSeq = a.LastRead.ContainsKey(b) ? a.LastRead[b] : 0 }).Where(c => c.LastChat != null);
            if (type == typeof(GiftBoxItem))
                return a.Gifts;
            if (type == typeof(Ticket))
                return a.Tickets;
            if (type == typeof(TicketTemplate))
                return _s.TicketTemplates;
            if (type == typeof(BriefTourneyEntryInformation))
                return _s.Tourneys.Where(t => t.Status != TourneyEntryStatus.Completed || (q is GetTourneyListRequest && ((GetTourneyListRequest)q).RequestCompleted));
            if (type == typeof(TourneyBrand))
                return _s.Brands;
            if (type == typeof(MutableTourneyPlayer))
            {
                var tourneyId = (Guid)q.GetType().GetField("TourneyId").GetValue(q);
                List<Account> players;
                GameTable tourneyTable;
                _s.TourneyTables.TryGetValue(tourneyId, out tourneyTable);
                return _s.TourneyPlayers.TryGetValue(tourneyId, out players) ? players.Select(x => new MutableTourneyPlayer { UserId = x.Id, NickName = x.NickName, Chips = tourneyTable == null ? 1500 : tourneyTable.SeatOf(x) != null ? tourneyTable.SeatOf(x).Stack : 0, RebuyRemainingCount = _s.Tourneys.First(t => t.Id == tourneyId).RebuyCount - _s.TourneyRebuys.GetValueOrDefault(Tuple.Create(tourneyId, x.Id)), TableId = tourneyTable == null ? (Guid?)null : tourneyTable.Id }) : null;
            }
            var tourney = q == null || q.GetType().GetField("TourneyId") == null ? null : _s.Tourneys.FirstOrDefault(t => t.Id == (Guid)q.GetType().GetField("TourneyId").GetValue(q));
            if (type == typeof(Table))
                return tourney != null && _s.TourneyTables.ContainsKey(tourney.Id) ? new[] { TourneyTable(tourney.Id, _s.TourneyTables[tourney.Id]) } : null;
            if (type == typeof(TourneyDetailedEntryInformation) && tourney != null)
            {
                // The guaranteed pool, or the entries when larger, paid 65/35 to the first two places.
                var pool = Math.Max(tourney.Guaranteed, tourney.CurrentTotalPrizePool);
                return new[] { new TourneyDetailedEntryInformation { CurrentBlindStructureItemId = tourney.Status != TourneyEntryStatus.Running ? 0 : _s.TourneyTables.ContainsKey(tourney.Id) ? Level(_s.TourneyTables[tourney.Id]) : 1, BlindStartedAt = tourney.LifeCycleData.StartTime, PrizePools = new List<TourneyPrizePoolItem>
                {
                    new TourneyPrizePoolItem { PlaceBegin = 1, PlaceEnd = 1, Type = TourneyAwardType.Money, Award = (pool * 65 / 100).ToString() },
                    new TourneyPrizePoolItem { PlaceBegin = 2, PlaceEnd = 2, Type = TourneyAwardType.Money, Award = (pool * 35 / 100).ToString() },
                } } };
            }
            if (type == typeof(TourneyBlindStructureInformation))
                return new[] { _s.BlindStructure() };
            if (type == typeof(PrivateTableConfig))
                return new[] { _s.PrivateConfig };
            if (type == typeof(LeaderBoardUser))
                return _s.Accounts.Where(x => !x.Bot && !string.IsNullOrEmpty(x.NickName)).OrderByDescending(x => x.Balance).Take(50).Select(x => new LeaderBoardUser { UserId = x.Id, NickName = x.NickName, AvatarId = x.AvatarId, Level = x.Level, Balance = x.Balance, StatusText = x.StatusText, BestHand = new List<Weltador.Holdem.Elements.Cards.Card>() });
            if (type == typeof(AvatarItem))
                return Enumerable.Range(1, 6).Select(i => new AvatarItem { AvatarId = i, ExpiredAt = DateTime.UtcNow.AddYears(1) });
            return null;
        }

        private IEnumerable<GameTable> Tables(Account a, object q)
        {
            var tables = _s.Tables.Values.Where(t => !t.Closed);
            var list = q as GetTablesRequest;
            if (list != null)
            {
                tables = tables.Where(t => t.Info.TableType.Category == list.Category && (list.GameType == null || t.Info.TableType.GameType == list.GameType));
                if (list.Sort == TableListSort.PlayerCount)
                    tables = list.Descending ? tables.OrderByDescending(t => t.Info.CurrentPlayers) : tables.OrderBy(t => t.Info.CurrentPlayers);
                if (list.PageSize.HasValue)
                    tables = tables.Skip(Math.Max(0, list.PageIndex - 1) * list.PageSize.Value).Take(list.PageSize.Value);
            }
            else if (q is SearchTableRequest)
            {
                var search = (SearchTableRequest)q;
                tables = tables.Where(t => t.Info.TableType.Category == search.Category && (t.Info.Name.Id + " " + t.Info.Topic).IndexOf(search.keyword ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0);
            }
            else if (q is GetMultiTablePlayersRequest)
                tables = tables.Where(t => ((GetMultiTablePlayersRequest)q).TableId.Contains(t.Id));
            else if (q is GetTablePlayersRequest)
                tables = tables.Where(t => t.Id == ((GetTablePlayersRequest)q).TableId);
            return tables.ToList();
        }
    }
}
