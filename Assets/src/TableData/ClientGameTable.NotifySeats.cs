/*
 * Turns server notifications about players entering and leaving the table, taking and leaving
 * seats, sitting in and out, seat reservations, and dealer and hand-state changes into updates on
 * the table, action, private-table and tourney view models. Sit-ins and new deals build a
 * SeatedPlayer from the server's TablePlayer and pass it to the seat view model found by seat
 * index, while leaves and sit-outs look the player up by user id. Every dealer and hand-state
 * change ends in NewRoundEventHandler, which records the round name, pot amounts and run-it-twice
 * start, and runs Cleanup on the waiting round. A leave by a player flagged as winner is deferred
 * until ShowWinner becomes true plus 1.6 seconds, with its subscriptions held in the shared
 * _leaveSeatDisposable container.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using Weltador.Common.Utilities;
using Weltador.Holdem.Elements.Chips;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Elements.Table;
using Weltador.Holdem.Event.Table;

using UniRx;

using UnityEngine;

using Debug = Assets.Scripts.Util.Debug;

namespace Assets.TableData
{
	public partial class ClientGameTable : MonoBehaviour
	{
		/// <summary>
		/// Records an entering player in JoiningPlayers keyed by user id; a repeated notice for the
		/// same id keeps the first entry instead of throwing on a duplicate key.
		/// </summary>
		private void NotifyEnterTable(NotifyTableEnterTableParameter responseobject)
		{
			if (!this.TableViewModel.JoiningPlayers.ContainsKey(responseobject.UserId))
			{
				this.TableViewModel.JoiningPlayers .Add(
					responseobject.UserId,
					new TableJoinPlayer
					{
						UserId = responseobject.UserId, NickName = responseobject.NickName, AvatarId = responseobject.AvatarId
					});
			}
		}

		/// <summary>
		/// Copies kick-out time, status and sit-out state from the server player to the view model,
		/// which is dereferenced without a null check; for the local player the kick-out end time
		/// is also turned into remaining seconds for the action panel.
		/// </summary>
		private void FetchSitoutInformation(TablePlayer player, TablePlayerViewModel playerViewModel)
		{
			playerViewModel.KickOutEndTime.Value = player.KickOutEndTime;
			playerViewModel.PlayerStatus.Value = player.PlayerStatus;
			playerViewModel.SitOutState.Value = player.SitOutState;
			if (playerViewModel.IsLocalPlayer.Value)
			{
				this.TableActionViewModel.KickOutRemainingSeconds.Value = ManageObjectFacade.TimeZoneService.GetSecondsByBetweenTime(playerViewModel.KickOutEndTime.Value);
			}
		}
		
		private void NotifyLeaveTable(NotifyTableLeaveTableParameter param)
		{
			// Removing an id that was never recorded is harmless; the seat is cleared regardless.
			this.TableViewModel.JoiningPlayers.Remove(param.PlayerId);
			LeaveTableEventHandler(param.PlayerId);

			// The ban alert appears only when the banned leaver is the local player.
			if (param.PlayerId == LocalPlayerUserId && param.Reason == LeaveTableReason.BanPrivateTable)
			{
				SystemAlert.SetMessage("PrivateTable", UnityClientError.ErrorLeaveTableBanPrivateTable.FromStringTableKey())
					.SetDialog(DialogType.Modal);
			}
		}

		/// <summary>
		/// The seat is always cleared; only the table termination for the local player is skipped
		/// while IsCatchingUp is true.
		/// </summary>
		private void LeaveTableEventHandler(Guid userId)
		{
			LeaveSeatEventHandler(userId);
			if (TableViewModel.IsCatchingUp.Value) return;
			if (LocalPlayerUserId.Equals(userId))
			{
				NormalTerminationTable(NormalTerminationType.LeaveNotify);
			}
		}

		private void NotifyTakeSeat(NotifyTableTakeSeatParameter param)
		{
			SitInEventHandler(param.TableUserId.TableId,  param.Player, isTakeSeat: true);
		}

		/// <summary>
		/// Builds a SeatedPlayer that is sitting in with a zero bet and not folded, then finds the
		/// seat view model by seat index and stops if the seat has none.
		/// </summary>
		private void SitInEventHandler(Guid tableId, TablePlayer tablePlayer, bool isTakeSeat = false)
		{
			var seatedPlayer = new SeatedPlayer(
				new SeatedPlayerParameters
				{
					Id = new PlayerId(tablePlayer.UserId.GetValue()),
					SeatId = new SeatId(tablePlayer.SeatIndex),
					Name = tablePlayer.NickName,
					StackValue = tablePlayer.Balance,
					BetChipsValue = 0L,
					Rank = tablePlayer.Rank,
					SittingIn = true,
					Folded = false,
					IsWaitForJoin = tablePlayer.IsWaitForJoin,
					IsWaiting = tablePlayer.PlayerStatus .Equals(GamePlayerStatus.Waiting),
					CountryCode = tablePlayer.CountryCode,
					AvatarId = tablePlayer.AvatarId,
					RemainingRebuyCount = tablePlayer.RemainingRebuyCount,
					AddonAmount = tablePlayer.AddonAmount,
					IsTourneySitOut = tablePlayer.IsTourneySitOut,
					BountyStackValue = tablePlayer.Bounty,
					IsInTheMoney = tablePlayer.IsInTheMoney,
					AvatarType = tablePlayer.AvatarType,
					AvatarUrl = tablePlayer.ImageUrl
				});

			var playerViewModel = GetPlayerBySeat(seatedPlayer.SeatId.GetId());

			if (playerViewModel == null) return;
			// The Guid given to OnSitIn and the private table is regenerated from the numeric
			// player id, not taken from tablePlayer.UserId.
			var userId = GuidHelper.GenerateGuid(GuidHelper.GuidType.Player, 0, 0, (uint) seatedPlayer.Id.Id);
			PrivateTableViewModel?.UpdatePlayState(userId, true);

			playerViewModel.OnSitIn(userId, seatedPlayer);
			// Whatever OnSitIn set, the sit-out state is forced to StandUp and the status is
			// copied from the server.
			playerViewModel.SitOutState.Value = SitOutState.StandUp;
			playerViewModel.PlayerStatus.Value = tablePlayer.PlayerStatus;

			// Only a take-seat clears the folded flag; a plain sit-in keeps the seat's existing
			// fold state.
			if (isTakeSeat)
				playerViewModel.IsFolded.Value = false;

			if (!playerViewModel.IsLocalPlayer.Value) return;

			// In tourneys the local player's wait-for-join and big-blind reservation are left
			// untouched.
			if (TableViewModel.IsTourney) return;

			TableActionViewModel.WaitForJoinActiveShow.Value = seatedPlayer.IsWaitForJoin;
			TableActionViewModel.IsReserveWaitForBigBlind.Value = false;
			// The wait-for-big-blind reservation is cleared both in the view model and as an
			// auto-action flag.
			TableActionMediator.DoAutoActionFlag(AutoActionFlag.WaitForBigBlind, false);

			// NotifySitIn2 passes Guid.Empty, so it reaches this step only when TableId is itself
			// empty.
			if (tableId == TableViewModel.TableId)
			{
				FetchSitoutInformation(tablePlayer, GetPlayer(tablePlayer.UserId));
			}
		}

		private void NotifyLeaveSeat(NotifyTableLeaveSeatParameter param)
		{
			// A leave notice without a reason (None) clears no seat here. Only the other reasons do.
			if (!param.Reason.Equals(LeaveSeatReason.None))
			{
				LeaveSeatEventHandler(param.PlayerId, param.Reason);
			}

			// A local player dropping out of a tournament hides the card-made effect.
			if ((param.PlayerId.Equals(LocalPlayerUserId)) && param.Reason.Equals(LeaveSeatReason.DropOutFromTournament))
			{
				TableViewModel.CardMadeEffectActiveHide.Value = true;
			}

			// The owner-removal alert is shown only to the removed local player, with the hero's
			// nickname as its argument.
			if (param.Reason == LeaveSeatReason.ByOwner && param.PlayerId.Equals(LocalPlayerUserId))
			{
				SystemAlert.SetMessage("AlertLabel", "PrivateMemberLeaveSeatByOwner", new object[] { ManageObjectFacade.HeroModel.NickName })
					.SetDialog(DialogType.Modal, gameObject);
			}
		}

		/// <summary>
		/// Private-table play state and stack are reset before the lookup, so they change even when
		/// no seat view model exists for the user.
		/// </summary>
		private void LeaveSeatEventHandler(Guid userId, LeaveSeatReason reason = default(LeaveSeatReason))
		{
			PrivateTableViewModel?.UpdatePlayState(userId, false);
			PrivateTableViewModel?.MemberStackChange(userId, 0L);

			var playerViewModel = GetPlayer(userId);
			if (playerViewModel == null) return;
			Debug.Log($"LeaveSeatEventHandler Target Player is Winner ? : {playerViewModel.IsWinner}");
			// A winner's seat is kept until the win is shown: the seat clears 1.6 seconds after
			// ShowWinner turns true; anyone else leaves at once.
			if (playerViewModel.IsWinner) 
			{
				// Declared before assignment so the timer callback can name this subscription when
				// removing it.
				IDisposable showWinnerSubscription = null;
				// Each true value starts its own timer until the timer callback removes this
				// subscription from the container.
				showWinnerSubscription = playerViewModel.ShowWinner.AsObservable().Where(v => v == true).Subscribe(
					v =>
					{
						Observable.Timer(TimeSpan.FromSeconds(1.6f))
							.Subscribe(
								x =>
								{
									Debug.Log($"TimeSpan OnLeaveSeat() - Name : {playerViewModel.NickName}, SeatViewIndex : {playerViewModel.SeatViewIndex}");
									playerViewModel.OnLeaveSeat();
									// For the hero, the action panel also leaves the seat and
									// LocalPlayerViewModel is cleared, in both the deferred and
									// immediate paths.
									if (userId == ManageObjectFacade.HeroModel.UserId)
									{
										TableActionViewModel.LeaveSeat();
										LocalPlayerViewModel.Value = null;
									}
									
									// Only this leave's subscription is removed and disposed, so
									// other deferred leaves still waiting in the shared container
									// are kept.
									_leaveSeatDisposable?.Remove(showWinnerSubscription);
								}).AddTo(_leaveSeatDisposable);
					}
				).AddTo(_leaveSeatDisposable);
			}
			else
			{
				Debug.Log($"Non-TimeSpan OnLeaveSeat() - Name : {playerViewModel.NickName}, SeatViewIndex : {playerViewModel.SeatViewIndex}");
				playerViewModel.OnLeaveSeat();
				if (userId == ManageObjectFacade.HeroModel.UserId)
				{
					TableActionViewModel.LeaveSeat();
					LocalPlayerViewModel.Value = null;
				}
			}
		}

		/// <summary>
		/// Stores the reserving player's id on the seat at SeatIndex; a seat without a view model
		/// is ignored.
		/// </summary>
		private void NotifyReserveSeat(NotifyTableReserveSeatParameter param)
		{
			var player = GetPlayerBySeat(param.SeatIndex);
				if (player != null) player.ReserveUserId.Value = param.ReservedPlayerId;
		}

		/// <summary>
		/// On a dump table, losing the local player's own reservation ends the table session with a
		/// Request termination; the reservation is then reset to Guid.Empty in every case.
		/// </summary>
		private void NotifyReserveSeatCanceled(NotifyTableReserveSeatCanceledParameter param)
		{
			var player = GetPlayerBySeat(param.SeatIndex);
			if (player != null)
			{
				if (TableViewModel.IsDumpTable)
				{
					if (LocalPlayerUserId.Equals(player.ReserveUserId.Value))
					{
						NormalTerminationTable(NormalTerminationType.Request);
					}
				}
				player.ReserveUserId.Value = Guid.Empty;
			}
		}

		private void NotifySitIn2(NotifyTableSitInParameter param)
		{
			// Sit-in notices reuse the take-seat path with no table id and without clearing the
			// fold flag.
			SitInEventHandler(Guid.Empty, param.Player, isTakeSeat: false);
		}

		private void NotifySitOut2(NotifyTableSitOutParameter param)
		{
			var playerViewModel = GetPlayer(param.PlayerId);
			if (playerViewModel == null) return;
			// Only for the local player: the wait-for-join prompt is hidden and the kick-out
			// countdown is taken from the notice's KickOutTime.
			if (playerViewModel.IsLocalPlayer.Value)
			{
				TableActionViewModel.WaitForJoinActiveShow.Value = false;
				TableActionViewModel.KickOutRemainingSeconds.Value = ManageObjectFacade.TimeZoneService.GetSecondsByBetweenTime(param.KickOutTime);
			}

			playerViewModel.OnSitOut(param.KickOutTime);
		}

		private void NotifyDealerNewState(NotifyTableDealerNewStateParameter param)
		{
			// Ready and Waiting both send a waiting round with an empty pot list, which resets
			// round state through NewRoundEventHandler.
			if (param.NewState == DealerState.Ready || param.NewState == DealerState.Waiting)
			{
				NewRoundEventHandler(new NewRoundEvent(param.TableUserId.TableId, Round.WAITING, new Pots(new List<Pot>(),0L)));
			}
		
			
			if (PrivateTableViewModel != null)
			{
				PrivateTableViewModel.RemainingPrivateHands.Value = param.RemainingPrivateHands;
				PrivateTableViewModel.ExpireTime.Value = param.PrivateTableDecayTime;
			}
			
			// RemainingHand is set from RemainingPrivateHands on every table, private or not.
			TableViewModel.RemainingHand.Value = param.RemainingPrivateHands;

			// A new deal clears any pending rebuy request in tourneys.
			if (param.NewState == DealerState.Dealing && TourneyViewModel != null)
			{
				TourneyViewModel.RebuyRequested.Value = false;
			}
		}

		/// <summary>
		/// Round names are compared as strings, so "waiting", "pre-flop", "flop", "turn", "river"
		/// and "showdown" must match the Round names exactly.
		/// </summary>
		private void NewRoundEventHandler(NewRoundEvent newRoundEvent)
		{
			TableViewModel.CurrentRound.Value = newRoundEvent.Round.Name;

			// Bet piles are collected for every round after pre-flop.
			if (!newRoundEvent.Round.Name.Equals("waiting") &&
			    !newRoundEvent.Round.Name.Equals("pre-flop"))
			{
				TableViewModel.CollectPiles.Value = true;
			}

			// RITTStart is set only when a hand first becomes run-it-twice: with IsRITTHand false,
			// a "turn" event with IsOnRitt gives 1, and a later "river" event in the same hand
			// leaves it at 1 because IsRITTHand is already true.
			if (!TableViewModel.IsRITTHand.Value && newRoundEvent.IsOnRitt)
			{
				switch (newRoundEvent.Round.Name)
				{
					case "flop":
						TableViewModel.RITTStart.Value = 0;
						break;
					case "turn":
						TableViewModel.RITTStart.Value = 1;
						break;
					case "river":
						TableViewModel.RITTStart.Value = 2;
						break;
				}
			}

			TableViewModel.IsRITTHand.Value = newRoundEvent.IsOnRitt;
			switch (newRoundEvent.Round.Name)
			{
				case "showdown":
					TableActionViewModel.IsReserveActionShow = false;
					TableActionViewModel.CurrentTurnPlayer.SetValueAndForceNotify(null);
					break;
				case "waiting":
					Cleanup();
					break;
			}

			// Pot amounts are copied by position: with three pot view models and two pots, the
			// first two are set, the loop stops at the third and leaves it unchanged.
			if (TableViewModel.CardRunStarted == false)
			{
				int i = 0;
				foreach (var potViewModel in TableViewModel.PotViewModels)
				{
					if (newRoundEvent.Pots.AllPots.Count <= i) break;
					potViewModel.AlternativeAmount = newRoundEvent.Pots.AllPots[i++].Value;
				}
				UpdateTotalPot();
				TableActionViewModel.CurrentTurnPlayer.Value = null;
				CleanupTableForNewRound();
			}
			else
			{
				TableActionViewModel.CurrentTurnPlayer.Value = null;
			}
		}
		
		/// <summary>
		/// Opening rebuilds every seat for the new hand; later states only pass that state's pots
		/// to NewRoundEventHandler; Closing copies the final pots and ends the game state.
		/// </summary>
		private void NotifyGameHoldemNewState(NotifyTableGameHoldemNewStateParameter param)
		{
			switch (param.GameHoldemState)
			{
				case GameHoldemState.Opening:
					var seatedPlayers = new List<SeatedPlayer>();
					// IsPlaying starts false and becomes true only if the local player appears in
					// the list with Playing status.
					TableActionViewModel.ReservedAction = ActionType.Unknown;
					TableActionViewModel.IsPlaying = false;
					foreach (var player in param.Players)
					{
						seatedPlayers.Add(new SeatedPlayer(new SeatedPlayerParameters
						{
							Id = new PlayerId(player.UserId.GetValue()),
							SeatId = new SeatId(player.SeatIndex),
							Name = player.NickName,
							StackValue = player.Balance,
							BetChipsValue = 0L,
							Rank = player.Rank,
							SittingIn = (player.PlayerStatus != GamePlayerStatus.SittingOut) &&
							            (player.PlayerStatus != GamePlayerStatus.Observing) &&
							            (player.PlayerStatus != GamePlayerStatus.LeftTable),
							Folded = false,
							IsWaitForJoin = player.IsWaitForJoin,
							IsWaiting = player.PlayerStatus .Equals(GamePlayerStatus.Waiting),
							CountryCode = player.CountryCode,
							AvatarId = player.AvatarId,
							RemainingRebuyCount = player.RemainingRebuyCount,
							AddonAmount = player.AddonAmount,
							IsTourneySitOut = player.IsTourneySitOut,
							IsBountyTourney = param.Game.BountyType != TourneyBountyType.None,
							BountyStackValue = player.Bounty,
							IsInTheMoney = player.IsInTheMoney,
							AvatarType = player.AvatarType,
							AvatarUrl = player.ImageUrl
						}));
						if (player.UserId.Equals(LocalPlayerUserId))
						{
							TableActionViewModel.IsPlaying = player.PlayerStatus .Equals(GamePlayerStatus.Playing);
						}

						if (PrivateTableViewModel != null)
						{
							PrivateTableViewModel.UpdatePrivateMemberAvatar(player.UserId, player.AvatarId);
						}
					}

					// If no player sits at ButtonPosition, NewDealEventHandler is skipped, so no
					// seat is refreshed for this hand.
					var dealerPlayer = param.Players.FirstOrDefault(e => e.SeatIndex == param.Game.ButtonPosition);

					if (param.TableUserId.TableId == TableViewModel.TableId)
					{
						TableViewModel.CurrentGameId.Value = param.Game.GameId;
					}

					if (dealerPlayer != null)
						NewDealEventHandler(seatedPlayers, dealerPlayer.UserId, param.Game.HandHistoryId);

					NewRoundEventHandler(new NewRoundEvent(param.TableUserId.TableId, Round.PREFLOP, new Pots(new List<Pot>(), 0L)));

					if (TableViewModel.IsDumpTable)
					{
						TableViewModel.IsDumpTableStartd.Value = true;
					}
					break;
				case GameHoldemState.Flop:
					// Each server pot becomes a Pot with an empty player set; pots of 300 and 120
					// give a total of 420.
					var flopPots = param.Game.Pots
						.Select(pot => new Pot(new HashSet<SeatedPlayer>(), pot.Amount)).ToList();
					var flopAmount = flopPots.Sum(e => e.Value);
					NewRoundEventHandler(new NewRoundEvent(param.TableUserId.TableId, Round.FLOP,
						new Pots(flopPots, flopAmount), param.Game.IsOnRITT));
					break;
				case GameHoldemState.Turn:
					var turnPots = param.Game.Pots
						.Select(pot => new Pot(new HashSet<SeatedPlayer>(), pot.Amount)).ToList();
					var turnAmount = turnPots.Sum(e => e.Value);
					NewRoundEventHandler(new NewRoundEvent(param.TableUserId.TableId, Round.TURN,
						new Pots(turnPots, turnAmount), param.Game.IsOnRITT));
					break;
				case GameHoldemState.River:
					var riverPots = param.Game.Pots
						.Select(pot => new Pot(new HashSet<SeatedPlayer>(), pot.Amount)).ToList();
					var riverAmount = riverPots.Sum(e => e.Value);
					NewRoundEventHandler(new NewRoundEvent(param.TableUserId.TableId, Round.RIVER,
						new Pots(riverPots, riverAmount), param.Game.IsOnRITT));
					break;
				
				case GameHoldemState.Showdown:
					var showdownPots = param.Game.Pots
						.Select(pot => new Pot(new HashSet<SeatedPlayer>(), pot.Amount)).ToList();
					var showdownAmount = showdownPots.Sum(e => e.Value);
					NewRoundEventHandler(new NewRoundEvent(param.TableUserId.TableId, Round.SHOWDOWN,
						new Pots(showdownPots, showdownAmount), param.Game.IsOnRITT));
					break;
				case GameHoldemState.Closing:
					var pots = param.Game.Pots
						.Select(pot => new Pot(new HashSet<SeatedPlayer>(), pot.Amount)).ToList();
					var amount = pots.Sum(e => e.Value);
					
					// At Closing, pot amounts come straight from the server pots by position
					// before cleanup and the total update.
					int i = 0;
					foreach (var potViewModel in TableViewModel.PotViewModels)
					{
						if (param.Game.Pots.Count <= i) break;
						potViewModel.AlternativeAmount = param.Game.Pots[i++].Amount;
					}
					
					CleanupTableForNewRound();
					UpdateTotalPot();
					EndStateGameTable();
					TableViewModel.CollectPiles.Value = true;
					break;
			}

			// Last-action labels are cleared after half a second, or with no delay while catching
			// up; all-in players keep theirs.
			DelayNetworkTask(TableViewModel.IsCatchingUp.Value ? 0.0f : 0.5f, () =>
			{
				PlayerViewModels.ForEach(model =>
				{
					if (!model.IsAllIn.Value)
						model.LastAction.Value = LastActionStatus.None;
				});
			});
			
			// These resets run after every state, once the switch has finished.
			TableViewModel.GameHoldemState.Value = param.GameHoldemState;
			TableActionViewModel.CurrentStateActionCount = 0;
			TableActionViewModel.CurrentTurnPlayer.Value = null;
			TableActionViewModel.IsActionEnd = false;
		}

		/// <summary>
		/// Refreshes each seat for a new hand; players whose seat has no view model are skipped,
		/// and HandId is set after the loop.
		/// </summary>
		private void NewDealEventHandler(IEnumerable<SeatedPlayer> seatedPlayers, Guid dealerUserId, long handId)
		{
			foreach (var player in seatedPlayers)
			{
				var userId = GuidHelper.GenerateGuid(
					GuidHelper.GuidType.Player,
					0,
					0,
					(uint)player.Id.Id);

				var playerViewModel = GetPlayerBySeat(player.SeatId.GetId());

				if (playerViewModel == null) continue;

				PrivateTableViewModel?.UpdatePlayState(userId, true);
				
				playerViewModel.OnSitIn(userId, player);
				// The dealer flag compares the server's dealer UserId with the Guid regenerated
				// from the numeric player id.
				playerViewModel.IsDealer.Value = dealerUserId == userId;

				// In tourneys and sit-and-gos a seat stands up unless tourney sit-out; elsewhere
				// only sitting-in players stand up, and other seats keep their sit-out state.
				if (TableViewModel.IsTourney || TableViewModel.IsSitAndGo)
				{
					if (!player.IsTourneySitOut)
					{
						playerViewModel.SitOutState.Value = SitOutState.StandUp;
					}
				}
				else if (player.IsSittingIn)
				{
					playerViewModel.SitOutState.Value = SitOutState.StandUp;
				}

				if (playerViewModel.IsLocalPlayer.Value)
				{
					if (TableViewModel.IsTourney == false)
					{
						TableActionViewModel.WaitForJoinActiveShow.Value = (!playerViewModel.IsPlayerSitOut && player.IsWaitForJoin);
					}
				}
				// Pocket cards are emptied and unfolded, unglimpsed and unshaded so no card from
				// the last hand carries over.
				foreach (var cardViewModel in playerViewModel.PocketCardViewModels)
				{
					cardViewModel.IsFolded = false;
					cardViewModel.IsGlimpsed = false;
					cardViewModel.IsShaded.Value = false;
					cardViewModel.Card.Value = null;
				}
			}

			TableViewModel.HandId = handId;
		}

	}
}
