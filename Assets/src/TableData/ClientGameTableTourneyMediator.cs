/*
 * Switches a game table's background between normal and tournament branding as the table connects
 * and disconnects, and shows a modal result dialog when the local player is knocked out.
 * BindTableViewModel watches TableViewModel.IsConnectTable: a connect runs CheckTourneyTable, and
 * a disconnect runs both release methods. CheckTourneyTable sets the brand and blind-info widgets
 * and subscribes to the local tourney player and to stake changes, keeping those subscriptions in
 * _tourneyDisposables. The per-player dropped-out watcher lives separately in
 * _localTourneyPlayerdisposables. TableViewModel is read as early as Awake, so it has to be
 * assigned before the component wakes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol;
using Weltador.Common;
using Weltador.Common.Utilities;
using UniRx;
using UnityEngine;

namespace Assets.TableData
{
	public class ClientGameTableTourneyMediator : MonoBehaviour
	{
		[Header("[Hierarchy]")]
		public ClientGameTableBgView BgView;
		public TableViewModel         TableViewModel { get; set; }
		public TourneyViewModel       TourneyViewModel { get; set; }
		/// <summary>
		/// Subscriptions made per tourney binding; ReleaseTourney empties this list and restores
		/// the non-tourney branding.
		/// </summary>
		private readonly List<IDisposable> _tourneyDisposables = new List<IDisposable>();
		/// <summary>
		/// Holds only the dropped-out watcher of the current local player, emptied on every player
		/// change, so at most one player is watched.
		/// </summary>
		private readonly List<IDisposable> _localTourneyPlayerdisposables = new List<IDisposable>();
		private CompositeDisposable _tableViewModelDisposable;

		/// <summary>
		/// Awake and Start both bind, but BindTableViewModel disposes the previous composite first,
		/// so only one IsConnectTable subscription stays live.
		/// </summary>
		private void Awake()
		{
			OnSubscribe();
		}

		private void Start()
		{
			OnSubscribe();
		}

		private void OnDestroy()
		{
			OnUnSubscribe();
		}

		private void Dispose()
		{
			DisposeTableViewModel();
		}

		private void DisposeTableViewModel()
		{
			if (_tableViewModelDisposable != null)
			{
				_tableViewModelDisposable.Dispose();
				_tableViewModelDisposable = null;
			}
		}

		public void OnSubscribe()
		{
			BindTableViewModel();
		}

		/// <summary>
		/// The table binding is disposed first, so a late IsConnectTable change cannot re-run
		/// CheckTourneyTable after the tourney subscriptions are released.
		/// </summary>
		public void OnUnSubscribe()
		{
			Dispose();
			ReleaseTourney();
			ReleaseLocalTourneyPlayer();
		}

		private void BindTableViewModel()
		{
			DisposeTableViewModel();
			_tableViewModelDisposable = new CompositeDisposable();

			// ObserveEveryValueChanged polls the property each frame and reports only changes, so
			// a repeated equal value does not rebuild the tourney state.
			TableViewModel.IsConnectTable
			              .ObserveEveryValueChanged(v => v.Value)
			              .Subscribe(isConnectTable =>
			                         {
				                         if (isConnectTable)
				                         {
					                         CheckTourneyTable();
				                         }
				                         else
				                         {
					                         ReleaseTourney();
					                         ReleaseLocalTourneyPlayer();
				                         }
			                         })
			              .AddTo(_tableViewModelDisposable);
		}

		private void CheckTourneyTable()
		{
			// Releasing first keeps a reconnect from stacking a second set of subscriptions; with
			// no TourneyViewModel the table keeps the default branding that the release set.
			ReleaseTourney();
			if (TourneyViewModel == null)
			{
				return;
			}

			BgView.BrandImage.gameObject.SetActive(!TableViewModel.IsTourney);
			BgView.TourneyBrandImage.gameObject.SetActive(TableViewModel.IsTourney);
			BgView.TourneyBlindInfo.SetActive(TableViewModel.IsTourney);

			// Update tourney brand
			var brandImage = ManageObjectFacade.TourneyService.GetTourneyTableBrandImage(TourneyViewModel.TourneyBrandId);
			BgView.TourneyBrandImage.sprite = brandImage ?? BgView.DefaultBrandImage;

			// Only the player-change subscription goes to _tourneyDisposables; the watcher it
			// creates goes to the other list, so both release methods are needed to stop
			// everything.
			TourneyViewModel.LocalTourneyPlayer
			                .ObserveEveryValueChanged(v => v.Value)
			                .Subscribe(OnLocalTourneyPlayerChanged)
			                .AddTo(_tourneyDisposables);

			// The event payload is ignored: the text is rebuilt from CurrentBlindStructure, and a
			// null structure leaves the previous text.
			TourneyViewModel.StakeChanged
			                .Subscribe(_ =>
			                           {
				                           var current = TourneyViewModel.CurrentBlindStructure.Value;
				                           if (current == null)
				                           {
					                           return;
				                           }

				                           BgView.TourneyBlindInfoText.text = StringTableHelper.FromStringTable("TourneyNoticeBlindStructureUp",
				                                                                                                current.SmallBlind,
				                                                                                                current.BigBlind,
				                                                                                                current.Ante);
			                           })
			                .AddTo(_tourneyDisposables);
		}

		private void ReleaseTourney()
		{
			_tourneyDisposables.ForEach(x => x.Dispose());
			_tourneyDisposables.Clear();

			BgView.BrandImage.gameObject.SetActive(true);
			BgView.TourneyBrandImage.gameObject.SetActive(false);
			BgView.TourneyBlindInfo.SetActive(false);
		}

		private void ReleaseLocalTourneyPlayer()
		{
			_localTourneyPlayerdisposables.ForEach(x => x.Dispose());
			_localTourneyPlayerdisposables.Clear();
		}

		private void OnLocalTourneyPlayerChanged(TourneyPlayerViewModel tourneyPlayer)
		{
			// The previous player's watcher is dropped before any early return, so a null player
			// leaves nothing watched.
			ReleaseLocalTourneyPlayer();
			if (tourneyPlayer == null)
			{
				return;
			}

			// A player already flagged as dropped out gets no watcher, so the popup appears only
			// for an elimination seen while bound.
			if (!tourneyPlayer.IsDroppedOutByNotify.Value)
			{
				tourneyPlayer.IsDroppedOutByNotify.ObserveEveryValueChanged(v => v.Value)
				             .Where(x => x)
				             .Subscribe(OnDroppedOut)
				             .AddTo(_localTourneyPlayerdisposables);
			}
		}

		private void OnDroppedOut(bool isDroppedOut)
		{
			if (isDroppedOut == false)
			{
				return;
			}

			// ShowDroppedOutPopup reads the player's place, so it runs only while a local player
			// is set.
			if (TourneyViewModel.LocalTourneyPlayer.Value == null)
			{
				return;
			}

			ShowDroppedOutPopup();
		}

		private void ShowDroppedOutPopup()
		{
			string message;
			TourneyPrizePoolItem prize = null;
			// Place is matched against inclusive PlaceBegin..PlaceEnd ranges and the first match
			// wins; e.g. place 3 falls in a 2–5 range. A null pool list means no prize.
			var                  myPlace = TourneyViewModel.LocalTourneyPlayer.Value.Place.Value;
			if (TourneyViewModel.PrizePools.Value != null)
			{
				prize = TourneyViewModel.PrizePools.Value.FirstOrDefault(x => myPlace >= x.PlaceBegin && myPlace <= x.PlaceEnd);
			}

			if (prize != null)
			{
				string award = prize.Award;
				if (prize.Type == TourneyAwardType.Money)
				{
					// A parsable money award is truncated to long before currency formatting, e.g.
					// "1500.7" becomes 1500; an unparsable one is shown as is.
					double parseAwrd;
					if (double.TryParse(prize.Award, out parseAwrd))
					{
						award = string.Format("{0}",
						                      StringTableHelper.CurrencyFormatString((long)parseAwrd, CurrencyFormat.All));
					}
				}
				else if (prize.Type == TourneyAwardType.Ticket)
				{
					if (prize.TicketTemplateGuid != null)
					{
						// The ticket GUID becomes an int template id used to look up the ticket
						// name; without a GUID the raw Award string is shown.
						var templateId = (int)GuidHelper.GetValue(prize.TicketTemplateGuid.Value);
						award = StringTableHelper.FromStringTable("ClientGameTableTourneyMediatorTicket", ManageObjectFacade.TourneyService.GetTicketTemplateName(templateId));
					}
				}

				if (myPlace.Equals(1))
				{
					message = StringTableHelper.FromStringTable("TourneyDropOutWinner", award);
				}
				else
				{
					message = StringTableHelper.FromStringTable("ClientGameTableTourneyMediatorCongratulations", GetTournamentPlace(myPlace), award);
				}
			}
			else
			{
				// With no matching prize only the place is shown, and only this branch plays the
				// elimination sound.
				message = StringTableHelper.FromStringTable("ClientGameTableTourneyMediatorYourPlace", GetTournamentPlace(myPlace));

				ManageObjectFacade.SoundManager.PlaySound(SoundType.TourneyEliminated, TableViewModel.SoundGroupId);
			}

			// Any open rebuy dialog is closed before the modal result dialog, parented to this
			// GameObject, opens.
			SystemAlert.DestroyDialog(SystemAlertType.TourneyRebuy);
			SystemAlert.SetMessage("TourneyTitle", message, ButtonType.Ok)
			           .SetDialog(DialogType.Modal, gameObject);
		}

		/// <summary>
		/// 1, 2 and 3 have their own rank keys; any other value, including 0, goes through the
		/// generic key with the number, e.g. 4 gives TournamentRank_th with "4".
		/// </summary>
		private string GetTournamentPlace(int place)
		{
			if (place.Equals(1))
			{
				return StringTableHelper.FromStringTable("TournamentRank_1st");
			}
			if (place.Equals(2))
			{
				return StringTableHelper.FromStringTable("TournamentRank_2nd");
			}
			if (place.Equals(3))
			{
				return StringTableHelper.FromStringTable("TournamentRank_3rd");
			}
			return StringTableHelper.FromStringTable("TournamentRank_th", place.ToString());
		}
	}
}
