using System;
using Assets.Scripts.Lobby;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Popup.Lobby;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.UI.Popup
{
    /// <summary>
    /// The mobile lobby: its pages (LobbyName order: Home, Shop, Tourney, Buddy, PrivateList) sit
    /// side by side in the panel, the tab bar and a sideways swipe pick the page, and
    /// LobbyViewModel.CurrentLobby holds the choice. Show may name the page to open.
    /// </summary>
    public class UIPopupLobby : PopupBase, IQuitApplication
    {
        private const float PageWidth = 960f;

        [SerializeField] private LobbyPanelView _lobbyPanelView;
        [SerializeField] private LobbyScaleBar _lobbyScaleBar;
        [SerializeField] private SwipeComponent _swipeComponent;

        private readonly LobbyName[] _lobbyNames = (LobbyName[])Enum.GetValues(typeof(LobbyName));

        public override void Initialize()
        {
            base.Initialize();
            var lobbyViewModel = ManageObjectFacade.LobbyViewModel;

            _lobbyScaleBar.TransWidth = (_lobbyNames.Length - 1) * PageWidth;
            for (var i = 0; i < _lobbyScaleBar.MenuButtons.Count && i < _lobbyNames.Length; i++)
            {
                var lobbyName = _lobbyNames[i];
                _lobbyScaleBar.MenuButtons[i].OnClickAsObservable()
                    .Subscribe(_ => lobbyViewModel.CurrentLobby.Value = lobbyName)
                    .AddTo(gameObject);
            }

            lobbyViewModel.CurrentLobby.Subscribe(lobbyName =>
            {
                _lobbyPanelView.SelectLobby(lobbyName);
                _lobbyScaleBar.SelectIndex.Value = Array.IndexOf(_lobbyNames, lobbyName);
            }).AddTo(gameObject);

            // The tab bar follows the panel while it slides and settles when the slide ends.
            _lobbyPanelView.TransPosX.Subscribe(x => _lobbyScaleBar.TransPosX.Value = x).AddTo(gameObject);
            _lobbyPanelView.OnMoveEnd = () => _lobbyScaleBar.OnMove = false;

            // Popups over the lobby lock the swipe; lists learn which way a drag is locked.
            lobbyViewModel.SwipeLock.Subscribe(isLock => _swipeComponent.SlideLock = isLock).AddTo(gameObject);
            _swipeComponent.HoldSlide.Subscribe(slide => lobbyViewModel.HoldSlide.Value = slide).AddTo(gameObject);
            _swipeComponent.CallBackSwipe = OnSwipe;
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            gameObject.SetActive(true);

            foreach (var page in GetComponentsInChildren<LobbyBase>(true))
            {
                page.Show(ManageObjectFacade.LobbyViewModel);
            }

            if (data.Length > 0 && data[0] is LobbyName)
            {
                ManageObjectFacade.LobbyViewModel.CurrentLobby.Value = (LobbyName)data[0];
            }

            _lobbyPanelView.SelectLobby(ManageObjectFacade.LobbyViewModel.CurrentLobby.Value, true);
        }

        public void QuitApplication()
        {
            LobbySceneManager.QuitApplicationAsk();
        }

        /// <summary>
        /// 1 goes to the next page, -1 to the previous one; 0 or a move past either end slides the
        /// panel back to the current page.
        /// </summary>
        private void OnSwipe(int direct)
        {
            var current = ManageObjectFacade.LobbyViewModel.CurrentLobby.Value;
            var index = Array.IndexOf(_lobbyNames, current) + direct;
            if (direct == 0 || index < 0 || index >= _lobbyNames.Length)
            {
                _lobbyPanelView.SelectLobby(current);
                return;
            }

            ManageObjectFacade.LobbyViewModel.CurrentLobby.Value = _lobbyNames[index];
        }
    }
}
