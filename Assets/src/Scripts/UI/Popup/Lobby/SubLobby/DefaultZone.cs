/*
 * Lobby zone that adds no behaviour: its Initialize, Show and Hide overrides only call the
 * PcLobbyBase versions.
 */
namespace Assets.Scripts.UI.Popup.Lobby.SubLobby
{
    public class DefaultZone : PcLobbyBase
    {
        public override void Initialize()
        {
            base.Initialize();    
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
        }

        public override void Hide()
        {
            base.Hide();
        }
    }
}
