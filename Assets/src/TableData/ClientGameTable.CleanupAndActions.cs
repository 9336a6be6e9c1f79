/*
 * Resets the table's view models between hands and at full cleanup, and sends the local player's
 * betting actions while updating the local display ahead of the server. It also reserves seats,
 * buffers voice-chat packets and opens the buy-in popup. CleanupTable clears the table flags and
 * then runs the player, RITT, pot and community-card resets before clearing chips. SendAction
 * plays sounds through PlayActionSound and PlaySound, and PlaySound stays silent while the table
 * is catching up. Voice packets collect per user in _recieveVoicePacketList until an End batch
 * turns them into one bubble message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.Services.HealthCheck;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Util;
using Assets.TableData.ChipManager;
using UniRx;
using UnityEngine;
using Assets.Scripts.Common;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using Weltador.Holdem.Elements.Cards;
using Random = UnityEngine.Random;

namespace Assets.TableData
{
    public partial class ClientGameTable : MonoBehaviour
    {
        /// <summary>
        /// Empties every bet pile, then moves each pot's AlternativeAmount into its shown Amount.
        /// Pots whose AlternativeAmount is zero keep their current Amount. For example, a pot
        /// showing 300 with AlternativeAmount 500 ends up showing 500, and its AlternativeAmount
        /// becomes 0.
        /// </summary>
        private void CleanupTableForNewRound(bool ignoreProperties = false)
        {
            foreach (var playerViewModel in PlayerViewModels)
            {
                playerViewModel.BetPileViewModel.Amount.Value = 0;
                playerViewModel.BetPileViewModel.ReserveBetAmount.Value = 0;
            }

            // The filter is turned into a list before the loop because the loop zeroes the same
            // field the filter tests.
            var pots = TableViewModel.PotViewModels.Where(pot => pot.AlternativeAmount > 0).ToList();
            foreach (var pot in pots)
            {
                pot.Amount.Value = pot.AlternativeAmount;
                pot.AlternativeAmount = 0;
            }

            // Counts only pots with a positive Amount after the moves above. For example, amounts
            // 500, 0 and 120 give a count of 2. UpdateTotalPot is called only after this count is
            // set.
            TableViewModel.TotalPotCount.Value = (uint)TableViewModel.PotViewModels.Count(pot => pot.Amount.Value > 0);
            UpdateTotalPot();
        }


        /// <summary>
        /// Full reset of the table display. The flags are cleared first, then players, RITT state,
        /// pots and community cards, and chips last. AnteAmount is zeroed so the next hand starts
        /// without an ante.
        /// </summary>
        public void CleanupTable()
        {
            TableViewModel.CardRunStarted = false;
            TableViewModel.ShowWinRatio.Value = false;
            TableViewModel.ShowdownStarted.Value = false;
            TableViewModel.CollectPiles.Value = false;
            TableViewModel.RabbitCardActiveShow.Value = false;
            TableViewModel.CardRankActiveShow.Value = false;
            TableViewModel.IsTalbeWinStatus.Value = false;

            TableViewModel.CardEffectActiveShow.Value = false;
            TableViewModel.RefreshCommunityCardMadeEffect.Value = false;
            TableViewModel.RefreshHoleCardMadeEffect.Value = false;
            TableViewModel.CardMadeEffectActiveHide.Value = false;

            // CurrentGameId is zeroed in CleanupTablePot, so SendAction calls made after this send
            // game id 0 until a new id is set.
            CleanupPlayers();
            CleanupRITTTable();
            CleanupTablePot();
            CleanupTableCommunityCards();
            TableViewModel.HighlightCardPlayerList = null;
            _clientGameTableChipManager.CleanupChips();
            TableActionViewModel.AnteAmount = 0;
        }

        private void CleanupPlayers()
        {
            // The winner display timer may not exist yet, so it is stopped only when set.
            if (_showWinnerTime != null)
            {
                _showWinnerTime.Stop();
            }

            PlayerViewModels.ForEach(model =>
            {
                // Forced notify makes subscribers react even when the value is already false, so
                // any turn display is cleared.
                model.IsTurnToAct.SetValueAndForceNotify(false);
                model.IsDealer.Value = false;
                model.IsAllIn.Value = false;
                model.WinRatio = 0;
                model.IsDealt = false;
                model.IsFolded.Value = false;
                model.ShowWinner.Value = false;
                model.ShowCard.Value = false;
                model.BetPileViewModel.Cleanup();
                model.LastAction.Value = LastActionStatus.None;
                model.PocketCardViewModels.ForEach(cardModel =>
                {
                    // Pocket cards go back to the Dealing style with no card, so the next hand's
                    // deal starts from empty slots.
                    cardModel.ShowCard.Value = CardViewModel.ShowCardStyle.Dealing;
                    cardModel.State = CardViewModel.CardState.Normal;
                    cardModel.IsShaded.Value = false;
                    cardModel.Card.Value = null;
                });
                // IsWinner is a plain field, unlike ShowWinner above, so clearing it notifies no
                // one.
                model.IsWinner = false;

            });
        }

        private void CleanupRITTTable()
        {
            // Clears every RITT flag and counter so no RITT dialog or stage carries into the next
            // hand.
            TableViewModel.IsRITTDialogShowUp.Value = false;
            TableViewModel.CanDecideRITT.Value = false;
            TableViewModel.IsRITTHand.Value = false;
            TableViewModel.RITTStart.Value = 0;
            TableViewModel.RITTStage.Value = 0;
        }

        private void CleanupTablePot()
        {
            // Only the game id and pot count are reset here. Pot amounts are handled in
            // CleanupTableForNewRound.
            TableViewModel.CurrentGameId.Value = 0;
            TableViewModel.TotalPotCount.Value = 0;
        }

        private void CleanupTableCommunityCards()
        {
            TableViewModel.CommunityCardViewModels.ForEach(model =>
            {
                model.IsShaded.Value = false;
                // Community cards are set to Card.Back rather than to null, unlike pocket cards,
                // so they show face down.
                model.Card.Value = Card.Back;
            });
            TableMediator.CleanupCommunityCards();
        }

        /// <summary>
        /// Nothing is sent when there is no LastActionId. All-in means the chips added reach the
        /// stack. For example, with 200 already in the pile, a stack of 800 and an amount of 1000,
        /// 1000 - 200 = 800 &gt;= 800, so the action is all-in. Any exception is caught and
        /// dropped, and steps already done stay done.
        /// </summary>
        private void SendAction(ActionType actionType, long amount = 0)
        {
            if (!TableActionViewModel.LastActionId.HasValue)
                return;
            try
            {
                // The local turn flag is cleared before sending, so the action controls are
                // disabled right away.
                TableActionViewModel.LocalTurnToAct.Value = false;
                _tableProtocolSender.DoAction(TableActionViewModel.LastActionId.Value, actionType, TableViewModel.CurrentGameId.Value, TableViewModel.TableId, ManageObjectFacade.HeroModel.UserId, amount);
                var isAllIn = amount - LocalPlayerViewModel.Value.BetPileViewModel.Amount.Value >= LocalPlayerViewModel.Value.Stack.Value;

                PlayActionSound(actionType, isAllIn);

                LocalPlayerViewModel.Value.IsTurnToAct.SetValueAndForceNotify(false);


                // Each case shows a LastAction status after 0.2 s when a reserved action is set,
                // and at once otherwise. Call, Bet and Raise show AllIn instead when isAllIn is
                // true. Fold, Check and other types leave ReserveBetAmount unchanged.
                switch (actionType)
                {
                    case ActionType.Fold:
                        LocalPlayerViewModel.Value.LastAction
                            .DelayValue(TableActionViewModel.ReservedAction != ActionType.Unknown ? 0.2f : 0f, LastActionStatus.Fold);
                        break;
                    case ActionType.Check:
                        LocalPlayerViewModel.Value.LastAction
                            .DelayValue(TableActionViewModel.ReservedAction != ActionType.Unknown ? 0.2f : 0f, LastActionStatus.Check);
                        break;
                    case ActionType.Call:
                        if (isAllIn)
                            LocalPlayerViewModel.Value.LastAction
                            .DelayValue(TableActionViewModel.ReservedAction != ActionType.Unknown ? 0.2f : 0f, LastActionStatus.AllIn);
                        else
                           LocalPlayerViewModel.Value.LastAction
                            .DelayValue(TableActionViewModel.ReservedAction != ActionType.Unknown ? 0.2f : 0f, LastActionStatus.Call);
                        LocalPlayerViewModel.Value.BetPileViewModel.ReserveBetAmount.Value = amount;
                        break;
                    case ActionType.Bet:
                        if (isAllIn)
                            LocalPlayerViewModel.Value.LastAction
                            .DelayValue(TableActionViewModel.ReservedAction != ActionType.Unknown ? 0.2f : 0f, LastActionStatus.AllIn);
                        else
                            LocalPlayerViewModel.Value.LastAction
                            .DelayValue(TableActionViewModel.ReservedAction != ActionType.Unknown ? 0.2f : 0f, LastActionStatus.Bet);
                        LocalPlayerViewModel.Value.BetPileViewModel.ReserveBetAmount.Value = amount;
                        break;
                    case ActionType.Raise:
                        if (isAllIn)
                            LocalPlayerViewModel.Value.LastAction
                            .DelayValue(TableActionViewModel.ReservedAction != ActionType.Unknown ? 0.2f : 0f, LastActionStatus.AllIn);
                        else
                            LocalPlayerViewModel.Value.LastAction
                            .DelayValue(TableActionViewModel.ReservedAction != ActionType.Unknown ? 0.2f : 0f, LastActionStatus.Raise);
                        // Raise reserves only the chips added on top of the pile. For example,
                        // raising to 1000 with 200 already in the pile reserves 800. Call and Bet
                        // reserve the whole amount.
                        LocalPlayerViewModel.Value.BetPileViewModel.ReserveBetAmount.Value = amount - LocalPlayerViewModel.Value.BetPileViewModel.Amount.Value;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Picks the lowest-index seat without a player. The seat number sent is that seat's
        /// position in PlayerViewModels. When every seat is taken, nothing is sent.
        /// </summary>
        private void AutoReserveSeat()
        {
            var firstAvailable = PlayerViewModels.FirstOrDefault(model => model.HasPlayer == false);

            if (firstAvailable != null)
                _tableProtocolSender.ReserveSeat(TableViewModel.TableId, LocalPlayerUserId, PlayerViewModels.IndexOf(firstAvailable));
        }

        /// <summary>
        /// Call, Bet and Raise play their action sound and then an all-in voice when isAllin is
        /// true. Fold and Check ignore isAllin. Other action types play nothing.
        /// </summary>
        private void PlayActionSound(ActionType actionType, bool isAllin = false)
        {
            switch (actionType)
            {
                case ActionType.Fold:
                    PlaySound(SoundType.Fold);
                    break;
                case ActionType.Check:
                    PlaySound(SoundType.Check);
                    break;
                case ActionType.Call:
                    PlaySound(SoundType.Call);
                    if (isAllin)
                        PlaySound(VoiceType.VoiceAllin);
                    break;
                case ActionType.Bet:
                    PlaySound(SoundType.BetRaise);
                    if (isAllin)
                        PlaySound(VoiceType.VoiceAllin);
                    break;
                case ActionType.Raise:
                    PlaySound(SoundType.BetRaise);
                    if (isAllin)
                        PlaySound(VoiceType.VoiceAllin);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// While IsCatchingUp is true, every sound is skipped, so replayed events stay silent.
        /// </summary>
        private void PlaySound(Enum soundType)
        {
            if (!this.TableViewModel.IsCatchingUp.Value)
            {
                ManageObjectFacade.SoundManager.PlaySound(soundType, TableViewModel.SoundGroupId);
            }
        }

        /// <summary>
        /// After the End packet, the buffer is copied to an array inside a bubble message. That
        /// message is added to the table chat and pushed to the player. The buffer is then removed,
        /// so the next message starts empty.
        /// </summary>
        public void VoiceChatColletor(Guid userId, VoicePacketState voicePacketState, List<VoiceChatPacket> compressedVoiceDataList)
        {
            List<VoiceChatPacket> packets;
            // Packets are buffered per user until an End packet arrives. Middle packets with no
            // prior First still open a buffer.
            if (_recieveVoicePacketList.TryGetValue(userId, out packets) == false)
            {
                packets = new List<VoiceChatPacket>();
                _recieveVoicePacketList.Add(userId, packets);
            }

            // First discards anything left from an earlier unfinished message. A batch marked
            // First and then End in one call still works, because clearing happens before adding.
            if (voicePacketState == VoicePacketState.First)
                packets.Clear();

            packets.AddRange(compressedVoiceDataList);

            if (voicePacketState == VoicePacketState.End)
            {
                var player = GetPlayer(userId);
                // If the sender has no player view, the buffer is kept and is cleared by that
                // user's next First.
                if (player == null)
                {
                    return;
                }

                var packet = new BubbleMessageModel()
                {
                    UserId = userId,
                    IsLocal = player.IsLocalPlayer.Value,
                    SendBubbleType = SendBubbleType.Voice,
                    NickName = player.NickName.Value,
                    VoiceChatPackets = packets.ToArray()
                };
                this.TableViewModel.TableChatList.Add(packet);
                // Forced notify lets a bubble be shown again even if the same message object is
                // set twice.
                player.BubbleMessage.SetValueAndForceNotify(packet);
                _recieveVoicePacketList.Remove(userId);
            }


        }

        /// <summary>
        /// Does nothing once the local player has joined. A private table uses the member's chips,
        /// and other tables use the hero balance. At least twice the big blind is needed. The
        /// maximum is capped by the chips, or is the larger of the minimum and the chips when
        /// MaxBuyIn is -1. For example, MinBuyIn 400, MaxBuyIn 2000 and 1500 chips give a maximum
        /// of 1500. With -1 and 300 chips, the maximum is 400.
        /// </summary>
        public void OpenBuyinPopup(int seatIndex, long lastSaveBalance = 0)
        {
            if (IsLocalPlayerJoin)
                return;
            //プライベートテーブルの場合はチップが足りない手持ちチップになる
            var userChip = TableViewModel.IsPrivate ? PrivateTableViewModel.LocalMember.Value.MemberChips : ManageObjectFacade.HeroModel.Balance.Value;
            if (userChip >= TableViewModel.Stake.BigBlind * 2)
            {
                var minBuyIn = TableViewModel.Stake.MinBuyIn;
                var maxBuyIn = (TableViewModel.Stake.MaxBuyIn == -1) ? Math.Max(minBuyIn, userChip) : Math.Min(TableViewModel.Stake.MaxBuyIn, userChip);

                var buyInRequest = new PopupBuyInRequest
                {
                    TableId = TableId,
                    SeatIndex = seatIndex,
                    TableTypeId = TableViewModel.TableType.Id,
                    AutoActionFlag = AutoActionFlag.AutoBuyIn,
                    LastSaveBalance = lastSaveBalance,
                    BuyinType = UIPopupBuyIn.BuyinType.BuyIn,
                    UserBalance = userChip,
                    MinValue = minBuyIn,
                    MaxValue = maxBuyIn
                };

                //リコネ中は入室リクエストを送信しない
                if (_tableJoinRequestItem.IsRecovery)
                    return;

                // The popup waits until catching up is over. The value is checked each frame,
                // Take(1) opens only one popup, and AddTo ends the subscription when the table
                // object is destroyed.
                this.TableViewModel.IsCatchingUp.ObserveEveryValueChanged(v => v.Value)
                    .Where(v => v == false)
                    .Take(1)
                    .Subscribe(_ =>
                    {
                        this.BuyInViewModel.SetValueAndForceNotify(new BuyInViewModel()
                        {
                            Request = buyInRequest,
                            TableSender = _tableProtocolSender,
                            TableViewModel = TableViewModel
                        });
                    })
                    .AddTo(this.gameObject);
            }
            else
            {
                //ErrorNotEnoughBalance
                SystemAlert.SetMessage("AlertLabel"
                                , UnityClientError.ErrorNotEnoughBalance.FromStringTableKey()
                                , ButtonType.Ok
                                , (type, isTimeOut) => //OK button done, Close dialog
                                  {
                                      // Closing the not-enough-balance alert cancels this user's
                                      // seat reservation, so the seat is freed.
                                      _tableProtocolSender.ReserveSeatCancel(TableId, LocalPlayerUserId);
                                  })
                                .SetDialog(DialogType.Modal, gameObject);
            }
        }
    }
}
