/*
 * Fills a tournament status panel with the blind level, average stack, local player's place,
 * remaining players and time to the next break. SetData clears the panel and replaces earlier
 * bindings with a fresh CompositeDisposable. It then starts a one-second timer that calls
 * UpdateEntryStatus while the GameObject is active in the hierarchy, and UpdateEntryStatus fans
 * out to the blind, break, place and stack updaters. Binding also subscribes to server tourney
 * updates when not already subscribing, and requests the player list. Destory disposes those
 * bindings and unsubscribes if still subscribed, while _remainNextBreakTime caches the time to the
 * next break between ticks.
 */
using System;
using System.Linq;
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Services;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Item;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol;
using Weltador.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.TableData
{
	public class GameTableTourneyInfo : MonoBehaviour
	{
		public UIItemTableTourneyInfo BlindView;
		public UIItemTableTourneyInfo AverageStackView;
		public UIItemTableTourneyInfo PlaceView;
		public UIItemTableTourneyInfo RemainingPlayersView;
		public UIItemTableTourneyInfo NextBreakTimeView;
		public Button          ShowTourneyLobby;

		private TourneyViewModel _tourneyViewModel;
		private CompositeDisposable _disposable;
		/// <summary>
		/// Latest formatted next-blind text, built by UpdateBlind and reused by each countdown
		/// branch on the same tick.
		/// </summary>
		private string _nextBlindText;

		/// <summary>
		/// Cached sum of level durations up to the next break, used by UpdateBreakTime only after a
		/// break has ended; zero or less means recompute.
		/// </summary>
		private TimeSpan _remainNextBreakTime = TimeSpan.Zero;

		private void Start()
		{
			if (ShowTourneyLobby != null)
			{
				// The popup receives whatever view model is bound at click time, which is null
				// before the first SetData; the click subscription ends with the GameObject.
				ShowTourneyLobby.onClick.AsObservable()
				          .Subscribe(
					          delegate
					          {
						          ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.TourneyInfo, _tourneyViewModel);
					          }
				          ).AddTo(gameObject);
			}
		}

		public void Destory()
		{
			Dispose();
			// Unsubscribes only while the view model reports it is subscribing, matching the
			// conditional subscribe in UpdateTourney.
			if (_tourneyViewModel != null && _tourneyViewModel.IsSubscribing)
			{
				SocketClientProtocolSender.Instance.UnsubscribeTourney(_tourneyViewModel.TourneyId);
			}
		}

		public void SetData(TourneyViewModel tourneyViewModel)
		{
			UpdateTourney(tourneyViewModel);
		}

		private void Dispose()
		{
			if (_disposable != null)
			{
				_disposable.Dispose();
				_disposable = null;
			}
		}

		private void ClearView()
		{
			BlindView.TitleText.text = StringTableHelper.FromStringTable("TournamentPopupBlindLevel",1);
			BlindView.ValueText.text = "-";
			
			AverageStackView.TitleText.text = StringTableHelper.FromStringTable("TourneyLobbyAverageStack");
			AverageStackView.ValueText.text = "-";
			
			PlaceView.TitleText.text = StringTableHelper.FromStringTable("TourneyLobbyMyPlace");
			PlaceView.ValueText.text = "-";
			PlaceView.ValueText.color = Color.white;
			
			RemainingPlayersView.TitleText.text = StringTableHelper.FromStringTable("Tourney_Players_Reg");
			RemainingPlayersView.ValueText.text = "-";
			
			NextBreakTimeView.TitleText.text = StringTableHelper.FromStringTable("GameTableTourneyInfoNextBreak");
			NextBreakTimeView.ValueText.text =  "-";
		}

		private void UpdateTourney(TourneyViewModel tourneyViewModel)
		{
			// A null model leaves the current binding and panel untouched.
			if (tourneyViewModel == null)
			{
				return;
			}

			ClearView();
			Dispose();
			_disposable = new CompositeDisposable();
			
			_tourneyViewModel = tourneyViewModel;
			// Clearing the cache forces the break countdown to be rebuilt for the newly bound
			// tourney.
			_remainNextBreakTime = TimeSpan.Zero;
			_disposable.Add(
				Observable.Interval(TimeSpan.FromSeconds(1))
				          .Where(_ => gameObject.activeInHierarchy)
				          .Subscribe(_ => UpdateEntryStatus(tourneyViewModel))
			);
			
			tourneyViewModel.LocalTourneyPlayer
			                .ObserveEveryValueChanged(v => v.Value)
			                .Subscribe(OnLocalTourneyPlayerChanged)
			                .AddTo(_disposable);
			
			// Runs once now, so the panel fills without waiting for the first timer tick.
			UpdateEntryStatus(tourneyViewModel);
			if (!tourneyViewModel.IsSubscribing)
			{
				SocketClientProtocolSender.Instance.SubscribeTourney(tourneyViewModel.TourneyId);	
			}
			// The player list is requested on every bind, even when already subscribed.
			SocketClientProtocolSender.Instance.GetTourneyPlayers(tourneyViewModel.TourneyId);
		}

		private void OnLocalTourneyPlayerChanged(TourneyPlayerViewModel tourneyPlayer)
		{
			// Resets the place to "-" on every player change; the timer refills it on the next
			// Running tick.
			UpdateMyPlace(0, false);
			if (tourneyPlayer == null)
			{
				return;
			}

			if (!tourneyPlayer.IsDroppedOutByNotify.Value)
			{
				tourneyPlayer.IsDroppedOutByNotify.ObserveEveryValueChanged(v => v.Value)
				             .Where(x => x)
				             .Subscribe(OnDroppedOut)
				             .AddTo(gameObject);
			}
		}

		private void UpdateMyPlace(int place, bool isDroppedOut)
		{
			// Place 0 means no place yet; the color is left as it was.
			if (place == 0)
			{
				PlaceView.ValueText.text = "-";
				return;
			}
			if (isDroppedOut)
			{
				// A dropped-out place turns grey with the finished label; only ClearView sets the
				// color back to white.
				PlaceView.ValueText.text = string.Format("{0} ({1})",
				                                         StringTableHelper.PlaceString(place),
				                                         StringTableHelper.FromStringTable("TourneyLobbyStatusFinished"));
				PlaceView.ValueText.color = Color.grey;
			}
			else
			{
				PlaceView.ValueText.text = StringTableHelper.PlaceString(place);
			}
		}

		private void OnDroppedOut(bool isDroppedOut)
		{
			if (isDroppedOut == false)
			{
				return;
			}

			if (_tourneyViewModel.LocalTourneyPlayer.Value == null)
			{
				return;
			}

			UpdateMyPlace(_tourneyViewModel.LocalTourneyPlayer.Value.Place.Value, true);
		}

		private void UpdateEntryStatus(TourneyViewModel tourneyViewModel)
		{
			var status = tourneyViewModel.TourneyEntryStatus.Value;
			// Players left, place, blind and break are refreshed only while Running. Average
			// stack is refreshed in every state.
			if (status == TourneyEntryStatus.Running)
			{
				// Counts use thousands grouping, e.g. 1234 of 2000 shows as "1,234/2,000" in a
				// culture that groups with commas.
				RemainingPlayersView.ValueText.text = string.Format("{0}/{1}", tourneyViewModel.RemainingPlayerCount.Value.ToString("##,##0"), tourneyViewModel.PlayerCount.Value.ToString("##,##0"));
				if (tourneyViewModel.LocalTourneyPlayer.Value !=  null)
				{
					UpdateMyPlace(tourneyViewModel.LocalTourneyPlayer.Value.Place.Value, tourneyViewModel.LocalTourneyPlayer.Value.IsDroppedOut.Value);	
				}

				UpdateBlind(tourneyViewModel);
				UpdateBreakTime(tourneyViewModel);
			}

			UpdateAverageStack(tourneyViewModel);
		}

		private void UpdateBlind(TourneyViewModel tourneyViewModel)
		{
			var currentBlind = tourneyViewModel.CurrentBlindStructure.Value;
			var prevBlindStructureInformation = tourneyViewModel.BlindStructureInformation.Value;
			// Without a current level or a structure, the blind title is blanked as well as the
			// value.
			if (currentBlind == null || prevBlindStructureInformation == null)
			{
				BlindView.TitleText.text = "-";
				BlindView.ValueText.text = "-";
				return;
			}

			var level = currentBlind.Level;
			BlindView.TitleText.text = StringTableHelper.FromStringTable("TournamentPopupBlindLevel", level);

			// Items[level] is treated as the level after the current one; past the end the last
			// item is used, e.g. level 10 with 10 items gives Items[9].
			var nextBlind = level < prevBlindStructureInformation.Items.Count
				                ? prevBlindStructureInformation.Items[level]
				                : prevBlindStructureInformation.Items.Last();

			_nextBlindText = string.Format("{0}/{1}", StringTableHelper.VirtualCurrencyFormatString(nextBlind.SmallBlind, CurrencyFormat.Contraction),
			                               StringTableHelper.VirtualCurrencyFormatString(nextBlind.BigBlind, CurrencyFormat.Contraction));
			
			// A positive ante switches to the detail string that includes it.
			if (nextBlind.Ante > 0)
			{
				_nextBlindText = StringTableHelper.FromStringTable("TourneyStatusViewBlindDetailText",
				                                                   StringTableHelper.VirtualCurrencyFormatString(nextBlind.SmallBlind, CurrencyFormat.Contraction),
				                                                   StringTableHelper.VirtualCurrencyFormatString(nextBlind.BigBlind, CurrencyFormat.Contraction),
				                                                   nextBlind.Ante);
			}

			// When the chosen item is the current level, as at the last level, only the blind text
			// is shown, with no countdown.
			if (currentBlind.Level == nextBlind.Level)
			{
				BlindView.ValueText.text = _nextBlindText;
				return;
			}

			var breakLevel = tourneyViewModel.BlindStructureInformation.Value.BreakInformation.Level ?? 0;
			// A zero or missing break level means no breaks, so the countdown goes straight to
			// NextBlindTime.
			if (breakLevel == 0)
			{
				var min = ManageObjectFacade.TimeZoneService.GetMinByBetweenTime(tourneyViewModel.NextBlindTime.Value);
				if (min > 0)
				{
					BlindView.ValueText.text = string.Format("{0} {1}", StringTableHelper.FromStringTable("GameTableTourneyInfoRemainBlindText", min + 1), _nextBlindText);
				}
				else
				{
					BlindView.ValueText.text = string.Format("{0} {1}", StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1), _nextBlindText);
				}
				return;
			}
			
			// break 인 상태 체크
			var breakTime = ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(tourneyViewModel.BreakStartTime.Value);
			var now = ManageObjectFacade.TimeZoneService.GetServerDatetime();
			if(breakTime > now)
			{
				var min = ManageObjectFacade.TimeZoneService.GetMinByBetweenTime(tourneyViewModel.NextBlindTime.Value);
				if (min > 0)
				{
					BlindView.ValueText.text = string.Format("{0} {1}", StringTableHelper.FromStringTable("GameTableTourneyInfoRemainBlindText", min + 1), _nextBlindText);
				}
				else
				{
					BlindView.ValueText.text = string.Format("{0} {1}", StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1), _nextBlindText);
				}
				return;
			}
			// totalTime is the break duration minus the time since the break started: a 5-minute
			// break that began 3 minutes ago gives 2, so the break is shown; a negative value
			// means it is over.
			var startTime = breakTime - now;
			var totalTime = tourneyViewModel.BreakDuration.Value + startTime;
			if (totalTime >= TimeSpan.Zero)
			{
				BlindView.ValueText.text = StringTableHelper.FromStringTable("GameTableTourneyInfoOnBreak");
			}
			else
			{
				var nextBlindTime = ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(tourneyViewModel.NextBlindTime.Value);
				// 블라인드 시간 초과 시 Duration만큼 증가
				if (now > nextBlindTime)
				{
					// The advanced time is stored on the model, but the minutes below still use
					// the nextBlindTime read before it, so this tick shows the under-a-minute text
					// and later ticks count toward the new time.
					tourneyViewModel.NextBlindTime.Value = tourneyViewModel.NextBlindTime.Value.Add(tourneyViewModel.CurrentBlindStructure.Value.Duration);
				}
				// Truncated minutes plus one round up: 4 min 30 s left shows 5, and under a minute
				// shows the less-than-one-minute text.
				var nextBlindMinTime = (int)(nextBlindTime - now).TotalMinutes;
				if (nextBlindMinTime > 0)
				{
					BlindView.ValueText.text = string.Format("{0} {1}", StringTableHelper.FromStringTable("GameTableTourneyInfoRemainBlindText", nextBlindMinTime + 1), _nextBlindText);
				}
				else
				{
					BlindView.ValueText.text = string.Format("{0} {1}", StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1), _nextBlindText);
				}
			}
		}

		private void UpdateBreakTime(TourneyViewModel tourneyViewModel)
		{
			var currentBlind = tourneyViewModel.CurrentBlindStructure.Value;
			var prevBlindStructureInformation = tourneyViewModel.BlindStructureInformation.Value;

			if (currentBlind == null || prevBlindStructureInformation == null)
			{
				return;
			}

			var breakLevel = tourneyViewModel.BlindStructureInformation.Value.BreakInformation.Level ?? 0;
			if (breakLevel == 0)
			{
				NextBreakTimeView.TitleText.text = StringTableHelper.FromStringTable("GameTableTourneyInfoNextBreak");
				NextBreakTimeView.ValueText.text = "-";
				return;
			}
			var time = ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(tourneyViewModel.BreakStartTime.Value);
			var now = ManageObjectFacade.TimeZoneService.GetServerDatetime();
			// Before the break starts, this counts the minutes to its start and clears the cache,
			// so the post-break sum is rebuilt afterwards.
			if(time > now)
			{
				NextBreakTimeView.TitleText.text = StringTableHelper.FromStringTable("GameTableTourneyInfoNextBreak");
				_remainNextBreakTime = TimeSpan.Zero;
				var min = (int)(time - now).TotalMinutes;
				if (min > 0)
				{
					NextBreakTimeView.ValueText.text = StringTableHelper.FromStringTable("GameTableTourneyInfoNextBreakInfo", min + 1);
				}
				else
				{
					NextBreakTimeView.ValueText.text = StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
				}
				return;
			}
			var startTime = time - now;
			var totalTime = tourneyViewModel.BreakDuration.Value + startTime;

			// During the break, this counts the minutes until play resumes; e.g. 2 min 10 s left
			// shows 3.
			if (totalTime >= TimeSpan.Zero)
			{
				NextBreakTimeView.TitleText.text = StringTableHelper.FromStringTable("GameTableTourneyInfoOnBreakResumes");
				_remainNextBreakTime = TimeSpan.Zero;
				
				var min = (int)totalTime.TotalMinutes;
				if (min > 0)
				{
					NextBreakTimeView.ValueText.text = StringTableHelper.FromStringTable("GameTableTourneyInfoNextBreakInfo", min + 1);
				}
				else
				{
					NextBreakTimeView.ValueText.text = StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
				}
			}
			else
			{
				NextBreakTimeView.TitleText.text = StringTableHelper.FromStringTable("GameTableTourneyInfoNextBreak");
				var level = currentBlind.Level;
				var nextBlind = level < prevBlindStructureInformation.Items.Count
					? prevBlindStructureInformation.Items[level]
					: prevBlindStructureInformation.Items.Last();
				// At the last level there is no further break to count toward.
				if (currentBlind.Level == nextBlind.Level)
				{
					NextBreakTimeView.ValueText.text = "-";
					return;
				}

				// The sum is cached and recomputed only while it is zero or negative; it is cleared
				// before and during each break and on every bind. It adds Items[idx-1].Duration for
				// idx from currentLevel up to the next multiple of breakLevel, skipping idx ≥ Items.Count.
				// For level 5 with break level 4 it adds Items[4] through Items[7].
				if (_remainNextBreakTime <= TimeSpan.Zero)
				{
					var currentLevel = currentBlind.Level;
					// A level already on a multiple stays put: level 8 with break level 4 gives
					// temp 8, so only Items[7] is added.
					var temp = currentLevel + (breakLevel - currentLevel % breakLevel) % breakLevel;
					var maxLoop = prevBlindStructureInformation.Items.Count;
					for (var idx = currentLevel; idx <= temp; idx++)
					{
						if (idx < maxLoop)
						{
							var preIdx = (idx - 1) < 0 ? 0 : idx - 1;
							_remainNextBreakTime = _remainNextBreakTime.Add(prevBlindStructureInformation.Items[preIdx].Duration);
						}
					}	
				}
				// Here totalTime is negative, the time since the break ended, so it reduces the
				// cached sum: 40 minutes summed and 12 minutes past the break gives 28, shown as
				// 29.
				var nextBreakMinTime = (int)(_remainNextBreakTime + totalTime).TotalMinutes;
				if (nextBreakMinTime > 0)
				{
					NextBreakTimeView.ValueText.text = StringTableHelper.FromStringTable("GameTableTourneyInfoNextBreakInfo", nextBreakMinTime + 1);
				}
				else
				{
					NextBreakTimeView.ValueText.text = StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
				}
			}
		}

		private void UpdateAverageStack(TourneyViewModel tourneyViewModel)
		{
			// A zero or negative average stack shows "-".
			if (tourneyViewModel == null || tourneyViewModel.AverageStack.Value <= 0)
			{
				AverageStackView.ValueText.text = "-";
				return;
			}
			AverageStackView.ValueText.text = StringTableHelper.VirtualCurrencyFormatString(tourneyViewModel.AverageStack.Value, CurrencyFormat.All);
		}
	}
}
