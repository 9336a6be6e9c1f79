using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.PopupView
{
    /// <summary>
    /// 손실 한도를 보여주는 뷰
    /// </summary>
    public class LossLimitsView : MonoBehaviour
    {
        /// <summary>
        /// 닫기 버튼
        /// </summary>
        public Button CloseButton;

        /// <summary>
        /// 하루 최대 손실액 표시 텍스트
        /// </summary>
        public TextExtension OneDayLimitValueChargeNum;

        /// <summary>
        /// 현재 손실액 표시 텍스트
        /// </summary>
        public TextExtension CurrentLossValueChargeNum;

        /// <summary>
        /// 남은 손실액 표시 텍스트
        /// </summary>
        public TextExtension RemainLossValueChargeNum;

        /// <summary>
        /// 확인 버튼
        /// </summary>
        public Button OkButton;

        /// <summary>
        /// 초기화
        /// </summary>
        public void Initialize()
        {
            // Clears all three values so nothing from a previous opening shows before
            // SetDailyWinloss runs.
            OneDayLimitValueChargeNum.text = string.Empty;
            CurrentLossValueChargeNum.text = string.Empty;
            RemainLossValueChargeNum.text = string.Empty;
        }

        /// <summary>
        /// 손실한도를 설정
        /// </summary>
        /// <param name="maxDailyWinloss">설정한 손실한도</param>
        /// <param name="dailyWinLoss">현재 손실한도</param>
        public void SetDailyWinloss(long maxDailyWinloss, long dailyWinLoss)
        {
            OneDayLimitValueChargeNum.text = StringTableHelper.CurrencyFormatString(maxDailyWinloss, CurrencyFormat.Contraction);
            CurrentLossValueChargeNum.text = StringTableHelper.CurrencyFormatString(dailyWinLoss, CurrencyFormat.Contraction);
            // Zero or a gain shows green. Any amount below zero shows red.
            CurrentLossValueChargeNum.color = dailyWinLoss >= 0 ? Color.green : Color.red;
            // The remainder is the sum of the two values, so a negative dailyWinLoss shrinks it.
            // For example, 100000 + (-30000) shows 70000.
            RemainLossValueChargeNum.text = StringTableHelper.CurrencyFormatString(maxDailyWinloss + dailyWinLoss, CurrencyFormat.Contraction);
        }
    }
}
