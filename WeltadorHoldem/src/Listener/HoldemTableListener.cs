using Weltador.Holdem.Event.Table;

namespace Weltador.Holdem.Listener
{
    /// <summary>
    /// Receives the table events, one method per event type.
    /// </summary>
    public interface HoldemTableListener
    {
        void OnAllIn(AllInEvent allInEvent);
        void OnAnte(AnteEvent anteEvent);
        void OnBet(BetEvent betEvent);
        void OnBetReturn(BetReturnEvent betReturnEvent);
        void OnBigBlind(BigBlindEvent bigBlindEvent);
        void OnBountyHunter(BountyHunterEvent bountyHunterEvent);
        void OnCall(CallEvent callEvent);
        void OnChangeBuyIn(ChangeBuyInEvent changeBuyInEvent);
        void OnCheck(CheckEvent checkEvent);
        void OnCustomAction(CustomActionEvent customActionEvent);
        void OnCustomUIAction(CustomUIAnimationEvent customUIAnimationEvent);
        void OnDeadBlind(DeadBlindEvent deadBlindEvent);
        void OnFee(FeeEvent feeEvent);
        void OnFold(FoldEvent foldEvent);
        void OnJackpot(JackpotEvent jackpotEvent);
        void OnJackpotAnnounce(JackpotAnnounceEvent jackpotAnnounceEvent);
        void OnJackpotTicket(JackpotTicketEvent jackpotTicketEvent);
        void OnJoinTable(JoinTableEvent joinTableEvent);
        void OnLeaveSeat(LeaveSeatEvent leaveSeatEvent);
        void OnLeaveTable(LeaveTableEvent leaveTableEvent);
        void OnMuckHand(MuckHandEvent muckHandEvent);
        void OnNewCommunityCards(NewCommunityCardsEvent newCommunityCardsEvent);
        void OnNewDeal(NewDealEvent newDealEvent);
        void OnNewRound(NewRoundEvent newRoundEvent);
        void OnNextPlayer(NextPlayerEvent nextPlayerEvent);
        void OnPocketDealt(PocketDealtEvent pocketDealtEvent);
        void OnRabbitCard(RabbitCardEvent rabbitCardEvent);
        void OnRaise(RaiseEvent raiseEvent);
        void OnReservedSeat(ReservedSeatEvent reservedSeatEvent);
        void OnShowHand(ShowHandEvent showHandEvent);
        void OnShowMuck(ShowMuckEvent showMuckEvent);
        void OnSitIn(SitInEvent sitInEvent);
        void OnSitOut(SitOutEvent sitOutEvent);
        void OnSmallBlind(SmallBlindEvent smallBlindEvent);
        void OnStartCardRun(StartCardRunEvent startCardRunEvent);
        void OnStraddle(StraddleEvent straddleEvent);
        void OnTimeBankAlert(TimeBankAlertEvent timeBankAlertEvent);
        void OnWinner(WinnerEvent winnerEvent);
    }
}
