using Assets.Scripts.UI.Popup.Tournament;

namespace Assets.Scripts.UI.Popup.Lobby
{
    /// <summary>
    /// Tourney list page. The mediator's subscriptions live only between Show and Hide.
    /// </summary>
    public class LobbyTourney : LobbyBase
    {
        public TourneyMediator TourneyMediator;

        public override void Initialize()
        {
            base.Initialize();
            TourneyMediator.Init();
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            // Drops the subscriptions of an earlier Show so repeated shows don't stack handlers.
            TourneyMediator.OnHide();
            TourneyMediator.OnShow();
        }

        public override void Hide()
        {
            base.Hide();
            TourneyMediator.OnHide();
        }
    }
}
