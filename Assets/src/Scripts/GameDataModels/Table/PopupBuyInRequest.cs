using System;
using Assets.Scripts.UI.Popup;
using Weltador.Common;

namespace Assets.Scripts.GameDataModels.Table
{
    /// <summary>
    /// What the buy-in popup offers: a seat to take with a buy-in (BuyIn) or chips to add
    /// (AddChip). A MaxValue of -1 means no cap.
    /// </summary>
    public class PopupBuyInRequest
    {
        public Guid TableId;
        public int SeatIndex;
        public uint TableTypeId;
        public AutoActionFlag AutoActionFlag;
        public long LastSaveBalance;
        public UIPopupBuyIn.BuyinType BuyinType;
        public long UserBalance;
        public long MinValue;
        public long MaxValue;
    }
}
