using Assets.Scripts.ManageObject;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.UI.Popup.Lobby
{
    /// <summary>
    /// A page or zone of the PC lobby. ActiveLobby runs when the lobby objects come up
    /// (ManageObjectFacade.IsReactivateLobbyObject turns true) and InactiveLobby when they are torn
    /// down.
    /// </summary>
    public class PcLobbyBase : PopupBase
    {
        /// <summary>
        /// The page replaces the lobby's top bar with the back button.
        /// </summary>
        public bool NeedLobbyBackButton;

        private System.IDisposable _lobbyObjectDisposable;

        public bool IsActiveLobby { get; private set; }

        public RectTransform RectTransform
        {
            get { return transform as RectTransform; }
        }

        public override void Initialize()
        {
            base.Initialize();

            if (_lobbyObjectDisposable != null)
                _lobbyObjectDisposable.Dispose();

            _lobbyObjectDisposable = ManageObjectFacade.IsReactivateLobbyObject
                .Subscribe(isActive =>
                {
                    if (isActive)
                        ActiveLobby();
                    else if (IsActiveLobby)
                        InactiveLobby();
                })
                .AddTo(gameObject);
        }

        public virtual void ActiveLobby()
        {
            IsActiveLobby = true;
        }

        public virtual void InactiveLobby()
        {
            IsActiveLobby = false;
        }
    }
}
