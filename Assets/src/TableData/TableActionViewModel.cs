using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using Weltador.Common;
using UniRx;

namespace Assets.TableData
{
    /// <summary>
    /// State of the local player's action buttons at one table: whose turn it is, what the hero may
    /// do and for how much, and the pre-selected (reserved) action. Amounts are street totals, as
    /// AskAction sends them.
    /// </summary>
    public class TableActionViewModel
    {
        public ReactiveProperty<TablePlayerViewModel> CurrentTurnPlayer = new ReactiveProperty<TablePlayerViewModel>();
        public ReactiveProperty<bool> LocalTurnToAct = new ReactiveProperty<bool>();
        public ReactiveProperty<long> BetAmount = new ReactiveProperty<long>();
        public ReactiveProperty<bool> ShowMuckActiveShow = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> WaitForJoinActiveShow = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> IsReserveWaitForBigBlind = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> DumpTableInviteShow = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> IsFoldButtonDisable = new ReactiveProperty<bool>();
        public ReactiveProperty<int> KickOutRemainingSeconds = new ReactiveProperty<int>();

        /// <summary>
        /// Unknown means no action is reserved.
        /// </summary>
        public ActionType ReservedAction = ActionType.Unknown;
        public ReserveActionStatus ReserveActionStatus;
        public bool IsReserveActionShow;
        public bool IsReservedFold;

        public bool CheckVisibility;
        public bool CallVisibility;
        public bool BetVisibility;
        public bool RaiseVisibility;
        public bool FoldVisibility;
        public bool AllOrFoldAllInVisibility;

        /// <summary>
        /// Id of the pending AskAction; null once the action was accepted.
        /// </summary>
        public uint? LastActionId;
        public long MinBetAmount;
        public long MaxBetAmount;
        public long BetUserInputAmount;
        public long AmountToCall;
        public long CommittedAmount;
        public long TotalPot;
        public long BigBlind;
        public long SmallBlind;
        public long AnteAmount;
        public int CurrentStateActionCount;
        public bool IsActionEnd;
        public bool IsPlaying;
        public bool IsVirtualChip;

        /// <summary>
        /// With nothing to call, fold is offered as "check now, fold to any bet".
        /// </summary>
        public bool ShowFoldToAnyBetButton
        {
            get { return CheckVisibility; }
        }

        /// <summary>
        /// The street total a call reaches: what is already in plus what is owed.
        /// </summary>
        public long FlatCallAmount
        {
            get { return CommittedAmount + AmountToCall; }
        }

        /// <summary>
        /// A pot-sized raise: the pot after the call, on top of the call.
        /// </summary>
        public long MaxCanRaiseBetAmount
        {
            get { return TotalPot + AmountToCall; }
        }

        public string CallButtonAmountText
        {
            get { return FormatAmount(AmountToCall); }
        }

        public string AllInButtonAmountText
        {
            get { return FormatAmount(MaxBetAmount); }
        }

        public string RaiseButtonText
        {
            get { return StringTableHelper.FromStringTable(BetVisibility ? "MyTurnBetBetText" : "MyTurnBetRaiseText"); }
        }

        public string FoldButtonText
        {
            get { return StringTableHelper.FromStringTable(ShowFoldToAnyBetButton ? "MyTurnBetCheckFoldText" : "MyTurnBetFoldText"); }
        }

        public string ReserveFoldButtonText
        {
            get { return StringTableHelper.FromStringTable(ReserveActionStatus == ReserveActionStatus.FoldToAnyBet ? "ReserveFoldToAnyBetText" : "ReserveFoldText"); }
        }

        private string FormatAmount(long amount)
        {
            return IsVirtualChip
                ? StringTableHelper.VirtualCurrencyFormatString(amount, CurrencyFormat.Contraction)
                : StringTableHelper.CurrencyFormatString(amount, CurrencyFormat.Contraction);
        }

        /// <summary>
        /// Ends the hand's action state: no turn, no offer, nothing reserved.
        /// </summary>
        public void Cleanup()
        {
            CurrentTurnPlayer.Value = null;
            LocalTurnToAct.Value = false;
            BetAmount.Value = 0;
            ShowMuckActiveShow.Value = false;
            IsFoldButtonDisable.Value = false;
            ReservedAction = ActionType.Unknown;
            ReserveActionStatus = ReserveActionStatus.Unknown;
            IsReserveActionShow = false;
            IsReservedFold = false;
            CheckVisibility = CallVisibility = BetVisibility = RaiseVisibility = FoldVisibility = AllOrFoldAllInVisibility = false;
            LastActionId = null;
            MinBetAmount = MaxBetAmount = BetUserInputAmount = AmountToCall = CommittedAmount = TotalPot = 0;
            CurrentStateActionCount = 0;
            IsActionEnd = false;
            IsPlaying = false;
        }

        /// <summary>
        /// The hero left the seat: the hand state and the seat's own switches are reset.
        /// </summary>
        public void LeaveSeat()
        {
            Cleanup();
            WaitForJoinActiveShow.Value = false;
            IsReserveWaitForBigBlind.Value = false;
            DumpTableInviteShow.Value = false;
            KickOutRemainingSeconds.Value = 0;
        }
    }
}
