/*
 * Applies the table server's in-hand notifications to the client view models: dealt hole cards,
 * show/muck prompts, requests to act, completed player actions and community cards. Each handler
 * reads a protocol parameter object and writes the reactive values on TableViewModel,
 * TableActionViewModel and the per-seat TablePlayerViewModel instances that the UI observes. While
 * IsCatchingUp is set, several handlers skip counters, sounds and prompts so that replayed history
 * does not count twice. NotifyAskAction and NotifyAction together drive the turn cycle: the first
 * marks a player to act and prepares the local action panel, and the second records the action and
 * clears CurrentTurnPlayer. GetCommunityCards and UpdateWinRatio read the community slots that
 * NotifyCommunityCards fills, five slots per run-it-multiple-times stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using Weltador.Common;
using Weltador.Holdem.Elements.Cards;
using Norsatix.Services.Protocol.GameTable;
using UniRx;
using UnityEngine;

namespace Assets.TableData
{
    public partial class ClientGameTable : MonoBehaviour
    {
        /// <summary>
        /// Handles one of two payload forms: with Player set, that player's cards are revealed face
        /// up; with only DealtPlayers set, every other dealt seat gets face-down backs. The deal
        /// sound plays in both forms, and also when neither form is present.
        /// </summary>
        private void NotifyHoleCards(NotifyTableHoleCardsParameter param)
        {
            // A notification that has no recipient identity is ignored entirely, with no sound.
            if (param.TableUserId == null)
            {
                return;
            }

            if (param.Player != null)
            {
                TablePlayerViewModel playerViewModel = GetPlayer(param.Player.UserId);
                if (playerViewModel == null)
                {
                    return;
                }

                // Indexes PocketCardViewModels by the position in param.Cards, so the player view
                // must hold at least as many pocket slots as cards are sent.
                for (int i = 0; i < param.Cards.Count; i++)
                {
                    playerViewModel.PocketCardViewModels[i].ShowCard.Value = CardViewModel.ShowCardStyle.Dealing;
                    playerViewModel.PocketCardViewModels[i].Card.Value = param.Cards[i];
                }

                // Counting is skipped while catching up, so hands replayed from history do not add
                // to the played-hand count.
                if (!TableViewModel.IsCatchingUp.Value)
                {
                    playerViewModel.PlayHandCount.Value++;
                }
            }
            else if (param.DealtPlayers != null)
            {
                foreach (Guid playerId in param.DealtPlayers)
                {
                    // The recipient is skipped here because that seat receives its own cards
                    // through the Player form of this notification.
                    if (playerId.Equals(param.TableUserId.TargetUserId))
                    {
                        continue;
                    }

                    TablePlayerViewModel playerViewModel = GetPlayer(playerId);
                    if (playerViewModel == null) continue;

                    // Fills HoleCardCount slots with card backs, so the number of backs follows
                    // the game variant and not the size of any payload.
                    for (int i = 0; i < playerViewModel.HoleCardCount; i++)
                    {
                        playerViewModel.PocketCardViewModels[i].Card.Value = Card.Back;
                    }
                }

                // Uses a delay argument of 1, or 0 while catching up, so replayed deals are
                // processed without waiting.
                DelayNetworkTask(TableViewModel.IsCatchingUp.Value ? 0 : 1,
                    null);
            }

            PlaySound(SoundType.DealCard);
        }

        /// <summary>
        /// Turns on the show/muck prompt for the local player, unless the table is replaying
        /// history, the player sits out of a tourney or sit-and-go, or the player is not in the
        /// hand.
        /// </summary>
        private void NotifyShowMuck(NotifyTableShowMuckParameter param)
        {
            if (TableViewModel.IsCatchingUp.Value)
            {
                return;
            }

            Assets.Scripts.GameDataModels.Table.TablePlayerViewModel localPlayer = GetLocalPlayer();
            if ((TableViewModel.IsTourney || TableViewModel.IsSitAndGo) && localPlayer != null && localPlayer.IsTourneySitOut)
            {
                return;
            }

            // Any open run-it-multiple-times dialog is closed before the hand-end checks below,
            // even when the prompt itself is not shown.
            if (TableViewModel.IsRITTDialogShowUp.Value)
            {
                TableViewModel.IsRITTDialogShowUp.Value = false;
            }

            if (!TableActionViewModel.IsPlaying)
            {
                return;
            }

            TableActionViewModel.ShowMuckActiveShow.Value = true;

            // SetValueAndForceNotify makes subscribers fire even when the value is already null,
            // so turn indicators are cleared reliably.
            TableActionViewModel.CurrentTurnPlayer.SetValueAndForceNotify(null);
        }

        /// <summary>
        /// Marks the seat named by SeatIndex as the player to act and resets its timers. Then it
        /// takes one of two paths: if the local player cannot act now, it sets up only the
        /// pre-action (reserve) panel; otherwise it fills the action buttons and the bet range from
        /// the server's limits.
        /// </summary>
        private void NotifyAskAction(NotifyTableAskActionParameter param)
        {
            TablePlayerViewModel turnPlayer = GetPlayerBySeat((int)param.SeatIndex);
            TablePlayerViewModel localPlayer = GetLocalPlayer();

            if (turnPlayer == null)
            {
                return;
            }

            // Compares the hero's id with the turn player's id, so the flag is true exactly when
            // the request targets this client.
            TableActionViewModel.LocalTurnToAct.Value =
                ManageObjectFacade.HeroModel.UserId.Equals(turnPlayer.UserId.Value);

            turnPlayer.ActionAskedTime = param.AskedTime;
            // A negative betting time from the server is stored as zero.
            turnPlayer.BettingTime = param.BettingTime <= 0 ? 0 : param.BettingTime;
            turnPlayer.SandGlassTime = param.SandGlassTime;
            turnPlayer.Tick.Value = 0.0f;
            turnPlayer.IsRecoveryTimeBank = false;

            turnPlayer.IsTurnToAct.SetValueAndForceNotify(true);
            turnPlayer.LastAction.Value = LastActionStatus.None;

            // Reference comparison: the local player is the turn player only if both lookups
            // returned the same view-model object.
            if (localPlayer == null ||
                (object)localPlayer != (object)turnPlayer ||
                localPlayer.IsAllIn.Value ||
                !TableActionViewModel.IsPlaying ||
                turnPlayer.IsFolded.Value ||
                TableViewModel.ShowdownStarted.Value)
            {
                if (localPlayer != null &&
                    !localPlayer.IsAllIn.Value &&
                    !localPlayer.IsFolded.Value &&
                    TableActionViewModel.IsPlaying)
                {
            
                    // Reserve options are chosen from bet piles. For example, if the turn player
                    // has 50 in front and CallAmount is 0, callAmount is 50; a local pile of 50
                    // gives FoldToAnyBet, and a local pile of 20 gives Fold.
                    long localPlayerBetPileAmount = localPlayer.BetPileViewModel.Amount.Value;
                    long turnPlayerBetPileAmount = turnPlayer.BetPileViewModel.Amount.Value;
                    long callAmount = turnPlayerBetPileAmount + param.CallAmount;

                    // The reserve panel appears while an action round is still open or a reserved
                    // action is pending, and never for a sitting-out player.
                    if ((!TableActionViewModel.IsActionEnd ||
                         TableActionViewModel.ReservedAction != ActionType.Unknown) &&
                        localPlayer.IsSitOut.Value.Equals(false))
                    {
                        TableActionViewModel.IsReserveActionShow = true;
                    }
                    else
                    {
                        TableActionViewModel.IsReserveActionShow = false;
                    }

                    if (localPlayerBetPileAmount >= callAmount)
                    {
                        TableActionViewModel.ReserveActionStatus = ReserveActionStatus.FoldToAnyBet;
                    }
                    else
                    {
                        TableActionViewModel.ReserveActionStatus = ReserveActionStatus.Fold;
                    }
                }
                else
                {
                    TableActionViewModel.IsReserveActionShow = false;
                }


                TableActionViewModel.CurrentTurnPlayer.Value = turnPlayer;
                return;
            }

            // For the local player, SHOWDOWN tables offer only fold and all-in-or-fold. Other
            // tables read AvailableActionTypes as a bit mask: bit 1 check, bit 2 call, bit 3 bet,
            // bit 4 raise, bit 5 fold.
            if (turnPlayer.IsLocalPlayer.Value)
            {
                if (TableViewModel.TableType.GameBuyInType == GameBuyInType.SHOWDOWN)
                {
                    TableActionViewModel.CheckVisibility = false;
                    TableActionViewModel.CallVisibility = false;
                    TableActionViewModel.BetVisibility = false;
                    TableActionViewModel.RaiseVisibility = false;

                    TableActionViewModel.FoldVisibility = true;
                    TableActionViewModel.AllOrFoldAllInVisibility = true;
                }
                else
                {
                    TableActionViewModel.FoldVisibility = (((param.AvailableActionTypes >> 5) & 1) != 0);
                    TableActionViewModel.CheckVisibility = (((param.AvailableActionTypes >> 1) & 1) != 0);
                    TableActionViewModel.CallVisibility = (((param.AvailableActionTypes >> 2) & 1) != 0);
                    TableActionViewModel.BetVisibility = (((param.AvailableActionTypes >> 3) & 1) != 0);
                    TableActionViewModel.RaiseVisibility = (((param.AvailableActionTypes >> 4) & 1) != 0);
                    TableActionViewModel.AllOrFoldAllInVisibility = false;
                }
                TableActionViewModel.LastActionId = param.ActionId;

                TableActionViewModel.TotalPot = TableViewModel.TotalPot.Value;
                TableActionViewModel.AmountToCall = param.CallAmount;
                TableActionViewModel.CommittedAmount = param.CommittedAmount;

                TableActionViewModel.BigBlind = param.BigBlind;
                TableActionViewModel.SmallBlind = param.SmallBlind;

                // Bet limits are totals for the street. For example, committed 100, call 200, min
                // bet 400 and max bet 2000 give a range of 700 to 2300.
                long minimumBetAmount = param.CommittedAmount + param.CallAmount + param.MinBetAmount;
                long maximumBetAmount = param.CommittedAmount + param.CallAmount + param.MaxBetAmount;
                // On SHOWDOWN or dump tables the minimum is pinned to the maximum. When neither
                // bet nor raise is allowed, the maximum, the slider value and the input all
                // collapse to the plain call total (committed plus call); otherwise they sit at
                // the maximum.
                if (TableViewModel.TableType.GameBuyInType == GameBuyInType.SHOWDOWN ||
                    TableViewModel.IsDumpTable)
                {
                    bool isBetAvailable = (((param.AvailableActionTypes >> 3) & 1) != 0);
                    bool isRaiseAvailable = (((param.AvailableActionTypes >> 4) & 1) != 0);
                    bool isBetOrRaiseAvailable = !isBetAvailable && !isRaiseAvailable;
                    long callValue = param.CommittedAmount + param.CallAmount;
                    TableActionViewModel.MinBetAmount = maximumBetAmount;
                    TableActionViewModel.MaxBetAmount = isBetOrRaiseAvailable ? callValue : maximumBetAmount;
                    TableActionViewModel.BetAmount.Value = isBetOrRaiseAvailable ? callValue : maximumBetAmount;
                    TableActionViewModel.BetUserInputAmount = isBetOrRaiseAvailable ? callValue : maximumBetAmount;
                }
                else
                {
                    TableActionViewModel.MinBetAmount = minimumBetAmount;
                    TableActionViewModel.MaxBetAmount = maximumBetAmount;
                    TableActionViewModel.BetAmount.Value = param.CallAmount;
                    TableActionViewModel.BetUserInputAmount = minimumBetAmount;
                }

                // A reserved fold with nothing to call stays shown, because folding is not forced
                // when checking is free; any other reserved action is cleared now that the real
                // turn has arrived.
                if (TableActionViewModel.ReservedAction != ActionType.Unknown)
                {
                    if (!(TableActionViewModel.ReservedAction == ActionType.Fold &&
                          param.CallAmount.Equals(0)))
                    {
                        TableActionViewModel.ReserveActionStatus = ReserveActionStatus.Unknown;
                        TableActionViewModel.IsReserveActionShow = false;
                    }
                }
                else
                {
                    TableActionViewModel.IsReserveActionShow = false;
                }

                TableActionViewModel.CurrentStateActionCount++;

                // Automatic play runs only in the editor or against a non-live service, and only
                // when the table menu's auto-play switch is on.
                if ((Application.isEditor || !NonMonoInstance<ServiceProvider>.Instance.IsLive)
                    && TableMenuMediator.IsAutoPlay)
                {
                    StartCoroutine(TemporaryAutoAction(param));
                }

                // Marks the action round as closed for the local player. An opponent's bet or
                // raise in NotifyAction reopens it, which brings the reserve panel back.
                TableActionViewModel.IsActionEnd = true;
            }

            TableActionViewModel.CurrentTurnPlayer.Value = turnPlayer;
        }

        /// <summary>
        /// Coroutine that picks and sends an action for the local player after half a second, using
        /// the same action bit mask as the button setup in NotifyAskAction.
        /// </summary>
        public IEnumerator TemporaryAutoAction(NotifyTableAskActionParameter param)
        {
            yield return new WaitForSeconds(0.5f);

            bool canCheck = (((param.AvailableActionTypes >> 1) & 1) != 0);
            bool canBet = (((param.AvailableActionTypes >> 3) & 1) != 0);
            bool canCall = (((param.AvailableActionTypes >> 2) & 1) != 0);
            bool canRaise = (((param.AvailableActionTypes >> 4) & 1) != 0);

            ActionType action = ActionType.Unknown;
            // Next(99) returns a value from 0 to 98. The same value decides the action and later
            // scales the bet size.
            var rand = new System.Random(DateTime.UtcNow.Millisecond).Next(99);

            // 7% raise
            if (canRaise && rand >= 0 && rand < 7)
            {
                action = ActionType.Raise;
            }

            // 7% bet
            if (canBet && rand >= 0 && rand < 7)
            {
                action = ActionType.Bet;
            }

            // 7% call
            if (canCall && action == ActionType.Unknown && rand >= 0 && rand < 7)
            {
                // On SHOWDOWN tables a call is taken on the roll only when it exceeds the big
                // blind; otherwise the later steps choose.
                if (TableViewModel.TableType.GameBuyInType != GameBuyInType.SHOWDOWN ||
                    param.CallAmount > param.BigBlind)
                {
                    action = ActionType.Call;
                }
            }

            // Check is preferred whenever it is allowed and nothing was chosen above.
            if (canCheck && action == ActionType.Unknown && rand >= 0 && rand < 100)
            {
                action = ActionType.Check;
            }

            // default is call
            if (action == ActionType.Unknown)
            {
                action = ActionType.Call;
            }

            var refParam = param;
            var refTableUserId = refParam.TableUserId;
            var refAction = action;
            var refCurrentGameId = param.GameId;
            var refUserId = LocalPlayerUserId;
            var refAmount = refParam.CallAmount;

            if (refAction == ActionType.Raise || refAction == ActionType.Bet)
            {
                // Scales the minimum bet by half the roll and clamps it to the server's range. For
                // example, MinBetAmount 100 and roll 4 give 200, while rolls below 2 are raised
                // back to 100.
                long betSize = (long)Mathf.Clamp((refParam.MinBetAmount *  (rand / 2f)), refParam.MinBetAmount, refParam.MaxBetAmount);
                if (TableViewModel.TableType.GameBuyInType == GameBuyInType.SHOWDOWN)
                {
                    betSize = refParam.MaxBetAmount;
                }
                // The amount sent is a total: call plus already committed plus bet size, matching
                // the totals used for the slider in NotifyAskAction.
                refAmount += refParam.CommittedAmount + betSize;
            }

            SendAction(refAction, refAmount);

            yield break;
        }

        /// <summary>
        /// Applies a completed action to the acting player's stack, bet pile and status, updates
        /// the pot, adjusts the reserve panel, and ends the turn by clearing CurrentTurnPlayer.
        /// </summary>
        private void NotifyAction(NotifyTableActionParameter param)
        {
            TablePlayerViewModel turnPlayer = GetPlayer(param.UserId);
            if (turnPlayer == null)
            {
                return;
            }

            bool isLocalPlayer = turnPlayer.IsLocalPlayer.Value;

            turnPlayer.IsTurnToAct.SetValueAndForceNotify(false);

            switch (param.ActionType)
            {
                case ActionType.Fold:

                    // The last-action label is set only for other players; the local player's own
                    // action is not labeled here.
                    if (!isLocalPlayer)
                    {
                        turnPlayer.LastAction.Value = LastActionStatus.Fold;
                    }

                    // On a live fold, the stack change for the hand is added to ChangeAmount. For
                    // example, a start of 1000 and a stack of 700 add -300.
                    if (!TableViewModel.IsCatchingUp.Value &&
                        turnPlayer.GameStartAmount > 0)
                    {
                        turnPlayer.ChangeAmount += (turnPlayer.Stack.Value - turnPlayer.GameStartAmount);
                    }
                    turnPlayer.IsFolded.Value = true;
                    UpdateTotalPot();

                    if (isLocalPlayer)
                    {
                        TableActionViewModel.IsReserveActionShow = false;
                    }

                    break;

                case ActionType.Check:
                    if (!isLocalPlayer)
                    {
                        turnPlayer.LastAction.Value = LastActionStatus.Check;
                    }
                    
                    break;

                case ActionType.Call:
                    if (!isLocalPlayer)
                    {
                        turnPlayer.LastAction.Value = LastActionStatus.Call;
                    }
                    
                    // A call moves ActionAmount from the stack onto the existing bet pile.
                    turnPlayer.Stack.Value -= param.ActionAmount;
                    turnPlayer.BetPileViewModel.Amount.Value += param.ActionAmount;
                    UpdateTotalPot();
                    
                    if (isLocalPlayer)
                    {
                        TableActionViewModel.ReserveActionStatus = ReserveActionStatus.FoldToAnyBet;
                    }

                    break;

                case ActionType.Bet:
                    if (!isLocalPlayer)
                    {
                        turnPlayer.LastAction.Value = LastActionStatus.Bet;
                    }

                    turnPlayer.Stack.Value -= param.ActionAmount;
                    // A bet replaces the bet pile with ActionAmount instead of adding to it, while
                    // the stack still drops by that amount.
                    turnPlayer.BetPileViewModel.Amount.Value = param.ActionAmount;
                    UpdateTotalPot();

                    if (!isLocalPlayer)
                    {
                        TableActionViewModel.ReserveActionStatus = ReserveActionStatus.Fold;
                        TableActionViewModel.IsActionEnd = false;
                    }

                    break;
                case ActionType.Raise:
                    if (!isLocalPlayer)
                    {
                        turnPlayer.LastAction.Value = LastActionStatus.Raise;
                    }
               
                    // A raise takes the stack from the server's Balance and the pile from
                    // ActionAmount, rather than subtracting.
                    turnPlayer.Stack.Value = param.Balance;
                    turnPlayer.BetPileViewModel.Amount.Value = param.ActionAmount;
                    UpdateTotalPot();

                    // An opponent's bet or raise resets the local reserve choice to Fold and
                    // reopens the action round.
                    if (!isLocalPlayer)
                    {
                        TableActionViewModel.ReserveActionStatus = ReserveActionStatus.Fold;
                        TableActionViewModel.IsActionEnd = false;
                    }

                    break;
                default:
                    break;
            }

            // The reserve panel is hidden after the local player acts on the river, or when at
            // most one seated, unfolded, playing player remains.
            if ((isLocalPlayer && TableViewModel.CurrentRound.Value.Equals("river")) ||
                PlayerViewModels.Count(model => model.HasPlayer && !model.IsFolded.Value && model.PlayerStatus.Value == GamePlayerStatus.Playing) <= 1)
            {
                TableActionViewModel.IsReserveActionShow = false;
            }
                

            if (!isLocalPlayer)
            {
                PlayActionSound(param.ActionType, turnPlayer.IsAllIn.Value);
            }

            TableActionViewModel.CurrentTurnPlayer.SetValueAndForceNotify(null);
        }

        /// <summary>
        /// Places the dealt community cards for the current street into the slot block of the
        /// current stage (RITTStage mod 3), five slots per stage: three flop, one turn, one river.
        /// For example, stage 1 uses slots 5–7, 8 and 9.
        /// </summary>
        private void NotifyCommunityCards(NotifyTableCommunityCardsParameter param)
        {
            int stage = 0;
            if (TableViewModel.IsRITTHand.Value)
            {
                stage = TableViewModel.RITTStage.Value;
            }

            switch (TableViewModel.CurrentRound.Value)
            {
                case "pre-flop":
                case "flop":
                    // On pre-flop, cards are placed only for OFC_NLH SHOWDOWN tables, which reveal
                    // the flop cards during the pre-flop round.
                    if (TableViewModel.CurrentRound.Value.Equals("flop") ||
                        (TableViewModel.TableType.GameType == GameType.OFC_NLH &&
                         TableViewModel.TableType.GameBuyInType == GameBuyInType.SHOWDOWN))
                    {
                        switch (TableViewModel.RITTStage.Value % 3)
                        {
                            case 0:
                                TableViewModel.CommunityCardViewModels[0].Card.Value = param.Cards.ElementAt(0);
                                TableViewModel.CommunityCardViewModels[1].Card.Value = param.Cards.ElementAt(1);
                                TableViewModel.CommunityCardViewModels[2].Card.Value = param.Cards.ElementAt(2); 
                                break;
                            case 1:
                                TableViewModel.CommunityCardViewModels[5].Card.Value = param.Cards.ElementAt(0);
                                TableViewModel.CommunityCardViewModels[6].Card.Value = param.Cards.ElementAt(1);
                                TableViewModel.CommunityCardViewModels[7].Card.Value = param.Cards.ElementAt(2); 
                                break;
                            case 2:
                                TableViewModel.CommunityCardViewModels[10].Card.Value = param.Cards.ElementAt(0);
                                TableViewModel.CommunityCardViewModels[11].Card.Value = param.Cards.ElementAt(1);
                                TableViewModel.CommunityCardViewModels[12].Card.Value = param.Cards.ElementAt(2);
                                break;
                            default:
                                break;
                        }

                        PlaySound(SoundType.FlopCardOpen);
                    }

                    break;
                case "turn":
                    switch (TableViewModel.RITTStage.Value % 3)
                    {
                        case 0:
                            TableViewModel.CommunityCardViewModels[3].Card.Value = param.Cards.ElementAt(0);
                            break;
                        case 1:
                            TableViewModel.CommunityCardViewModels[8].Card.Value = param.Cards.ElementAt(0);
                            break;
                        case 2:
                            TableViewModel.CommunityCardViewModels[13].Card.Value = param.Cards.ElementAt(0);
                            break;
                        default:
                            break;
                    }

                    PlaySound(SoundType.TurnRiveropen);
                    break;
                case "river":
                    switch (TableViewModel.RITTStage.Value % 3)
                    {
                        case 0:
                            TableViewModel.CommunityCardViewModels[4].Card.Value = param.Cards.ElementAt(0);
                            break;
                        case 1:
                            TableViewModel.CommunityCardViewModels[9].Card.Value = param.Cards.ElementAt(0);
                            break;
                        case 2:
                            TableViewModel.CommunityCardViewModels[14].Card.Value = param.Cards.ElementAt(0);
                            break;
                        default:
                            break;
                    }

                    // After the river of a showdown, winning-hand highlights run on a two-second
                    // timer, and only when more than one live contender remains. AddTo ties the
                    // timer subscription to this game object.
                    if (TableViewModel.ShowdownStarted.Value)
                    {
                        // Show player's best hand after some time passed since all-in runouts is finished
                        int validPlayerCount = PlayerViewModels.Count(model => model.HasPlayer && !model.IsPlayerSitOut && !model.IsWaiting.Value && !model.IsFolded.Value);
                        if (validPlayerCount > 1)
                        {
                            Observable.Timer(TimeSpan.FromSeconds(2)).Subscribe(_ =>
                            {
                                foreach (var playerViewModel in PlayerViewModels)
                                {
                                    HandleShowdownEventHighlightCards(playerViewModel.PlayerId);                                
                                }
                            }).AddTo(gameObject);
                        }
                    }
                    PlaySound(SoundType.TurnRiveropen);
                    break;
            }

            // After a run-it-multiple-times river the stage advances, so the next runout fills the
            // next five-slot block. Stage 0 becomes 1, 1 becomes 2, and 2 stays 2.
            if (TableViewModel.CurrentRound.Value.Equals("river") && TableViewModel.IsRITTHand.Value)
            {
                TableViewModel.RITTStage.Value = TableViewModel.RITTStage.Value == 2 ? TableViewModel.RITTStage.Value : TableViewModel.RITTStage.Value + 1;
            }
        }

        /// <summary>
        /// Collects the valid community cards of a stage and every unfolded valid pocket card into
        /// one flat list, then passes both, with the variant's hole-card count, to
        /// GetWinPercentage.
        /// </summary>
        private void UpdateWinRatio(TableViewModel model, int? rittStage = null)
        {
            List<Card> community = GetCommunityCards(rittStage).Where(e=>e.Card.Value.IsValid()).Select(e=>e.Card.Value).ToList();

            List<Card> retVal = new List<Card>();

            foreach (var player in PlayerViewModels)
            {
                IEnumerable<Card> cards = player.PocketCardViewModels.Where(e=>e.Card.Value.IsValid() && !e.IsFolded).Select(e=>e.Card.Value);
                retVal.AddRange(cards.ToList());
            }

            try {
                double[] scores = GetWinPercentage(community, retVal, model.HoleCardCount);
                if (scores == null)
                    return;
                int scoreInd = 0;
                // Scores are matched to players by order: each dealt, unfolded player holding a
                // valid card takes the next score. An index error leaves the ratios assigned so
                // far in place.
                foreach (TablePlayerViewModel player in PlayerViewModels.Where(e=>e.IsDealt && !e.IsFolded.Value)) {
                    bool hasHoleCard = player.PocketCardViewModels.Any(e => e.Card.Value.IsValid());
                    if (hasHoleCard) {
                        player.WinRatio = scores[scoreInd];
                        scoreInd += 1;
                    }
                }
            } catch (IndexOutOfRangeException) {
            }
        }

        /// <summary>
        /// Returns the community slots visible on the current street for one stage block. For
        /// example, with stage 1 on the river it returns slots 5–9.
        /// </summary>
        public IList<CardViewModel> GetCommunityCards(int? rittStage = null)
        {
            int stage = rittStage != null ? rittStage.Value : TableViewModel.RITTStage.Value%3;
            var cardViewModels = TableViewModel.CommunityCardViewModels.Skip(5*stage).Take(3).ToList();
            CardViewModel firstCards = cardViewModels.FirstOrDefault();
            // If the stage's flop slots are missing, the first block's flop is used instead.
            if (firstCards == null || firstCards.Card == null)
            {
                cardViewModels = TableViewModel.CommunityCardViewModels.Take(3).ToList();
            }

            // An empty round name, or the flop, returns only the three flop slots. The round name
            // is compared in lower case here.
            if (string.IsNullOrEmpty(TableViewModel.CurrentRound.Value))
            {
                return cardViewModels;
            }

            if (TableViewModel.CurrentRound.Value.ToLower().Equals("flop"))
            {
                return cardViewModels;
            }

            var cardViewModelsTurn = TableViewModel.CommunityCardViewModels.Skip(5*stage+3).FirstOrDefault();
            // The turn slot falls back to slot 3. The river slot below has no fallback.
            if (cardViewModelsTurn == null || cardViewModelsTurn.Card == null)
            {
                cardViewModelsTurn = TableViewModel.CommunityCardViewModels.Skip(3).FirstOrDefault();
            }
            cardViewModels.Add(cardViewModelsTurn);

            if (TableViewModel.CurrentRound.Value.ToLower().Equals("turn"))
            {
                return cardViewModels;
            }

            var cardViewModelsRiver = TableViewModel.CommunityCardViewModels.Skip(5*stage+3+1).FirstOrDefault();
            cardViewModels.Add(cardViewModelsRiver);

            return cardViewModels;
        }
    }
}
