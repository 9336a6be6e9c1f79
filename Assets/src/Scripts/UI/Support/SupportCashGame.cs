/*
 * Builds display strings for a cash-game stake and sends a table-type selection either to a
 * blind-selection popup or straight into a cash-game join. The text helpers read only the Stake
 * passed in. They format amounts with the contracted currency format and treat -1 as an open upper
 * bound, shown by the "LabelMax" string-table entry.
 */
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Popup.Macau;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol.Config;
using Norsatix.Services.Protocol.GameTable;

namespace Assets.Scripts.UI.Support
{
	public static class SupportCashGame
	{
		public static string GetBlindText(Stake stake)
		{
			return string.Format("{0} / {1}", global::Assets.Scripts.Util.StringTableHelper.CurrencyFormatString(stake.SmallBlind, CurrencyFormat.Contraction), stake.BigBlind.Equals(-1L) ? global::Assets.Scripts.Util.StringTableHelper.FromStringTable("LabelMax") : global::Assets.Scripts.Util.StringTableHelper.CurrencyFormatString(stake.BigBlind, CurrencyFormat.Contraction));
		}

		/// <summary>
		/// Checks run in order, so an open maximum (-1) wins first and reads as the formatted
		/// minimum, " ~ ", and the max label. Equal bounds, such as 100 and 100, collapse to one
		/// value, and otherwise both bounds form a range.
		/// </summary>
		public static string GetBuyinText(Stake stake)
		{
			if (stake.MaxBuyIn.Equals(-1L))
			{
				return string.Format("{0} ~ {1}", global::Assets.Scripts.Util.StringTableHelper.CurrencyFormatString(stake.MinBuyIn, CurrencyFormat.Contraction), global::Assets.Scripts.Util.StringTableHelper.FromStringTable("LabelMax"));
			}
			if (stake.MinBuyIn.Equals(stake.MaxBuyIn))
			{
				return string.Format("{0}", global::Assets.Scripts.Util.StringTableHelper.CurrencyFormatString(stake.MinBuyIn, CurrencyFormat.Contraction));
			}
			return string.Format("{0} ~ {1}", global::Assets.Scripts.Util.StringTableHelper.CurrencyFormatString(stake.MinBuyIn, CurrencyFormat.Contraction), global::Assets.Scripts.Util.StringTableHelper.CurrencyFormatString(stake.MaxBuyIn, CurrencyFormat.Contraction));
		}

		/// <summary>
		/// A null tableType does nothing. Manual-join tables open the blind popup, filled from the
		/// lobby level and the table's id, blinds and game types, unless isForceAutoJoin is set.
		/// Every other case joins directly with the table id and stake.
		/// </summary>
		public static void DoAutoJoin(TableType tableType, bool isForceAutoJoin = false)
		{
			if (tableType != null && tableType.JoinType == Weltador.Common.JoinGameType.Manual && !isForceAutoJoin)
			{
				ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.MacauLobby, new MacauBlindViewModel
				{
					GameLevel = ManageObjectFacade.LobbyViewModel.Level,
					TableTypeId = tableType.Id,
					SmallBlind = tableType.Stake.SmallBlind,
					BigBlind = tableType.Stake.BigBlind,
					GameType = tableType.GameType,
					GameBuyInType = tableType.GameBuyInType
				});
			}
			else if (tableType != null)
			{
				ManageObjectFacade.MultiTableManager.JoinCashGame(tableType.Id, tableType.Stake);
			}
		}
	}
}
