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
        private bool _awoken;
        private object[] _waiting;

        protected override void Awake()
        {
            base.Awake();
            _awoken = true;
            if (_waiting != null)
                Show(_waiting);
        }

        public void SetData(Guid tableId, SocketClientProtocolTableSender sender, List<TablePlayerViewModel> playerViewModels)
        {
            // Until the panel first wakes (its side panel hidden), the data waits for it.
            if (!_awoken)
                _waiting = new object[] { tableId, sender, playerViewModels };
            else
                Show(tableId, sender, playerViewModels);
        }

        public void Dispose()
        {
            Hide();
        }
    }
}
