/*
 * Drives the tournament tab of the lobby. It pairs a tournament list with a detail zone that shows
 * the tournament picked in the list. ActiveLobby watches the list's selection and either shows the
 * "nothing" text or fills the zone. Show and Hide pass straight through to both children.
 */
namespace Assets.Scripts.UI.Popup.Lobby
{
	using ManageObject;
	using SubLobby;
	using UniRx;
	using Util;

	public class SubMainTourney : PcLobbyBase
	{
		public TourneyGameZone TourneyGameZone;
		public SimpleTourneyList SimpleTourneyList;

		public override void Initialize()
		{
			base.Initialize();
		}

		public override void ActiveLobby()
		{
			base.ActiveLobby();

			// The subscription is tied to this gameObject, so it lasts until the object is
			// destroyed rather than until InactiveLobby.
			this.SimpleTourneyList.SelectTourneyViewModel.ObserveEveryValueChanged(v => v.Value)
				.Subscribe(
					tourneyViewModel =>
					{
						if (tourneyViewModel == null)
						{
							this.TourneyGameZone.NothingText.SetActive(true);
							this.TourneyGameZone.TourneyInfos.SetActive(false);
							if (this.TourneyGameZone.TitleImage != null)
							{
								this.TourneyGameZone.TitleImage.gameObject.SetActive(false);
							}
						}
						else
						{
							this.TourneyGameZone.NothingText.SetActive(false);
							this.TourneyGameZone.TourneyInfos.SetActive(true);

							// A tournament whose entry status is Completed shows its total prize
							// pool; any other status shows the guaranteed amount followed by the
							// rebuy label.
							if (tourneyViewModel.TourneyEntryStatus.Value.Equals(Norsatix.Services.Protocol.TourneyEntryStatus.Completed))
							{
								this.TourneyGameZone.UpdateTotalPrizePoolText(string.Format("{0}", StringTableHelper.CurrencyFormatString(tourneyViewModel.TotalPrizePool.Value, CurrencyFormat.All)));
							}
							else
							{
								this.TourneyGameZone.UpdateGuaranteeText(string.Format("{0} {1}", StringTableHelper.CurrencyFormatString(tourneyViewModel.Guaranteed, CurrencyFormat.All), StringTableHelper.FromStringTable("TourneyEntryNameRebuy")));
							}

							this.TourneyGameZone.UpdateTourney(tourneyViewModel);

							// TitleImage is optional in the zone, so it is toggled only when
							// assigned.
							if (this.TourneyGameZone.TitleImage != null)
							{
								this.TourneyGameZone.TitleImage.gameObject.SetActive(true);
							}
						}
					}).AddTo(this.gameObject);
		}

		public override void InactiveLobby()
		{
			base.InactiveLobby();
		}

		public override void Show(params object[] data)
		{
			base.Show(data);

			this.SimpleTourneyList.Show();
			this.TourneyGameZone.Show();
		}

		public override void Hide()
		{
			base.Hide();

			this.SimpleTourneyList.Hide();
			this.TourneyGameZone.Hide();
		}
	}
}
