/*
 * Handles table notifications from the game server by updating the shared view models
 * (TableViewModel, PlayerViewModels, TourneyViewModel, PrivateTableViewModel), and sometimes by
 * showing alerts or sending a reply through _tableProtocolSender. At showdown, the best hands are
 * worked out from the first request after five valid community cards exist. That result is cached
 * in TableViewModel.HighlightCardPlayerList, so later showdown calls in the same hand reuse it.
 * The run-it-three-times handlers read the table's auto-run setting and may answer the server at
 * once. Other handlers cover chat bubbles, buy-in and stake changes, tournament state, hand
 * history, private-table chips and dump-table invitations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.Util;
using Assets.TableData;
using UnityEngine;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using Weltador.Holdem.Elements;
using Weltador.Holdem.Elements.Cards;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Utility;
using Debug = Assets.Scripts.Util.Debug;

namespace Assets.TableData
{
	public partial class ClientGameTable : MonoBehaviour
	{
		/// <summary>
		/// Shades the cards that are not part of the winning hand and turns on the hand-rank
		/// display for the player taking part in the showdown.
		/// </summary>
		private void HandleShowdownEventHighlightCards(PlayerId showdowPlayerId)
		{
			// Nothing is highlighted until five valid community cards are on the board.
			if (TableViewModel.CommunityCardViewModels.Count(model => model.Card.Value.IsValid()) < 5) return;

			// The winner list is built only while it is null. Every later call in the same hand
			// reuses it, so shading is applied once.
			if (TableViewModel.HighlightCardPlayerList == null)
			{
				TableViewModel.HighlightCardPlayerList = new List<Pair<TablePlayerViewModel, HandManager>>();

				var communityCards = TableViewModel.CommunityCardViewModels.Take(5).Where(model => model.Card.Value.IsValid()).Select(model => model.Card.Value).ToList();

				if (communityCards.Count.Equals(5))
				{
					// A lower BestFiveRank is a stronger hand, so the search starts at
					// Int32.MaxValue and keeps the smallest rank seen.
					var maxPower = Int32.MaxValue;
					foreach (var playerViewModel in PlayerViewModels)
				    {
                        // Players whose pocket cards are still face down or who have folded have
                        // no hand that can be judged.
                        if (playerViewModel.PocketCardViewModels.Any(viewModel => viewModel.Card.Value.IsBack())) continue;
						if (playerViewModel.IsFolded.Value) continue;
						var cards = playerViewModel.PocketCardViewModels.Select(viewModel => viewModel.Card.Value).ToList();

						var handMan = new HandManager();
						handMan.SetCard(communityCards, cards);
						int localPower = handMan.BestFiveRank;
				        // Example: ranks 1200, 800, 800 in seat order. 1200 is added first. 800
				        // then clears the list and replaces it. The second 800 ties and is
				        // appended, leaving two winners.
				        if (maxPower.Equals(localPower))
				        {
                            TableViewModel.HighlightCardPlayerList.Add(new Pair<TablePlayerViewModel, HandManager>(playerViewModel, handMan));
				        }
                        else if (maxPower > localPower)
                        {
                            TableViewModel.HighlightCardPlayerList.Clear();
                            TableViewModel.HighlightCardPlayerList.Add(new Pair<TablePlayerViewModel, HandManager>(playerViewModel, handMan));
                            maxPower = localPower;
                        }
                    }

                    // Community cards are shaded and the table rank text is set from the first
                    // winner only; tied winners share the same best five, so their pocket cards
                    // are the only thing still to shade.
                    bool isFirst = false;
                    foreach (var target in TableViewModel.HighlightCardPlayerList)
                    {
                        TablePlayerViewModel playerViewModel = target.Left;
                        HandManager handMan = target.Right;

                        // Each winner's pocket cards that are not in their best five hand are
                        // dimmed.
                        foreach (var card in playerViewModel.PocketCardViewModels.Where(model => !handMan.BestFiveHand.GetCards().Contains(model.Card.Value)))
                        {
                            card.IsShaded.Value = true;
                        }

                        if (isFirst == false)
                        {
                            foreach (var card in TableViewModel.CommunityCardViewModels.Where(model => !handMan.BestFiveHand.GetCards().Contains(model.Card.Value)))
                            {
                                card.IsShaded.Value = true;
                            }
                            
                            isFirst = true;
                            TableViewModel.TableBestCardRank = handMan.GetDescription().HandDescription;
                        }
                    }
                }
			}

			// Looks up the showdown player among the cached winners. Null means the player is not
			// among the best hands.
			var winner =
				TableViewModel.HighlightCardPlayerList.FirstOrDefault(
					v => Equals(v.Left.PlayerId, showdowPlayerId));

            //팟 먹는 사람이 카드가 없는 경우, 쇼 카드를 하기 때문에 족보를 알 수 없어 강조할 수 없음 (카드를 오픈 해준 것도 서버)
			if (winner == null)
			{
				// A showdown player who is not a winner gets every pocket card shaded.
				var player =
					PlayerViewModels.FirstOrDefault(view => Equals(view.PlayerId, showdowPlayerId));
				if (player != null)
				{
					foreach (var cardViewModel in player.PocketCardViewModels)
					{
						cardViewModel.IsShaded.Value = true;
					}
				}
			}

			TableViewModel.CardRankActiveShow.Value = true;
			// The card effect plays only when the local player is one of the winners.
			if (winner != null && winner.Left.IsLocalPlayer.Value)
			{
				TableViewModel.CardEffectActiveShow.Value = true;
			}

			TableViewModel.CardMadeEffectActiveHide.Value = true;
		}
		private void NotifyTimeBank(NotifyTableTimeBankParameter param)
		{
		}
        private void NotifyCatchUpEvent(NotifyTableCatchUpEventParameter param)
        {
            // Catch-up starts right away, but clearing the flag (false) is passed to DelayValue
            // with a 1f delay.
            if (param.IsCatchUpStart)
                TableViewModel.IsCatchingUp.Value = true;
            else
                TableViewModel.IsCatchingUp.DelayValue(1f, param.IsCatchUpStart, null);
        }
        private void NotifyStartCardRun(NotifyTableStartCardRunParameter param)
        {
            // TableViewModel is null-checked here before the flag is set.
            if (TableViewModel != null)
            {
                TableViewModel.CardRunStarted = true;
            }
        }
        private void NotifyWaitingListCountChanged(NotifyTableWaitingListCountChangedParameter param)
		{
		}
		private void NotifyBuyInTimeOut(NotifyTableParameter param)
		{
		}
		private void NotifyChangeBuyIn(NotifyTableChangeBuyInParameter param)
		{
			var player = GetPlayer(param.Player.UserId);
			if (player != null)
			{
				// Adds the change in stack to GameStartAmount. Example: stack 500 and new balance
				// 800 add 300, so the start amount tracks the extra buy-in.
				player.GameStartAmount += param.Player.Balance - player.Stack.Value;
				player.Stack.Value = param.Player.Balance;

				//리베이 애드온 처리 끝.
				if (TourneyViewModel != null && param.Player.UserId == ManageObjectFacade.HeroModel.UserId)
				{
					TourneyViewModel.RebuyRequested.Value = false;
					TourneyViewModel.AddOnRequested.Value = false;
				}

				// Only the local player sees the alert, and only for the pre-buy-in-limit
				// transaction tag.
				if (player.IsLocalPlayer.Value && param.TransactionTag == TransactionTag.PreBuyInLimitExceeded)
				{
					SystemAlert.SetMessage("AlertLabel", "OnceLimitExceeded", ButtonType.Ok).SetDialog(DialogType.Modal, gameObject);
				}
			}
		}
		private void NotifyRelevantRank(Norsatix.Services.Protocol.Account.NotifyRelevantRankParameter param)
		{
		}
		private void NotifyTableChat(NotifyTableChatParameter param)
		{
			// Index is the list's count before the add, so each text message gets the next
			// position.
			var model = new BubbleMessageModel
			{
				UserId = param.SenderUserId,
				IsLocal = ManageObjectFacade.HeroModel.UserId.Equals(param.SenderUserId),
				SendBubbleType = SendBubbleType.Text,
				NickName = param.SenderNickName,
				Message = param.Message,
				Index = TableViewModel.TableChatList.Count
			};
			TableViewModel.TableChatList.Add(model);

			// The bubble is found by nickname. A sender not seated at this table still appears in
			// the chat list.
			var playerViewModel = GetPlayer(param.SenderNickName);
			if (playerViewModel != null)
			{
				// SetValueAndForceNotify lets subscribers fire even when the new model would
				// compare as unchanged.
				playerViewModel.BubbleMessage.SetValueAndForceNotify(model);
			}
		}
		private void NotifyBubbleMessage(NotifyBubbleMessageParameter param)
		{
			var playerViewModel = GetPlayer(param.UserId);
			// Unlike text chat, an emoticon from a player who is not at the table is dropped
			// completely, chat list included.
			if (playerViewModel == null) return;
			var model = new BubbleMessageModel
			{
				UserId = param.UserId,
				IsLocal = ManageObjectFacade.HeroModel.UserId.Equals(param.UserId),
				SendBubbleType = SendBubbleType.Emoticon,
				NickName = playerViewModel.NickName.Value,
				CategoryId = param.Category,
				Index = param.Index
			};
			TableViewModel.TableChatList.Add(model);
			playerViewModel.BubbleMessage.SetValueAndForceNotify(model);
		}

		private void NotifyWaitingCancel(NotifyWaitingCancelParameter param)
		{
		}
		private void NotifyTableStakeChanged(NotifyTableStakeChangedParameter notify)
		{
			// The private-table copy of the stake is kept in step, and the tourney view gets a
			// forced change signal.
			TableViewModel.Stake = notify.Stake;

			if (PrivateTableViewModel != null)
			{
				PrivateTableViewModel.Stake = notify.Stake;
			}

			if (TourneyViewModel != null)
			{
				TourneyViewModel.StakeChanged.SetValueAndForceNotify(true);
			}
		}

		private void NotifyTourneyRebuyConfirm(NotifyTourneyRebuyConfirmParameter notify)
		{
			// Acts only for the hero and only for the tournament this table belongs to.
			if (notify.UserId != ManageObjectFacade.HeroModel.UserId) return;
			if (TourneyViewModel == null || TourneyViewModel.TourneyId != notify.TourneyId) return;

			var tourneyPlayer = TourneyViewModel.GetTourneyPlayer(notify.UserId);

			if (tourneyPlayer == null) return;

			TourneyViewModel.RebuyWaitTime = notify.RebuyWaitTime;
			// Forced notify so the rebuy all-in trigger fires even if it was already true.
			tourneyPlayer.RebuyAllInTrigger.SetValueAndForceNotify(true);
		}
		private void NotifyTablePaused(NotifyTablePausedParameter notifyTablePausedParameter)
		{
			// Private tables store pause state in the PrivateTableManager's model. Clearing
			// IsPausedWait ends the wait for the pause request.
			if (TableViewModel.IsPrivate)
			{
				var viewModel = ManageObjectFacade.PrivateTableManager.GetPrivateTable(notifyTablePausedParameter.TableId, false);

				if (viewModel == null) return;

				viewModel.IsPaused.SetValueAndForceNotify(notifyTablePausedParameter.IsPaused);
				viewModel.IsPausedWait.Value = false;
			}
			else if (TableViewModel.IsTourney &&
				notifyTablePausedParameter.TableId == TableViewModel.TableId &&
				notifyTablePausedParameter.PauseType == TablePauseType.Break)
		    {
				// In tournaments only a break-type pause on this exact table is reflected.
				TourneyViewModel.IsPauseBreakTime.SetValueAndForceNotify(notifyTablePausedParameter.IsPaused);
			}
		}
		private void NotifyTableClients(NotifyTableClientsRequest parameter)
		{
			// The only client message handled is the literal "FinalTable".
			if (parameter.Message.Equals("FinalTable"))
			{
                TableViewModel.IsFinalTable.SetValueAndForceNotify(true);
			}
		}
        private void NotifyTourneySitOut(NotifyTourneySitOutParameter notifyTourneySitOutParameter)
        {
			// The server's PlayerId is matched against each seat's UserId. An unknown id is
			// ignored.
			var targetParameter = PlayerViewModels.Find(model => model.UserId.Value.Equals(notifyTourneySitOutParameter.PlayerId));
			if (targetParameter == null)
				return;
			targetParameter.IsSitOut.Value = notifyTourneySitOutParameter.IsSitOut;
			targetParameter.IsTourneySitOut = notifyTourneySitOutParameter.IsSitOut;
        }
        private void NotifyChangeSitOutState(NotifyChangeSitOutStateParameter notifyChangeSitOutStateParameter)
        {
        }
        private void NotifyAskingForRITT(NotifyAskingForRITTParameter parameter)
        {
			// Run-it-three-times is not used in tournaments.
			if (TableViewModel.IsTourney)
			{
				return;
			}
			List<Guid> eligibles = parameter.ParticipantsId.ToList();
			Guid user_id = LocalPlayerUserId;
			// The dialog is shown unless the local player is eligible and the table already runs
			// three times automatically.
			if (eligibles.Contains(user_id) && TableViewModel.RunAlwaysThreeTimes)
			{
			}
			else
			{
				TableViewModel.IsRITTDialogShowUp.Value = true;
			}

			TableViewModel.CanDecideRITT.Value = !TableViewModel.CanDecideRITT.Value;

			// An answer is sent only for an eligible local player outside catch-up. Every other
			// case leaves the player unable to decide.
			if (eligibles.Contains(user_id) && !TableViewModel.IsCatchingUp.Value)
			{
			    RittOptionFlag option;
			    // The auto-run setting picks the answer: RequireRun when RunAlwaysThreeTimes is
			    // set, otherwise Off. If reading it throws, Manual is used instead.
			    try
			    {
				    option = RittOptionFlag.Off;
					if (TableViewModel.RunAlwaysThreeTimes)
					{
						option = RittOptionFlag.RequireRun;
					}
				}
				catch (Exception)
				{
					option = RittOptionFlag.Manual;
				}
				
				switch (option)
				{
					// Automatic answers clear CanDecideRITT so the dialog cannot send a second
					// decision.
					case RittOptionFlag.RequireRun:
						TableViewModel.CanDecideRITT.Value = false;
						_tableProtocolSender.DecideRITT(TableViewModel.CurrentGameId.Value, true, TableViewModel.TableId, user_id);
						break;
					case RittOptionFlag.Off:
						TableViewModel.CanDecideRITT.Value = false;
						_tableProtocolSender.DecideRITT(TableViewModel.CurrentGameId.Value, false, TableViewModel.TableId, user_id);
						break;
					// Manual leaves the choice to the player through the dialog.
					case RittOptionFlag.Manual:
						TableViewModel.CanDecideRITT.Value = true;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			else
			{
				TableViewModel.CanDecideRITT.Value = false;
			}
		}

		private void NotifyRITTDecided(NotifyRITTDecidedParameter parameter)
		{
			if (TableViewModel.IsTourney)
			{
				return;
			}
	        // Another player's decision also opens the dialog so the results can be shown.
	        TableViewModel.IsRITTDialogShowUp.Value = true;
            AddOrUpdateRittPlayerState(parameter.DecidedUserId, parameter.IsOnRITT);
		}
		/// <summary>
		/// Records one player's RITT choice; currently this only triggers
		/// CalculateRittDecisionResult.
		/// </summary>
		public void AddOrUpdateRittPlayerState(Guid id, bool isRittOn)
		{
            CalculateRittDecisionResult();
		}
		private void CalculateRittDecisionResult()
		{
		}

		private void NotifyForceTourneyComplete(Norsatix.Services.Protocol.Account.NotifyForceTourneyCompleteRequest param)
		{
		}
		private void NotifyTourneyInTheMoney(Norsatix.Services.Protocol.Account.NotifyTourneyInTheMoneyParameter param)
		{
		}
        private void NotifyCashOutResult(Norsatix.Services.Protocol.Account.NotifyCashOutResult param)
        {
        }
        private void NotifySitoutBankGrowUp(NotifySitoutBankGrowUp param)
        {
            TablePlayerViewModel playerViewModel = GetPlayer(param.TableUserId.TargetUserId);
            // The bank grows only for a player seated at this table.
            if (playerViewModel == null)
                return;

            // TotalSeconds is cast to int, so fractions are dropped. Example: 12.9 seconds adds
            // 12.
            TableActionViewModel.KickOutRemainingSeconds.Value += (int)param.CurrentSitoutBankRemaining.TotalSeconds;
        }
        private void NotifyAskingForBlindPost(NotifyAskingForBlindPostParameter param)
        {
        }
		private void NotifyCreateHandHistory(NotifyCreateHandHistoryParameter parameter)
		{
			// Adds the new history without a duplicate check, unlike the bulk handler below.
			ManageObjectFacade.HandHistoryManager.AddInformation(parameter.HandHistory);
		}
        private void NotifyRecentHandHistories(Norsatix.Services.Protocol.Account.RequestNotifyRecentHandHistoriesRequest parameter)
        {
            Debug.Log("[test] NotifyRecentHandHistories !!!!" + TableId +" || "+ parameter.TableId + " \n count : " + parameter.Histories.Count);
            if (parameter.Histories.Count > 0)
            {
                // Skips any HandId already held, so repeated deliveries add no duplicate entries.
                foreach (var handHistoryInformation in parameter.Histories.Where(handHistoryInformation => !ManageObjectFacade.HandHistoryManager.Contains(handHistoryInformation.HandId)))
                {
                    ManageObjectFacade.HandHistoryManager.AddInformation(handHistoryInformation);
                }
            }
        }

        private void NotifyTableAlert(NotifyTableAlertParameter param)
        {
        }

        #region PrivateTable
        private void TableCallbackNotifyChangeMemberChips(NotifyChangeMemberChips notify)
        {
            // Member chips are tracked only on private tables.
            if (PrivateTableViewModel == null)
                return;
            PrivateTableViewModel.MemberChipChange(notify.UserId, notify.Amount, notify.TotalGivenChips);
            if (notify.ByOwner)
            {
                // An alert is shown only for an owner-made, non-zero change, and only to
                // non-owners.
                if (notify.DiffAmount == 0)
                    return;
                if (PrivateTableViewModel == null || PrivateTableViewModel.IsOwner)
                    return;
                // The sign picks the message, and the amount is shown unsigned. Example: -500
                // selects DeleteChipsByOwner with 500 in contracted currency format.
                var key = notify.DiffAmount > 0 ? "AddedChipsByOwner" : "DeleteChipsByOwner";
                SystemAlert.SetMessage("AlertLabel", key, new object[] { StringTableHelper.VirtualCurrencyFormatString(Math.Abs(notify.DiffAmount), CurrencyFormat.Contraction) }, ButtonType.Ok).SetDialog(DialogType.Modal, gameObject);
            }

        }
        private void TableCallbackNotifyUpdateTableMember(NotifyUpdateTableMemberParameter notify)
        {
            if (PrivateTableViewModel == null)
                return;
            PrivateTableViewModel.UpdatePrivateMember(notify.TableMember);
        }
        private void TableCallbackNotifyPrivateHandRecharged(NotifyPrivateHandRechargedParameter notify)
        {
            // The recharge applies only when it is for this private table.
            if (PrivateTableViewModel != null && PrivateTableViewModel.Id == notify.TableId)
            {
                PrivateTableViewModel.RemainingPrivateHands.Value = notify.RemainingHands;
            }
        }
        #endregion

        #region VoiceChat

        private void NotifyVoiceChat(NotifyVoiceChat param)
        {
            // Passes the sender, packet state and compressed voice data to VoiceChatColletor.
            VoiceChatColletor(param.UserId, param.VoicePacketState, param.CompressedVoiceDataList);
        }
        private void TableCallbackNotifyDumpGaveUp(Norsatix.Services.Protocol.GameTable.NotifyDumpGaveUp param)
        {
            // Closes the give-up question if it is still open once the server reports the match
            // was given up.
            SystemAlert alert = SystemAlert.GetSystemAlert("AlertLabel", "DumpTableAskGaveUpMatch");
            if (alert != null)
            {
                alert.DestroyDialog();
            }
        }
        private void TableCallbackNotifyAskingForGiveUp(Norsatix.Services.Protocol.GameTable.NotifyAskingForGiveUpParameter param)
        {
            // Modal question with a 5-second timeout. Only the Ok result sends GiveUpMatch; a
            // timeout or any other button sends nothing.
            SystemAlert.SetMessage("AlertLabel", "DumpTableAskGaveUpMatch", ButtonType.All,new string[]{"ButtonNo" ,"DumpTableGaveUpMatch"}, TimeSpan.FromSeconds(5), (type, isTimeOut) =>
            {
                if (type.Equals(ButtonType.Ok))
                {
                    _tableProtocolSender.GiveUpMatch(TableViewModel.TableId, LocalPlayerUserId);
                }
            }).SetDialog(DialogType.Modal, gameObject);
        }
        private void TableCallbackNotifyDecideDumpTableInvitation(Norsatix.Services.Protocol.GameTable.NotifyDecideDumpTableInvitationParameter param)
        {
            // Invitation results that arrive during catch-up are ignored.
            if (TableViewModel.IsCatchingUp.Value == true)
                return;
            if (param.IsAccept == false)
            {
                // On decline, an alert is shown and the open search popup goes back to its input
                // state so another invitee can be searched.
                SystemAlert.SetMessage("AlertLabel", StringTableHelper.FromStringTableKey(UnityClientError.ErrorInviteeDeclined), ButtonType.Ok).SetDialog(DialogType.Modal, gameObject);
                var popup = ManageObjectFacade.PopupManager.Get(PopupStyle.DumpTableInviteSearch) as UIPopupDumpTableInviteSearch;
                if (popup != null)
                    popup.CurrentState = UIPopupDumpTableInviteSearch.State.SearchInput;
            }
            else
            {
                // On accept, the search popup is no longer needed and is hidden.
                ManageObjectFacade.PopupManager.Hide(PopupStyle.DumpTableInviteSearch);
            }
        }

        #endregion
    }
}
