/*
 * Shows the home lobby's tournament panel and the player's own games. When the lobby becomes
 * active, it watches the tourney service's list of tournaments open for registration. If the list
 * is empty it shows a "nothing" message; otherwise it shows the first entry with its guaranteed
 * amount. The subscription is made on each ActiveLobby call and lives as long as the GameObject.
 * Show only forwards to MyGameZone.
 */
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Popup.Lobby.SubLobby;
using Assets.Scripts.Util;
using UniRx;

namespace Assets.Scripts.UI.Popup.Lobby
{
    public class SubMainHome : PcLobbyBase
    {
        public TourneyGameZone TourneyGameZone;
        public MyGameZone MyGameZone;

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void ActiveLobby()
        {
            base.ActiveLobby();

            ManageObjectFacade
                .TourneyService
                .CanRegistrationTourneys
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(tourneys =>
                {
                    // Both a null list and an empty list count as "no tournaments", and in that
                    // case the info block and the optional title image are hidden.
                    if (tourneys == null || tourneys.Length == 0)
                    {
                        TourneyGameZone.NothingText.SetActive(true);
                        TourneyGameZone.TourneyInfos.SetActive(false);
                        if (TourneyGameZone.TitleImage != null)
                        {
                            TourneyGameZone.TitleImage.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        TourneyGameZone.NothingText.SetActive(false);
                        TourneyGameZone.TourneyInfos.SetActive(true);
                        // The text is the first tournament's guaranteed amount in contracted
                        // currency format, followed by the localized "TourneyEntryNameRebuy"
                        // string, separated by a space.
                        TourneyGameZone.UpdateGuaranteeText(string.Format("{0} {1}",
                            StringTableHelper.CurrencyFormatString(tourneys[0].Guaranteed,
                                CurrencyFormat.Contraction),
                            StringTableHelper.FromStringTable("TourneyEntryNameRebuy")));
                        TourneyGameZone.UpdateTourney(tourneys[0]);
                        // TitleImage may be unassigned, so it is toggled only when present.
                        if (TourneyGameZone.TitleImage != null)
                        {
                            TourneyGameZone.TitleImage.gameObject.SetActive(true);
                        }
                    }

                })
                .AddTo(gameObject);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            MyGameZone.Show();
        }
    }
}
