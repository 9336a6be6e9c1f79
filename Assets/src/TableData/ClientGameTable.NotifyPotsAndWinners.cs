/*
 * Handles table notifications for blinds, uncalled bets, winners and showdown card reveals, and
 * estimates each player's win share by enumerating every possible remaining board. Each handler
 * writes into the shared TableViewModel, TableActionViewModel and PlayerViewModels, and when
 * TableViewModel.IsCatchingUp is set it skips animation delays and applies end states at once.
 * NotifyWinners and NotifyShowSelectedCards first convert protocol parameters into Winner, Pots
 * and ShowHandEvent objects, then pass them to WinnerEventHandler and ShowHandEventHandler. The
 * blind and uncalled-bet handlers end by passing their animation length to DelayNetworkTask, so
 * the next network task waits for the chips to move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.Services.HealthCheck;
using Assets.Scripts.Util;
using Assets.Scripts.UI;
using Weltador.Common;
using Weltador.Common.Utilities;
using Weltador.Holdem;
using Weltador.Holdem.Elements.Cards;
using Weltador.Holdem.Elements.Chips;
using Weltador.Holdem.Elements.Cards.Collection;
using Weltador.Holdem.Elements.Hands;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Event.Table;
using Norsatix.Services.Protocol.GameTable;
using Winner = Weltador.Holdem.Elements.Player.Winner;

namespace Assets.TableData
{
    public partial class ClientGameTable : MonoBehaviour
    {
        /// <summary>
        /// Returns each player's share of winning boards, or null before the flop. playerCards
        /// holds every player's hole cards back to back, holeCardCount per player. Every completion
        /// of the board is scored, and each player holding the lowest rank value gets one point, so
        /// a tie credits all tied players. The points are then divided by their total. Example: two
        /// players with two hole cards each on a three-card flop leave 45 unseen cards, so C(45,2)
        /// = 990 boards are scored.
        /// </summary>
        public double[] GetWinPercentage(List<Card> communityCards, List<Card> playerCards, int holeCardCount)
        {
            // Zero to two known community cards yields no result, so pre-flop has no estimate.
            if (communityCards.Count <= 2)
            {
                return null;
            }

            // All known cards come out of a fresh deck, so the enumeration draws only unseen
            // cards.
            var deck = Deck.CreateTruelyRandomDeck();
            deck.RemoveCards(communityCards);
            deck.RemoveCards(playerCards);
            
            var playerCount = playerCards.Count / holeCardCount;
            var statisticsArray = new double[playerCount];

            // The copy is grown and shrunk by IterateCommunityCards; the caller's list stays
            // unchanged.
            var virtualCommunityCards = new List<Card>(communityCards);
            IterateCommunityCards(5-communityCards.Count, 0, 0, deck, virtualCommunityCards, () => 
            {
                var virtualHandRanksArray = new int[playerCount];
                for (int i = 0; i < playerCount; i++)
                {
                    var virtualPlayerCards = new List<Card>();
                    virtualPlayerCards.AddRange(virtualCommunityCards);
                    virtualPlayerCards
                    .AddRange(playerCards.Skip(i * holeCardCount).Take(holeCardCount));
                
                    virtualHandRanksArray[i] = new Hand(virtualPlayerCards, holeCardCount).GetBestFiveRank();
                }
                
                // Grouping and ordering by rank puts the lowest rank value first; that value is
                // treated as the winning hand.
                var sortedVirtualHandRanksArray = virtualHandRanksArray.GroupBy(e => e).OrderBy(e => e.Key);
                for (int i = 0; i < playerCount; i++)
                {
                    if (virtualHandRanksArray[i] == sortedVirtualHandRanksArray.First().Key)
                    {
                        statisticsArray[i]++;
                    }
                }
            });
            
            // Ties can make the total larger than the number of boards, so the shares are
            // normalised by the point total rather than by the board count.
            var sum = statisticsArray.Sum();
            for (int i = 0; i < playerCount; i++)
            {
                statisticsArray[i] = statisticsArray[i] / sum;
            }

            return statisticsArray;
        }

        /// <summary>
        /// Visits every unordered set of shortage cards from the deck and calls method once per
        /// set, while virtualCommunityCards holds the known cards plus the drawn ones. Indexes are
        /// offsets from the deck's top card, and each level starts one past the previous pick, so
        /// no set is visited twice. With shortage 0 the method runs once with the board unchanged.
        /// </summary>
        public static void IterateCommunityCards(int shortage, int current, int deckStartPos, Deck deck, List<Card> virtualCommunityCards, Action method)
        {
            if (shortage == 0) 
            {
                method();
                return;
            }
            
            for (int i = deckStartPos; i < deck.CardsLeft(); i++)
            {
                virtualCommunityCards.Add(deck.GetCard(deck.GetTopCardIndex() + i));
                // At the last missing card the callback runs directly instead of recursing another
                // level.
                if (current == shortage - 1)
                {
                    method();
                }
                else
                {
                    IterateCommunityCards(shortage, current+1, i+1, deck, virtualCommunityCards, method);
                }
                
                // Removes the card just added so the list is back to its prior length before the
                // next candidate.
                virtualCommunityCards.RemoveAt(virtualCommunityCards.Count-1);
            }
        }
        
        private void NotifyRabbitCard(NotifyTableRabbitCardParameter param)
        {
            TableViewModel.RabbitCards = param.Cards;
            TableViewModel.GameHoldemState.Value = param.State;
            TableViewModel.RabbitCardActiveShow.Value = true;
        }
        
        /// <summary>
        /// Applies each posted blind to its player and stacks the bet-pile animations 0.3 s apart
        /// for blinds and 0.1 s apart for fees. The delay of the last animated entry is then passed
        /// to DelayNetworkTask. Blinds for unknown players are skipped and add no delay.
        /// </summary>
        private void NotifyBlindsPosted(NotifyTableBlindsPostedParameter param)
        {
            var postBlindPlayers = 0;
            float finalDuration = 0;
            foreach (var blind in param.Blinds)
            {
                var player = GetPlayer(blind.UserId);
                if (player == null)
                {
                    continue;
                }
                
                switch (blind.BlindType)
                {
                    case BlindType.Ante:
                        {
                            player.Stack.Value -= blind.BlindAmount;
                            break;
                        }
                    case BlindType.SmallBlind:
                    case BlindType.BigBlind:
                    case BlindType.Straddle:
                        {
                            // A small blind also clears the last action of every other seated
                            // player, so labels from the previous hand disappear when a new one
                            // starts.
                            switch (blind.BlindType)
                            {
                                case BlindType.SmallBlind:
                                    player.LastAction.Value = LastActionStatus.SmallBlind;
                                    player.BetPileViewModel.PotBettingType = PlayerPositionType.SmallBlind;
                                    foreach (var model in PlayerViewModels)
                                    {
                                        if (model.UserId.Equals(player.UserId) || !model.HasPlayer)
                                        {
                                            continue;
                                        }
                                        
                                        model.LastAction.Value = LastActionStatus.None;
                                    }
                                    break;
                                case BlindType.BigBlind:
                                    player.LastAction.Value = LastActionStatus.BigBlind;
                                    player.BetPileViewModel.PotBettingType = PlayerPositionType.BigBlind;
                                    break;
                                case BlindType.Straddle:
                                    player.LastAction.Value = LastActionStatus.Straddle;
                                    player.BetPileViewModel.PotBettingType = PlayerPositionType.Straddle;
                                    break;
                            }
                            player.Stack.Value -= blind.BlindAmount;
                            // The counter counts animated blinds in order, so the first slides
                            // after 0.3 s, the second after 0.6 s, and so on.
                            float duration = 0.3f * (++postBlindPlayers);

                            player.BetPileViewModel.Amount.DelayValue(TableViewModel.IsCatchingUp.Value ? 0f : duration, blind.BlindAmount, UpdateTotalPot);
                            finalDuration = duration;

                            PlaySound(SoundType.Call);
                            break;
                        }
                    case BlindType.Dead:
                        {
                            // A dead blind goes straight into the first pot, replacing its amount,
                            // instead of animating a bet pile.
                            player.Stack.Value -= blind.BlindAmount;
                            player.LastAction.Value = LastActionStatus.SmallBlind;
                            TableViewModel.PotViewModels[0].Amount.Value = blind.BlindAmount;
                            TableViewModel.TotalPotCount.Value = 1;
                            UpdateTotalPot();
                            
                            PlaySound(SoundType.Call);
                            break;
                        }
                    case BlindType.Fee:
                        {
                            // Fees add to the ante total and to the first pot's alternative
                            // amount. Piles are collected only when the current entry is the last
                            // one in the list.
                            TableActionViewModel.AnteAmount += blind.BlindAmount;
                            player.Stack.Value -= blind.BlindAmount;
                            player.LastAction.Value = LastActionStatus.Ante;
                            float duration = 0.1f * (++postBlindPlayers);
                            player.BetPileViewModel.Amount.DelayValue(TableViewModel.IsCatchingUp.Value ? 0f : duration, blind.BlindAmount, null);
                            TableViewModel.PotViewModels[0].AlternativeAmount += blind.BlindAmount;

                            if (blind == param.Blinds.Last())
                            {
                                if (TableViewModel.IsCatchingUp.Value)
                                {
                                    TableViewModel.CollectPiles.Value = true;
                                    UpdateTotalPot();
                                    CleanupTableForNewRound(false);
                                }
                                else
                                {
                                    // After the last fee the piles are collected once the pile
                                    // animations and a fixed 1.2 s have passed. Example: with
                                    // three fees the counter reaches 4, giving 0.4 + 1.2 = 1.6 s.
                                    duration = 0.1f * (++postBlindPlayers) + 0.3f + 0.2f + 0.2f + 0.5f;
                                    Observable.Timer(TimeSpan.FromSeconds(duration))
                                        .Subscribe(_ =>
                                        {
                                            TableViewModel.CollectPiles.Value = true;
                                            UpdateTotalPot();
                                            CleanupTableForNewRound(false);
                                        })
                                        .AddTo(gameObject);
                                }
                            }

                            finalDuration = duration;
                            break;
                        }
                }
            }

            // During catch-up nothing animates, so the next network task is not delayed.
            if (TableViewModel.IsCatchingUp.Value)
            {
                finalDuration = 0;
            }
            DelayNetworkTask(finalDuration, null);
        }

        /// <summary>
        /// Marks seated players who are waiting to post a big blind or straddle; other blind types
        /// and unknown users are left unchanged.
        /// </summary>
        private void NotifyWaitForBlindPlayers(NotifyTableWaitForBlindPlayersParameter param)
        {
            foreach (var pair in param.WaitingForPostBlindPlayers)
            {
                var userId = pair.Key;
                var player = PlayerViewModels.FirstOrDefault(e => e.UserId.Value == userId);
                if (player == null)
                {
                    continue;
                }

                if (pair.Value == BlindType.BigBlind)
                {
                    player.LastAction.Value = LastActionStatus.WaitForBigBlind;
                }
                else if (pair.Value == BlindType.Straddle)
                {
                    player.LastAction.Value = LastActionStatus.WaitForStraddle;
                }
            }
        }

        /// <summary>
        /// Shows the uncalled amount on the player's bet pile and refreshes the pot total. The 0.1
        /// s delay applies even when the player is not found.
        /// </summary>
        private void NotifyUncalledBet(NotifyTableUncalledBetParameter param)
        {
            TablePlayerViewModel player = GetPlayer(param.PlayerId);
            if (player != null)
            {
                player.BetPileViewModel.UncalledAmount.Value = param.Amount;
                UpdateTotalPot();
            }

            float duration = 0.1f;
            DelayNetworkTask(duration, null);
        }

        /// <summary>
        /// Turns protocol winners into Winner objects carrying any jackpot paid to the same user,
        /// or 0 when none is listed. Pots are rebuilt with empty player sets, because only their
        /// amounts and total are used afterwards.
        /// </summary>
        private void NotifyWinners(NotifyTableWinnersParameter param)
        {
            List<Winner> winners = new List<Winner>();
            foreach (var winner in param.Winners)
            {
                long jackpotValue = 0;
                var jackpotRecipientInfo = param.JackpotRecipients.FirstOrDefault((r) => r.UserId.Equals(winner.UserId));
                if (jackpotRecipientInfo != null)
                {
                    jackpotValue = jackpotRecipientInfo.JackPotAmount;
                }
                winners.Add(new Winner(new Player(new PlayerId((long)winner.UserId.GetValue()), winner.NickName), winner.EarnedAmount,
                    winner.Balance, winner.PotIndex, winner.RunStage, jackpotValue));
            }

            var paramPots = param.Pots.Select((pot) =>
            new Pot(new HashSet<SeatedPlayer>(), pot.Amount)).ToList();
            var pots = new Pots(paramPots,
                paramPots.Sum((e) => e.Value));

            WinnerEventHandler(param, winners, pots, pots.TotalValue);
        }

        /// <summary>
        /// Resets every seat's last action and win ratio, then walks the pot view models and
        /// matches winners to each one by PotIndex. Each pot receives its winner entries, balances
        /// and DecideWinner flag. The first pot is always processed; later pots with no chips are
        /// skipped.
        /// </summary>
        private void WinnerEventHandler(NotifyTableWinnersParameter param, List<Winner> winners, Pots paramPots, long totalPot)
        {
            PlayerViewModels.ForEach(model => {
                model.LastAction.Value = LastActionStatus.None;
                model.WinRatio = -1;
            });

            UpdateTotalPot();
            
            TableViewModel.IsRITTDialogShowUp.Value = false;
            int potIndex = 0;
            var isWinnerTimerStarted = false;
            foreach (var pot in TableViewModel.PotViewModels)
            {
                if (potIndex > 0 && pot.Amount.Value == 0)
                {
                    continue;
                }

                var paramWinners = winners.Where(win => win.PotIndex == potIndex).ToList();
                foreach (var winner in paramWinners)
                {
                    // Winners carry numeric ids, so the id is turned into the Guid form used to
                    // look up player view models. The pot entry is added even when no view model
                    // matches.
                    Guid winnerId = GuidHelper.GenerateGuid(GuidHelper.GuidType.DEFAULT_PLAYERID, 0, 0, (uint)winner.Player.Id.Id);
                    pot.WinnerPotList.Add(new WinnerPotViewModel(winnerId, winner.GainedAmount));
                    
                    TablePlayerViewModel winPlayerViewModel = GetPlayer(winnerId);
                    if (winPlayerViewModel == null)
                    {
                        continue;
                    }
                    
                    // While catching up or while the app is paused, winners are highlighted at
                    // once and any pending winner timer is stopped.
                    if (TableViewModel.IsCatchingUp.Value || MonoInstance<AppStatusManager>.Instance.IsPaused)
                    {
                        winPlayerViewModel.ShowWinner.Value = true;
                        if (_showWinnerTime != null)
                        {
                            _showWinnerTime.Stop();
                        }
                    }
                    else
                    {
                        // One 2-second timer per hand shows every winner; Start would drop the
                        // winners added before it. It fires once, so it is not stopped here.
                        if (!isWinnerTimerStarted)
                        {
                            _showWinnerTime.Start(2000, -1);
                            isWinnerTimerStarted = true;
                        }
                        
                        // Each winner adds its own handler to the shared timer, so all winners
                        // light up together when it fires.
                        _showWinnerTime.TimerEvent += (timer1, o) => 
                        {
                            winPlayerViewModel.ShowWinner.Value = true;
                        };
                    }

                    winPlayerViewModel.Stack.Value = winner.FinalBalance;
                    winPlayerViewModel.IsWinner = true;
                    
                    // ChangeAmount gains the stack difference since the hand began, but only for
                    // players who did not fold, outside catch-up, and when a starting amount was
                    // recorded.
                    if (!winPlayerViewModel.IsFolded.Value && !TableViewModel.IsCatchingUp.Value && winPlayerViewModel.GameStartAmount > 0)
                    {
                        winPlayerViewModel.ChangeAmount += winPlayerViewModel.Stack.Value - winPlayerViewModel.GameStartAmount;
                    }
                }

                pot.DecideWinner.Value = true;
                potIndex++;
            }

            TableViewModel.IsTalbeWinStatus.Value = true;
            // The muck option is hidden 2.5 s after the result, or immediately during catch-up.
            TableActionViewModel.ShowMuckActiveShow.DelayValue(TableViewModel.IsCatchingUp.Value ? 0f : 2.5f, false, null);
            
            // During catch-up the table is reset straight away because no winner animation will
            // play.
            if (TableViewModel.IsCatchingUp.Value)
            {
                TableActionViewModel.CurrentTurnPlayer.Value = null;
                CleanupTableForNewRound(false);
                CleanupTable();
                UpdateTotalPot();
            }
        }
        
        /// <summary>
        /// Acts only when the opponent chose cards to show. The chosen cards serve as the showdown
        /// player's hand, and the protocol's pot amounts travel with the event.
        /// </summary>
        private void NotifyShowSelectedCards(NotifyTableShowSelectedCardsParameter param)
        {
            if (param.OpponentSelectedCards != null && param.OpponentSelectedCards.Count > 0)
            {
                var paramPots = param.Pots.Select((pot) =>
                new Pot(new HashSet<SeatedPlayer>(), pot.Amount)).ToList();
                var pots = new Pots(paramPots,
                    paramPots.Sum((e) => e.Value));

                ShowdownPlayer loserPlayer = new ShowdownPlayer(
                    new Player(new PlayerId((long)param.OpponentUserId.GetValue()), 
                        param.OpponentNickName), param.OpponentSelectedCards, param.OpponentSelectedCards, "HEHE");
                
                ShowHandEvent showHandEvent = new ShowHandEvent(param.TableUserId.TableId, loserPlayer,
                        pots, param.IsLoserCards, param.IsShowMuck, param.FromClient, param.ShowCardsIndex);
                ShowHandEventHandler(showHandEvent);
            }
        }
        
        /// <summary>
        /// Syncs the alternative pot amounts, collects bet piles when a card run has started, and
        /// then reveals the showdown player's chosen cards. Muck shows run the reveal directly;
        /// other shows first switch the table into showdown mode.
        /// </summary>
        private void ShowHandEventHandler(ShowHandEvent showHandEvent)
        {
            int potIndex = 0;
            
            foreach (var pot in TableViewModel.PotViewModels)
            {
                // During a card run the event's pot values are copied by position, stopping when
                // the event has fewer pots than the view. Otherwise each pot with chips keeps its
                // own amount.
                if (TableViewModel.CardRunStarted)
                {
                    if (showHandEvent.Pots.AllPots.Count <= potIndex)
                    {
                        break;
                    }

                    pot.AlternativeAmount = showHandEvent.Pots.AllPots[potIndex++].Value;
                }
                else
                {
                    if (pot.Amount.Value > 0)
                    {
                        pot.AlternativeAmount = pot.Amount.Value;
                    }
                }
            }

            if (TableViewModel.CardRunStarted)
            {
                TableViewModel.CollectPiles.Value = true;
                UpdateTotalPot();
                CleanupTableForNewRound(false);
            }

            // Runs synchronously at both call sites below; it is kept as a delegate so the same
            // reveal serves both paths.
            EventHandler tmp = 
            (object s, EventArgs arg) =>
            {
                foreach (var model in PlayerViewModels)
                {
                    if (model.PlayerId == null || !model.PlayerId.Id.Equals(showHandEvent.ShowdownPlayer.Id.Id))
                    {
                        continue;
                    }

                    // For loser-card reveals only a folded seat of the showdown player is updated;
                    // a seat still in the hand is left as it is.
                    if (showHandEvent.IsLoserCards && !model.IsFolded.Value)
                    {
                        continue;
                    }

                    // Cards are taken from the queue in seat order, one per pocket slot, and shown
                    // only where the slot index is listed. Example: with indexes {1} and two
                    // cards, slot 0 consumes the first card, shaded for the local player, and slot
                    // 1 shows the second.
                    var holeCards = new Queue<Card>(showHandEvent.ShowdownPlayer.HandCards);
                    int cardIndex = 0;
                    foreach (var card in model.PocketCardViewModels)
                    {
                        card.IsFolded = false;
                        if (showHandEvent.ShowCardIndex.Contains(cardIndex))
                        {
                            card.ShowCard.Value = showHandEvent.IsShowMuck ? 
                            CardViewModel.ShowCardStyle.ShowMuck : CardViewModel.ShowCardStyle.WinnerShowCard;

                            if (!model.IsLocalPlayer.Value)
                            {
                                card.Card.Value = holeCards.Dequeue();
                            }
                        }
                        else 
                        {
                            if (model.IsLocalPlayer.Value)
                            {
                                card.IsShaded.Value = true;
                            }
                            // The unshown card is still dequeued so the following slots stay
                            // matched to the right cards.
                            holeCards.Dequeue();
                        }

                        // Stops once the shown cards run out, even if the seat has more pocket
                        // slots.
                        if (!holeCards.Any())
                        {
                            break;
                        }
                        
                        cardIndex++;
                    }
                }
                
                // Highlighting waits one frame and runs only while more than one player is still
                // active in the hand.
                Observable.NextFrame()
                .Where(_ => PlayerViewModels.Count(model => 
                    model.HasPlayer && !model.IsPlayerSitOut && !model.IsWaiting.Value && !model.IsFolded.Value) > 1)
                .Subscribe(v => 
                {
                    HandleShowdownEventHighlightCards(showHandEvent.ShowdownPlayer.Id);
                })
                .AddTo(gameObject);
                
                // Win ratios are shown only during a card run and never pre-flop.
                if (!TableViewModel.CardRunStarted || TableViewModel.CurrentRound.Value == "pre-flop")
                {
                    return;
                }
                
                TableViewModel.ShowWinRatio.Value = true;
            };

            if (showHandEvent.IsShowMuck)
            {
                tmp(TableViewModel, null);
            }
            else
            {
                if (!TableViewModel.ShowdownStarted.Value)
                {
                    TableViewModel.ShowdownStarted.Value = true;
                }
                
                PlayerViewModels.ForEach(model => {
                    model.LastAction.Value = LastActionStatus.None;
                });
                TableActionViewModel.IsReserveActionShow = false;
                // Forcing the notification makes subscribers clear the turn indicator even when
                // the value is already null.
                TableActionViewModel.CurrentTurnPlayer.SetValueAndForceNotify(null);

                tmp(TableViewModel, null);
                if (TableViewModel.IsRITTDialogShowUp.Value)
                {
                    TableViewModel.IsRITTDialogShowUp.Value = false;
                }   
            }
        }
    }
}
