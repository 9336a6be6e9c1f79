/*
 * Root of a chain of game states, answering each query directly from the HoldemTableSnapshot it
 * was built with. Its nested player state reads one SeatedPlayer and reports the current bet as
 * the whole bet progression and the total investment, with no cards and no blind or check flags.
 * It has no last event and no next actor, and it returns itself as its previous state, so its own
 * history visit and ToString end the recursion that wrapped states start.
 */
using System.Collections.Generic;
using System.Linq;
using Weltador.Holdem.Elements.Cards;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Elements.Table;
using Weltador.Holdem.Event.Table;
using Weltador.Holdem.PlayerStates;
using Weltador.Holdem.Utility;
using SeatMap = System.Collections.Generic.IDictionary<Weltador.Holdem.Elements.Table.SeatId, Weltador.Holdem.Elements.Player.PlayerId>;

namespace Weltador.Holdem.GameStates
{
    public class InitialGameState : BaseGameState
    {
        public class NestedBasePlayerState : BasePlayerState {
            private readonly SeatedPlayer _player;

            public NestedBasePlayerState(SeatedPlayer player) {
                _player = player;
            }

            public override  bool HasFolded(){

                return _player.IsFolded;
            }

            public override long GetStack(){
                return _player.StackValue;
            }

            public override SeatId GetSeatId(){
                return _player.SeatId;
            }

            public override PlayerId GetPlayerId(){
                return _player.Id;
            }

            public override HashSet<Card> GetCards(){
                return new HashSet<Card>();
            }

            public override IList<long> GetBetProgression(){
                var res = new List<long> {_player.BetChipsValue};
                return res;
            }

        

            public override long GetBet(){
                return _player.BetChipsValue;
            }

            public override long GetTotalInvestment(){
                return _player.BetChipsValue;
            }

            public override bool IsBigBlind(){
                return false;
            }

            public override bool IsSmallBlind(){
                return false;
            }

            public override bool HasChecked(){
                return false;
            }
        }

        /// <summary>
        /// Built once from all snapshot players, including those not sitting in; ToDictionary
        /// throws if two players share a seat.
        /// </summary>
        private readonly ReadOnlyDictionary<SeatId, PlayerId> _seatMap;
        private readonly HoldemTableSnapshot _table;
        public InitialGameState (HoldemTableSnapshot table) {
            _table = table;
            var seatMap = table.Players.ToDictionary(player => player.SeatId, player => player.Id);
            _seatMap = new ReadOnlyDictionary<SeatId, PlayerId>(seatMap);
        }

        public override HashSet<Card> GetCommunityCards() {
            var res = new HashSet<Card>();
            // Copies into a new set while holding a lock on the snapshot, so callers can change
            // the result without touching the table.
            lock (_table) {
                if (_table.CommunityCards.Count == 0) {
                    return res;
                }
                foreach (var card in _table.CommunityCards) {
                    res.Add(card);
                }
                return res;
            }
        }

        public override PlayerId GetDealer() {
            return _table.Dealer.Id;
        }

        public override long GetLargestBet() {
            // The appended 0 keeps Max from throwing when there are no players and keeps the
            // result at 0 or more.
            return _table.Players.Select(player => player.BetChipsValue).Concat(new[] {(long) 0}).Max();
        }

        public override PlayerId GetLastBettor() {
            var maxBet = GetLargestBet();
            var position = GetPlayer(GetDealer()).GetSeatId().GetId();
            var bettors = _table.Players.Where(player => player.BetChipsValue == maxBet).ToList();
            // Starting at the dealer's seat and stepping to lower seat numbers with wraparound,
            // returns the first player whose bet equals the largest; e.g. with 6 seats, the dealer
            // at 1 and bettors at 3 and 4, seats 1, 0, 5 and 4 are checked and seat 4 wins. With
            // no bets every player ties at 0, so the dealer is returned.
            for (var i = 0; i < _table.TableConfiguration.MaxNbPlayers; i++) {
                foreach (var player in bettors) {
                    if (player.SeatId.GetId() == position) {
                        return player.Id;
                    }
                }
                position--;
                if (position < 0) {
                    position+=_table.TableConfiguration.MaxNbPlayers;
                }
            }
            return null;
        }

        public override int GetNbRaises() {
            return 0;
        }

        /// <summary>
        /// No event has happened yet, the snapshot does not tell who acts next, and the first
        /// raise must be at least the big blind.
        /// </summary>
        public override HoldemTableTreeEvent GetLastEvent() {
            return null;
        }

        public override PlayerId GetNextToAct() {
            return null;
        }

        public override long GetMinNextRaise() {
            return _table.TableConfiguration.BigBlind;
        }

        public override int GetNbPlayers() {
            return _seatMap.Count;
        }

        public override PlayerState GetPlayer(PlayerId playerId) {
            SeatedPlayer player = null;
            // Scans all players; if several match, the last one wins.
            foreach (var p in _table.Players) {
                if (p.Id == playerId) {
                    player = p;
                }
            }
            // Absent players and players not sitting in give null, though the seat map may still
            // list them.
            if (player == null || !player.IsSittingIn) {
                return null;
            }
            // A new wrapper on each call, so two calls do not return the same object.
            return new NestedBasePlayerState(player);
        }

        public override ReadOnlyDictionary<SeatId, PlayerId> GetSeatMap() {
            return _seatMap;
        }

        public override GameState GetPreviousGameState() {
            // Being its own predecessor, it relies on the overrides below to keep recursive walks
            // from looping.
            return this;
        }

        public override long GetPreviousRoundsPotSize() {
            var pots = _table.Pots;
            // A snapshot with no pots counts as 0.
            return pots?.TotalValue ?? 0;
        }

        public override Round GetRound() {
            return _table.Round;
        }

        public override long GetRoundPotSize() {
            // Chips still in front of players, not yet in the pots.
            return _table.Players.Sum(player => player.BetChipsValue);
        }

        public override TableConfiguration GetTableConfiguration() {
            return _table.TableConfiguration;
        }

        public override void AcceptHistoryVisitor(IGameStateVisitor visitor, GameState start) {
            // Visits itself unless it is the start, without recursing, since its predecessor is
            // itself.
            if(start != this) {
                AcceptVisitor(visitor);
            }
        }

        public override void AcceptVisitor(IGameStateVisitor visitor) {
            visitor.VisitInitialGameState(this);
        }

        public override string ToString() {
            return _table.ToString();
        }
    }
}
