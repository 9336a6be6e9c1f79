// The rules the table jobs rest on — hole cards by game type, the hand history's winners,
// seats and pot shares (ProtocolDataExtentions), and a table's AskAction, amounts sent and winners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Services;
using Assets.Scripts.Util;
using Assets.TableData;
using Norsatix.Services.Protocol.GameTable;
using Norsatix.Services.Protocol.HandHistory;
using Tests.Support;
using UnityEngine;
using Weltador.Common;
using Weltador.Common.Utilities;
using Xunit;
using HandPlayer = Norsatix.Services.Protocol.HandHistory.Player;
using Object = UnityEngine.Object;

namespace Tests.Table
{
    public class TableRuleTests
    {
        // The viewer's id and the clock these models read; none yet if the shared client hasn't started (it makes its own).
        public TableRuleTests()
        {
            // The ?? keeps any models the shared client already made in this process instead of
            // replacing them.
            ManageObjectFacade.HeroModel = ManageObjectFacade.HeroModel ?? new HeroModel();
            ManageObjectFacade.TimeZoneService = ManageObjectFacade.TimeZoneService ?? new TimeZoneService();
        }

        [Theory]
        [InlineData(GameType.Holdem, 2)]
        [InlineData(GameType.ShortDeck, 2)]
        [InlineData(GameType.Omaha, 4)]
        public void HoleCardSlotsFollowTheGameType(GameType type, int cards)
        {
            // The number of hole-card slots is decided by the GameType passed to the player view
            // model: 2 for Holdem and ShortDeck, 4 for Omaha.
            Assert.Equal(cards, new TablePlayerViewModel(0, type).PocketCardViewModels.Count);
        }

        /// <summary>
        /// Builds a hand with no pots, an empty board and no hole cards. Each tuple becomes a
        /// player with a fresh id, and IsWinner is true exactly when earned &gt; 0.
        /// </summary>
        static HandHistoryInformation Hand(int maxPlayer, params (string name, int seat, long earned, long initial)[] players)
        {
            return new HandHistoryInformation
            {
                MaxPlayer = maxPlayer, Pots = new List<HandHistoryPot>(),
                Summary = new HandSummary { Board = new List<HandBoard>() },
                Players = players.Select(p => new HandPlayer { Id = Guid.NewGuid(), NickName = p.name, SeatIndex = p.seat, TotalEarnedAmount = p.earned,
                    InitialBalance = p.initial, IsWinner = p.earned > 0, HoleCards = new Weltador.Holdem.Elements.Cards.Card[0] }).ToList(),
            };
        }

        [Fact]
        public void WinnersListedByEarningsThenNameAndTheTopOneIsTheProfit()
        {
            // A tie goes by ordinal name order: upper case first.
            var hand = Hand(6, ("Cid", 0, 300, 0), ("amy", 1, 500, 0), ("Bob", 2, 500, 0), ("Dan", 3, 0, 0)).GetHandHistory();
            // Bob and amy tie at 500, and ordinal order puts uppercase before lowercase. Cid
            // follows with 300. Dan, who earned 0, is not listed. Profit is the top earning, 500.
            Assert.Equal(new[] { "Bob", "amy", "Cid" }, hand.WinnerNickNames);
            Assert.Equal(500, hand.Profit);
        }

        // Without the viewer in the hand, the top earner (a tie: the larger starting stack) is turned to the last seat.
        [Theory]
        [InlineData(300, 100, 800, new[] { 5, 4, 1 })]
        [InlineData(100, 300, 800, new[] { 0, 5, 2 })]
        [InlineData(300, 300, 1000, new[] { 0, 5, 2 })]
        public void ReplaySeatsTurnTheTopWinnerToTheLastSeat(long firstEarned, long secondEarned, long secondInitial, int[] seats)
        {
            // First row: a (seat 2, 300 earned) tops, so seats shift by 3 to put a on seat 5; b
            // goes 1→4 and c goes 4→7, which wraps to 1. Third row: the 300 tie goes to b's 1000
            // start over a's 900, giving the same seats as the second row.
            var hand = Hand(6, ("a", 2, firstEarned, 900), ("b", 1, secondEarned, secondInitial), ("c", 4, 0, 100));
            Assert.Equal(seats, hand.GetHandHistoryPlayers().Select(p => p.SeatIndex));
        }

        [Fact]
        public void EachPotIsSharedAmongItsWinnersOnly()
        {
            var hand = Hand(6, ("a", 0, 90, 0), ("b", 1, 50, 0), ("c", 2, 0, 0));
            hand.Pots.Add(new HandHistoryPot { Amount = 101, WinnerIndex = new List<int> { 0, 1 } });
            hand.Pots.Add(new HandHistoryPot { Amount = 40, WinnerIndex = new List<int> { 0 } });
            // Trace: 101 split between a and b gives 50 each, with the odd chip not shared out. So
            // a gets 50 + 40 = 90 and b gets 50. c is in no WinnerIndex and gets 0.
            Assert.Equal(new long[] { 90, 50, 0 }, hand.GetHandHistoryPlayers().Select(p => p.UserPot));
        }

        // The showdown (a Finish state after it) is listed on the river once per shown hand, not once per later state.
        [Fact]
        public void EachShownHandIsListedOnTheRiverOnce()
        {
            var hand = Hand(6, ("a", 0, 20, 100), ("b", 1, 0, 100));
            // The ordinals only need to be distinct cards for the hole cards and the board.
            List<Weltador.Holdem.Elements.Cards.Card> Cards(params int[] ordinals) => ordinals.Select(Weltador.Holdem.Elements.Cards.Card.FromOrdinal).ToList();
            hand.Players[0].HoleCards = Cards(51, 47).ToArray();
            hand.Players[1].HoleCards = Cards(0, 5).ToArray();
            hand.Summary.Board.Add(new HandBoard { Cards = Cards(10, 14, 22, 30, 38) });
            HandAction Check(int i) => new HandAction { PlayerIndex = i, PlayerId = hand.Players[i].Id, TurnActionType = ActionType.Check };
            HandAction Show(int i) => new HandAction { PlayerIndex = i, PlayerId = hand.Players[i].Id, AfterAction = AfterAction.Show };
            hand.HandInformation = new HandInformation { Sequences = new List<HandSequence>
            {
                new HandSequence { State = GameHoldemState.River, Actions = new List<HandAction> { Check(0), Check(1) } },
                new HandSequence { State = GameHoldemState.Showdown, Actions = new List<HandAction> { Show(0), Show(1) } },
                new HandSequence { State = GameHoldemState.Finish, Actions = new List<HandAction>() },
            } };
            // The Finish state after the showdown must not list the two shows a second time;
            // exactly two Show entries are expected on the river.
            Assert.Equal(2, hand.GetHandHistoryStreets()[Assets.Scripts.UI.Popup.HandHistory.StreetType.River].Count(s => s.AfterAction == AfterAction.Show));
        }
    }

    /// <summary>A table of its own (not the lobby's pool) with the hero in seat 2, fed the server's notices directly.</summary>
    [Collection("client")]
    public class TableRuleTestsOnATable : IDisposable
    {
        readonly ClientFixture _f;
        readonly ClientGameTable _t;
        /// <summary>
        /// Records each action and amount the table would send, in order, in place of a server
        /// send.
        /// </summary>
        readonly List<(ActionType, long)> _sent = new List<(ActionType, long)>();

        public TableRuleTestsOnATable(ClientFixture f)
        {
            _f = f;
            f.Home();
            // A fresh table from the prefab, with index 99 and its own seats. Six seats are made;
            // the first three get 1000 chips each, and seat 2 holds the hero.
            _t = Object.Instantiate((GameObject)ResourcesLoadExtensions.Load("UI/GameTable/BaseGameTable")).GetComponent<ClientGameTable>();
            _t.TableViewModel.TableIndex = 99;
            _t.TableViewModel.TableType = new TableType { GameType = GameType.Holdem, MaxPlayers = 6 };
            for (var i = 0; i < 6; i++)
                _t.PlayerViewModels.Add(new TablePlayerViewModel(i, GameType.Holdem));
            for (var i = 0; i < 3; i++)
            {
                // Seats 0 and 1 get ids from GuidHelper, distinct from the hero's.
                _t.PlayerViewModels[i].UserId.Value = i == 2 ? ManageObjectFacade.HeroModel.UserId : GuidHelper.GenerateGuid(GuidHelper.GuidType.Player, 0, 0, 900 + (uint)i);
                _t.PlayerViewModels[i].Stack.Value = 1000;
            }
            // Both the seat's flag and the table's LocalPlayerViewModel are set, so anything
            // reading either one finds the hero.
            _t.PlayerViewModels[2].IsLocalPlayer.Value = true;
            _t.LocalPlayerViewModel.Value = _t.PlayerViewModels[2];
            _t.TableActionViewModel.IsPlaying = true;
            // Replaces the send with a recorder, so actions are captured in _sent instead of
            // leaving the client.
            _t.TableActionMediator.SendAction = (a, amount) => _sent.Add((a, amount));
            f.RunUntil(() => false, 0.1f);
        }

        /// <summary>
        /// Clears the action model first and lets frames run, so the table is cleaned up and gone
        /// before the next test builds its own.
        /// </summary>
        public void Dispose()
        {
            _t.TableActionViewModel.Cleanup();
            _f.RunUntil(() => false, 0.1f);
            Object.Destroy(_t.gameObject);
            _f.RunUntil(() => false, 0.1f);
        }

        /// <summary>
        /// Calls ClientGameTable's non-public handler by name, the way a server notice would reach
        /// it. A wrong name gives a null MethodInfo, and Invoke then throws. The 0.1 s that follows
        /// lets the view react.
        /// </summary>
        void Notify(string name, object param)
        {
            typeof(ClientGameTable).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_t, new[] { param });
            _f.RunUntil(() => false, 0.1f);
        }

        /// <summary>
        /// Asks seat 2, the hero, to act. The defaults give a street total of 20 committed + 30 to
        /// call (when call is 30) + 60 to 950 to bet. With 1000 chips, 950 is the most left after
        /// the 20 and 30.
        /// </summary>
        void Ask(int actions, long call, long committed = 20, long min = 60, long max = 950)
        {
            Notify("NotifyAskAction", new NotifyTableAskActionParameter { ActionId = 7, SeatIndex = 2, BettingTime = 15, AvailableActionTypes = actions,
                CallAmount = call, CommittedAmount = committed, MinBetAmount = min, MaxBetAmount = max, SmallBlind = 10, BigBlind = 20 });
        }

        // Bits by ActionType: 1 check, 2 call, 3 bet, 4 raise, 5 fold; a showdown buy-in table offers only fold and all-in.
        [Theory]
        [InlineData(0b101110, false, "check call bet fold")]
        [InlineData(0b110100, false, "call raise fold")]
        [InlineData(0b100010, false, "check fold")]
        [InlineData(0b110100, true, "fold allin")]
        public void AskedButtonsFollowTheBitmask(int mask, bool showdownBuyIn, string offered)
        {
            // The buy-in type must be set before Ask so the asked buttons are worked out for a
            // showdown table.
            if (showdownBuyIn)
                _t.TableViewModel.TableType.GameBuyInType = GameBuyInType.SHOWDOWN;
            Ask(mask, 30);
            var a = _t.TableActionViewModel;
            var shown = new[] { ("check", a.CheckVisibility), ("call", a.CallVisibility), ("bet", a.BetVisibility), ("raise", a.RaiseVisibility), ("fold", a.FoldVisibility), ("allin", a.AllOrFoldAllInVisibility) };
            // Trace: 0b101110 sets bits 1, 2, 3 and 5, which gives "check call bet fold". Names
            // are joined in the order of the shown array.
            Assert.Equal(offered, string.Join(" ", shown.Where(s => s.Item2).Select(s => s.Item1)));
            Assert.True(a.LocalTurnToAct.Value);
            // Street totals: committed 20 + call 30 + the bet sizes 60..950; a showdown buy-in only goes all in.
            Assert.Equal(showdownBuyIn ? 1000 : 110, a.MinBetAmount);
            Assert.Equal(1000, a.MaxBetAmount);
        }

        [Fact]
        public void CallSendsWhatIsOwedAndAllInSendsTheStreetTotal()
        {
            var view = _t.TableActionMediator.ActionButtonView;
            Ask(0b110100, 30);
            // Call sends only what is owed (30), not the street total of 50. The action ends the
            // turn, so a second Ask is needed before the raise bar can be used.
            view.Call.onClick.Invoke();
            Ask(0b110100, 30);
            Assert.True(view.RaiseBar.gameObject.activeSelf);
            // All-in moves the raise bar to its top, and Raise then sends the street total of 1000
            // as (Raise, 1000).
            view.AllIn.onClick.Invoke();
            view.Raise.onClick.Invoke();
            Assert.Equal(new[] { (ActionType.Call, 30L), (ActionType.Raise, 1000L) }, _sent);
        }

        // Pots by position among those with chips (pot 0 always); every winner of a split pot is shown.
        [Fact]
        public void SidePotWinnersArePaidAndAllShown()
        {
            var pots = _t.TableViewModel.PotViewModels;
            // Pot amounts are set before the notice, because winners are shown against existing
            // pot views.
            pots[0].Amount.Value = 300;
            pots[1].Amount.Value = 120;
            Guid Id(int seat) => _t.PlayerViewModels[seat].UserId.Value;
            Notify("NotifyWinners", new NotifyTableWinnersParameter
            {
                Pots = new List<GamePot> { new GamePot { Amount = 300 }, new GamePot { Amount = 120 } },
                Winners = new List<GameWinner>
                {
                    new GameWinner { UserId = Id(0), EarnedAmount = 150, Balance = 1150, PotIndex = 0 },
                    new GameWinner { UserId = Id(2), EarnedAmount = 150, Balance = 1150, PotIndex = 0 },
                    new GameWinner { UserId = Id(2), EarnedAmount = 120, Balance = 1270, PotIndex = 1 },
                },
            });
            Assert.Equal(new[] { Id(0), Id(2) }, pots[0].WinnerPotList.Select(w => w.UserId));
            Assert.Equal(new[] { Id(2) }, pots[1].WinnerPotList.Select(w => w.UserId));
            // Each stack takes the Balance of that player's last winner entry: seat 2 ends at 1270
            // from pot 1, not 1150. Seat 1 won nothing and keeps 1000.
            Assert.Equal(new long[] { 1150, 1000, 1270 }, _t.PlayerViewModels.Take(3).Select(p => p.Stack.Value));
            // The winner marks appear a little later, so they are awaited for up to 5 s, and seat
            // 1 must stay unmarked.
            Assert.True(_f.RunUntil(() => _t.PlayerViewModels[0].ShowWinner.Value && _t.PlayerViewModels[2].ShowWinner.Value, 5));
            Assert.False(_t.PlayerViewModels[1].ShowWinner.Value);
        }

        // Both winners of a split pot leave before their win has been shown: each seat empties after its win.
        [Fact]
        public void SplitPotWinnersWhoLeaveBothFreeTheirSeats()
        {
            _t.TableViewModel.PotViewModels[0].Amount.Value = 300;
            Guid Id(int seat) => _t.PlayerViewModels[seat].UserId.Value;
            Guid first = Id(0), second = Id(1);
            Notify("NotifyWinners", new NotifyTableWinnersParameter
            {
                Pots = new List<GamePot> { new GamePot { Amount = 300 } },
                Winners = new List<GameWinner>
                {
                    new GameWinner { UserId = first, EarnedAmount = 150, Balance = 1150, PotIndex = 0 },
                    new GameWinner { UserId = second, EarnedAmount = 150, Balance = 1150, PotIndex = 0 },
                },
            });
            // Both leave right after the winners notice, before the win is shown. Each seat must
            // still empty within 8 s once its win has been shown.
            Notify("NotifyLeaveSeat", new NotifyTableLeaveSeatParameter { PlayerId = first, Reason = LeaveSeatReason.ByUser });
            Notify("NotifyLeaveSeat", new NotifyTableLeaveSeatParameter { PlayerId = second, Reason = LeaveSeatReason.ByUser });
            Assert.True(_f.RunUntil(() => !_t.PlayerViewModels[0].HasPlayer && !_t.PlayerViewModels[1].HasPlayer, 8));
        }
    }
}
