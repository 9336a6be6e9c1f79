using System;
using System.Collections.Generic;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.Services;

namespace Assets.Scripts.UI.Popup.GameTable
{
    /// <summary>
    /// The host settings of a private table, shown as a panel beside the table (mobile) instead of
    /// as a popup.
    /// </summary>
    public class GameTablePrivateHostSettingInfo : UIPopupHostSettings
    {
        public void SetData(Guid tableId, SocketClientProtocolTableSender sender, List<TablePlayerViewModel> playerViewModels)
        {
            Show(tableId, sender, playerViewModels);
        }

        public void Dispose()
        {
            Hide();
        }
    }
}
