using Assets.Scripts.PrefabsSource;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;

namespace Assets.Scripts.UI.Popup
{
    public partial class UIPopupChangePassword
    {
        /// <summary>
        /// The session's answer to ChangePassword: success closes the popup with a notice; a
        /// failure shows its result and keeps the form open.
        /// </summary>
        private void ChangePasswordResponse(ChangePasswordResponse response)
        {
            if (response.Result != ResultCode.Success)
            {
                SystemAlert.SetMessage("AlertLabel", response.Result.ToString(), ButtonType.Ok).SetDialog(DialogType.Modal);
                return;
            }

            SystemAlert.SetMessage("AlertLabel", "PasswordChangeComplete", ButtonType.Ok).SetDialog(DialogType.Modal);
            Hide();
        }
    }
}
