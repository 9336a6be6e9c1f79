/*
 * Base for lobby sub-popups that lock lobby swiping while any of them is open. Showing one sets
 * SwipeLock, and hiding one clears it only when no active LobbySub remains in the popup manager's
 * list.
 */
using System.Linq;
using Assets.Scripts.ManageObject;

namespace Assets.Scripts.UI.Popup
{
    public class LobbySub : PopupSub
    {
        protected LobbyViewModel LobbyViewModel
        {
            get { return ManageObjectFacade.LobbyViewModel; }
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            if (LobbyViewModel != null)
            {
                LobbyViewModel.SwipeLock.Value = true;
            }
        }

        public override void Hide()
        {
            base.Hide();

            // With no lobby view model, the lock is left untouched.
            if (LobbyViewModel == null)
            {
                return;
            }
            
            var list = ManageObjectFacade.PopupManager.GetPopupListAll();
            // If another active LobbySub is still listed, swiping stays locked.
            if (!list.Any(popupBase => popupBase.IsActive && popupBase is LobbySub))
            {
                LobbyViewModel.SwipeLock.Value = false;
            }
        }
    }
}
