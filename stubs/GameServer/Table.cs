// Stands in for the game's table server: seats and buy-ins, and real hands of hold'em and pot-limit omaha dealt from 003's Deck and judged with 003's Hand, with a bot seat that checks or calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Norsatix.Services.Protocol;
using Norsatix.Services.Protocol.Config;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Client.Protocol.Enum;
using Weltador.Common;
using Weltador.Holdem.Elements.Cards;
using Weltador.Holdem.Elements.Cards.Collection;
using Weltador.Holdem.Elements.Hands;
using HH = Norsatix.Services.Protocol.HandHistory;
using N = Weltador.Client.Protocol.Enum.WeltadorClientTableCallbackEnum;

namespace GameServer
{
    public class Seat
    {
        public int Index, HandIndex;
        public Account Account;
        public Guid UserId;
        public string Nick;
        public bool Bot, SitOut;
        public DateTime KickOut;
        /// <summary>Seconds of extra time left once a turn's betting time is spent; what is used of it is gone.</summary>
        public double TimeBank;
        /// <summary>What the player asked the server to do for them (sit out next hand, wait for the big blind).</summary>
        public AutoActionFlag Flags;
        public long Stack, PendingChips;
        // The hand being played.
        public bool InHand, Folded, AllIn, Acted, Shown;
        /// <summary>Sat down during a hand: waits for the big blind (flag WaitForBigBlind) or joins the next hand posting one.</summary>
        public bool WaitForJoin;
        public long Street, Total, StartStack, Won, PostedSmallBlind, PostedBigBlind;
        public readonly List<Card> Cards = new List<Card>();

        public void Sit(Account account, long stack)
        {
            Account = account;
            UserId = account.Id;
            Nick = account.NickName ?? account.Name;
            Bot = account.Bot;
            Stack = stack;
            SitOut = false;
            TimeBank = 10;
            Flags = 0;
            WaitForJoin = false;
        }

        public void ResetHand(bool inHand)
        {
            InHand = inHand;
            Folded = AllIn = Acted = Shown = false;
            Street = Total = Won = PostedSmallBlind = PostedBigBlind = 0;
            StartStack = Stack;
            Cards.Clear();
        }
    }

    public class GameTable
    {
        private const int BettingTime = 15;
        private static long _handIds = 100000;

        private readonly State _s;
        public readonly TableForLobby Info;
        public readonly Seat[] Seats;
        public readonly List<Peer> Watchers = new List<Peer>();
        public readonly Dictionary<int, Guid> Reserved = new Dictionary<int, Guid>();
        public readonly List<PrivateTableChatInfo> Chat = new List<PrivateTableChatInfo>();
        public readonly Dictionary<Guid, TableMemberState> Members = new Dictionary<Guid, TableMemberState>();
        /// <summary>A private table's banned users, members' chips (held, given in all) and the host's pause; a practice table's invitee.</summary>
        public readonly HashSet<Guid> Banned = new HashSet<Guid>();
        public readonly Dictionary<Guid, long[]> MemberChips = new Dictionary<Guid, long[]>();
        public bool Paused;
        public string Invitee;
        public bool Running, Closed;
        /// <summary>A tourney's rules after each hand (levels, busts); tourney tables refill no bot.</summary>
        public Action HandEnded;
        /// <summary>A tourney's rebuy or add-on for a seat (checked and paid; the chips wait in PendingChips); its final table, told to each client entering.</summary>
        public Func<Seat, object, ResultCode> TourneyBuy;
        public bool FinalTable;

        private readonly List<Card> _board = new List<Card>();
        private readonly List<HH.HandSequence> _sequences = new List<HH.HandSequence>();
        private List<Tuple<long, List<Seat>>> _pots = new List<Tuple<long, List<Seat>>>();
        private readonly List<List<int>> _potWinners = new List<List<int>>();
        private Deck _deck;
        private int _next, _button = -1;
        private uint _gameId, _actionId;
        private long _handId, _currentBet, _minRaise;
        private Seat _toAct, _away;
        private TaskCompletionSource<DoActionRequest> _pending;

        public GameTable(State state, TableType type, string name)
        {
            _s = state;
            Info = new TableForLobby
            {
                Id = Guid.NewGuid(), Name = new TableName { Id = name, Suffix = 1 }, TableType = type, Stake = type.Stake, Stat = new TableStat(),
                ServiceConnectInfo = new ServiceConnectInfo { HostUrl = state.Host, HostPort = state.TablePort },
                Created = DateTime.UtcNow, IsTableActive = true, PlayerIds = new List<Guid>(),
            };
            Seats = Enumerable.Range(0, (int)type.MaxPlayers).Select(i => new Seat { Index = i }).ToArray();
        }

        public Guid Id { get { return Info.Id; } }
        public Stake Stake { get { return Info.Stake; } }
        private int HoleCount { get { return Info.TableType.GameType == GameType.Omaha ? 4 : 2; } }

        public Table Contract()
        {
            return new Table
            {
                Id = Id, Name = Info.Name, TableType = Info.TableType, ServiceConnectInfo = Info.ServiceConnectInfo, Stat = Info.Stat, Stake = Stake,
                CurrentPlayers = Info.CurrentPlayers, DecayTime = Info.Created.AddHours(_s.PrivateConfig.DecayTime), IsFinalTable = FinalTable,
            };
        }

        public GetPrivateTableInfoResponse PrivateInfo()
        {
            return new GetPrivateTableInfoResponse { CoverImageId = Info.TableForPrivate.CoverImageId, JoinedCount = Members.Count(m => m.Value == TableMemberState.Joined), LastGameTime = Info.LastGameTime, Topic = Info.Topic };
        }

        public Seat SeatOf(Account account)
        {
            return account == null ? null : Seats.FirstOrDefault(x => x.Account == account);
        }

        private bool Occupied(Seat seat)
        {
            return seat.Account != null || (Running && seat.InHand);
        }

        private IEnumerable<Seat> Seated { get { return Seats.Where(x => x.Account != null); } }

        public TablePlayer Player(Seat x)
        {
            return new TablePlayer
            {
                UserId = x.UserId, SeatIndex = x.Index, NickName = x.Nick, Balance = x.Stack, SitOutState = SitOutState.StandUp,
                PlayerStatus = x.SitOut ? GamePlayerStatus.SittingOut : Running && x.InHand ? GamePlayerStatus.Playing : GamePlayerStatus.Waiting,
                KickOutEndTime = x.SitOut ? x.KickOut : DateTime.UtcNow, CountryCode = x.Account == null ? null : x.Account.CountryCode,
                AvatarId = x.Account == null ? 1 : x.Account.AvatarId, AvatarType = "DEFAULT",
                PlayerPosition = x.Index == _button ? PlayerPositionType.Dealer : PlayerPositionType.None, IsWaitForJoin = x.WaitForJoin,
            };
        }

        public void Broadcast(N notify, object message)
        {
            foreach (var peer in Watchers.ToList())
                peer.Send((int)notify, message);
        }

        private void Refresh()
        {
            Info.CurrentPlayers = Seated.Count();
            Info.PlayerIds = Seated.Select(x => x.UserId).ToList();
        }

        public void SeatBot(Account bot)
        {
            Seats[Seats.Length / 2].Sit(bot, Stake.MaxBuyIn);
            Refresh();
        }

        #region seats

        /// <summary>Catch-up for a client entering: every occupied seat (sitting out or not) and reservation, between catch-up start and end.</summary>
        public void Enter(Peer peer)
        {
            if (!Watchers.Contains(peer))
            {
                Broadcast(N.NotifyEnterTable, new NotifyTableEnterTableParameter { UserId = peer.UserId, NickName = peer.Account.NickName, AvatarId = peer.Account.AvatarId });
                Watchers.Add(peer);
            }
            peer.Send((int)N.NotifyCatchUpEvent, new NotifyTableCatchUpEventParameter { IsCatchUpStart = true });
            foreach (var seat in Seated)
            {
                peer.Send((int)N.NotifyTakeSeat, new NotifyTableTakeSeatParameter { Player = Player(seat) });
                if (seat.SitOut)
                    peer.Send((int)N.NotifySitOut2, new NotifyTableSitOutParameter { PlayerId = seat.UserId, KickOutTime = seat.KickOut });
            }
            foreach (var reserved in Reserved)
                peer.Send((int)N.NotifyReserveSeat, new NotifyTableReserveSeatParameter { SeatIndex = reserved.Key, ReservedPlayerId = reserved.Value });
            peer.Send((int)N.NotifyTableInitialPlayers, new NotifyTableInitialPlayersParameter { Players = Seated.Select(Player).ToList() });
            peer.Send((int)N.NotifyCatchUpEvent, new NotifyTableCatchUpEventParameter { IsCatchUpStart = false });
            if (FinalTable)
                peer.Send((int)N.NotifyTableClients, new NotifyTableClientsRequest { Message = "FinalTable" });
        }

        public void Exit(Peer peer, LeaveTableReason reason)
        {
            if (!Watchers.Contains(peer))
                return;
            var seat = SeatOf(peer.Account);
            if (seat != null)
                Leave(seat, LeaveSeatReason.ByUser);
            CancelReservation(peer.Account);
            Broadcast(N.NotifyLeaveTable, new NotifyTableLeaveTableParameter { PlayerId = peer.UserId, Reason = reason });
            Watchers.Remove(peer);
        }

        /// <summary>A negative index reserves the first free seat.</summary>
        public ResultCode Reserve(Account account, ref int index)
        {
            if (SeatOf(account) != null)
                return ResultCode.ErrorDuplicatePlayer;
            if (index < 0)
                index = Seats.Where(x => !Occupied(x) && (!Reserved.ContainsKey(x.Index) || Reserved[x.Index] == account.Id)).Select(x => x.Index).DefaultIfEmpty(-1).First();
            if (index < 0)
                return ResultCode.ErrorSeatNotAvailable;
            if (index >= Seats.Length)
                return ResultCode.ErrorInvalidSeatIndex;
            Guid other;
            if (Occupied(Seats[index]) || (Reserved.TryGetValue(index, out other) && other != account.Id))
                return ResultCode.ErrorSeatAlreadyTaken;
            // The practice table asks twice (on entering and on the player list): the held seat stays held.
            if (Reserved.ContainsKey(index))
                return ResultCode.ErrorAlreadyReserved;
            CancelReservation(account);
            Reserved[index] = account.Id;
            return ResultCode.Success;
        }

        public void CancelReservation(Account account)
        {
            foreach (var index in Reserved.Where(r => r.Value == account.Id).Select(r => r.Key).ToList())
            {
                Reserved.Remove(index);
                Broadcast(N.NotifyReserveSeatCanceled, new NotifyTableReserveSeatCanceledParameter { SeatIndex = index });
            }
        }

        /// <summary>A negative seat index takes the seat the player reserved.</summary>
        public ResultCode TakeSeat(Account account, TakeSeatRequest request, out Seat seat)
        {
            seat = null;
            if (SeatOf(account) != null)
                return ResultCode.ErrorDuplicatePlayer;
            var index = request.SeatIndex >= 0 ? request.SeatIndex : Reserved.Where(r => r.Value == account.Id).Select(r => r.Key).DefaultIfEmpty(-1).First();
            if (index < 0 || index >= Seats.Length)
                return ResultCode.ErrorInvalidSeatIndex;
            Guid other;
            if (Occupied(Seats[index]) || (Reserved.TryGetValue(index, out other) && other != account.Id))
                return ResultCode.ErrorSeatAlreadyTaken;
            if (request.BuyInAmount < Stake.MinBuyIn)
                return ResultCode.ErrorLessThanMinBuyIn;
            if (request.BuyInAmount > Stake.MaxBuyIn)
                return ResultCode.ErrorMoreThanMaxBuyIn;
            if (request.BuyInAmount > account.Balance)
                return ResultCode.ErrorInsufficientFunds;
            account.Balance -= request.BuyInAmount;
            _s.PushBalance(account);
            Reserved.Remove(index);
            seat = Seats[index];
            seat.Sit(account, request.BuyInAmount);
            seat.WaitForJoin = Running && HandEnded == null;
            Refresh();
            return ResultCode.Success;
        }

        /// <summary>Folds a player still in the hand, returns the stack to the account and frees the seat.</summary>
        public void Leave(Seat seat, LeaveSeatReason reason)
        {
            if (seat.Account == null)
                return;
            if (Running && seat.InHand && !seat.Folded)
            {
                if (_toAct == seat && _pending != null)
                    _pending.TrySetResult(new DoActionRequest { ActionType = ActionType.Fold });
                else
                    Apply(seat, ActionType.Fold, 0);
            }
            if (!seat.Bot && HandEnded == null)
                seat.Account.Balance += seat.Stack + seat.PendingChips;
            _s.PushBalance(seat.Account);
            seat.Stack = seat.PendingChips = 0;
            seat.Account = null;
            seat.SitOut = false;
            Broadcast(N.NotifyLeaveSeat, new NotifyTableLeaveSeatParameter { PlayerId = seat.UserId, Reason = reason });
            Refresh();
        }

        public ResultCode AddChips(Seat seat, long amount)
        {
            if (seat == null)
                return ResultCode.ErrorTablePlayerSeatNotTaken;
            if (amount <= 0)
                return ResultCode.ErrorInvalidArgument;
            if (seat.Stack + seat.PendingChips + amount > Stake.MaxBuyIn)
                return ResultCode.ErrorMoreThanMaxBuyIn;
            if (amount > seat.Account.Balance)
                return ResultCode.ErrorInsufficientFunds;
            seat.Account.Balance -= amount;
            _s.PushBalance(seat.Account);
            seat.PendingChips += amount;
            return ResultCode.Success;
        }

        /// <summary>Chips added during a hand wait for its end.</summary>
        public void ApplyPendingChips(Seat seat)
        {
            if (seat.PendingChips == 0 || (Running && seat.InHand))
                return;
            seat.Stack += seat.PendingChips;
            seat.PendingChips = 0;
            Broadcast(N.NotifyChangeBuyIn, new NotifyTableChangeBuyInParameter { Player = Player(seat), TransactionTag = TransactionTag.DEBIT_CASHGAME_REBUY });
        }

        public void SetSitOut(Seat seat, bool sitOut)
        {
            seat.SitOut = sitOut;
            seat.KickOut = DateTime.UtcNow.AddMinutes(5);
            if (sitOut)
                Broadcast(N.NotifySitOut2, new NotifyTableSitOutParameter { PlayerId = seat.UserId, KickOutTime = seat.KickOut });
            else
                Broadcast(N.NotifySitIn2, new NotifyTableSitInParameter { Player = Player(seat) });
        }

        public void Say(Account account, string message)
        {
            Chat.Add(new PrivateTableChatInfo { SenderUserId = account.Id, SenderNickName = account.NickName, Message = message, ChatSeq = Chat.Count + 1 });
            Broadcast(N.NotifyTableChat, new NotifyTableChatParameter { SenderUserId = account.Id, SenderNickName = account.NickName, Message = message });
        }

        /// <summary>Shows the cards of the last hand on the player's request.</summary>
        public void ShowMuck(Seat seat, List<int> indexes)
        {
            // A live hand is shown only once it is decided (the last one left, e.g. won without a showdown).
            if (seat == null || seat.Shown || seat.Cards.Count == 0 || (Running && seat.InHand && !seat.Folded && Seats.Count(x => x.InHand && !x.Folded) > 1))
                return;
            seat.Shown = true;
            Broadcast(N.NotifyShowSelectedCards, new NotifyTableShowSelectedCardsParameter
            {
                OpponentUserId = seat.UserId, OpponentNickName = seat.Nick, OpponentSelectedCards = seat.Cards.ToList(), Pots = GamePots(),
                IsShowMuck = true, FromClient = true, ShowCardsIndex = indexes ?? Enumerable.Range(0, seat.Cards.Count).ToList(),
            });
        }

        #endregion

        #region hands

        public void Start(CancellationToken stop)
        {
            Task.Run(() => RunAsync(stop));
        }

        private static Task Pause(double seconds, CancellationToken stop)
        {
            return Task.Delay(TimeSpan.FromSeconds(seconds * StandIn.Pace), stop);
        }

        private async Task RunAsync(CancellationToken stop)
        {
            while (!stop.IsCancellationRequested && !Closed)
            {
                try
                {
                    await Pause(2, stop);
                    await PlayHandAsync(stop);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("table {0}: {1}", Info.Name.Id, e);
                    lock (_s) Running = false;
                }
            }
        }

        /// <summary>The next seat after the given one (round the table) among the given seats.</summary>
        private Seat After(int index, IList<Seat> among)
        {
            return among.OrderBy(x => (x.Index - index - 1 + 2 * Seats.Length) % Seats.Length).First();
        }

        private Card Deal()
        {
            return _deck.GetCard(_next++);
        }

        private async Task PlayHandAsync(CancellationToken stop)
        {
            int first;
            lock (_s)
            {
                foreach (var seat in Seated.Where(x => !x.SitOut && (x.Flags & AutoActionFlag.SitOutNextHand) != 0).ToList())
                    SetSitOut(seat, true);
                var ready = Seated.Where(x => !x.SitOut && x.Stack > 0).ToList();
                if (ready.Count < 2 || Paused)
                {
                    // A practice table's hand not dealt as a player sits out: the other seated player is asked, once, to give up the match.
                    var away = Seated.FirstOrDefault(x => x.SitOut && !x.Bot);
                    if (away != null && away != _away && Info.TableType.Category == TableInformationType.Dump)
                        foreach (var peer in Watchers.Where(p => ready.Contains(SeatOf(p.Account))).ToList())
                            peer.Send((int)N.NotifyAskingForGiveUp, new NotifyAskingForGiveUpParameter());
                    _away = away;
                    return;
                }
                _away = null;
                // Who waits for the big blind sits this hand out unless the big blind reaches the seat (or the game needs them).
                var waiters = ready.Where(x => x.WaitForJoin && (x.Flags & AutoActionFlag.WaitForBigBlind) != 0).ToList();
                var dealt = ready.Except(waiters).ToList();
                if (dealt.Count < 2)
                    waiters.Clear();
                Running = true;
                Info.LastGameTime = DateTime.UtcNow;
                _button = After(_button, dealt).Index;
                var small = dealt.Count == 2 ? Seats[_button] : After(_button, dealt);
                var big = After(small.Index, ready);
                waiters.Remove(big);
                ready = ready.Except(waiters).ToList();
                foreach (var seat in Seats)
                    seat.ResetHand(ready.Contains(seat));
                for (var i = 0; i < ready.Count; i++)
                    ready[i].HandIndex = i;
                var joining = ready.Where(x => x.WaitForJoin && x != small && x != big).ToList();
                foreach (var seat in ready)
                    seat.WaitForJoin = false;
                _gameId++;
                _handId = Interlocked.Increment(ref _handIds);
                _sequences.Clear();
                _board.Clear();
                _deck = Deck.CreateTruelyRandomDeck();
                _next = 0;
                Broadcast(N.NotifyGameHoldemNewState, NewState(GameHoldemState.Opening));
                Sequence(GameHoldemState.PreFlop);
                if (waiters.Count > 0)
                    Broadcast(N.NotifyWaitForBlindPlayers, new NotifyTableWaitForBlindPlayersParameter { WaitingForPostBlindPlayers = waiters.ToDictionary(x => x.UserId, x => BlindType.BigBlind) });
                var blinds = new List<PostedBlind> { Post(small, Stake.SmallBlind, BlindType.SmallBlind), Post(big, Stake.BigBlind, BlindType.BigBlind) };
                // Who joins now rather than wait posts a big blind out of turn.
                blinds.AddRange(joining.Select(x => Post(x, Stake.BigBlind, BlindType.BigBlind)));
                _currentBet = Stake.BigBlind;
                _minRaise = Stake.BigBlind;
                Broadcast(N.NotifyBlindsPosted, new NotifyTableBlindsPostedParameter { Blinds = blinds });
                foreach (var seat in ready)
                    for (var i = 0; i < HoleCount; i++)
                        seat.Cards.Add(Deal());
                foreach (var peer in Watchers.ToList())
                {
                    var mine = ready.FirstOrDefault(x => x.UserId == peer.UserId);
                    if (mine != null)
                        peer.Send((int)N.NotifyHoleCards, new NotifyTableHoleCardsParameter { Player = Player(mine), Cards = mine.Cards.ToList() });
                    peer.Send((int)N.NotifyHoleCards, new NotifyTableHoleCardsParameter { DealtPlayers = ready.Select(x => x.UserId).ToList() });
                }
                first = ready.Count == 2 ? small.Index : After(big.Index, ready).Index;
            }
            await Pause(1, stop);
            await BettingAsync(first, stop);
            foreach (var street in new[] { GameHoldemState.Flop, GameHoldemState.Turn, GameHoldemState.River })
            {
                lock (_s)
                {
                    if (Seats.Count(x => x.InHand && !x.Folded) < 2)
                        break;
                    foreach (var seat in Seats)
                    {
                        seat.Street = 0;
                        seat.Acted = false;
                    }
                    _currentBet = 0;
                    _minRaise = Stake.BigBlind;
                    Broadcast(N.NotifyGameHoldemNewState, NewState(street));
                    var cards = Enumerable.Range(0, street == GameHoldemState.Flop ? 3 : 1).Select(i => Deal()).ToList();
                    _board.AddRange(cards);
                    Broadcast(N.NotifyCommunityCards, new NotifyTableCommunityCardsParameter { Cards = cards });
                    Sequence(street);
                    first = After(_button, Seats).Index;
                }
                await Pause(1, stop);
                await BettingAsync(first, stop);
            }
            lock (_s)
            {
                Finish();
                // The offer to show the cards goes with the winners: the client withdraws it 2.5 s after them.
                Broadcast(N.NotifyShowMuck, new NotifyTableShowMuckParameter());
            }
            await Pause(3, stop);
            lock (_s)
            {
                Broadcast(N.NotifyGameHoldemNewState, NewState(GameHoldemState.Closing));
                foreach (var peer in Watchers.ToList())
                    peer.Send((int)N.NotifyCreateHandHistory, new NotifyCreateHandHistoryParameter { HandHistory = History(peer.UserId) });
                Info.Stat.HandCount++;
            }
            await Pause(2, stop);
            lock (_s)
                EndHand();
        }

        private PostedBlind Post(Seat seat, long blind, BlindType type)
        {
            var amount = Math.Min(blind, seat.Stack);
            Put(seat, amount);
            if (type == BlindType.SmallBlind) seat.PostedSmallBlind = amount;
            else seat.PostedBigBlind = amount;
            return new PostedBlind { UserId = seat.UserId, BlindType = type, BlindAmount = amount };
        }

        private void Put(Seat seat, long chips)
        {
            seat.Stack -= chips;
            seat.Street += chips;
            seat.Total += chips;
            if (seat.Stack == 0)
                seat.AllIn = true;
        }

        private Seat NextToAct(int start)
        {
            var live = Seats.Where(x => x.InHand && !x.Folded).ToList();
            var active = live.Where(x => !x.AllIn).ToList();
            if (live.Count < 2 || active.Count == 0 || (active.Count == 1 && active[0].Street >= _currentBet))
                return null;
            return Enumerable.Range(0, Seats.Length).Select(i => Seats[(start + i) % Seats.Length])
                .FirstOrDefault(x => x.InHand && !x.Folded && !x.AllIn && (!x.Acted || x.Street < _currentBet));
        }

        /// <summary>Asks seat after seat until the street is settled; the bot checks or calls, a player who lets the
        /// time and the time bank run out checks or folds and is sat out.</summary>
        private async Task BettingAsync(int start, CancellationToken stop)
        {
            while (true)
            {
                Seat seat;
                TaskCompletionSource<DoActionRequest> pending;
                lock (_s)
                {
                    seat = NextToAct(start);
                    if (seat == null)
                    {
                        ReturnUncalled();
                        return;
                    }
                    Broadcast(N.NotifyAskAction, Ask(seat));
                    _toAct = seat;
                    _pending = pending = new TaskCompletionSource<DoActionRequest>(TaskCreationOptions.RunContinuationsAsynchronously);
                }
                var asked = DateTime.UtcNow;
                if (seat.Bot)
                    await Pause(1.2, stop);
                else
                    await Task.WhenAny(pending.Task, Pause(BettingTime + seat.TimeBank + 1, stop));
                stop.ThrowIfCancellationRequested();
                lock (_s)
                {
                    seat.TimeBank = Math.Max(0, seat.TimeBank - Math.Max(0, (DateTime.UtcNow - asked).TotalSeconds / StandIn.Pace - BettingTime));
                    _toAct = null;
                    _pending = null;
                    var call = Math.Min(_currentBet - seat.Street, seat.Stack);
                    if (pending.Task.IsCompleted)
                        Apply(seat, pending.Task.Result.ActionType, pending.Task.Result.Amount);
                    else
                        Apply(seat, call == 0 ? ActionType.Check : seat.Bot ? ActionType.Call : ActionType.Fold, 0);
                    if (!pending.Task.IsCompleted && !seat.Bot)
                        SetSitOut(seat, true);
                }
                start = seat.Index + 1;
            }
        }

        /// <summary>The street total the seat can reach: all-in, or for pot-limit omaha the pot after calling.</summary>
        private long MaxTotal(Seat seat)
        {
            var call = Math.Min(_currentBet - seat.Street, seat.Stack);
            var raise = seat.Stack - call;
            if (Info.TableType.GameType == GameType.Omaha)
                raise = Math.Min(raise, Seats.Sum(x => x.Total) + call);
            return seat.Street + call + raise;
        }

        /// <summary>AvailableActionTypes bits: 1 check, 2 call, 3 bet, 4 raise, 5 fold; Min/MaxBetAmount are what may go in over the call.</summary>
        private NotifyTableAskActionParameter Ask(Seat seat)
        {
            var call = Math.Min(_currentBet - seat.Street, seat.Stack);
            var mask = 1 << 5 | (call == 0 ? 1 << 1 : 1 << 2);
            if (seat.Stack > call)
                mask |= _currentBet == 0 ? 1 << 3 : 1 << 4;
            var raise = MaxTotal(seat) - seat.Street - call;
            return new NotifyTableAskActionParameter
            {
                GameId = _gameId, ActionId = ++_actionId, SeatIndex = (uint)seat.Index, AskedTime = DateTime.UtcNow, BettingTime = Paced(BettingTime), SandGlassTime = Paced(seat.TimeBank),
                AvailableActionTypes = mask, CallAmount = call, CommittedAmount = seat.Street, MinBetAmount = Math.Min(_currentBet == 0 ? Stake.BigBlind : _minRaise, raise),
                MaxBetAmount = raise, SmallBlind = Stake.SmallBlind, BigBlind = Stake.BigBlind,
            };
        }

        /// <summary>Whole seconds of the client's turn timer at the stand-in's pace.</summary>
        private static int Paced(double seconds)
        {
            return (int)Math.Ceiling(seconds * StandIn.Pace);
        }

        /// <summary>Checks the action the client sends for the seat asked; a valid one ends the wait.</summary>
        public ResultCode TryAct(Account account, DoActionRequest request)
        {
            var seat = _toAct;
            if (seat == null || seat.Account != account || _pending == null || request.ActionId != _actionId || request.GameId != _gameId)
                return ResultCode.ErrorBadRequest;
            var call = Math.Min(_currentBet - seat.Street, seat.Stack);
            switch (request.ActionType)
            {
                case ActionType.Fold: break;
                case ActionType.Check: if (call != 0) return ResultCode.ErrorBadRequest; break;
                case ActionType.Call: if (call == 0) return ResultCode.ErrorBadRequest; break;
                case ActionType.Bet: if (_currentBet != 0 || seat.Stack == 0) return ResultCode.ErrorBadRequest; break;
                case ActionType.Raise: if (_currentBet == 0 || seat.Stack <= call) return ResultCode.ErrorBadRequest; break;
                case ActionType.AllIn: if (seat.Stack == 0) return ResultCode.ErrorBadRequest; break;
                default: return ResultCode.ErrorBadRequest;
            }
            _pending.TrySetResult(request);
            return ResultCode.Success;
        }

        /// <summary>Bet and raise amounts are the street total (raise-to), kept between the minimum raise and MaxTotal.</summary>
        private void Apply(Seat seat, ActionType type, long amount)
        {
            if (seat.Folded)
                return;
            var call = Math.Min(_currentBet - seat.Street, seat.Stack);
            var max = MaxTotal(seat);
            if (type == ActionType.AllIn)
                amount = max;
            if ((type == ActionType.AllIn || type == ActionType.Bet || type == ActionType.Raise) && Math.Min(amount, max) <= _currentBet)
                type = ActionType.Call;
            switch (type)
            {
                case ActionType.Fold:
                    seat.Folded = true;
                    Act(seat, ActionType.Fold, 0);
                    break;
                case ActionType.Check:
                    Act(seat, ActionType.Check, 0);
                    break;
                case ActionType.Call:
                    Put(seat, call);
                    Act(seat, ActionType.Call, call);
                    break;
                default:
                    var to = Math.Max(Math.Min(amount, max), Math.Min(_currentBet + _minRaise, max));
                    var opened = _currentBet == 0;
                    _minRaise = Math.Max(_minRaise, to - _currentBet);
                    _currentBet = to;
                    Put(seat, to - seat.Street);
                    foreach (var other in Seats.Where(x => x != seat))
                        other.Acted = false;
                    Act(seat, opened ? ActionType.Bet : ActionType.Raise, to);
                    break;
            }
            seat.Acted = true;
        }

        private void Act(Seat seat, ActionType type, long amount)
        {
            Broadcast(N.NotifyAction, new NotifyTableActionParameter { UserId = seat.UserId, ActionType = type, ActionAmount = amount, Balance = seat.Stack });
            _sequences.Last().Actions.Add(new HH.HandAction { PlayerIndex = seat.HandIndex, PlayerId = seat.UserId, TurnActionType = type, ActionAmount = amount, IsAllIn = seat.AllIn });
        }

        private void Sequence(GameHoldemState state)
        {
            _sequences.Add(new HH.HandSequence { State = state, Actions = new List<HH.HandAction>() });
        }

        /// <summary>The part of the highest bet of the street that nobody matched goes back to a player still in.</summary>
        private void ReturnUncalled()
        {
            var bets = Seats.Where(x => x.InHand).OrderByDescending(x => x.Street).ToList();
            if (bets.Count == 0 || bets[0].Folded)
                return;
            var top = bets[0];
            var extra = top.Street - (bets.Count > 1 ? bets[1].Street : 0);
            if (extra <= 0)
                return;
            top.Street -= extra;
            top.Total -= extra;
            top.Stack += extra;
            Broadcast(N.NotifyUncalledBet, new NotifyTableUncalledBetParameter { PlayerId = top.UserId, Amount = extra });
        }

        /// <summary>Main pot and side pots from what each seat put in, with the seats that can win each.</summary>
        private List<Tuple<long, List<Seat>>> Pots()
        {
            var payers = Seats.Where(x => x.Total > 0).ToList();
            var pots = new List<Tuple<long, List<Seat>>>();
            long previous = 0;
            foreach (var level in payers.Where(x => !x.Folded).Select(x => x.Total).Distinct().OrderBy(x => x))
            {
                var amount = payers.Sum(x => Math.Min(x.Total, level) - Math.Min(x.Total, previous));
                var eligible = payers.Where(x => !x.Folded && x.Total >= level).ToList();
                if (pots.Count > 0 && pots[pots.Count - 1].Item2.Count == eligible.Count)
                    pots[pots.Count - 1] = Tuple.Create(pots[pots.Count - 1].Item1 + amount, eligible);
                else
                    pots.Add(Tuple.Create(amount, eligible));
                previous = level;
            }
            var rest = payers.Sum(x => Math.Max(0, x.Total - previous));
            if (rest > 0 && pots.Count > 0)
                pots[pots.Count - 1] = Tuple.Create(pots[pots.Count - 1].Item1 + rest, pots[pots.Count - 1].Item2);
            else if (rest > 0)
                pots.Add(Tuple.Create(rest, Seats.Where(x => x.InHand && !x.Folded).ToList()));
            return pots;
        }

        private List<GamePot> GamePots()
        {
            return Pots().Select(p => new GamePot { Amount = p.Item1 }).ToList();
        }

        private NotifyTableGameHoldemNewStateParameter NewState(GameHoldemState state)
        {
            return new NotifyTableGameHoldemNewStateParameter
            {
                GameHoldemState = state, Players = Seated.Select(Player).ToList(),
                Game = new HoldemGame { GameId = _gameId, HandHistoryId = _handId, ButtonPosition = _button, BountyType = TourneyBountyType.None, Pots = GamePots() },
            };
        }

        /// <summary>Lower is stronger; omaha plays exactly two hole cards and three of the board.</summary>
        private int Rank(Seat seat)
        {
            if (HoleCount == 2)
                return new Hand(_board.Concat(seat.Cards).ToList(), 2).GetBestFiveRank();
            var best = int.MaxValue;
            for (var a = 0; a < 4; a++)
                for (var b = a + 1; b < 4; b++)
                    for (var c = 0; c < 5; c++)
                        for (var d = c + 1; d < 5; d++)
                            for (var e = d + 1; e < 5; e++)
                                best = Math.Min(best, new Hand(new List<Card> { seat.Cards[a], seat.Cards[b], _board[c], _board[d], _board[e] }, 2).Rank);
            return best;
        }

        /// <summary>Showdown (every live hand shown) and the pots paid out; an odd chip goes to the first winner after the button.</summary>
        private void Finish()
        {
            var live = Seats.Where(x => x.InHand && !x.Folded).ToList();
            _pots = Pots();
            var gamePots = _pots.Select(p => new GamePot { Amount = p.Item1 }).ToList();
            var ranks = new Dictionary<Seat, int>();
            if (live.Count > 1)
            {
                Broadcast(N.NotifyGameHoldemNewState, NewState(GameHoldemState.Showdown));
                foreach (var seat in live)
                {
                    seat.Shown = true;
                    ranks[seat] = Rank(seat);
                    Broadcast(N.NotifyShowSelectedCards, new NotifyTableShowSelectedCardsParameter
                    {
                        OpponentUserId = seat.UserId, OpponentNickName = seat.Nick, OpponentSelectedCards = seat.Cards.ToList(), Pots = gamePots,
                        ShowCardsIndex = Enumerable.Range(0, seat.Cards.Count).ToList(),
                    });
                }
            }
            var winners = new List<GameWinner>();
            _potWinners.Clear();
            for (var i = 0; i < _pots.Count; i++)
            {
                var eligible = _pots[i].Item2;
                var best = eligible.Count == 0 || ranks.Count == 0 ? 0 : eligible.Min(x => ranks[x]);
                var takers = eligible.Where(x => ranks.Count == 0 || ranks[x] == best).OrderBy(x => (x.Index - _button - 1 + 2 * Seats.Length) % Seats.Length).ToList();
                _potWinners.Add(takers.Select(x => x.HandIndex).ToList());
                for (var k = 0; k < takers.Count; k++)
                {
                    var won = _pots[i].Item1 / takers.Count + (k < _pots[i].Item1 % takers.Count ? 1 : 0);
                    takers[k].Stack += won;
                    takers[k].Won += won;
                    winners.Add(new GameWinner { UserId = takers[k].UserId, NickName = takers[k].Nick, EarnedAmount = won, PotIndex = i });
                }
            }
            foreach (var winner in winners)
                winner.Balance = Seats.First(x => x.InHand && x.UserId == winner.UserId).Stack;
            if (live.Count > 1)
                _sequences.Add(new HH.HandSequence { State = GameHoldemState.Showdown, Actions = live.Select(x => new HH.HandAction { PlayerIndex = x.HandIndex, PlayerId = x.UserId, AfterAction = AfterAction.Show, ActionAmount = x.Won }).ToList() });
            Broadcast(N.NotifyWinners, new NotifyTableWinnersParameter { Winners = winners, JackpotRecipients = new List<JackpotRecipientInfo>(), Pots = gamePots });
            foreach (var seat in Seats.Where(x => x.InHand && x.Account != null && !x.Bot))
                seat.Account.DailyWinLoss += seat.Stack - seat.StartStack;
        }

        /// <summary>The hand for one viewer: every dealt player's hole cards (the client shows its own and the ones shown; none would read as sitting out).</summary>
        private HH.HandHistoryInformation History(Guid viewer)
        {
            var players = Seats.Where(x => x.InHand).OrderBy(x => x.HandIndex).ToList();
            return new HH.HandHistoryInformation
            {
                HandId = _handId, TableId = Id, TableType = Info.TableType.Category, GameType = Info.TableType.GameType, MaxPlayer = Seats.Length,
                SmallBlind = Stake.SmallBlind, BigBlind = Stake.BigBlind,
                Players = players.Select(x => new HH.Player
                {
                    Id = x.UserId, NickName = x.Nick, SeatIndex = x.Index, AvatarId = x.Account == null ? 1 : x.Account.AvatarId, AvatarType = "DEFAULT",
                    InitialBalance = x.StartStack, TotalEarnedAmount = x.Stack - x.StartStack, PostedSmallBlind = x.PostedSmallBlind, PostedBigBlind = x.PostedBigBlind,
                    HoleCards = x.Cards.ToArray(), ShowCardsIndex = x.Shown ? Enumerable.Range(0, x.Cards.Count).ToArray() : null,
                    PositionType = x.Index == _button ? PlayerPositionType.Dealer : x.PostedSmallBlind > 0 ? PlayerPositionType.SmallBlind : x.PostedBigBlind > 0 ? PlayerPositionType.BigBlind : PlayerPositionType.None,
                    IsWinner = x.Won > 0, IsShowCard = x.Shown, IsDealtPlayer = true, IsFolded = x.Folded,
                }).ToList(),
                Pots = _pots.Select((p, i) => new HH.HandHistoryPot { Amount = p.Item1, WinnerIndex = _potWinners[i] }).ToList(),
                Summary = new HH.HandSummary { TotalPot = _pots.Sum(p => p.Item1), Board = new List<HH.HandBoard> { new HH.HandBoard { Cards = _board.ToList() } } },
                HandInformation = new HH.HandInformation { Sequences = _sequences.ToList() },
            };
        }

        /// <summary>Dealer back to waiting; added chips land, bots refill, players sat out too long leave.</summary>
        private void EndHand()
        {
            Broadcast(N.NotifyDealerNewState, new NotifyTableDealerNewStateParameter { NewState = DealerState.Waiting });
            Running = false;
            foreach (var seat in Seated.ToList())
            {
                ApplyPendingChips(seat);
                if (seat.Bot && seat.Stack < Stake.BigBlind && HandEnded == null)
                {
                    seat.PendingChips = Stake.MaxBuyIn - seat.Stack;
                    ApplyPendingChips(seat);
                }
                if (seat.SitOut && seat.KickOut < DateTime.UtcNow)
                    Leave(seat, LeaveSeatReason.TimedOut);
            }
            Refresh();
            if (HandEnded != null)
                HandEnded();
        }

        #endregion
    }

    /// <summary>
    /// The table server's protocol: LoginTable binds the connection to the table its token was made for.
    /// </summary>
    public class TableServer
    {
        private readonly State _s;

        public TableServer(State state)
        {
            _s = state;
        }

        public void Closed(Peer peer)
        {
            if (peer.Table != null)
                peer.Table.Exit(peer, LeaveTableReason.Disconnected);
        }

        public void Handle(Peer peer, int command, byte[] payload)
        {
            var id = (WeltadorClientTableEnum)command;
            var name = id.ToString();
            var request = Replies.ReadRequest(name, payload);
            var table = peer.Table;
            Response response = null;
            var code = ResultCode.Success;
            Action after = null;
            if (id == WeltadorClientTableEnum.LoginTable)
            {
                Tuple<Account, Guid> entry;
                var token = ((LoginTableRequest)request).TokenId;
                if (token != null && _s.TableTokens.TryGetValue(token, out entry) && _s.Tables.TryGetValue(entry.Item2, out table) && !table.Closed)
                {
                    peer.Account = entry.Item1;
                    peer.Table = table;
                    response = new LoginTableResponse { TableId = table.Id, UserId = peer.UserId };
                }
                else
                    code = ResultCode.ErrorUnauthorized;
                Replies.Send(peer, command, name, request, response, code, (type, q) => null);
                return;
            }
            if (table == null)
            {
                Replies.Send(peer, command, name, request, null, ResultCode.ErrorAccountNotLoggedIn, (type, q) => null);
                return;
            }
            var seat = table.SeatOf(peer.Account);
            switch (id)
            {
                case WeltadorClientTableEnum.EnterTable:
                    response = new EnterTableResponse { Table = table.Contract() };
                    after = () => table.Enter(peer);
                    break;
                case WeltadorClientTableEnum.LeaveTable:
                    table.Exit(peer, LeaveTableReason.Normal);
                    return;
                case WeltadorClientTableEnum.NormalTerminationTable:
                    after = () => table.Exit(peer, LeaveTableReason.Normal);
                    break;
                case WeltadorClientTableEnum.ReserveSeat:
                    var index = ((ReserveSeatRequest)request).SeatIndex;
                    code = table.Reserve(peer.Account, ref index);
                    response = new ReserveSeatResponse { SeatIndex = index };
                    if (code == ResultCode.Success)
                        after = () => table.Broadcast(WeltadorClientTableCallbackEnum.NotifyReserveSeat, new NotifyTableReserveSeatParameter { SeatIndex = index, ReservedPlayerId = peer.UserId });
                    break;
                case WeltadorClientTableEnum.ReserveSeatCancel:
                    after = () => table.CancelReservation(peer.Account);
                    break;
                case WeltadorClientTableEnum.TakeSeat:
                    code = table.TakeSeat(peer.Account, (TakeSeatRequest)request, out seat);
                    if (code == ResultCode.Success)
                        after = () => table.Broadcast(WeltadorClientTableCallbackEnum.NotifyTakeSeat, new NotifyTableTakeSeatParameter { Player = table.Player(seat) });
                    break;
                case WeltadorClientTableEnum.LeaveSeat:
                    if (seat == null) code = ResultCode.ErrorTablePlayerSeatNotTaken;
                    else after = () => table.Leave(seat, LeaveSeatReason.ByUser);
                    break;
                case WeltadorClientTableEnum.SitOut2:
                case WeltadorClientTableEnum.SitIn2:
                    if (seat == null) code = ResultCode.ErrorTablePlayerSeatNotTaken;
                    else after = () => table.SetSitOut(seat, id == WeltadorClientTableEnum.SitOut2);
                    break;
                case WeltadorClientTableEnum.BuyInChangeRequest:
                    code = table.AddChips(seat, ((BuyInRequest)request).Amount);
                    if (code == ResultCode.Success)
                        after = () => table.ApplyPendingChips(seat);
                    break;
                case WeltadorClientTableEnum.TourneyRebuy:
                case WeltadorClientTableEnum.TourneyAddOn:
                    code = table.TourneyBuy == null || seat == null ? ResultCode.ErrorDenied : table.TourneyBuy(seat, request);
                    if (code == ResultCode.Success)
                        after = () => table.ApplyPendingChips(seat);
                    break;
                case WeltadorClientTableEnum.DoAction:
                    code = table.TryAct(peer.Account, (DoActionRequest)request);
                    break;
                case WeltadorClientTableEnum.SetAutoActionFlags:
                    var flags = (SetPlayerAutoActionFlagsRequest)request;
                    if (seat == null) code = ResultCode.ErrorTablePlayerSeatNotTaken;
                    else seat.Flags = flags.IsAdd ? seat.Flags | flags.ChangingFlag : seat.Flags & ~flags.ChangingFlag;
                    break;
                case WeltadorClientTableEnum.ShowMuck:
                    after = () => table.ShowMuck(seat, ((ShowMuckRequest)request).ShowCardsIndex);
                    break;
                case WeltadorClientTableEnum.TableChat:
                    var message = ((TableChatRequest)request).Message ?? string.Empty;
                    if (message.Length > 200) code = ResultCode.ErrorMessageTooLong;
                    else after = () => table.Say(peer.Account, message);
                    break;
                case WeltadorClientTableEnum.SendBubbleMessage:
                    var bubble = (BubbleMessageRequest)request;
                    peer.Bubbles.RemoveAll(t => t < DateTime.UtcNow.AddSeconds(-5));
                    if (peer.Bubbles.Count >= 3)
                        code = ResultCode.ErrorTooManyBubbleMessage;
                    else
                    {
                        peer.Bubbles.Add(DateTime.UtcNow);
                        after = () => table.Broadcast(WeltadorClientTableCallbackEnum.NotifyBubbleMessage, new NotifyBubbleMessageParameter { UserId = peer.UserId, Category = bubble.Category, Index = bubble.Index });
                    }
                    break;
                case WeltadorClientTableEnum.TableChatHistory:
                    var count = ((TableChatHistoryRequest)request).Count;
                    response = new TableChatHistoryResponse { ChatHistory = table.Chat.Skip(count > 0 ? Math.Max(0, table.Chat.Count - count) : 0).ToList() };
                    break;
                case WeltadorClientTableEnum.GetDailyLoss:
                    response = new GetDailyWinLossResponse { DailyWinLoss = peer.Account.DailyWinLoss, MaxDailyLoss = peer.Account.MaxDailyLoss };
                    break;
                case WeltadorClientTableEnum.InviteTableMember:
                case WeltadorClientTableEnum.DecideJoinTableMember:
                    if (table.Info.TableForPrivate == null || table.Info.TableForPrivate.Owner.UserId != peer.UserId)
                        code = ResultCode.ErrorDenied;
                    else if (id == WeltadorClientTableEnum.InviteTableMember)
                    {
                        var invited = (((InviteTableMemberRequest)request).TargetUserIds ?? new List<Guid>()).Where(u => _s.Find(u) != null && !table.Members.ContainsKey(u)).ToList();
                        invited.ForEach(u => table.Members[u] = TableMemberState.Invited);
                        response = new InviteTableMemberResponse { InviteResult = invited };
                    }
                    else
                    {
                        var decide = (DecideJoinTableMemberRequest)request;
                        TableMemberState state;
                        if (!table.Members.TryGetValue(decide.TargetUserId, out state) || state != TableMemberState.Joined) code = ResultCode.ErrorNotFound;
                        else if (decide.Accept) table.Members[decide.TargetUserId] = TableMemberState.Registered;
                        else table.Members.Remove(decide.TargetUserId);
                    }
                    if (code == ResultCode.Success)
                    {
                        var changed = response != null ? ((InviteTableMemberResponse)response).InviteResult : new List<Guid> { ((DecideJoinTableMemberRequest)request).TargetUserId };
                        after = () => changed.ForEach(u => NotifyMember(table, u));
                    }
                    break;
                case WeltadorClientTableEnum.BanTableUser:
                case WeltadorClientTableEnum.ReleaseBanTableUser:
                case WeltadorClientTableEnum.AddMemberChips:
                case WeltadorClientTableEnum.RemoveMemberChips:
                case WeltadorClientTableEnum.ClearMemberChipsHistory:
                case WeltadorClientTableEnum.LeaveSeatPrivateMember:
                case WeltadorClientTableEnum.PausePrivateTable:
                case WeltadorClientTableEnum.ResumePrivateTable:
                case WeltadorClientTableEnum.ChangePrivateTableSettings:
                    code = table.Info.TableForPrivate == null || table.Info.TableForPrivate.Owner.UserId != peer.UserId ? ResultCode.ErrorDenied : Host(table, id, request, out response, out after);
                    break;
                case WeltadorClientTableEnum.InviteDumpTable:
                    var invitee = _s.Accounts.FirstOrDefault(a => !a.Bot && a != peer.Account && string.Equals(a.NickName, ((InviteDumpTableRequest)request).InviteeNickName, StringComparison.OrdinalIgnoreCase));
                    if (table.Info.TableType.Category != TableInformationType.Dump) code = ResultCode.ErrorDenied;
                    else if (invitee == null) code = ResultCode.ErrorNotFound;
                    else
                    {
                        table.Invitee = invitee.NickName;
                        _s.Push(invitee, (int)WeltadorClientSessionCallbackEnum.NotifyDumpTableInvitation, new NotifyDumpTableInvitation { InviterNickName = peer.Account.NickName, TableId = table.Id });
                    }
                    break;
                case WeltadorClientTableEnum.CancelInviteDumpTable:
                    if (table.Invitee == null) code = ResultCode.ErrorNotFound;
                    table.Invitee = null;
                    break;
                case WeltadorClientTableEnum.GiveUpMatch:
                    // The one who gives up leaves the seat; the prompt asking for it closes.
                    if (table.Info.TableType.Category != TableInformationType.Dump || seat == null) code = ResultCode.ErrorDenied;
                    else after = () => { table.Broadcast(N.NotifyDumpGaveUp, new NotifyDumpGaveUp()); table.Leave(seat, LeaveSeatReason.ByUser); };
                    break;
                case WeltadorClientTableEnum.VoiceChat:
                    var voice = (VoiceChatRequest)request;
                    foreach (var other in table.Watchers.Where(w => w != peer).ToList())
                        other.Send((int)WeltadorClientTableCallbackEnum.NotifyVoiceChat, new NotifyVoiceChat { UserId = peer.UserId, VoicePacketState = voice.VoicePacketState, CompressedVoiceDataList = voice.CompressedVoiceDataList });
                    return;
            }
            Replies.Send(peer, command, name, request, response, code, (type, q) => type == typeof(TableMember) ? Members(table)
                : type == typeof(Norsatix.Services.Protocol.Account.Account) && q is GetTableMembersRequest ? table.Banned.Select(u => _s.Find(u).Contract()) : null);
            if (after != null)
                after();
        }

        private IEnumerable Members(GameTable table)
        {
            return table.Members.Select(m => Member(table, m.Key));
        }

        private TableMember Member(GameTable table, Guid userId)
        {
            TableMemberState state;
            long[] chips;
            table.MemberChips.TryGetValue(userId, out chips);
            return new TableMember { Account = _s.Find(userId).Contract(), Status = new TableMemberStatus { State = table.Members.TryGetValue(userId, out state) ? state : TableMemberState.None, MemberChips = chips == null ? 0 : chips[0], TotalGivenMemberChips = chips == null ? 0 : chips[1] } };
        }

        private void NotifyMember(GameTable table, Guid userId)
        {
            table.Broadcast(N.NotifyUpdateTableMember, new NotifyUpdateTableMemberParameter { TableMember = Member(table, userId) });
            // The member's lobby hears the new state with its tables (the client reads it from that reply only).
            _s.Push(_s.Find(userId), (int)WeltadorClientSessionEnum.GetUserTables, new GetUserTablesResponse { UserTables = _s.UserTables(userId) });
        }

        /// <summary>The host's part in the host settings: bans, member chips, a member's seat, pause and resume, the table's settings.</summary>
        private ResultCode Host(GameTable table, WeltadorClientTableEnum id, object request, out Response response, out Action after)
        {
            response = null;
            after = null;
            var owner = table.Info.TableForPrivate.Owner.UserId;
            switch (id)
            {
                case WeltadorClientTableEnum.BanTableUser:
                    var banned = (((BanTableUserRequest)request).BanUserIds ?? new List<Guid>()).Where(u => u != owner && _s.Find(u) != null).ToList();
                    banned.ForEach(u => { table.Banned.Add(u); table.Members.Remove(u); });
                    response = new BanTableUserResponse { BannedUsers = banned.Select(u => _s.Find(u).Contract()).ToList() };
                    after = () => banned.ForEach(u => NotifyMember(table, u));
                    return ResultCode.Success;
                case WeltadorClientTableEnum.ReleaseBanTableUser:
                    var released = ((ReleaseBanTableUserRequest)request).BannedUserId;
                    response = new ReleaseBanTableUserResponse { ReleasedUserId = released };
                    return table.Banned.Remove(released) ? ResultCode.Success : ResultCode.ErrorNotFound;
                case WeltadorClientTableEnum.LeaveSeatPrivateMember:
                    var seat = table.Seats.FirstOrDefault(x => x.Account != null && x.UserId == ((LeaveSeatPrivateMemberRequest)request).LeaveSeatUserId);
                    if (seat == null) return ResultCode.ErrorTablePlayerSeatNotTaken;
                    after = () => table.Leave(seat, LeaveSeatReason.ByOwner);
                    return ResultCode.Success;
                case WeltadorClientTableEnum.PausePrivateTable:
                case WeltadorClientTableEnum.ResumePrivateTable:
                    // A pause stops the next hand from being dealt; the hand in play ends first.
                    table.Paused = id == WeltadorClientTableEnum.PausePrivateTable;
                    after = () => table.Broadcast(N.NotifyTablePaused, new NotifyTablePausedParameter { TableId = table.Id, IsPaused = table.Paused, PauseType = table.Paused ? TablePauseType.Owner : TablePauseType.None });
                    return ResultCode.Success;
                case WeltadorClientTableEnum.ChangePrivateTableSettings:
                    var settings = (ChangePrivateTableSettingsRequest)request;
                    table.Info.Topic = settings.Topic;
                    table.Info.TableForPrivate.CoverImageId = settings.CoverImageId;
                    table.Info.TableForPrivate.IsAutoRegister = settings.IsAutoRegister;
                    return ResultCode.Success;
            }
            var target = (Guid)request.GetType().GetField("TargetUserId").GetValue(request);
            TableMemberState state;
            if (!table.Members.TryGetValue(target, out state) || state != TableMemberState.Registered) return ResultCode.ErrorNotFound;
            long[] chips;
            if (!table.MemberChips.TryGetValue(target, out chips)) table.MemberChips[target] = chips = new long[2];
            var amount = id == WeltadorClientTableEnum.AddMemberChips ? ((AddMemberChipsRequest)request).Amount
                : id == WeltadorClientTableEnum.RemoveMemberChips ? -((RemoveMemberChipsRequest)request).Amount : 0;
            if (amount == 0 && id != WeltadorClientTableEnum.ClearMemberChipsHistory || chips[0] + amount < 0) return ResultCode.ErrorInvalidArgument;
            chips[0] += amount;
            chips[1] = id == WeltadorClientTableEnum.ClearMemberChipsHistory ? 0 : chips[1] + amount;
            after = () => table.Broadcast(N.NotifyChangeMemberChips, new NotifyChangeMemberChips { UserId = target, Amount = chips[0], TotalGivenChips = chips[1], DiffAmount = amount, ByOwner = true });
            return ResultCode.Success;
        }
    }
}
