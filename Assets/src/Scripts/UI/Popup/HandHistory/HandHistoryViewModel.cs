/*
 * Holds one replayed hand: table settings, cards, players and each street's actions, plus pot
 * totals derived from those actions. UpdateHandHistory fills in the derived data, which is the pot
 * size at the start of each betting street and whether more than one player stayed in. Selected is
 * a reactive flag that observers can subscribe to. ToString dumps the whole hand for logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol.HandHistory;
using Weltador.Common;
using Weltador.Holdem.Elements.Cards;
using UniRx;
using UnityEngine;
using Assets.Scripts.ManageObject;

namespace Assets.Scripts.UI.Popup.HandHistory
{
    [Serializable]
    public class HandHistoryViewModel
    {

        public BoolReactiveProperty Selected = new BoolReactiveProperty();

        public Guid TableId;
        public int MaxPlayer;
        public long HandId;
        public long TotalPot;
        public long Profit;
        public long BigBlind;
        public long SmallBlind;
        public string TableName;
        public string TourneyName;
        public TableInformationType TableType { get; set; }
        public List<string> WinnerNickNames;
        public GameType GameType;
        public List<Card> CommunityCards; //CommunityCards
        public List<Card> HoleCards;
        public List<HandHistoryPlayerViewModel> HandHistoryPlayerViewModels;
        public Dictionary<StreetType, List<HandHistoryStreetViewModel>> HandHistoryStreetViewModels;

        /// <summary>
        /// Pot size at the start of each betting street, built once by UpdateStreetTotalPots.
        /// </summary>
        public Dictionary<StreetType, long> StreetTotalPots;

        public long PrevHandHistory;
        public long NextHandHistory;

        public bool IsRing { get { return this.TableType.Equals(TableInformationType.Ring); } }
        public bool IsDumpTable { get { return this.TableType.Equals(TableInformationType.Dump); } }
        public bool IsTourney { get { return this.TableType.Equals(TableInformationType.Tourney); } }
        public bool IsPrivate { get { return this.TableType.Equals(TableInformationType.Private); } }
        public bool IsSitAndGo { get { return this.TableType.Equals(TableInformationType.SitAndGo); } }
        /// <summary>
        /// Private and tourney tables count as virtual chips.
        /// </summary>
        public bool IsVirtualChip { get { return IsPrivate || IsTourney; } }
        public bool IsShowdownStarted;

        /// <summary>
        /// Each step returns early when the list it reads is null.
        /// </summary>
        public void UpdateHandHistory()
        {
            UpdateStreetTotalPots();
            UpdateShowdownStarted();
        }

        void UpdateShowdownStarted()
        {
            if (HandHistoryPlayerViewModels == null) return;
            // True when at least two players never folded.
            IsShowdownStarted = HandHistoryPlayerViewModels.FindAll(item=>item.IsFolded ==false).Count>1;
        }

        void UpdateStreetTotalPots()
        {
            if (this.HandHistoryStreetViewModels == null)
            {
                return;
            }
            // Totals are computed only once; a later call leaves an existing dictionary untouched,
            // so it must be set to null before a rebuild.
            if (this.StreetTotalPots == null)
            {
                this.StreetTotalPots = new Dictionary<StreetType, long>();
                var temp = 0L;
                // Per seat, how much that player has put in on the current street, keyed by
                // PlayerIndex, which must be below the player count.
                var action = new Dictionary<int, long>();
                var count = HandHistoryPlayerViewModels.Count;
                for (var index = 0; index < count; index++)
                {
                    action.Add(index, 0);
                }

                // A Blinds entry is required. Blind posts seed each seat's contribution and, with
                // antes, the starting pot; for example, SB 50 and BB 100 with no ante give 150.
                foreach (var model in this.HandHistoryStreetViewModels[StreetType.Blinds])
                {
                    action[model.PlayerIndex] = model.ActionAmount;
                    temp += model.ActionAmount;
                    temp += model.AnteAmount;
                }

                // Only the four betting streets get totals, and the running pot carries across
                // them in the order the dictionary yields them.
                foreach (var dict in HandHistoryStreetViewModels.Where(dict =>
                            dict.Key.Equals(StreetType.PreFlop)
                            || dict.Key.Equals(StreetType.Flop)
                            || dict.Key.Equals(StreetType.Turn)
                            || dict.Key.Equals(StreetType.River)))
                {
                    StreetType key = dict.Key;
                    List<HandHistoryStreetViewModel> value = dict.Value;
                    var potSize = 0L;
                    foreach (var model in value)
                    {
                        switch (model.ActionType)
                        {
                            case ActionType.Bet:
                                action[model.PlayerIndex] = model.ActionAmount;
                                potSize += model.ActionAmount;
                                break;

                            // A call adds its amount to the pot but does not update the seat's
                            // contribution.
                            case ActionType.Call:
                                potSize += model.ActionAmount;
                                break;

                            // A raise amount is the seat's new total for the street, so only the
                            // part above its contribution so far is added. Example: the big blind
                            // has 100 in and raises to 400, which adds 300 and leaves 400 as its
                            // contribution.
                            case ActionType.Raise:

                                var call = model.ActionAmount - action[model.PlayerIndex];
                                action[model.PlayerIndex] += call;
                                potSize += call;
                                break;
                        }
                    }

                    // Each street records the pot as it stood before its own actions, then adds
                    // them. For example, 150 from blinds, then a preflop raise to 300 from zero
                    // and a call of 300, make PreFlop 150 and Flop 750.
                    this.StreetTotalPots.Add(key, temp);
                    temp += potSize;
                    // Contributions reset so that a raise on the next street is measured from
                    // zero.
                    for (var index = 0; index < count; index++)
                    {
                        action[index] = 0;
                    }
                }
            }
        }

        public override string ToString()
        {
            var strb = new StringBuilder();
            strb.Append("\n");
            strb.Append(" TableName : ");
            strb.Append(TableName);
            strb.Append(" (");
            strb.Append(MaxPlayer);
            strb.Append(") : ");
            strb.Append(SmallBlind);
            strb.Append("/");
            strb.Append(BigBlind);
            strb.Append(" | ");
            strb.Append(GameType);
            strb.Append(" | total :");
            strb.Append(TotalPot);
            strb.Append(" | ");
            // CommunityCards must be non-null here, unlike the player and street lists, which are
            // checked below.
            foreach (Card card in CommunityCards)
            {
                strb.Append(card.Ordinal);
                strb.Append(",");
            }
            strb.Append("\n");

            strb.Append("\n::Players::\n");

            if (this.HandHistoryPlayerViewModels != null)
            {
                foreach (var model in this.HandHistoryPlayerViewModels)
                {
                    strb.Append(model);
                    strb.Append("\n");
                }
            }
            strb.Append("\n::street::\n");
            if (this.HandHistoryStreetViewModels != null)
            {
                foreach (var dict in this.HandHistoryStreetViewModels)
                {
                    strb.Append(dict.Key);
                    strb.Append("\n");
                    dict.Value.ForEach((value) =>
                    {
                        strb.Append(value);
                        strb.Append("\n");
                    });
                    strb.Append("\n");
                }
            }

            return strb.ToString();
        }

    }
}
