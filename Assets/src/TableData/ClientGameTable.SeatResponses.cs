using Assets.Scripts.ManageObject;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using UnityEngine;

namespace Assets.TableData
{
    /// <summary>
    /// Replies bound in BindTableResponseProtocols that need no more than what is here; the table
    /// state itself changes through the notifications.
    /// </summary>
    public partial class ClientGameTable : MonoBehaviour
    {
        /// <summary>
        /// A granted seat goes on to the buy-in; tourney seats need none.
        /// </summary>
        private void TableOnReserveSeat(ReserveSeatResponse response)
        {
            if (response.Result != ResultCode.Success || TableViewModel.IsTourney)
                return;

            OpenBuyinPopup(response.SeatIndex);
        }

        private void TableOnTakeSeat(TakeSeatResponse response)
        {
        }

        private void TableOnLeaveSeat(LeaveSeatResponse response)
        {
        }

        /// <summary>
        /// A refused sit-in gives the deal-me-in button back.
        /// </summary>
        private void TableOnSitIn2(SitInResponse2 response)
        {
            if (response.Result != ResultCode.Success && LocalPlayerViewModel.Value != null)
                TableActionMediator.UpdateSitoutAction(LocalPlayerViewModel.Value.IsPlayerSitOut);
        }

        private void TableOnSitOut2(SitOutResponse2 response)
        {
        }

        private void TableOnWaitingQueuePlace(WaitingQueuePlaceResponse response)
        {
        }

        private void TableOnWaitingQueueCancel(WaitingQueueCancelResponse response)
        {
        }

        private void TableOnReserveTimeBank(ReserveTimeBankResponse response)
        {
        }

        private void TableOnBuyInChangeRequest(BuyInResponse response)
        {
        }

        private void TableOnAutoReBuyIn(AutoReBuyInResponse response)
        {
        }

        /// <summary>
        /// A refused rebuy may be asked for again; a granted one is cleared by NotifyChangeBuyIn.
        /// </summary>
        private void TableOnTourneyRebuy(TourneyRebuyResponse response)
        {
            if (response.Result != ResultCode.Success && TourneyViewModel != null)
                TourneyViewModel.RebuyRequested.Value = false;
        }

        private void TableOnTourneyAddOn(TourneyAddOnResponse response)
        {
            if (response.Result != ResultCode.Success && TourneyViewModel != null)
                TourneyViewModel.AddOnRequested.Value = false;
        }

        private void TableOnGiveUpMatch(GiveUpMatchResponse response)
        {
        }

        /// <summary>
        /// A refused invite sends the search popup back to its input, as a declined one does.
        /// </summary>
        private void TableOnInviteDumpTable(InviteDumpTableResponse response)
        {
            if (response.Result == ResultCode.Success)
                return;

            var popup = ManageObjectFacade.PopupManager.Get(PopupStyle.DumpTableInviteSearch) as UIPopupDumpTableInviteSearch;
            if (popup != null)
                popup.CurrentState = UIPopupDumpTableInviteSearch.State.SearchInput;
        }

        private void TableOnCancelInviteDumpTable(CancelInviteDumpTableResponse response)
        {
        }
    }
}
