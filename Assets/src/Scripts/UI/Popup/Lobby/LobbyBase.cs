/*
 * Base for lobby sub-popups: it tracks visibility in IsShow, keeps a LobbyViewModel passed as the
 * first Show argument, and offers empty SetData and Refresh hooks.
 */
using UnityEngine;

namespace Assets.Scripts.UI.Popup.Lobby
{
    public class LobbyBase : PopupSub
    {
        protected LobbyViewModel _lobbyViewModel;

        public bool IsShow { get; set; }

        public override void Show(params object[] data)
        {
            IsShow = true;
            base.Show(data);
            // Any other first argument leaves the earlier view model in place.
            if (data.Length > 0 && data[0] is LobbyViewModel)
                _lobbyViewModel = (LobbyViewModel)data[0];
            gameObject.SetActive(true);
        }

        public override void Hide()
        {
            IsShow = false;
            base.Hide();
        }

        public virtual void SetData(params object[] data)
        {
        }

        public virtual void Refresh()
        {
        }
    }
}
